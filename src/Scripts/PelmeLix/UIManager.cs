/*
 * Routes every UI request of a simulation to one of three mode objects, chosen once by the
 * simulation type given at setup, and broadcasts UI events to whatever code has subscribed.
 * SetReferences must run first: it stores the canvas, the timer prefab and the UISettings
 * component, and builds the mode object. CustomStart then waits one frame before applying the
 * stored colour theme and starting that mode, so tabs and controls added in the same frame exist
 * before the mode starts. Every Add method builds a data object from its arguments and returns
 * whatever the active mode creates from it. The timer methods share one field for the last timer
 * or stopwatch created.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

namespace PelmeLix
{

    /// <summary>
    /// Static facade: every member is static, so there is one UI state per running scene, and it is
    /// replaced wholesale by the next SetReferences call.
    /// </summary>
    public class UIManager
    {
        /// <summary>
        /// Raised through EventManager by SceneChangeTrigger with the previous and the current tab
        /// index, in that order.
        /// </summary>
        public static event EventManager.eventHandlerWithTwoArg<int, int> OnTabChange;
        /// <summary>
        /// Raised with only the key of the changed parameter; OnParametersChangeDetailed is raised
        /// right after it with the whole Parameter.
        /// </summary>
        public static event EventManager.eventHandlerWithOneArg<string> OnParametersChange;
        public static event EventManager.eventHandlerWithOneArg<Parameter> OnParametersChangeDetailed;
        public static event EventManager.eventHandlerWithOneArg<bool> OnShowLabels;

        /// <summary>
        /// Last value passed to TriggerLabel; reset to false by SetReferences. ShowLabel does not
        /// change it.
        /// </summary>
        public static bool isLabelsOn;

        /// <summary>
        /// Parent for every timer or stopwatch instance; set from the canvas Transform passed to
        /// SetReferences.
        /// </summary>
        public static GameObject go_UICanvas;
        public static GameObject go_timerPrefab;
        /// <summary>
        /// Only the most recently created timer or stopwatch; each Show call overwrites it, so
        /// HideTimer and HideStopWatch can destroy only that one.
        /// </summary>
        public static GameObject go_timerObject;

        /// <summary>
        /// Stored by SetUiTheme and applied again in StartDelay, so a theme set before CustomStart
        /// still reaches NonGuided and NonGuidedCompact when they start.
        /// </summary>
        public static ColorGroups colorGroups;
        /// <summary>
        /// Looked up with FindObjectOfType in SetReferences, which yields null if no UISettings
        /// exists in the scene; ShowLabel dereferences it.
        /// </summary>
        public static UISettings uiSettings;

        /// <summary>
        /// One slot per mode; SetReferences fills only the slot that matches currentSimulationType,
        /// and the dispatch methods read only that slot, so the others may stay null.
        /// </summary>
        struct Mode
        {
            public NonGuided nonGuided;
            public NonGuidedCompact nonGuidedCompact;
            public Guided guided;
        }

        static Mode currentModes;
        /// <summary>
        /// Chooses which slot of currentModes every dispatch method uses; a method with no branch
        /// for the current value does nothing, or returns null.
        /// </summary>
        private static SimulationType currentSimulationType;


        #region Methods

        // when a property changes r NonGuided, use it to update simulation changes
        public static void UpdateTrigger(Parameter _parameter)
        {
            // Both events fire for each change, the key-only one first, so a listener on either
            // sees every parameter update.
            EventManager.EventTrigger(OnParametersChange, _parameter.key);
            EventManager.EventTrigger(OnParametersChangeDetailed, _parameter);
        }

        /// <summary>
        /// Forwards both tab indices unchanged; this class does not check or store them.
        /// </summary>
        public static void SceneChangeTrigger(int _previousTab, int _currentTab)
        {
            EventManager.EventTrigger(OnTabChange, _previousTab, _currentTab);
        }

        /// <summary>
        /// Must run before any other member: it picks the mode, constructs it on the given canvas,
        /// and caches the timer prefab and the UISettings component that later calls depend on.
        /// </summary>
        public static void SetReferences(Transform _uiCanvas, SimulationType _simulationType)
        {
            // OnParametersChange and OnTabChange lose all subscribers here, while
            // OnParametersChangeDetailed and OnShowLabels keep theirs; ClearEvents empties all
            // four.
            isLabelsOn = false;
            OnParametersChange = null;
            OnTabChange = null;

            currentSimulationType = _simulationType;

            // Only one mode object is built; for example, with Guided, currentModes.guided is set
            // and the other two slots keep whatever they held before.
            if (currentSimulationType == SimulationType.NonGuided)
            {
                currentModes.nonGuided = new NonGuided(_uiCanvas);
            }
            else if (currentSimulationType == SimulationType.NonGuidedCompact)
            {
                currentModes.nonGuidedCompact = new NonGuidedCompact(_uiCanvas);
            }
            else if(currentSimulationType == SimulationType.Guided)
            {
                currentModes.guided = new Guided(_uiCanvas);
            }
            
            // Taken from the MasterScript singleton, so MasterScript.instance must already exist
            // when this runs.
            go_timerPrefab = MasterScript.instance.go_timer;
            go_UICanvas = _uiCanvas.gameObject;

            uiSettings = GameObject.FindObjectOfType<UISettings>();
        }

        /// <summary>
        /// Starts the mode on the MasterScript singleton's coroutine runner, since this static
        /// class cannot run coroutines itself.
        /// </summary>
        public static void CustomStart()
        {
            MasterScript.instance.StartCoroutine(StartDelay(0.1f));
        }

        /// <summary>
        /// Waits one frame, so UI elements added after CustomStart in the same frame are already
        /// registered when the mode's Start runs.
        /// </summary>
        static System.Collections.IEnumerator StartDelay(float _delay)
        {
            yield return null;
            // NonGuided and NonGuidedCompact get the stored colorGroups before Start; Guided is
            // started without a theme.
            if (currentSimulationType == SimulationType.NonGuided)
            {
                currentModes.nonGuided.SetUiTheme(colorGroups);
                currentModes.nonGuided.Start();
            }

            if (currentSimulationType == SimulationType.NonGuidedCompact)
            {
                currentModes.nonGuidedCompact.SetUiTheme(colorGroups);
                currentModes.nonGuidedCompact.Start();
            }
            else if (currentSimulationType == SimulationType.Guided)
            {
                currentModes.guided.Start();
            }
        }

        /// <summary>
        /// True when no handler is subscribed to OnShowLabels, letting callers skip label work
        /// nobody listens to.
        /// </summary>
        public static bool IsLabelsEmpty()
        {
            return OnShowLabels == null;
        }

        /// <summary>
        /// Acts only in NonGuided mode; in the other modes the call does nothing. EnableViewCube
        /// below follows the same rule.
        /// </summary>
        public static void DisableViewCube(bool _disableHorizontal = true, bool _disableVertical = true)
        {
            if (currentSimulationType == SimulationType.NonGuided)
                currentModes.nonGuided.DisableViewCube(_disableHorizontal, _disableVertical);
        }

        public static void EnableViewCube(bool _enableHorizontal = true, bool _enableVertical = true)
        {
            if (currentSimulationType == SimulationType.NonGuided)
                currentModes.nonGuided.EnableViewCube(_enableHorizontal, _enableVertical);
        }

        /// <summary>
        /// Reloads the active scene by its name, which restarts everything loaded with that scene.
        /// </summary>
        static void ReloadScene()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Drops every subscriber of all four events, for example before a scene change so handlers
        /// of destroyed objects are not called again.
        /// </summary>
        public static void ClearEvents()
        {
            OnTabChange = null;
            OnParametersChange = null;
            OnParametersChangeDetailed = null;
            OnShowLabels = null;
        }

        /// <summary>
        /// Hands the request to the UISettings component; isLabelsOn and OnShowLabels change only
        /// when TriggerLabel is called.
        /// </summary>
        public static void ShowLabel(bool _show)
        {
            uiSettings.OnShowLabel(_show);
        }

        public static bool IsLabelsOn()
        {
            return isLabelsOn;
        }

        /// <summary>
        /// Records the state before raising OnShowLabels, so a handler that calls IsLabelsOn during
        /// the event already sees the new value.
        /// </summary>
        public static void TriggerLabel(bool _show)
        {
            isLabelsOn = _show;

            EventManager.EventTrigger(OnShowLabels, _show);
        }

        #region UIThemes

        /// <summary>
        /// The colour group is stored first, so StartDelay can apply it again later; Guided mode
        /// only stores it and gets no immediate update.
        /// </summary>
        public static void SetUiTheme(UIThemeDetails _uiThemeDetails)
        {
            colorGroups = _uiThemeDetails.colorGroup;
            if (currentSimulationType == SimulationType.NonGuided)
                currentModes.nonGuided.SetUiTheme(colorGroups);
            else if (currentSimulationType == SimulationType.NonGuidedCompact)
                currentModes.nonGuidedCompact.SetUiTheme(colorGroups);
        }

        #endregion

        /// <summary>
        /// Registers a named tab with the active mode and returns nothing; the overload that also
        /// takes a range returns a SeekBar.
        /// </summary>
        public static void AddTab(string _name)
        {
            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    currentModes.nonGuided.AddTab(_name);
                    break;

                case SimulationType.NonGuidedCompact:
                    currentModes.nonGuidedCompact.AddTab(_name);
                    break;

                case SimulationType.Guided:
                    currentModes.guided.AddTab(_name);
                    break;
            }
        }

        #region Add UI Elements

        /// <summary>
        /// Bundles all arguments into one SliderData; with the defaults a slider spans 0 to 1,
        /// starts at 0.5 and shows one decimal place, with no unit, icons or display texts.
        /// </summary>
        public static Sliders AddSlider(string _tab, string _nameKey, string _unitKey = "", float _minValue = 0.0f,
            float _maxValue = 1.0f, float _defaultValue = 0.5f, int decimalPlace = 1, List<Sprite> _iconsList = null,
            List<string> _displayTextList = null)
        {
            // Stays null, and null is returned, when the simulation type matches none of the three
            // cases.
            Sliders _slider = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _slider = currentModes.nonGuided.AddSlider(new Sliders.SliderData(_tab, _nameKey, _unitKey, _minValue, _maxValue, _defaultValue, decimalPlace, _iconsList, _displayTextList));
                    break;

                case SimulationType.NonGuidedCompact:
                    _slider = currentModes.nonGuidedCompact.AddSlider(new Sliders.SliderData(_tab, _nameKey, _unitKey, _minValue, _maxValue, _defaultValue, decimalPlace, _iconsList, _displayTextList));
                    break;

                case SimulationType.Guided:
                    _slider = currentModes.guided.AddSlider(new Sliders.SliderData(_tab, _nameKey, _unitKey, _minValue, _maxValue, _defaultValue, decimalPlace, _iconsList, _displayTextList));
                    break;
            }

            return _slider;
        }

        /// <summary>
        /// Returns the Toggles container the mode builds from a ToggleData; with no matching mode
        /// the result is null.
        /// </summary>
        public static Toggles AddToggle(string _tab, string _nameKey, bool _defaultValue = false)
        {
            Toggles _toggleContainer = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _toggleContainer = currentModes.nonGuided.AddToggle(new Toggles.ToggleData(_tab, _nameKey, _defaultValue));
                    break;

                case SimulationType.NonGuidedCompact:
                    _toggleContainer = currentModes.nonGuidedCompact.AddToggle(new Toggles.ToggleData(_tab, _nameKey, _defaultValue));
                    break;

                case SimulationType.Guided:
                    _toggleContainer = currentModes.guided.AddToggle(new Toggles.ToggleData(_tab, _nameKey, _defaultValue));
                    break;
            }

            return _toggleContainer;
        }

        /// <summary>
        /// Passes the toggle names list to ToggleGroupData as given; this method does not check it
        /// for null or empty.
        /// </summary>
        public static ToggleGroups AddToggleGroup(string _tab, string _nameKey, List<string> _toggleNames)
        {
            ToggleGroups _toggleGroupContainer = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _toggleGroupContainer = currentModes.nonGuided.AddToggleGroup(new ToggleGroups.ToggleGroupData(_tab, _nameKey, _toggleNames));
                    break;

                case SimulationType.NonGuidedCompact:
                    _toggleGroupContainer = currentModes.nonGuidedCompact.AddToggleGroup(new ToggleGroups.ToggleGroupData(_tab, _nameKey, _toggleNames));
                    break;

                case SimulationType.Guided:
                    _toggleGroupContainer = currentModes.guided.AddToggleGroup(new ToggleGroups.ToggleGroupData(_tab, _nameKey, _toggleNames));
                    break;
            }

            return _toggleGroupContainer;
        }
        
        /// <summary>
        /// A tab variant that also carries a minimum and maximum value and returns the SeekBar
        /// built by the mode, or null with no matching mode.
        /// </summary>
        public static SeekBar AddTab(string _name, float _minimumValue, float _maximumValue)
        {
            SeekBar _slider = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _slider = currentModes.nonGuided.AddTab(_name, _minimumValue, _maximumValue);
                    break;

                case SimulationType.NonGuidedCompact:
                    _slider = currentModes.nonGuidedCompact.AddTab(_name, _minimumValue, _maximumValue);
                    break;

                case SimulationType.Guided:
                    _slider = currentModes.guided.AddTab(_name, _minimumValue, _maximumValue);
                    break;
            }

            return _slider;
        }
        
        /// <summary>
        /// Fixed-position form: the data gets a null follow target and a zero offset, so the button
        /// rests at _initialPosition.
        /// </summary>
        public static WorldSpaceButton AddWorldSpaceButton(string _tab, string _nameKey, Vector3 _initialPosition, Sprite[] _displayImage = null, string[] _displayText = null)
        {
            WorldSpaceButton _worldSpaceButton = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    // WorldSpaceButtonData takes the text array before the image array, the
                    // reverse of this method's parameter order.
                    _worldSpaceButton = currentModes.nonGuided.AddWorldSpaceButton(new WorldSpaceButton.WorldSpaceButtonData(_tab, _nameKey, _displayText, _displayImage, _initialPosition, null, Vector3.zero));
                    break;

                case SimulationType.NonGuidedCompact:
                    _worldSpaceButton = currentModes.nonGuidedCompact.AddWorldSpaceButton(new WorldSpaceButton.WorldSpaceButtonData(_tab, _nameKey, _displayText, _displayImage, _initialPosition, null, Vector3.zero));
                    break;

                case SimulationType.Guided:
                    _worldSpaceButton = currentModes.guided.AddWorldSpaceButton(new WorldSpaceButton.WorldSpaceButtonData(_tab, _nameKey, _displayText, _displayImage, _initialPosition, null, Vector3.zero));
                    break;
            }

            return _worldSpaceButton;
        }
        
        /// <summary>
        /// Following form: the fixed position is Vector3.zero and the button is placed by the
        /// target Transform plus the given offset.
        /// </summary>
        public static WorldSpaceButton AddWorldSpaceButton(string _tab, string _nameKey, Transform _followTarget, Vector3 _followTargetOffset, Sprite[] _displayImage = null, string[] _displayText = null)
        {
            WorldSpaceButton _worldSpaceButton = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _worldSpaceButton = currentModes.nonGuided.AddWorldSpaceButton(new WorldSpaceButton.WorldSpaceButtonData(_tab, _nameKey, _displayText, _displayImage, Vector3.zero, _followTarget, _followTargetOffset));
                    break;

                case SimulationType.NonGuidedCompact:
                    _worldSpaceButton = currentModes.nonGuidedCompact.AddWorldSpaceButton(new WorldSpaceButton.WorldSpaceButtonData(_tab, _nameKey, _displayText, _displayImage, Vector3.zero, _followTarget, _followTargetOffset));
                    break;

                case SimulationType.Guided:
                    _worldSpaceButton = currentModes.guided.AddWorldSpaceButton(new WorldSpaceButton.WorldSpaceButtonData(_tab, _nameKey, _displayText, _displayImage, Vector3.zero, _followTarget, _followTargetOffset));
                    break;
            }

            return _worldSpaceButton;
        }

        /// <summary>
        /// Following form: the data gets Vector3.zero as its position plus the target and offset;
        /// the scale factor defaults to 2.
        /// </summary>
        public static TemperatureBubble AddTemperatureBubble(string _tab, string _nameKey,
            float _minValue, float _maxValue, float _initalValue, Transform _followTarget, Vector3 _followTargetOffset,
            float _scaleFactor = 2.0f)
        {
            TemperatureBubble _temperatureBubble = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _temperatureBubble = currentModes.nonGuided.AddTemperatureBubble(new TemperatureBubble.TemperatureBubbleData(_tab, _nameKey, _minValue, _maxValue, _initalValue, Vector3.zero, _followTarget, _followTargetOffset, _scaleFactor));
                    break;

                case SimulationType.NonGuidedCompact:
                    _temperatureBubble = currentModes.nonGuidedCompact.AddTemperatureBubble(new TemperatureBubble.TemperatureBubbleData(_tab, _nameKey, _minValue, _maxValue, _initalValue, Vector3.zero, _followTarget, _followTargetOffset, _scaleFactor));
                    break;

                case SimulationType.Guided:
                    _temperatureBubble = currentModes.guided.AddTemperatureBubble(new TemperatureBubble.TemperatureBubbleData(_tab, _nameKey, _minValue, _maxValue, _initalValue, Vector3.zero, _followTarget, _followTargetOffset, _scaleFactor));
                    break;
            }

            return _temperatureBubble;
        }

        /// <summary>
        /// Fixed-position form: the data gets the given position, a null follow target and a zero
        /// offset.
        /// </summary>
        public static TemperatureBubble AddTemperatureBubble(string _tab, string _nameKey,
            float _minValue, float _maxValue, float _initalValue, Vector3 _position, float _scaleFactor = 2.0f)
        {
            TemperatureBubble _temperatureBubble = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _temperatureBubble = currentModes.nonGuided.AddTemperatureBubble(new TemperatureBubble.TemperatureBubbleData(_tab, _nameKey, _minValue, _maxValue, _initalValue, _position, null, Vector3.zero, _scaleFactor));
                    break;

                case SimulationType.NonGuidedCompact:
                    _temperatureBubble = currentModes.nonGuidedCompact.AddTemperatureBubble(new TemperatureBubble.TemperatureBubbleData(_tab, _nameKey, _minValue, _maxValue, _initalValue, _position, null, Vector3.zero, _scaleFactor));
                    break;

                case SimulationType.Guided:
                    _temperatureBubble = currentModes.guided.AddTemperatureBubble(new TemperatureBubble.TemperatureBubbleData(_tab, _nameKey, _minValue, _maxValue, _initalValue, _position, null, Vector3.zero, _scaleFactor));
                    break;
            }

            return _temperatureBubble;
        }

        /// <summary>
        /// Window with an image; the overload without a Sprite uses the FloatingWindowData
        /// constructor that takes no image. Both start disabled unless _enable is true.
        /// </summary>
        public static FloatingWindow AddFloatingWindow(string _tab, string _nameKey, Sprite _displayImage, bool _enable = false)
        {
            FloatingWindow _floatingWindow = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _floatingWindow = currentModes.nonGuided.AddFloatingWindow(new FloatingWindow.FloatingWindowData(_tab, _nameKey, _displayImage, _enable));
                    break;

                case SimulationType.NonGuidedCompact:
                    _floatingWindow = currentModes.nonGuidedCompact.AddFloatingWindow(new FloatingWindow.FloatingWindowData(_tab, _nameKey, _displayImage, _enable));
                    break;

                case SimulationType.Guided:
                    _floatingWindow = currentModes.guided.AddFloatingWindow(new FloatingWindow.FloatingWindowData(_tab, _nameKey, _displayImage, _enable));
                    break;
            }

            return _floatingWindow;
        }

        public static FloatingWindow AddFloatingWindow(string _tab, string _nameKey, bool _enable = false)
        {
            FloatingWindow _floatingWindow = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _floatingWindow = currentModes.nonGuided.AddFloatingWindow(new FloatingWindow.FloatingWindowData(_tab, _nameKey, _enable));
                    break;

                case SimulationType.NonGuidedCompact:
                    _floatingWindow = currentModes.nonGuidedCompact.AddFloatingWindow(new FloatingWindow.FloatingWindowData(_tab, _nameKey, _enable));
                    break;

                case SimulationType.Guided:
                    _floatingWindow = currentModes.guided.AddFloatingWindow(new FloatingWindow.FloatingWindowData(_tab, _nameKey, _enable));
                    break;
            }

            return _floatingWindow;
        }

        /// <summary>
        /// Fixed-position message box: the data gets _position, a null follow target and a zero
        /// offset.
        /// </summary>
        public static MessageBox AddMessageBox(string _tab, string _nameKey, string _messageKey, Vector3 _position)
        {
            MessageBox _messageBox = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _messageBox = currentModes.nonGuided.AddMessageBox(new MessageBox.MessageBoxData(_tab, _nameKey, _messageKey, _position, null, Vector3.zero));
                    break;

                case SimulationType.NonGuidedCompact:
                    _messageBox = currentModes.nonGuidedCompact.AddMessageBox(new MessageBox.MessageBoxData(_tab, _nameKey, _messageKey, _position, null, Vector3.zero));
                    break;

                case SimulationType.Guided:
                    _messageBox = currentModes.guided.AddMessageBox(new MessageBox.MessageBoxData(_tab, _nameKey, _messageKey, _position, null, Vector3.zero));
                    break;
            }

            return _messageBox;
        }
        /// <summary>
        /// Following message box: the position is Vector3.zero and the target Transform with its
        /// offset places the box.
        /// </summary>
        public static MessageBox AddMessageBox(string _tab, string _nameKey, string _messageKey, Transform _followTarget, Vector3 _followTargetOffset)
        {
            MessageBox _messageBox = null;

            switch (currentSimulationType)
            {
                case SimulationType.NonGuided:
                    _messageBox = currentModes.nonGuided.AddMessageBox(new MessageBox.MessageBoxData(_tab, _nameKey, _messageKey, Vector3.zero, _followTarget, _followTargetOffset));
                    break;

                case SimulationType.NonGuidedCompact:
                    _messageBox = currentModes.nonGuidedCompact.AddMessageBox(new MessageBox.MessageBoxData(_tab, _nameKey, _messageKey, Vector3.zero, _followTarget, _followTargetOffset));
                    break;

                case SimulationType.Guided:
                    _messageBox = currentModes.guided.AddMessageBox(new MessageBox.MessageBoxData(_tab, _nameKey, _messageKey, Vector3.zero, _followTarget, _followTargetOffset));
                    break;
            }

            return _messageBox;
        }

        #endregion

        /// <summary>
        /// Returns the parameter store of the active mode; for a simulation type outside the three
        /// handled ones it returns a fresh, empty ParameterData instead of null.
        /// </summary>
        public static ParameterData GetParameterData()
        {
            if (currentSimulationType == SimulationType.NonGuided)
                return currentModes.nonGuided.parameterData;

            else if (currentSimulationType == SimulationType.NonGuidedCompact)
                return currentModes.nonGuidedCompact.parameterData;

            else if (currentSimulationType == SimulationType.Guided)
                return currentModes.guided.parameterData;

            else
                return new ParameterData(); // returing a new instance AS A FAIL SAFE
        }

        /// <summary>
        /// Acts only in NonGuided mode; the other modes ignore the font size.
        /// </summary>
        public static void ChangeFontSize(float _fontSize)
        {
            if (currentSimulationType == SimulationType.NonGuided)
                currentModes.nonGuided.ChangeFontSize(_fontSize);
        }

        #region Guided Mode

        /// <summary>
        /// Guided mode only; in any other mode the call does nothing.
        /// </summary>
        public static void ShowProceedButton(bool _show = true)
        {
            if (currentSimulationType == SimulationType.Guided)
                currentModes.guided.ShowProceedButton(_show);
        }

        #endregion

        #region Description

        /// <summary>
        /// Forwards the animation time, 0.5 by default, to the active mode's ShowDescription.
        /// </summary>
        public static void ShowDescription(float _time = 0.5f)
        {
            if (currentSimulationType == SimulationType.NonGuided)
                currentModes.nonGuided.ShowDescription(_time);

            else if (currentSimulationType == SimulationType.NonGuidedCompact)
                currentModes.nonGuidedCompact.ShowDescription(_time);

            else if (currentSimulationType == SimulationType.Guided)
                currentModes.guided.ShowDescription(_time);
        }

        public static void HideDescription()
        {
            if (currentSimulationType == SimulationType.NonGuided)
                currentModes.nonGuided.HideDescription();

            else if (currentSimulationType == SimulationType.NonGuidedCompact)
                currentModes.nonGuidedCompact.HideDescription();

            else if (currentSimulationType == SimulationType.Guided)
                currentModes.guided.HideDescription();
        }

        #endregion

        #region Tips

        /// <summary>
        /// Guided calls ShowTips, NonGuidedCompact calls OpenTips, and NonGuided does nothing.
        /// </summary>
        public static void ShowStudentTips()
        {
            if (currentSimulationType == SimulationType.Guided)
                currentModes.guided.ShowTips();
            else if (currentSimulationType == SimulationType.NonGuidedCompact)
                currentModes.nonGuidedCompact.OpenTips();
        }

        /// <summary>
        /// Only NonGuidedCompact receives the index; Guided makes the same ShowTips call as
        /// ShowStudentTips, and NonGuided does nothing.
        /// </summary>
        public static void ShowTip(int _index = 1)
        {
            if (currentSimulationType == SimulationType.Guided)
                currentModes.guided.ShowTips();
            else if (currentSimulationType == SimulationType.NonGuidedCompact)
                currentModes.nonGuidedCompact.ShowTip(_index);
        }
        #endregion

        #region Timer

        /// <summary>
        /// Creates a new timer under the canvas each call and places it at a spot derived from the
        /// screen size.
        /// </summary>
        public static void ShowTimer(float TimeInHours, float Speed)
        {
            // The instance is kept in go_timerObject, replacing any earlier reference.
            go_timerObject = GameObject.Instantiate(go_timerPrefab, go_UICanvas.transform);
            // As first sibling it is drawn before, and so beneath, the canvas's other children.
            go_timerObject.transform.SetAsFirstSibling();
            // Screen.width / 10 is integer division. On 1920x1080, NonGuidedCompact gives (192,
            // 864); other modes give (1728, 1080 - 1080/3.5 ≈ 771.4).
            if (currentSimulationType == SimulationType.NonGuidedCompact)
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width / 10, Screen.height - Screen.height / 5f);
            else
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width - Screen.width / 10, Screen.height - Screen.height / 3.5f);
            // TimerText takes the duration in hours and the speed; this class does not check
            // either.
            go_timerObject.GetComponent<TimerText>().StartTime(TimeInHours, Speed);
        }
        
        /// <summary>
        /// In NonGuidedCompact the given Position is ignored and the fixed screen spot is used; the
        /// Scale applies in every mode.
        /// </summary>
        public static void ShowTimer(float TimeInHours, float Speed,Vector3 Position,Vector3 Scale)
        {
            go_timerObject = GameObject.Instantiate(go_timerPrefab, go_UICanvas.transform);
            go_timerObject.transform.SetAsFirstSibling();
            if (currentSimulationType == SimulationType.NonGuidedCompact)
            {
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width / 10, Screen.height - Screen.height / 5f);
            }
            else
            {
                // anchoredPosition places the timer relative to its anchors, not in screen pixels
                // like the compact branch.
                go_timerObject.GetComponent<RectTransform>().anchoredPosition =Position;
            }
            // Scale is set after positioning, in every mode.
            go_timerObject.GetComponent<RectTransform>().localScale = Scale;
            go_timerObject.GetComponent<TimerText>().StartTime(TimeInHours, Speed);
        }

        public static void ShowTimer(float TimeInHours, float Speed, Vector3 Position, Vector3 Scale, float FontSize)
        {
            go_timerObject = GameObject.Instantiate(go_timerPrefab, go_UICanvas.transform);
            go_timerObject.transform.SetAsFirstSibling();
            if (currentSimulationType == SimulationType.NonGuidedCompact)
            {
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width / 10, Screen.height - Screen.height / 5f);
            }
            else
            {
                go_timerObject.GetComponent<RectTransform>().anchoredPosition = Position;
            }
            go_timerObject.GetComponent<RectTransform>().localScale = Scale;
            go_timerObject.GetComponent<TimerText>().StartTime(TimeInHours, Speed,FontSize);
        }
        
        /// <summary>
        /// Same layout as the timer but starts a stopwatch. The default spot differs: on 1920x1080
        /// the height term is 1080 - 1080/4 = 810 with integer division, giving (1728, 810).
        /// </summary>
        public static void ShowStopWatch(float TimeInHours, float Speed)
        {
            go_timerObject = GameObject.Instantiate(go_timerPrefab, go_UICanvas.transform);
            go_timerObject.transform.SetAsFirstSibling();
            // In NonGuidedCompact the stopwatch uses the same corner as the timer, (192, 864) on
            // 1920x1080.
            if (currentSimulationType == SimulationType.NonGuidedCompact)
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width / 10, Screen.height - Screen.height / 5f);
            else
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width - Screen.width / 10, Screen.height - Screen.height / 4);
            go_timerObject.GetComponent<TimerText>().StartStopWatch(TimeInHours, Speed);
        }

        /// <summary>
        /// Outside NonGuidedCompact, Position is applied to position, not anchoredPosition as in
        /// the five-argument overload below.
        /// </summary>
        public static void ShowStopWatch(float TimeInHours, float Speed,Vector3 Position,Vector3 Scale)
        {
            go_timerObject = GameObject.Instantiate(go_timerPrefab, go_UICanvas.transform);
            go_timerObject.transform.SetAsFirstSibling();
            if (currentSimulationType == SimulationType.NonGuidedCompact)
            {
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width / 10, Screen.height - Screen.height / 5f);

            }
            else
            {
                // position is in world space, which on a screen-space overlay canvas equals screen
                // pixels.
                go_timerObject.GetComponent<RectTransform>().position = Position;
            }
            go_timerObject.GetComponent<RectTransform>().localScale = Scale;
            go_timerObject.GetComponent<TimerText>().StartStopWatch(TimeInHours, Speed);
        }

        /// <summary>
        /// The font size is passed on to StartStopWatch; placement follows the same rules as the
        /// timer overload with a font size.
        /// </summary>
        public static void ShowStopWatch(float TimeInHours, float Speed, Vector3 Position, Vector3 Scale, float FontSize)
        {
            go_timerObject = GameObject.Instantiate(go_timerPrefab, go_UICanvas.transform);
            go_timerObject.transform.SetAsFirstSibling();
            if (currentSimulationType == SimulationType.NonGuidedCompact)
            {
                go_timerObject.GetComponent<RectTransform>().position = new Vector2(Screen.width / 10, Screen.height - Screen.height / 5f);
            }
            else
            {
                go_timerObject.GetComponent<RectTransform>().anchoredPosition =Position;
            }
            
            go_timerObject.GetComponent<RectTransform>().localScale = Scale;
            go_timerObject.GetComponent<TimerText>().StartStopWatch(TimeInHours, Speed,FontSize);
        }
        

        /// <summary>
        /// Destroys only the instance in go_timerObject; Unity's overloaded bool check skips it
        /// when it is null or already destroyed.
        /// </summary>
        public static void HideTimer()
        {
            if (go_timerObject)
                GameObject.Destroy(go_timerObject);
        }

        /// <summary>
        /// Shares go_timerObject with HideTimer, so it removes the latest object whether it was
        /// made as a timer or a stopwatch.
        /// </summary>
        public static void HideStopWatch()
        {
            if (go_timerObject)
                GameObject.Destroy(go_timerObject);
        }
        #endregion

        /// <summary>
        /// Only NonGuided and NonGuidedCompact switch tabs; in Guided mode the call does nothing,
        /// and this class does not check the index.
        /// </summary>
        public static void SwitchTab(int _tab)
        {
            if (currentSimulationType == SimulationType.NonGuided)
                currentModes.nonGuided.SwitchTab(_tab);
            else if (currentSimulationType == SimulationType.NonGuidedCompact)
                currentModes.nonGuidedCompact.SwitchTab(_tab);
        }

        #endregion
    }
}
