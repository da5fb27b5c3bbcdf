// Stand-in for UI Toolkit's inline style (IStyle) and resolved style (IResolvedStyle) with their value types.
namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }
    public enum LengthUnit { Pixel, Percent }
    /// <summary>
    /// Null is listed first here, so a default StyleFloat has keyword Null, which the resolved
    /// opacity reads as unset. Unity lists Undefined first.
    /// </summary>
    public enum StyleKeyword { Null, Undefined }

    public interface IStyle
    {
        StyleFloat flexGrow { get; set; }
        StyleFloat flexShrink { set; }
        StyleLength width { get; set; }
        StyleLength height { set; }
        StyleFloat opacity { set; }
        StyleEnum<DisplayStyle> display { get; set; }
        StyleScale scale { get; set; }
        StyleTranslate translate { get; set; }
    }

    // No layout or stylesheet runs here, so resolved values are the inline ones or the defaults.
    public interface IResolvedStyle
    {
        float opacity { get; }
        Translate translate { get; }
    }

    internal sealed class InlineStyle : IStyle, IResolvedStyle
    {
        // flexShrink and height are set by the game and read by nothing here (no layout runs).
        public StyleFloat flexGrow { get; set; }
        public StyleFloat flexShrink { set { } }
        public StyleLength width { get; set; }
        public StyleLength height { set { } }
        public StyleFloat opacity { get; set; }
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleScale scale { get; set; }
        public StyleTranslate translate { get; set; }

        float IResolvedStyle.opacity => opacity.keyword == StyleKeyword.Null ? 1f : opacity.value;
        /// <summary>
        /// This gives the inline translate as set, percent lengths included. In Unity the resolved
        /// translate is computed by layout, in pixels.
        /// </summary>
        Translate IResolvedStyle.translate => translate.value;
    }

    public struct StyleFloat
    {
        public float value { get; }
        public StyleKeyword keyword { get; }
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public static implicit operator StyleFloat(float v) => new(v);
    }

    public struct StyleLength
    {
        public Length value { get; }
        public StyleLength(Length v) => value = v;
        public static implicit operator StyleLength(Length v) => new(v);
    }

    public struct StyleEnum<T> where T : struct
    {
        public T value { get; }
        public StyleEnum(T v) => value = v;
        public static implicit operator StyleEnum<T>(T v) => new(v);
    }

    public struct StyleScale
    {
        public Scale value { get; }
        public StyleScale(Scale v) => value = v;
        public static implicit operator StyleScale(Scale v) => new(v);
    }

    public struct StyleTranslate
    {
        public Translate value { get; }
        public StyleTranslate(Translate v) => value = v;
        public static implicit operator StyleTranslate(Translate v) => new(v);
    }

    public struct Length
    {
        public float value { get; set; }
        public LengthUnit unit { get; set; }
        public Length(float value, LengthUnit unit = LengthUnit.Pixel) { this.value = value; this.unit = unit; }
        public static Length Percent(float value) => new(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new(value);
    }

    public struct Scale
    {
        public Vector3 value { get; }
        public Scale(Vector3 scale) => value = scale;
    }

    public struct Translate
    {
        public Length x { get; set; }
        public Length y { get; set; }
        public Translate(Length x, Length y) { this.x = x; this.y = y; }
    }
}
