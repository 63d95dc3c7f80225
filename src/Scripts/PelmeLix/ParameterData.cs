using System.Collections.Generic;

namespace PelmeLix
{
    /// <summary>The controls a UI mode made for the simulation, each by its name key.</summary>
    public class ParameterData
    {
        public Dictionary<string, Sliders> slider = new Dictionary<string, Sliders>();
        public Dictionary<string, Toggles> toggle = new Dictionary<string, Toggles>();
        public Dictionary<string, ToggleGroups> toggleGroup = new Dictionary<string, ToggleGroups>();
        public Dictionary<string, WorldSpaceButton> worldSpaceButton = new Dictionary<string, WorldSpaceButton>();
        public Dictionary<string, TemperatureBubble> temperatureBubble = new Dictionary<string, TemperatureBubble>();
        public Dictionary<string, FloatingWindow> floatingWindow = new Dictionary<string, FloatingWindow>();
        public Dictionary<string, MessageBox> messageBox = new Dictionary<string, MessageBox>();

        // The toast of the current tab
        public Toast toast;
    }
}
