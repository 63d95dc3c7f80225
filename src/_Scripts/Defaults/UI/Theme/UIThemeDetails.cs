/*
 * Defines a theme asset that stores a palette of eight named colours and font settings, plus a
 * per-widget table choosing which palette slot each part of each widget uses. SetTheme turns that
 * table into concrete colours. GetColors builds a lookup from each Colors value to the matching
 * uiColors field, and each slot of colorGroupsEnum is resolved through it into a fresh colorGroup.
 * Because colorGroup is replaced on each call, read it only after SetTheme has run, and call
 * SetTheme again after changing uiColors or the slot choices.
 */
using PelmeLix;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;
using System.Collections.Generic;

/// <summary>
/// Unity's CreateAssetMenu makes instances creatable from the Assets create menu under UI/Theme, so
/// the theme data lives in an asset rather than in a scene.
/// </summary>
[CreateAssetMenu(fileName = "UIThemeDetails", menuName = "UI/Theme", order = 0)]
public class UIThemeDetails : ScriptableObject
{
    /// <summary>
    /// The palette that every Colors choice resolves to in GetColors.
    /// </summary>
    [SerializeField] UIColors uiColors;
    [SerializeField] UIFonts uiFonts;

    /// <summary>
    /// Per-widget slot choices that hold Colors enum values rather than colours, so editing the
    /// palette changes every widget that points at a slot without touching these choices.
    /// </summary>
    [SerializeField] ColorGroupsEnum colorGroupsEnum;

    #region Class Colors & Fonts
    [System.Serializable]
    public class UIColors
    {
        public Color primaryColor;
        public Color secondaryColor;
        public Color tertiaryColor;
        public Color quaternaryColor;
        public Color accentColor;
        public Color contrastColor;
        public Color accentContrastColor;
        public Color priorityColor;

        /// <summary>
        /// Only the primary, secondary, tertiary and accent slots are set from arguments, and
        /// contrast is fixed to white; the remaining slots keep Color's default value.
        /// </summary>
        public UIColors(Color _primary, Color _secondary, Color _tertiary, Color _accent, Color _buttons) {
            primaryColor = _primary;
            secondaryColor = _secondary;
            tertiaryColor = _tertiary;
            accentColor = _accent;
            contrastColor = Color.white;
        }
    }

    [System.Serializable]
    public class UIFonts
    {
        public TMP_FontAsset font;
        public float headerFontSize;
        public float fontSize;

        /// <summary>
        /// Sets only the two sizes; font stays null until assigned, for example in the Inspector.
        /// </summary>
        public UIFonts(float _headerFontSize, float _fontSize) {
            fontSize = _fontSize;
            headerFontSize = _headerFontSize;
        }
    }
    #endregion

    #region Class ColorGroupsEnum
    /// <summary>
    /// Its nested structs use the same field names that SetTheme writes on colorGroup, so each
    /// choice is copied into the same-named field after lookup.
    /// </summary>
    [System.Serializable]
    public class ColorGroupsEnum {
        public HeaderColor headerColor;

        [System.Serializable]
        public struct HeaderColor
        {
            public Colors buttonsNormal;
            public Colors buttonsPressed;
            public Colors background;
            public Colors font;
        }

        public TabColor tabColor;

        [System.Serializable]
        public struct TabColor
        {
            public Colors buttonsNormal;
            public Colors buttonsPressed;
            public Colors background;
            public Colors font;
            public Colors fontPressed;
        }

        public ToggleColor toggleColor;

        [System.Serializable]
        public struct ToggleColor
        {
            public Colors outerRing;
            public Colors innerRing;
            public Colors font;
        }

        public SliderColor sliderColor;

        [System.Serializable]
        public struct SliderColor
        {
            public Colors innerRing;
            public Colors bgRing;
            public Colors outerRing;
            public Colors fill;
            public Colors background;
            public Colors displayImage;
            public Colors font;
        }

        public ViewCubeColor viewCubeColor;

        [System.Serializable]
        public struct ViewCubeColor         {
            public Colors buttons;
            public Colors background;
            public Colors font;
        }

        public WorldSpaceUIColor worldSpaceUIColor;

        [System.Serializable]
        public struct WorldSpaceUIColor {
            public Colors buttons;
        }

        /// <summary>
        /// A single slot choice shared by pop panels rather than a per-part struct.
        /// </summary>
        public Colors popPanelsColor;
    }
    #endregion

    /// <summary>
    /// Each value must match a key added in GetColors; a value added here without a matching Add
    /// there makes any slot set to it throw KeyNotFoundException in SetTheme.
    /// </summary>
    public enum Colors { primaryColor, secondaryColor, tertiaryColor, quaternaryColor, accentColor, contrastColor, accentContrastColor, priorityColor }

    /// <summary>
    /// Resolved colours, hidden from the Inspector and rebuilt by SetTheme.
    /// </summary>
    [HideInInspector] public ColorGroups colorGroup;
    
    /// <summary>
    /// Resolves every slot by indexing the palette lookup with the chosen enum value; for example,
    /// if colorGroupsEnum.sliderColor.fill is accentColor, colorGroup.sliderColor.fill becomes
    /// uiColors.accentColor. The order of the assignments does not matter, since each reads only
    /// the lookup.
    /// </summary>
    public void SetTheme()
    {
        // Built fresh on each call, so the current uiColors values are used.
        var colors = GetColors();

        // A new instance replaces the old one, so code still holding the previous colorGroup keeps
        // the earlier colours.
        colorGroup = new ColorGroups();

        #region SliderColorGroup
        //Fill
        colorGroup.sliderColor.fill = colors[colorGroupsEnum.sliderColor.fill];

        //Background
        colorGroup.sliderColor.background = colors[colorGroupsEnum.sliderColor.background];

        //Outer Ring
        colorGroup.sliderColor.outerRing = colors[colorGroupsEnum.sliderColor.outerRing];

        //Inner Ring Color
        colorGroup.sliderColor.innerRing = colors[colorGroupsEnum.sliderColor.innerRing];

        //Background Ring
        colorGroup.sliderColor.bgRing = colors[colorGroupsEnum.sliderColor.bgRing];

        //Text Font Color
        colorGroup.sliderColor.font = colors[colorGroupsEnum.sliderColor.font];

        //Display Image Color
        colorGroup.sliderColor.displayImage = colors[colorGroupsEnum.sliderColor.displayImage];
        #endregion

        #region Toggle Colors
        //Inner Ring
        colorGroup.toggleColor.innerRing = colors[colorGroupsEnum.toggleColor.innerRing];

        //Outer Ring
        colorGroup.toggleColor.outerRing = colors[colorGroupsEnum.toggleColor.outerRing];

        //Text Font
        colorGroup.toggleColor.font = colors[colorGroupsEnum.toggleColor.font];
        #endregion

        #region Tabgroup Colors

        //Button Normal
        colorGroup.tabColor.buttonsNormal = colors[colorGroupsEnum.tabColor.buttonsNormal];

        //Button Pressed
        colorGroup.tabColor.buttonsPressed = colors[colorGroupsEnum.tabColor.buttonsPressed];

        //Background
        colorGroup.tabColor.background = colors[colorGroupsEnum.tabColor.background];

        //Font
        colorGroup.tabColor.font = colors[colorGroupsEnum.tabColor.font];

        //FontPressed
        colorGroup.tabColor.fontPressed = colors[colorGroupsEnum.tabColor.fontPressed];

        #endregion

        #region Header Colors
        //Button Normal
        colorGroup.headerColor.buttonsNormal = colors[colorGroupsEnum.headerColor.buttonsNormal];

        //Button Pressed
        colorGroup.headerColor.buttonsPressed = colors[colorGroupsEnum.headerColor.buttonsPressed];

        //Background
        colorGroup.headerColor.background = colors[colorGroupsEnum.headerColor.background];

        //Font
        colorGroup.headerColor.font = colors[colorGroupsEnum.headerColor.font];

        #endregion

        #region ViewCube Colors
        //Button
        colorGroup.viewCubeColor.buttons = colors[colorGroupsEnum.viewCubeColor.buttons];

        //Background
        colorGroup.viewCubeColor.background = colors[colorGroupsEnum.viewCubeColor.background];

        //Font Color
        colorGroup.viewCubeColor.font = colors[colorGroupsEnum.viewCubeColor.font];
        #endregion

        #region World Space UI

        //Button Color
        colorGroup.worldSpaceUIColor.buttons = colors[colorGroupsEnum.worldSpaceUIColor.buttons];

        #endregion

       // Pop panels take one colour, resolved the same way as the grouped slots.
       colorGroup.popPanelsColor = colors[colorGroupsEnum.popPanelsColor];        
    }

    /// <summary>
    /// Maps each Colors value to the uiColors field of the same name; Dictionary.Add throws on a
    /// duplicate key, so each value is added exactly once.
    /// </summary>
    private Dictionary<Colors, Color> GetColors() {
        Dictionary<Colors, Color> colors = new Dictionary<Colors, Color>();
        colors.Add(Colors.primaryColor, uiColors.primaryColor);
        colors.Add(Colors.secondaryColor, uiColors.secondaryColor);
        colors.Add(Colors.tertiaryColor, uiColors.tertiaryColor);
        colors.Add(Colors.quaternaryColor, uiColors.quaternaryColor);
        colors.Add(Colors.accentColor, uiColors.accentColor);
        colors.Add(Colors.contrastColor, uiColors.contrastColor);
        colors.Add(Colors.accentContrastColor, uiColors.accentContrastColor);
        colors.Add(Colors.priorityColor, uiColors.priorityColor);

        // Returns a new dictionary on each call holding copies of the Color structs, so later
        // edits to uiColors reach colorGroup only after SetTheme runs again.
        return colors;
    }
}
