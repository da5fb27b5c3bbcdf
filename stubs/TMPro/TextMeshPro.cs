// Stand-in for TextMeshPro (TMPro): a world-space text component holding its text, colour and font.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        // A dynamic font asset over the given font.
        public static TMP_FontAsset CreateFontAsset(Font font)
        {
            var asset = CreateInstance<TMP_FontAsset>();
            asset.name = font.name + " SDF";
            return asset;
        }
    }

    public abstract class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
        public TMP_FontAsset font { get; set; }

        // Formats like string.Format with one argument ("{0}" -> the number).
        public void SetText(string sourceText, float arg0) => text = string.Format(sourceText, arg0);
    }

    public class TextMeshPro : TMP_Text { }
}
