/*
 * Builds a mode's runtime UI by cloning template objects found under a canvas and tracking the
 * clones. SetReferences must run before anything else: it stores the template transforms and then
 * resets the tab lists, the shared parameterData and any clones left in the hierarchy. The Add
 * methods match tabs by string key. Footer controls (sliders, toggles, toggle groups, toasts) are
 * found through TabList, and world-space elements (buttons, temperature bubbles, floating windows,
 * message boxes) through WorldSpaceTabList, which AddTab fills. Each created wrapper goes into its
 * tab's list and into parameterData under its name key. The coroutine helpers for fades, lerps and
 * delayed toasts are started through MasterScript.instance, because this class is not a
 * MonoBehaviour and cannot start coroutines itself.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PelmeLix
{
    public class CommonUIMode
    {
        protected Transform tr_uiCanvas;
        protected Transform tr_footerPanel;
        protected Transform tr_seekBar;
        protected RectTransform rectDescription;
        protected RectTransform rectTipsPanel;
        protected List<RectTransform> rectTipsPanelList;
        protected RectTransform rt_toast;
        protected SeekBar seekBar;
        protected ColorGroups colorGroups;
        /// <summary>
        /// Set to true by AddToast once any toast has been registered explicitly.
        /// </summary>
        protected bool areCustomToastsAdded;
        /// <summary>
        /// Tab key that both seek-bar AddTab overloads pass to AddTab(string) in place of their own
        /// name argument.
        /// </summary>
        protected string explanationTabKey = "explanation";

        protected SliderInfo sliderInfo;
        protected ToggleInfo toggleInfo;
        protected WorldSpaceUIInfo worldSpaceUIInfo;

        /// <summary>
        /// Reset to 0 in ClearPreviousData. SceneChangeTrigger ignores a previous tab of 0, so the
        /// first switch after setup raises no scene change.
        /// </summary>
        protected int previousTab = 0;
        protected List<WorldSpaceTab> WorldSpaceTabList;
        protected List<Tab> TabList;
        protected int currentTheme;
        protected bool initialThemeSet;

        public IEnumerator switchTabCoroutine;

        public ParameterData parameterData;

        /// <summary>
        /// Fills every template reference first and calls ClearPreviousData last. The clearing step
        /// reads tr_footerPanel and worldSpaceUIInfo.tr_tab, so it would fail if it ran earlier.
        /// The info types are structs held in fields, so assignments such as sliderInfo.tr_prefab
        /// write straight into the stored field rather than into a copy.
        /// </summary>
        protected virtual void SetReferences(Transform _uiCanvas)
        {
            tr_uiCanvas = _uiCanvas;
            tr_uiCanvas.gameObject.SetActive(true);
            tr_footerPanel = _uiCanvas.Find("Footer/Panel");
            sliderInfo.tr_prefab = tr_footerPanel.Find("Tab/Sliders/Slider");
            toggleInfo.tr_prefab = tr_footerPanel.Find("Tab/Toggles/Toggle");
            toggleInfo.tr_holder = tr_footerPanel.Find("Tab/Toggles/ToggleGroup");
            tr_seekBar = _uiCanvas.Find("Footer/Panel/SeekBar");
            rt_toast = _uiCanvas.Find("Toast/Toast").GetComponent<RectTransform>();
            rectDescription = tr_uiCanvas.Find("InfoScreen").GetComponent<RectTransform>();


            // The world-space UI is a sibling of the canvas, so it is looked up from the canvas's
            // parent, not from the canvas itself.
            worldSpaceUIInfo.tr_tab = _uiCanvas.parent.Find("WorldSpaceUI/Tab");
            worldSpaceUIInfo.tr_buttonPrefab = worldSpaceUIInfo.tr_tab.Find("Buttons/Button");
            worldSpaceUIInfo.tr_temperatureBubblePrefab = worldSpaceUIInfo.tr_tab.Find("TemperatureBubbles/TemperatureBubble");
            worldSpaceUIInfo.tr_floatingWindowPrefab = worldSpaceUIInfo.tr_tab.Find("FloatingWindows/FloatingWindow");
            worldSpaceUIInfo.tr_messageBoxPrefab = worldSpaceUIInfo.tr_tab.Find("MessageBoxes/MessageBox");

            ClearPreviousData();
        }

        /// <summary>
        /// Clones the whole world-space tab template under the same parent and activates the clone.
        /// Its Buttons, TemperatureBubbles, FloatingWindows and MessageBoxes children are what
        /// GetWorldSpaceUIParent later finds by name. Registration goes only into
        /// WorldSpaceTabList, never into TabList.
        /// </summary>
        public virtual void AddTab(string _name)
        {
            GameObject _tabGO = GameObject.Instantiate(worldSpaceUIInfo.tr_tab.gameObject, worldSpaceUIInfo.tr_tab.parent);
            _tabGO.SetActive(true);
            WorldSpaceTab _tab = new WorldSpaceTab(_name, _tabGO.transform);
            WorldSpaceTabList.Add(_tab);
        }

        /// <summary>
        /// Resets all per-mode state so the UI can be built again. The lists and parameterData are
        /// replaced with new instances, so references taken earlier no longer see later additions.
        /// </summary>
        private void ClearPreviousData()
        {
            previousTab = 0;
            currentTheme = 0;
            initialThemeSet = false;
            colorGroups = default(ColorGroups);
            TabList = new List<Tab>();
            WorldSpaceTabList = new List<WorldSpaceTab>();

            parameterData = new ParameterData();

            // Keeps the first two children of the footer panel and destroys the rest. Unity defers
            // Destroy to the end of the frame, so childCount and the child indices stay stable
            // while this loop runs.
            for (int i = 2; i < tr_footerPanel.childCount; i++)
            {
                GameObject.Destroy(tr_footerPanel.GetChild(i).gameObject);
            }

            // Only the first child of the world-space tab parent survives; every tab clone made by
            // AddTab after it is destroyed.
            for (int i = 1; i < worldSpaceUIInfo.tr_tab.parent.childCount; i++)
            {
                GameObject.Destroy(worldSpaceUIInfo.tr_tab.parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Registers a world-space tab under explanationTabKey, then builds the seek bar over the
        /// footer's SeekBar object with a numeric range. The result is stored in seekBar and also
        /// returned.
        /// </summary>
        public SeekBar AddTab(string _name, float _minimumValue, float _maximumValue)
        {
            AddTab(explanationTabKey);
            seekBar = new SeekBar(tr_seekBar, _minimumValue, _maximumValue);
            return seekBar;
        }

        /// <summary>
        /// Same as the range overload, but the SeekBar is built from a web link string instead of a
        /// minimum and maximum.
        /// </summary>
        public SeekBar AddTab(string _name, string _webLink)
        {
            AddTab(explanationTabKey);
            seekBar = new SeekBar(tr_seekBar, _webLink);
            return seekBar;
        }

        /// <summary>
        /// Finds the container inside a footer tab for the given element type. Sliders use child 0
        /// and toggles use child 1. When no tab key matches, it logs an error and returns null.
        /// </summary>
        private Transform GetParent(ParameterType _element, string _tab)
        {
            for (int i = 0; i < TabList.Count; i++)
            {
                if (TabList[i].key == _tab)
                {
                    if (_element == ParameterType.Sliders)
                    {
                        return TabList[i].transform.GetChild(0);
                    }
                    else if (_element == ParameterType.Toggles)
                    {
                        return TabList[i].transform.GetChild(1);
                    }
                    else if (_element == ParameterType.ToggleGroups)
                    {
                        // The first toggle group of a tab reuses the existing holder at child 1 of
                        // the toggles container. Each later group clones the holder template. The
                        // name suffix is the group count before AddToggleGroup adds the new one,
                        // so the first holder is named "ToggleGroup 0" and the second "ToggleGroup
                        // 1".
                        GameObject toggleHolder;
                        if (TabList[i].toggleGroupList.Count == 0)
                        {
                            toggleHolder = TabList[i].transform.GetChild(1).GetChild(1).gameObject;
                            toggleHolder.name = "ToggleGroup " + TabList[i].toggleGroupList.Count;
                        }
                        else
                        {
                            toggleHolder = GameObject.Instantiate(toggleInfo.tr_holder.gameObject, TabList[i].transform.GetChild(1));
                            toggleHolder.name = "ToggleGroup " + TabList[i].toggleGroupList.Count;
                        }
                        // Activates the toggles container, because a group placed there would stay
                        // hidden if the container were inactive.
                        toggleHolder.transform.parent.gameObject.SetActive(true);
                        return toggleHolder.transform;
                    }
                }
            }

            Debug.LogError("\"" + _tab + "\" tab does not exist. Check the Add " + _element + " function again");
            return null;
        }
        /// <summary>
        /// An inactive first child of the container is a placeholder and gets reused. Otherwise the
        /// slider template is cloned into the container. The name uses childCount after any clone
        /// is made: a reused placeholder in a one-child container becomes "Slider1", and the next
        /// clone becomes "Slider2".
        /// </summary>
        public Sliders AddSlider(Sliders.SliderData _sliderData)
        {
            Transform parent = GetParent(ParameterType.Sliders, _sliderData.tab);

            GameObject prefab;
            if (!parent.GetChild(0).gameObject.activeSelf)
            {
                prefab = parent.GetChild(0).gameObject;
            }
            else
            {
                prefab = GameObject.Instantiate(sliderInfo.tr_prefab.gameObject, parent);
            }
            prefab.name = "Slider" + parent.childCount;

            Sliders slideBar = new Sliders(_sliderData, prefab.transform);

            for (int i = 0; i < TabList.Count; i++)
            {
                if (TabList[i].key == _sliderData.tab)
                {
                    TabList[i].sliderList.Add(slideBar);
                    parameterData.slider.Add(_sliderData.nameKey, slideBar);

                    // Once a tab holds both sliders and toggles, its layout spacing is set to 10
                    // so the two columns do not touch. AddToggle applies the same rule, so the
                    // order in which the two kinds are added does not matter.
                    if (TabList[i].toggleList.Count > 0 && TabList[i].sliderList.Count > 0)
                    {
                        TabList[i].transform.GetComponent<HorizontalLayoutGroup>().spacing = 10f;
                    }

                    break;
                }
            }

            return slideBar;
        }

        /// <summary>
        /// Mirrors AddSlider: it reuses an inactive placeholder or clones the toggle template. The
        /// Toggles wrapper gets a null callback, unlike the toggles created inside a group.
        /// </summary>
        public Toggles AddToggle(Toggles.ToggleData _toggleData)
        {
            Transform parent = GetParent(ParameterType.Toggles, _toggleData.tab);

            GameObject prefab;
            if (!parent.GetChild(0).gameObject.activeSelf)
            {
                prefab = parent.GetChild(0).gameObject;
            }
            else
            {
                prefab = GameObject.Instantiate(toggleInfo.tr_prefab.gameObject, parent);
            }
            prefab.name = "Toggle" + parent.childCount;

            Toggles toggle = new Toggles(prefab.transform, _toggleData.nameKey, _toggleData.isOn, null);

            for (int i = 0; i < TabList.Count; i++)
            {
                if (TabList[i].key == _toggleData.tab)
                {
                    TabList[i].toggleList.Add(toggle);
                    parameterData.toggle.Add(_toggleData.nameKey, toggle);

                    if (TabList[i].toggleList.Count > 0 && TabList[i].sliderList.Count > 0)
                    {
                        TabList[i].transform.GetComponent<HorizontalLayoutGroup>().spacing = 10f;
                    }

                    break;
                }
            }

            return toggle;
        }

        /// <summary>
        /// Creates one wrapper for the group, then clones a toggle for each key in toggleKeys, in
        /// list order. Every clone is wired to the group's OnValueChange callback and stored in the
        /// group's toggles under its key.
        /// </summary>
        public ToggleGroups AddToggleGroup(ToggleGroups.ToggleGroupData _toggleGroupData)
        {
            Transform parent = GetParent(ParameterType.ToggleGroups, _toggleGroupData.tab);

            ToggleGroups toggleGroup = new ToggleGroups(parent, _toggleGroupData.nameKey);

            ToggleGroup actualGroup = null;
            float maxWidth = 0;
            // The spacing is assigned while maxWidth is still 0, so it comes out as 10.
            parent.GetComponent<HorizontalLayoutGroup>().spacing = maxWidth + 10;
            for (int i = 0; i < TabList.Count; i++)
            {
                if (TabList[i].key == _toggleGroupData.tab)
                {
                    TabList[i].toggleGroupList.Add(toggleGroup);
                    parameterData.toggleGroup.Add(_toggleGroupData.nameKey, toggleGroup);

                    for (int j = 0; j < _toggleGroupData.toggleKeys.Count; j++)
                    {
                        GameObject prefab = GameObject.Instantiate(toggleInfo.tr_prefab.gameObject, parent);
                        prefab.name = "Toggle" + parent.childCount;

                        bool isOn = false;
                        // The ToggleGroup component sits on the first toggle's object, and every
                        // toggle, including that first one, is linked to it. The first toggle
                        // starts on, so one option is always selected at the start, e.g. keys A,
                        // B, C give A on and B and C off.
                        if (j == 0)
                        {
                            actualGroup = prefab.AddComponent<ToggleGroup>();
                            isOn = true;
                        }
                        if (prefab.transform.GetChild(1).GetComponent<TextMeshProUGUI>().preferredWidth > maxWidth)
                        {
                            maxWidth = prefab.transform.GetChild(1).GetComponent<TextMeshProUGUI>().preferredWidth;
                        }
                        prefab.GetComponent<Toggle>().group = actualGroup;
                        Toggles toggle = new Toggles(prefab.transform, _toggleGroupData.toggleKeys[j], isOn, toggleGroup.OnValueChange);

                        toggleGroup.toggles.Add(_toggleGroupData.toggleKeys[j], toggle);
                    }

                    break;
                }
            }

            return toggleGroup;
        }


        /// <summary>
        /// Unlike GetParent, this looks the containers up by child name within the matching
        /// world-space tab clone. It logs an error and returns null when no tab key matches.
        /// </summary>
        private Transform GetWorldSpaceUIParent(ParameterType _parameterType, string _tab)
        {
            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                if (WorldSpaceTabList[i].key == _tab)
                {
                    if (_parameterType == ParameterType.WorldSpaceButton)
                    {
                        return WorldSpaceTabList[i].transform.Find("Buttons");
                    }
                    else if (_parameterType == ParameterType.TemperatureBubble)
                    {
                        return WorldSpaceTabList[i].transform.Find("TemperatureBubbles");
                    }
                    else if (_parameterType == ParameterType.FloatingWindow)
                    {
                        return WorldSpaceTabList[i].transform.Find("FloatingWindows");
                    }
                    else if (_parameterType == ParameterType.MessageBox)
                    {
                        return WorldSpaceTabList[i].transform.Find("MessageBoxes");
                    }
                }
            }

            Debug.LogError("\"" + _tab + "\" tab does not exist. Check the Add WorldSpace" + _parameterType + " again.");
            return null;
        }

        /// <summary>
        /// Clones the button template into the tab's Buttons container and enables the wrapper at
        /// once. The loop does not stop at the first match, so each tab whose key matches records
        /// the same button.
        /// </summary>
        public WorldSpaceButton AddWorldSpaceButton(WorldSpaceButton.WorldSpaceButtonData _worldSpaceButtonData)
        {
            Transform parent = GetWorldSpaceUIParent(ParameterType.WorldSpaceButton, _worldSpaceButtonData.tab);

            GameObject newButton = GameObject.Instantiate(worldSpaceUIInfo.tr_buttonPrefab.gameObject, parent);
            WorldSpaceButton worldSpaceButton = new WorldSpaceButton(_worldSpaceButtonData, newButton.transform);
            worldSpaceButton.Enable();

            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                if (WorldSpaceTabList[i].key == _worldSpaceButtonData.tab)
                {
                    WorldSpaceTabList[i].worldSpaceButtonList.Add(worldSpaceButton);
                    parameterData.worldSpaceButton.Add(_worldSpaceButtonData.nameKey, worldSpaceButton);
                }
            }
            return worldSpaceButton;
        }

        /// <summary>
        /// Clones the bubble template into the tab's TemperatureBubbles container. Unlike buttons,
        /// the wrapper is not enabled here.
        /// </summary>
        public TemperatureBubble AddTemperatureBubble(TemperatureBubble.TemperatureBubbleData _temperatureBubbleData)
        {
            Transform parent = GetWorldSpaceUIParent(ParameterType.TemperatureBubble, _temperatureBubbleData.tab);

            GameObject newBubble = GameObject.Instantiate(worldSpaceUIInfo.tr_temperatureBubblePrefab.gameObject, parent);
            TemperatureBubble temperatureBubble = new TemperatureBubble(_temperatureBubbleData, newBubble.transform);

            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                if (WorldSpaceTabList[i].key == _temperatureBubbleData.tab)
                {
                    WorldSpaceTabList[i].temperatureBubbleList.Add(temperatureBubble);
                    parameterData.temperatureBubble.Add(_temperatureBubbleData.nameKey, temperatureBubble);
                }
            }
            return temperatureBubble;
        }

        /// <summary>
        /// Floating window data names its tab through tabName instead of tab. Otherwise this
        /// follows the temperature bubble flow, using the FloatingWindows container.
        /// </summary>
        public FloatingWindow AddFloatingWindow(FloatingWindow.FloatingWindowData _floatingWindowData)
        {
            Transform parent = GetWorldSpaceUIParent(ParameterType.FloatingWindow, _floatingWindowData.tabName);

            GameObject newWindow = GameObject.Instantiate(worldSpaceUIInfo.tr_floatingWindowPrefab.gameObject, parent);
            FloatingWindow floatingWindow = new FloatingWindow(_floatingWindowData, newWindow.transform);
            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                if (WorldSpaceTabList[i].key == _floatingWindowData.tabName)
                {
                    WorldSpaceTabList[i].floatingWindowList.Add(floatingWindow);
                    parameterData.floatingWindow.Add(_floatingWindowData.nameKey, floatingWindow);
                }
            }
            return floatingWindow;
        }

        /// <summary>
        /// Same flow as AddFloatingWindow, but it uses the MessageBoxes container and the message
        /// box template.
        /// </summary>
        public MessageBox AddMessageBox(MessageBox.MessageBoxData _messageBoxData)
        {
            Transform parent = GetWorldSpaceUIParent(ParameterType.MessageBox, _messageBoxData.tabName);

            GameObject newMessageBox = GameObject.Instantiate(worldSpaceUIInfo.tr_messageBoxPrefab.gameObject, parent);
            MessageBox messageBox = new MessageBox(_messageBoxData, newMessageBox.transform);
            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                if (WorldSpaceTabList[i].key == _messageBoxData.tabName)
                {
                    WorldSpaceTabList[i].messageBoxList.Add(messageBox);
                    parameterData.messageBox.Add(_messageBoxData.nameKey, messageBox);
                }
            }
            return messageBox;
        }

        /// <summary>
        /// Every toast wraps the one shared toast RectTransform, and parameterData holds a single
        /// toast slot. When several tabs match, the last assignment is the one that stays.
        /// </summary>
        public Toast AddToast(Toast.ToastData _toastData)
        {
            areCustomToastsAdded = true;

            Toast toast = new Toast(_toastData, rt_toast.transform);

            for (int i = 0; i < TabList.Count; i++)
            {
                if (TabList[i].key == _toastData.tabName)
                {
                    TabList[i].toasts.Add(toast);
                    parameterData.toast = toast;
                }
            }

            return toast;
        }


        /// <summary>
        /// Fades the info screen's CanvasGroup to full opacity over _time seconds, 0.5 by default.
        /// </summary>
        public void ShowDescription(float _time = 0.5f)
        {
            MasterScript.instance.StartCoroutine(ChangeTransparency(rectDescription.GetComponent<CanvasGroup>(), 1f, _time));
        }

        /// <summary>
        /// Fades to 0 over a fixed 0.25 seconds. At alpha 0, ChangeTransparency also deactivates
        /// the info screen.
        /// </summary>
        public void HideDescription()
        {
            MasterScript.instance.StartCoroutine(ChangeTransparency(rectDescription.GetComponent<CanvasGroup>(), 0f, 0.25f));
        }




        public void DisableWorldSpaceTab()
        {
            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                WorldSpaceTabList[i].transform.gameObject.SetActive(false);
            }
        }

        public void EnableWorldSpaceTab(int _index)
        {
            WorldSpaceTabList[_index - 1].transform.gameObject.SetActive(true);
        }

        /// <summary>
        /// The info screen is activated so its text can be measured, and then deactivated, so it
        /// ends hidden whatever state it had before. Text 300 units tall or less is left as it is.
        /// For taller text, e.g. 500, the text is top-aligned and sized 696 by 500, and the content
        /// becomes 620 tall, with 120 extra for margins.
        /// </summary>
        public void SetDescriptionContentSize()
        {
            rectDescription.gameObject.SetActive(true);
            float height = rectDescription.Find("Viewport/Content/Text").GetComponent<TextMeshProUGUI>().preferredHeight;

            if (height > 300)
            {
                rectDescription.Find("Viewport/Content/Text").GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.Top;
                rectDescription.Find("Viewport/Content/Text").GetComponent<RectTransform>().sizeDelta = new Vector2(696, height);

                float xSize = rectDescription.Find("Viewport/Content").GetComponent<RectTransform>().sizeDelta.x;

                rectDescription.Find("Viewport/Content").GetComponent<RectTransform>().sizeDelta = new Vector2(xSize, height + 120);
            }
            rectDescription.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates a default toast from the tab's toastKey only when none is registered yet. It
        /// then sets the label's localization key, hides the toast and cancels any pending
        /// EnableToast.
        /// </summary>
        protected void SetDefaultToast(int _tabIndex)
        {
            if (parameterData.toast == null)
            {
                Toast toast = new Toast(new Toast.ToastData(TabList[_tabIndex].key, TabList[_tabIndex].toastKey), rt_toast.transform);
                parameterData.toast = toast;
            }

            TextMeshProUGUI toastText = rt_toast.GetChild(0).GetComponent<TextMeshProUGUI>();
            rt_toast.GetChild(0).GetComponent<LocalizedText>().key = TabList[_tabIndex].toastKey;
            rt_toast.gameObject.SetActive(false);

            if (EnableToastCoroutine != null)
            {
                MasterScript.instance.StopCoroutine(EnableToastCoroutine);
            }

            // A new delayed show is scheduled only when the label's current text differs from the
            // raw toastKey string. The toast is resized before the coroutine starts.
            if (toastText.text != TabList[_tabIndex].toastKey)
            {
                parameterData.toast.SetToastSize();
                EnableToastCoroutine = EnableToast();
                MasterScript.instance.StartCoroutine(EnableToastCoroutine);
            }
        }

        /// <summary>
        /// Handle to the pending delayed show, kept so SetDefaultToast can stop it when the tab
        /// changes within the 4 second wait.
        /// </summary>
        IEnumerator EnableToastCoroutine;
        /// <summary>
        /// Waits 4 seconds of scaled time before showing the toast. The toast moves up to y 65 when
        /// the footer's anchored y is below 30. The handle is cleared at the end so a finished
        /// coroutine is never stopped.
        /// </summary>
        public IEnumerator EnableToast()
        {
            yield return new WaitForSeconds(4f);

            if (tr_footerPanel.GetComponent<RectTransform>().anchoredPosition.y < 30f)
            {
                rt_toast.anchoredPosition = new Vector3(0, 65, 0);
            }

            rt_toast.gameObject.SetActive(true);
            EnableToastCoroutine = null;
        }

        /// <summary>
        /// Advances _t by deltaTime divided by _time each frame. At 60 fps with _time 0.5, that is
        /// about 0.033 per frame, or roughly 30 frames. The position is snapped to the target
        /// afterwards because _t usually overshoots 1. With _time 0 the step is infinite, so the
        /// loop runs once and then snaps.
        /// </summary>
        public IEnumerator LerpAnchoredPosition(Transform _tr_ToLerp, Vector2 _targetAnchoredPosition, float _time = 0.5f, Ease _ease = Ease.Linear)
        {
            RectTransform _rectTransform = _tr_ToLerp.GetComponent<RectTransform>();

            Vector2 _startPos = _rectTransform.anchoredPosition;
            float _t = 0;

            while (_t < 1)
            {
                // Apply easing based on the Ease enum
                float _easeT;
                switch (_ease)
                {
                    case Ease.In:
                        // Ease In starts slow: at _t 0.5 it gives 1 - cos(pi/4), about 0.293 of
                        // the distance.
                        _easeT = 1f - Mathf.Cos(_t * Mathf.PI * 0.5f); // Ease In
                        break;
                    case Ease.Out:
                        // Ease Out starts fast: at _t 0.5 it gives sin(pi/4), about 0.707 of the
                        // distance.
                        _easeT = Mathf.Sin(_t * Mathf.PI * 0.5f);      // Ease Out
                        break;
                    default:
                        _easeT = _t;                                  // Linear
                        break;
                }

                _rectTransform.anchoredPosition = Vector2.Lerp(_startPos, _targetAnchoredPosition, _easeT);
                _t += Time.deltaTime / _time;

                yield return null;
            }

            _rectTransform.anchoredPosition = _targetAnchoredPosition;
        }

        /// <summary>
        /// Calls _function once per frame for about _time seconds. It runs at least once, because
        /// _t starts at 0.
        /// </summary>
        public IEnumerator ExecuteFunction(Action _function, float _time)
        {
            float _t = 0;
            while (_t < 1)
            {
                _function();
                _t += Time.deltaTime / _time;
                yield return null;
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so the delay stretches or stops with Time.timeScale.
        /// </summary>
        public IEnumerator ExecuteAfterDelay(Action _function, float _time)
        {
            yield return new WaitForSeconds(_time);
            _function();
        }

        /// <summary>
        /// Uses the same timing and easing as LerpAnchoredPosition, applied to the pivot instead of
        /// the anchored position. It also ends by snapping to the exact target.
        /// </summary>
        public IEnumerator LerpPivot(RectTransform _transform, Vector2 _targetPivot, float _time, Ease _ease)
        {
            Vector2 _startPivot = _transform.pivot;
            float _t = 0;

            while (_t < 1)
            {
                // Apply easing based on the Ease enum
                float _easeT;
                switch (_ease)
                {
                    case Ease.In:
                        _easeT = 1f - Mathf.Cos(_t * Mathf.PI * 0.5f); // Ease In
                        break;
                    case Ease.Out:
                        _easeT = Mathf.Sin(_t * Mathf.PI * 0.5f);      // Ease Out
                        break;
                    default:
                        _easeT = _t;                                  // Linear
                        break;
                }

                _transform.pivot = Vector2.Lerp(_startPivot, _targetPivot, _easeT);
                _t += Time.deltaTime / _time;

                yield return null;
            }

            _transform.pivot = _targetPivot;
        }

        /// <summary>
        /// Activates the object before fading, so a fade-in from 0 is visible. The fade itself is
        /// linear. It deactivates the object only when the target is exactly 0, e.g.
        /// HideDescription fades 1 to 0 over 0.25 seconds and then hides the info screen.
        /// </summary>
        public IEnumerator ChangeTransparency(CanvasGroup _groupToChange, float _targetAlpha, float _time)
        {
            float _initAlpha = _groupToChange.alpha;
            _groupToChange.gameObject.SetActive(true);

            float _t = 0;
            while (_t < 1)
            {
                _groupToChange.alpha = Mathf.Lerp(_initAlpha, _targetAlpha, _t);

                _t += Time.deltaTime / _time;
                yield return null;
            }

            _groupToChange.alpha = _targetAlpha;
            if (_targetAlpha == 0)
            {
                _groupToChange.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Forwards the tab change to UIManager only when there was a real previous tab. A previous
        /// index of 0 means nothing was shown before, so no scene change is raised.
        /// </summary>
        public void SceneChangeTrigger(int _previousTab, int _currentTab)
        {
            if (_previousTab == 0)
            {
                return;
            }

            UIManager.SceneChangeTrigger(_previousTab, _currentTab);
        }

        /// <summary>
        /// Applies the size only to world-space buttons, across every world-space tab.
        /// </summary>
        public virtual void ChangeFontSize(float _fontSize)
        {
            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                for (int j = 0; j < WorldSpaceTabList[i].worldSpaceButtonList.Count; j++)
                {
                    WorldSpaceTabList[i].worldSpaceButtonList[j].SetTextSize(_fontSize);
                }
            }
        }
        /// <summary>
        /// Pushes the current colorGroups to every world-space button. ClearPreviousData resets
        /// colorGroups to its default value, so calling this before the colors are set again passes
        /// that default.
        /// </summary>
        protected virtual void SetColorGroups()
        {
            for (int i = 0; i < WorldSpaceTabList.Count; i++)
            {
                for (int j = 0; j < WorldSpaceTabList[i].worldSpaceButtonList.Count; j++)
                {
                    WorldSpaceTabList[i].worldSpaceButtonList[j].SetColorGroup(colorGroups);
                }
            }
        }

        /// <summary>
        /// Holds the slider template that AddSlider clones when no inactive placeholder is free.
        /// </summary>
        protected struct SliderInfo
        {
            public Transform tr_prefab;
        }

        /// <summary>
        /// Holds the single-toggle template and the toggle-group holder template that GetParent
        /// clones for a tab's second and later groups.
        /// </summary>
        protected struct ToggleInfo
        {
            public Transform tr_prefab;
            public Transform tr_holder;
        }

        /// <summary>
        /// Holds the world-space tab template and the element templates inside it. All of them are
        /// found in SetReferences and cloned by AddTab and the AddWorldSpace-style methods.
        /// </summary>
        protected struct WorldSpaceUIInfo
        {
            public Transform tr_tab;
            public Transform tr_buttonPrefab;
            public Transform tr_temperatureBubblePrefab;
            public Transform tr_floatingWindowPrefab;
            public Transform tr_messageBoxPrefab;
        }
    }
}
