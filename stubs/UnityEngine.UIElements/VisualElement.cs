// Stand-in for UnityEngine.UIElements.VisualElement (Unity's UI Toolkit): the element tree, classes, inline style,
// callbacks with bubbling dispatch, panel attach/detach and manipulators.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Only Ignore is declared here. The default value 0, which is Position in Unity, has no name.
    /// </summary>
    public enum PickingMode { Ignore = 1 }

    public class VisualElement
    {
        private readonly List<VisualElement> _children = new();
        private readonly List<string> _classes = new();
        private readonly List<(Type type, Delegate key, Action<EventBase> run)> _callbacks = new();
        private readonly InlineStyle _style = new();

        public string name { get; set; } = "";
        public PickingMode pickingMode { get; set; }
        public VisualElement parent { get; private set; }
        public IPanel panel { get; private set; }
        public IStyle style => _style;
        public IResolvedStyle resolvedStyle => _style;
        public Hierarchy hierarchy => new(this);

        // Children added through Add go here; a subclass may point it at an inner element.
        public virtual VisualElement contentContainer => this;

        private VisualElement Content => contentContainer ?? this;

        public int childCount => Content == this ? _children.Count : Content.childCount;
        public VisualElement this[int index] => Content == this ? _children[index] : Content[index];
        public IEnumerable<VisualElement> Children() => Content == this ? _children.ToArray() : Content.Children();

        public void Add(VisualElement child) => Insert(childCount, child);

        public void Insert(int index, VisualElement child)
        {
            if (Content != this) Content.Insert(index, child);
            else hierarchy.Insert(index, child);
        }

        public void Remove(VisualElement child)
        {
            if (Content != this) { Content.Remove(child); return; }
            if (child?.parent != this) throw new ArgumentException($"'{child?.name}' is not a child of '{name}'.");
            hierarchy.Remove(child);
        }

        public void Clear()
        {
            if (Content != this) { Content.Clear(); return; }
            foreach (VisualElement child in _children.ToArray()) hierarchy.Remove(child);
        }

        public void RemoveFromHierarchy() => parent?.hierarchy.Remove(this);

        public void AddToClassList(string className)
        {
            if (!_classes.Contains(className)) _classes.Add(className);
        }

        public void RemoveFromClassList(string className) => _classes.Remove(className);
        public bool ClassListContains(string className) => _classes.Contains(className);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className);
            else RemoveFromClassList(className);
        }

        // First match in this element and its descendants (depth first), as UQuery does.
        public VisualElement Q(string name = null, string className = null) => Q<VisualElement>(name, className);

        public T Q<T>(string name = null, string className = null) where T : VisualElement
        {
            if (this is T self && (name == null || this.name == name) && (className == null || ClassListContains(className)))
                return self;
            foreach (VisualElement child in _children)
                if (child.Q<T>(name, className) is T found) return found;
            return null;
        }

        public void RegisterCallback<T>(EventCallback<T> callback) where T : EventBase<T>, new()
        {
            if (_callbacks.Exists(c => c.type == typeof(T) && c.key.Equals(callback))) return;
            _callbacks.Add((typeof(T), callback, e => callback((T)e)));
        }

        public void UnregisterCallback<T>(EventCallback<T> callback) where T : EventBase<T>, new() =>
            _callbacks.RemoveAll(c => c.type == typeof(T) && c.key.Equals(callback));

        // Dispatches at once: to the element holding the pointer's capture if any, else here, then up the parents.
        public void SendEvent(EventBase evt)
        {
            VisualElement at = evt is IPointerEvent p ? PointerCaptureHelper.Capturing(p.pointerId) ?? this : this;
            // There is no trickle-down phase here. Every event runs on its target and then bubbles
            // to the root, including kinds that do not bubble in Unity.
            for (; at != null && !evt.isPropagationStopped; at = at.parent) at.Invoke(evt);
        }

        private void Invoke(EventBase evt)
        {
            foreach (var c in _callbacks.ToArray())
            {
                if (evt.isImmediatePropagationStopped) return;
                if (c.type == evt.GetType()) c.run(evt);
            }
        }

        public void AddManipulator(Manipulator manipulator) => manipulator.target = this;

        internal void SetPanel(IPanel newPanel)
        {
            if (panel == newPanel) return;
            if (panel != null) Invoke(new DetachFromPanelEvent());
            panel = newPanel;
            if (panel != null) Invoke(new AttachToPanelEvent());
            foreach (VisualElement child in _children.ToArray()) child.SetPanel(newPanel);
        }

        // The element's own children, whatever contentContainer says.
        public readonly struct Hierarchy
        {
            private readonly VisualElement _owner;
            internal Hierarchy(VisualElement owner) => _owner = owner;

            public int childCount => _owner._children.Count;
            public void Add(VisualElement child) => Insert(childCount, child);

            public void Insert(int index, VisualElement child)
            {
                if (child == null) throw new ArgumentNullException(nameof(child));
                child.RemoveFromHierarchy();
                _owner._children.Insert(Math.Min(index, childCount), child);
                child.parent = _owner;
                child.SetPanel(_owner.panel);
            }

            public void Remove(VisualElement child)
            {
                if (!_owner._children.Remove(child)) throw new ArgumentException($"'{child?.name}' is not a child of '{_owner.name}'.");
                child.parent = null;
                child.SetPanel(null);
            }
        }
    }

    public interface IPanel { }

    internal sealed class Panel : IPanel
    {
        public Panel(VisualElement root) => root.SetPanel(this);
    }
}
