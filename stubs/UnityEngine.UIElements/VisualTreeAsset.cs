// Stand-in for UI Toolkit's VisualTreeAsset: a UXML document read from a file (stand-in API LoadFromFile/Parse)
// and cloned into elements. Tags name element types (ui:Button, a full type name, or a [UxmlElement] class name);
// attributes set name, class and the properties they name ([UxmlAttribute] ones, or the built-in types' own).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UxmlElementAttribute : Attribute
    {
        public readonly string name;
        public UxmlElementAttribute(string uxmlName = null) => name = uxmlName;
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class UxmlAttributeAttribute : Attribute
    {
        public readonly string name;
        public UxmlAttributeAttribute(string uxmlName = null) => name = uxmlName;
    }

    public sealed class VisualTreeAsset
    {
        private static readonly Dictionary<XName, Type> Types = new();
        private readonly XElement _root;

        private VisualTreeAsset(XElement root) => _root = root;

        public static VisualTreeAsset LoadFromFile(string path) => Parse(File.ReadAllText(path));

        public static VisualTreeAsset Parse(string uxml)
        {
            XElement root = XDocument.Parse(uxml).Root;
            if (root.Name.LocalName != "UXML") throw new FormatException($"UXML root must be <UXML>, not <{root.Name.LocalName}>.");
            return new VisualTreeAsset(root);
        }

        public TemplateContainer Instantiate()
        {
            var container = new TemplateContainer();
            CloneTree(container);
            return container;
        }

        // Style sheets are not applied here, so <Style> entries are skipped.
        public void CloneTree(VisualElement target)
        {
            // Only <Style> is skipped. A <Template> or <Instance> tag, which Unity expands, is
            // looked up as an element type here and throws FormatException unless such a type
            // exists.
            foreach (XElement node in _root.Elements().Where(e => e.Name.LocalName != "Style")) target.Add(Create(node));
        }

        private static VisualElement Create(XElement node)
        {
            var element = (VisualElement)Activator.CreateInstance(ResolveType(node.Name));
            foreach (XAttribute a in node.Attributes().Where(a => !a.IsNamespaceDeclaration)) Apply(element, a.Name.LocalName, a.Value);
            foreach (XElement child in node.Elements()) element.Add(Create(child));
            return element;
        }

        private static Type ResolveType(XName tag)
        {
            if (Types.TryGetValue(tag, out Type found)) return found;
            string local = tag.LocalName, full = tag.NamespaceName.Length > 0 ? tag.NamespaceName + "." + local : local;
            found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes).FirstOrDefault(t =>
                typeof(VisualElement).IsAssignableFrom(t) && !t.IsAbstract &&
                (t.FullName == full || t.GetCustomAttribute<UxmlElementAttribute>() is { } u && (t.Name == local || u.name == local)));
            return Types[tag] = found ?? throw new FormatException($"UXML: no element type for <{local}>.");
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        // Unknown attributes (inline style among them) are ignored, as Unity does.
        private static void Apply(VisualElement element, string attribute, string text)
        {
            if (attribute == "name") { element.name = text; return; }
            if (attribute == "class")
            {
                foreach (string c in text.Split(' ', StringSplitOptions.RemoveEmptyEntries)) element.AddToClassList(c);
                return;
            }

            PropertyInfo[] props = element.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToArray();
            PropertyInfo prop = props.FirstOrDefault(p => p.GetCustomAttribute<UxmlAttributeAttribute>() is { } u && (u.name ?? Kebab(p.Name)) == attribute)
                ?? props.FirstOrDefault(p => p.DeclaringType.Namespace == typeof(VisualElement).Namespace && Kebab(p.Name) == attribute);
            if (prop == null) return;
            Type type = prop.PropertyType;
            prop.SetValue(element, type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
        }

        private static string Kebab(string name) => Regex.Replace(name, "(?<!^)([A-Z])", "-$1").ToLowerInvariant();
    }
}
