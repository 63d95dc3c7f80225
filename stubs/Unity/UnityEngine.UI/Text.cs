// Stand-in for UnityEngine.UI's Text (Unity is not rebuilt here): it holds its text, font, size and alignment;
// no glyphs are laid out, so its preferred size is measured plainly (TextMeasure, shared with TextMeshPro).
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    /// <summary>Plain text measure: each character is half an em wide, each line 1.2 em high (times the line
    /// spacing); rich-text tags take no room. Lines are only those the text breaks itself.</summary>
    internal static class TextMeasure
    {
        public const float CharWidth = 0.5f;
        public const float LineHeight = 1.2f;
        static readonly Regex Tag = new Regex("<[/#a-zA-Z][^<>]*>");

        public static string Visible(string text, bool richText) => text == null ? "" : richText ? Tag.Replace(text, "") : text;
        static string[] Lines(string text, bool richText) => Visible(text, richText).Replace("\r\n", "\n").Split('\n');

        public static float Width(string text, float fontSize, bool richText) =>
            string.IsNullOrEmpty(text) ? 0 : Lines(text, richText).Max(l => l.Length) * fontSize * CharWidth;

        public static float Height(string text, float fontSize, bool richText, float lineSpacing) =>
            string.IsNullOrEmpty(text) ? 0 : Lines(text, richText).Length * fontSize * LineHeight * lineSpacing;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public float pixelsPerUnit { get { var c = canvas; return c == null ? 1f : c.scaleFactor; } }

        public virtual float preferredWidth => TextMeasure.Width(m_Text, fontSize, supportRichText);
        public virtual float preferredHeight => TextMeasure.Height(m_Text, fontSize, supportRichText, lineSpacing);
        public virtual float minWidth => 0;
    }
}
