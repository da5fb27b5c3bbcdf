// Stand-in for UnityEngine.UIElements.UIDocument: a component whose root element is a panel's visual tree, so
// everything added under it is attached; the visualTreeAsset, if set, is cloned into the root.
namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        private VisualElement _root;
        private VisualTreeAsset _asset;

        public VisualTreeAsset visualTreeAsset
        {
            get => _asset;
            set
            {
                _asset = value;
                if (_root == null) return;
                _root.Clear();
                value?.CloneTree(_root);
            }
        }

        public VisualElement rootVisualElement
        {
            get
            {
                if (_root != null) return _root;
                _root = new TemplateContainer { name = name + "-container" };
                new Panel(_root);
                _asset?.CloneTree(_root);
                return _root;
            }
        }
    }
}
