// Stand-in for TextMesh Pro's text components and assets (Unity is not rebuilt here): TMP_Text and its UI
// (TextMeshProUGUI) and 3D (TextMeshPro) forms hold their text, colour, size and alignment; no glyphs
// are laid out, so the preferred size is measured plainly (text length times font size times a constant).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224,
        Converted = 65535
    }

    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }
    public class TMP_FontAsset : TMP_Asset { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text { get => m_text; set => m_text = value; }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public float lineSpacing { get; set; }
        public virtual Vector4 margin { get; set; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        // Measured plainly: see TextMeasure (half an em per character, 1.2 em per line), plus the margins.
        float Width(string s) => TextMeasure.Width(s, fontSize, richText) + margin.x + margin.z;
        float Height(string s) => s == null || s.Length == 0 ? 0 : TextMeasure.Height(s, fontSize, richText, 1f + lineSpacing / 100f) + margin.y + margin.w;
        public float preferredWidth => Width(m_text);
        public float preferredHeight => Height(m_text);
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>3D text: the same text component, on a mesh in the world rather than on a canvas.</summary>
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
    }
}
