/*
 * Holds one theme's colours as a value: nested serializable structs, one per UI part, whose fields
 * are all Unity Colors, so assigning a ColorGroups copies the whole theme.
 */
using UnityEngine;

namespace PelmeLix
{
    /// <summary>
    /// A UI theme's colours, by the part of the UI they paint (UIThemeDetails.SetTheme fills it). A struct: a UI
    /// mode without a theme holds the default one.
    /// </summary>
    [System.Serializable]
    public struct ColorGroups
    {
        /// <summary>
        /// Each group starts at its default, so a theme left unfilled has every colour at zero,
        /// which is transparent black.
        /// </summary>
        public HeaderColor headerColor;
        public TabColor tabColor;
        public ToggleColor toggleColor;
        public SliderColor sliderColor;
        public ViewCubeColor viewCubeColor;
        public WorldSpaceUIColor worldSpaceUIColor;
        public Color popPanelsColor;

        /// <summary>
        /// Nested structs need their own Serializable attribute, or Unity would neither save nor
        /// show their colours in the inspector.
        /// </summary>
        [System.Serializable]
        public struct HeaderColor
        {
            public Color buttonsNormal;
            public Color buttonsPressed;
            public Color background;
            public Color font;
        }

        [System.Serializable]
        public struct TabColor
        {
            public Color buttonsNormal;
            public Color buttonsPressed;
            public Color background;
            public Color font;
            /// <summary>
            /// Tabs alone keep a separate font colour for the pressed state.
            /// </summary>
            public Color fontPressed;
        }

        [System.Serializable]
        public struct ToggleColor
        {
            public Color outerRing;
            public Color innerRing;
            public Color font;
        }

        [System.Serializable]
        public struct SliderColor
        {
            public Color innerRing;
            public Color bgRing;
            public Color outerRing;
            public Color fill;
            public Color background;
            public Color displayImage;
            public Color font;
        }

        [System.Serializable]
        public struct ViewCubeColor
        {
            public Color buttons;
            public Color background;
            public Color font;
        }

        [System.Serializable]
        public struct WorldSpaceUIColor
        {
            /// <summary>
            /// World-space UI takes a single colour, for buttons only.
            /// </summary>
            public Color buttons;
        }
    }
}
