namespace PelmeLix
{
    /// <summary>The kinds of control a UI mode makes.</summary>
    public enum ParameterType
    {
        Sliders,
        Toggles,
        ToggleGroups,
        WorldSpaceButton,
        TemperatureBubble,
        FloatingWindow,
        MessageBox
    }

    /// <summary>A control that changed, as UIManager.OnParametersChangeDetailed tells it: its key, its kind and itself.</summary>
    public class Parameter
    {
        public string key;
        public ParameterType type;

        public Sliders slider;
        public Toggles toggle;
        public ToggleGroups toggleGroup;
        public WorldSpaceButton worldSpaceButton;
        public SeekBar seekBar;
    }
}
