// Stand-in for UnityEngine.UIElements.UIDocument: a component whose root element is a panel's visual tree, so
// everything added under it is attached.
namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        private VisualElement _root;

        public VisualElement rootVisualElement
        {
            get
            {
                if (_root != null) return _root;
                _root = new TemplateContainer { name = name + "-container" };
                new Panel(_root);
                return _root;
            }
        }
    }
}
