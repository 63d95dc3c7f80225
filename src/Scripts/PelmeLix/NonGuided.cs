/*
 * Drives the free-exploration UI mode on top of CommonUIMode: it finds footer, side-panel and
 * header objects under the canvas, builds one footer button and one footer content panel per tab,
 * and animates tab changes. Tab switches run as coroutines hosted on MasterScript.instance, which
 * close whatever is open (tab panel, seek bar or description) before opening the new tab's
 * content. Footer button sibling index k maps to TabList[k - 1] and to footer panel child k + 1,
 * because child 0 of the button holder and child 1 of the footer panel are templates. Font-size
 * changes rescale header, footer, tab buttons and view cube between the 12 and 16 font-size end
 * points.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace PelmeLix
{
    public class NonGuided : CommonUIMode
    {
        /// <summary>
        /// Both flags are cleared at the end of every tab switch.
        /// </summary>
        private bool isUserInteracted = false, isAudioPlayCompleted = false;
        private RectTransform settingPanel, settingHeightRectTransform;
        private Slider fontChangeSlider;

        /// <summary>
        /// FooterButtons is a struct held in a field, so the assignments in SetReferences change
        /// this field's copy directly.
        /// </summary>
        private FooterButtons footerButtons = new FooterButtons();

        /// <summary>
        /// Localization key for the header heading, looked up per experiment.
        /// </summary>
        private string headerKey = "header";
        /// <summary>
        /// Key of the tab that SwitchTabCoroutine treats as the description tab; Start adds it as a
        /// tab.
        /// </summary>
        private string descriptionTabKey = "descriptionTab";

        public NonGuided(Transform _uiCanvas)
        {
            // All transform lookups happen here, so Start and the tab methods depend on this
            // constructor having run.
            SetReferences(_uiCanvas);
        }

        protected override void SetReferences(Transform _uiCanvas)
        {
            // Base setup runs first; the lines below read tr_uiCanvas and tr_footerPanel, which
            // this class never assigns itself.
            base.SetReferences(_uiCanvas);
            //Setting footer references
            footerButtons.tr_footerBgImage = _uiCanvas.Find("Footer/FooterShadow/FooterImage");
            // The buttons holder sits under Viewport inside the scroll view; TabsScrollCoroutine
            // reaches the ScrollRect through holder.parent.parent.
            footerButtons.tr_holder = _uiCanvas.Find("Footer/Buttons Scroll View/Viewport/ButtonsHolder");
            // Template for every tab button; ClearPreviousValues keeps child 0, which is expected
            // to be this template, and AddTab clones it.
            footerButtons.tr_prefab = footerButtons.tr_holder.Find("Button1");
            //Setting panels references
            settingPanel = _uiCanvas.Find("SidePanel/SettingPanel").GetComponent<RectTransform>();            
            settingHeightRectTransform = settingPanel.Find("SettingsHeight").GetComponent<RectTransform>();
            // Disabled while a tab switch is animating and enabled again when it finishes.
            fontChangeSlider = tr_uiCanvas.Find("SidePanel/SettingPanel/Font").GetComponent<Slider>();
            // Text rect that SetTip resizes to fit the current tab's tip.
            rectTipsPanel = tr_uiCanvas.Find("SidePanel/TipsPanel/Viewport/Content/Description").GetComponent<RectTransform>();
            //Setting Scene Parameters (If Scene is loaded directly i.e not through lobby, It is used in language manager, switch toggle trigger functions)
            if (string.IsNullOrEmpty (SceneController.currentExperiment)) 
				SceneController.currentExperiment = DataManager.currentExperiment;
			if (!SceneController.currentSimulation) 
				SceneController.currentSimulation = new SceneParameters(SceneManager.GetActiveScene().name, SceneController.currentExperiment);
            //Setting Header Heading
            tr_uiCanvas.Find("Header/Heading").GetComponent<TextMeshProUGUI>().text = LanguageManager.GetWord(headerKey, SceneController.currentExperiment);
            //footer Position
            tr_footerPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(400,-27);
            // Removes leftover tab buttons so the first added tab gets sibling index 1.
            ClearPreviousValues();
        }
        void ClearPreviousValues()
        {            
            // Unity destroys objects at the end of the frame, so childCount and indices do not
            // shift while this loop runs.
            for (int i = 1; i < footerButtons.tr_holder.childCount; i++)
            {
                GameObject.Destroy(footerButtons.tr_holder.GetChild(i).gameObject);
            }
        }

        public override void AddTab(string _name)
        {
            // The footer button and panel are created after the base tab setup.
            base.AddTab(_name);
            // The clone is appended as the holder's last child, so its sibling index equals the
            // number of tabs added so far when only the template precedes it.
            GameObject tempButton = GameObject.Instantiate(footerButtons.tr_prefab.gameObject, footerButtons.tr_holder);
            tempButton.name = _name;
            // Clones are activated explicitly, so an inactive template does not count in
            // SetTabButtonTextSize.
            tempButton.SetActive(true);
            // Clones footer panel child 1 as this tab's content panel; the new panel becomes child
            // TabList.Count + 2, the child SwitchTabCoroutine opens for this tab.
            GameObject uiButtons = GameObject.Instantiate(tr_footerPanel.GetChild(1).gameObject, tr_footerPanel);
            // The sibling index is read at click time, not at creation time.
            tempButton.GetComponent<Button>().onClick.AddListener(delegate
            {
                SwitchTab(tempButton.transform.GetSiblingIndex());
            });
            // Index TabList.Count + 1 matches the button's sibling index; the first added tab gets
            // 1, the second gets 2.
            Tab tempTab = new Tab(tempButton.transform, _name, uiButtons.transform, TabList.Count + 1);
            TabList.Add(tempTab);
        }

        public void SetUiTheme(ColorGroups _colorGroup)
        {
            // Stores the colour set and reapplies it to every tab control, side panel, header and
            // view cube.
            colorGroups = _colorGroup;
            SetColorGroups();
        }

        public void Start() {
            // Order matters: the description tab must exist before ChangeFontSize, because
            // ChangeUIHoldersHeight reads holder child 1.
            SetDescriptionContentSize();
            AddTab(descriptionTabKey);
            // 15 on handheld devices, 12 otherwise; 12 is the low end of the 12 to 16 range
            // GetLinearValue maps from.
            if (SystemInfo.deviceType == DeviceType.Handheld)
                ChangeFontSize(15);
            else
                ChangeFontSize(12);
            // The labels button appears only when UIManager reports labels to show.
            if (UIManager.IsLabelsEmpty()) tr_uiCanvas.Find("Header/ShowLabel").gameObject.SetActive(false);
            else tr_uiCanvas.Find("Header/ShowLabel").gameObject.SetActive(true);

            // Selects footer button 1; SwitchTab skips the call if previousTab already equals 1.
            SwitchTab(1);   //Switching from Description tab to Simulation tab
                            //Disable vertical axis compass in case of FPS

            if (!CameraManager.isManualRotationNeeded)
            {
                // Called with defaults, which hides all four faces and the view cube root.
                DisableViewCube();
            }
        }

        /// <summary>
        /// The root is hidden whenever either axis is disabled; for example, (true, false) keeps
        /// Top and Front active but hides their parent, so nothing shows.
        /// </summary>
        public void DisableViewCube(bool _disableHorizontal = true, bool _disableVertical = true)
        {

            tr_uiCanvas.Find("ViewCube/Top").gameObject.SetActive(!_disableVertical);
            tr_uiCanvas.Find("ViewCube/Front").gameObject.SetActive(!_disableVertical);
            tr_uiCanvas.Find("ViewCube/Left").gameObject.SetActive(!_disableHorizontal);
            tr_uiCanvas.Find("ViewCube/Right").gameObject.SetActive(!_disableHorizontal);
            tr_uiCanvas.Find("ViewCube").gameObject.SetActive(!_disableHorizontal && !_disableVertical);

        }
        /// <summary>
        /// The root is shown when at least one axis is enabled; for example, (false, true) shows
        /// the cube with only Top and Front.
        /// </summary>
        public void EnableViewCube(bool _enableHorizontal = true, bool _enableVertical = true)
        {

            tr_uiCanvas.Find("ViewCube/Top").gameObject.SetActive(_enableVertical);
            tr_uiCanvas.Find("ViewCube/Front").gameObject.SetActive(_enableVertical);
            tr_uiCanvas.Find("ViewCube/Left").gameObject.SetActive(_enableHorizontal);
            tr_uiCanvas.Find("ViewCube/Right").gameObject.SetActive(_enableHorizontal);
            tr_uiCanvas.Find("ViewCube").gameObject.SetActive(_enableHorizontal || _enableVertical);

        }

        /// <summary>
        /// _tabIndex is zero-based into TabList, while tab sibling indices start at 1.
        /// </summary>
        void SetTip(int _tabIndex)
        {
            rectTipsPanel.GetComponent<LocalizedText>().key = TabList[_tabIndex].tipKey;
            // If the displayed text still equals the raw key, no tip text exists for this tab, so
            // the Tips header button is hidden.
            if (rectTipsPanel.GetComponent<TextMeshProUGUI>().text == TabList[_tabIndex].tipKey)
                tr_uiCanvas.Find("Header/Tips").gameObject.SetActive(false);
            else
            {
                Vector2 sizedelta = rectTipsPanel.sizeDelta;
                // The panel height is set to the text's preferred height plus 10 units of padding.
                sizedelta.y = rectTipsPanel.GetComponent<TextMeshProUGUI>().preferredHeight + 10;
                rectTipsPanel.sizeDelta = sizedelta;
                tr_uiCanvas.Find("Header/Tips").gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Declared with new, not override, so calls made through a CommonUIMode reference still
        /// reach the base version.
        /// </summary>
        new public void SwitchTab(int _currentIndex)
        {
            // Selecting the active tab again does nothing.
            if (previousTab == _currentIndex) return;

            // Button colour and scroll position change at once; the panel animation follows in the
            // coroutine.
            SetTabButtonColor(_currentIndex);
            if (switchTabCoroutine != null)
            {
                // This stops only the outer coroutine; lerps it already started on
                // MasterScript.instance keep running.
                MasterScript.instance.StopCoroutine(switchTabCoroutine);
            }
            MoveTab(_currentIndex);
            // previousTab is updated inside the coroutine after its closing phase, so a second
            // click during that wait still sees the old tab.
            switchTabCoroutine = SwitchTabCoroutine(_currentIndex);
            MasterScript.instance.StartCoroutine(switchTabCoroutine);
        }

        IEnumerator SwitchTabCoroutine(int _currentTab)
        {
            // Blocks font changes mid-animation, since ChangeFontSize rewrites footer sizes and
            // positions that the lerps are animating.
            fontChangeSlider.interactable = false;

            //Checks if settings panel is active
            if (tr_footerPanel.GetChild(previousTab + 1).gameObject.activeSelf)
            {
                //sets footerPanel back to it's original position
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400, -25), 0.3f, Ease.Out));
                // The delayed call fires after the 0.3 s lerp ends.
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                // 0.5 s covers both the lerp and the 0.4 s delayed call, so panels are hidden only
                // after the footer has lowered.
                yield return new WaitForSeconds(0.5f);

                // Hides every footer child except child 0, including the template and all tab
                // panels.
                for (int i = 1; i < tr_footerPanel.childCount; i++)
                    tr_footerPanel.GetChild(i).gameObject.SetActive(false);
            }
            else if (tr_seekBar.gameObject.activeSelf)
            {

                // Same lowering as above, used when the seek bar was showing instead of a tab
                // panel.
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400, -25), 0.3f, Ease.Out));
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                yield return new WaitForSeconds(0.5f);

                tr_seekBar.gameObject.SetActive(false);
            }
            else if (rectDescription.gameObject.activeSelf)
            {
                // Closing the description needs no footer movement.
                HideDescription();
            }
            // Raised height depends on the footer height ChangeUIHoldersHeight set; for example,
            // 30 gives 30 * 1.75 - 25.5 = 27 and 50 gives 62.
            float targetY = tr_footerPanel.GetComponent<RectTransform>().sizeDelta.y;
            // Those results match the 27 and 62 end points ChangeUIHoldersHeight uses for a raised
            // footer.
            targetY = targetY * 1.75f - 25.5f;
            // The old index is kept for SceneChangeTrigger, which gets both old and new tabs.
            int temp = previousTab;
            previousTab = _currentTab;


            // The new tab's panel is opened only if its first or second child is active, meaning
            // the tab has content to show.
            if (tr_footerPanel.GetChild(_currentTab + 1).GetChild(0).gameObject.activeSelf || tr_footerPanel.GetChild(_currentTab + 1).GetChild(1).gameObject.activeSelf)
            {
                // Every branch runs disable, trigger and enable in this order, so world-space
                // objects of the old tab are off before the scene changes.
                DisableWorldSpaceTab();
                SceneChangeTrigger(temp, _currentTab);
                EnableWorldSpaceTab(_currentTab);

                tr_footerPanel.GetChild(_currentTab + 1).gameObject.SetActive(true);
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400, targetY), 0.3f, Ease.In));
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                yield return new WaitForSeconds(0.4f);
            }
            else if (_currentTab != 0 && TabList[_currentTab - 1].key == explanationTabKey)
            {
                DisableWorldSpaceTab();
                SceneChangeTrigger(temp, _currentTab);
                EnableWorldSpaceTab(_currentTab);

                // The seek bar restarts at 0 each time the explanation tab opens.
                seekBar.value = 0;
                tr_seekBar.gameObject.SetActive(true);
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400, targetY), 0.3f, Ease.In));
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                yield return new WaitForSeconds(0.4f);
            }
            else if (_currentTab != 0 && TabList[_currentTab - 1].key == descriptionTabKey)  //condition if current tab is description tab
            {
                // Here the description is shown first and the scene changes only after its 0.5 s
                // animation.
                ShowDescription(0.5f);
                yield return new WaitForSeconds(0.5f);

                DisableWorldSpaceTab();
                SceneChangeTrigger(temp, _currentTab);
                EnableWorldSpaceTab(_currentTab);
            }
            else
            {
                DisableWorldSpaceTab();
                SceneChangeTrigger(temp, _currentTab);
                EnableWorldSpaceTab(_currentTab);
            }
            // Both calls take the zero-based TabList index.
            SetTip(_currentTab - 1);   //setting tip of the tab
            SetDefaultToast(_currentTab - 1);
            fontChangeSlider.interactable = true;

            // Interaction and audio state start fresh for the new tab.
            isUserInteracted = false;
            isAudioPlayCompleted = false;
        }


        /// <summary>
        /// Primitive way
        /// </summary>
        void MoveTab(int _currentIndex)
        {
            // Scrolling applies only when the holder is at least 700 wide; narrower holders fit
            // without scrolling.
            if (footerButtons.tr_holder.GetComponent<RectTransform>().rect.width >= 700)
            {
                // Step per tab excluding the template and one more child; with 6 children it is 1
                // / 4 = 0.25.
                float wdth = 1f / Mathf.Floor(footerButtons.tr_holder.childCount - 2);

                // TabList.Count / 2 is integer division; with 5 tabs, indices above 3 scroll
                // toward the right end.
                if (_currentIndex - 1 > TabList.Count / 2)
                {
                    float target = wdth * _currentIndex;
                    if (_currentIndex == footerButtons.tr_holder.childCount - 2)
                    {
                        // The last tab stops half a step short of 1; with 6 children, index 4
                        // gives 1 - 0.125 = 0.875.
                        target = 1f - wdth / 2;
                    }
                    MasterScript.instance.StartCoroutine(TabsScrollCoroutine(target, 0.3f));
                }
                else
                {
                    // Lower indices scroll two steps back; index 3 with step 0.25 gives 0.25.
                    float target = wdth * (_currentIndex - 2);
                    if (_currentIndex - 2 == 0)
                    {
                        // Index 2 goes to half a step, 0.125 with step 0.25.
                        target = wdth / 2;
                    }
                    MasterScript.instance.StartCoroutine(TabsScrollCoroutine(target, 0.3f));
                }
            }
        }

        IEnumerator TabsScrollCoroutine(float _target, float _time)
        {
            // The scroll starts from the current scrollbar value, so an interrupted scroll
            // continues smoothly.
            float startScrollValue = footerButtons.tr_holder.parent.parent.GetComponent<ScrollRect>().horizontalScrollbar.value;
            float t = 0;
            while (t < 1)
            {
                footerButtons.tr_holder.parent.parent.GetComponent<ScrollRect>().horizontalScrollbar.value = Mathf.Lerp(startScrollValue, _target, t);
                // t advances by frame time over _time seconds, so 0.3 takes about 0.3 s whatever
                // the frame rate.
                t += Time.deltaTime / _time;
                yield return null;
            }
			// The loop can end with t just below 1, so the exact target is set at the end.
			footerButtons.tr_holder.parent.parent.GetComponent<ScrollRect>().horizontalScrollbar.value = _target;
        }

        void AdjustSettingPanelHeight() {

        
        }

        public override void ChangeFontSize(float _fontSize)
        {
            // Base text first, then each tab control's text: sliders, toggles, and both the
            // toggles inside each toggle group and the group itself.
            base.ChangeFontSize(_fontSize);
            for (int i = 0; i < TabList.Count; i++)
            {
                for (int j = 0; j < TabList[i].sliderList.Count; j++)
                {
                    TabList[i].sliderList[j].SetTextSize(_fontSize);
                }
                for (int j = 0; j < TabList[i].toggleList.Count; j++)
                {
                    TabList[i].toggleList[j].SetTextSize(_fontSize);
                }
                for (int j = 0; j < TabList[i].toggleGroupList.Count; j++)
                {
                    foreach (KeyValuePair<string, Toggles> kvp in TabList[i].toggleGroupList[j].toggles)
                    {
                        kvp.Value.SetTextSize(_fontSize);
                    }
                    TabList[i].toggleGroupList[j].SetTextSize(_fontSize);
                }
            }
            // The seek bar may not exist, so it is checked before use.
            if (seekBar != null) seekBar.SetTextSize(_fontSize);
            // Layout is rebuilt from the font size; needs at least one added tab, because
            // ChangeUIHoldersHeight reads holder child 1.
            ChangeUIHoldersHeight(_fontSize);
            //increasing default size of panel
            AdjustSettingPanelHeight();
        }

        void SetTabButtonTextSize(float _fontSize)
        {
            // Every active tab button gets the same width, taken from the widest label.
            float width = 0;
            foreach (Transform child in footerButtons.tr_holder)
            {
                if (child.gameObject.activeSelf)
                {
                    child.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = _fontSize;
                    if (child.GetChild(0).GetComponent<TextMeshProUGUI>().preferredWidth > width)
                        width = child.GetChild(0).GetComponent<TextMeshProUGUI>().preferredWidth;
                }
            }
            // Padding grows with font size, with a 130 floor; for example, a 100-wide label at
            // size 12 gives 120, raised to 130.
            width += _fontSize + 8;
            if (width < 130)
                width = 130;
            foreach (Transform child in footerButtons.tr_holder)
            {
                if (child.gameObject.activeSelf)
                {
                    child.GetComponent<LayoutElement>().minWidth = width;
                    child.GetComponent<LayoutElement>().preferredWidth = width;
                }
            }
            // Width covers every child except one, which is the template.
            float holderwidth = width * (footerButtons.tr_holder.childCount - 1);
            float snappingWidth = 16, defaultWidth = 12;
            // Mathf.Lerp clamps its t to 0..1, so sizes below 12 give 0 and above 16 give 100;
            // size 15 gives 75.
            float scaleFactor = Mathf.Lerp(0, 100, ((_fontSize - defaultWidth) / (snappingWidth - defaultWidth)));
            // With 4 tabs of width 130 at size 12 the holder sizeDelta.x is 520 - 708 + 0 = -188;
            // the height is fixed at 25.
            footerButtons.tr_holder.GetComponent<RectTransform>().sizeDelta = new Vector2(holderwidth - 708 + scaleFactor, 25);
            Vector2 offMax = new Vector2();
            // Viewport top offset is 0 at size 12 and 25 at size 16.
            offMax.y = 6.25f * _fontSize - 75;
            // Viewport right offset moves from -94 at size 12 to -186 at size 16; size 15 gives
            // -163.
            offMax.x = Mathf.Lerp(-94, -186, ((_fontSize - defaultWidth) / (snappingWidth - defaultWidth)));
            footerButtons.tr_holder.parent.GetComponent<RectTransform>().offsetMax = offMax;
        }

        void ChangeUIHoldersHeight(float _fontSize)
        {
            Vector2 temp = footerButtons.tr_footerBgImage.GetComponent<RectTransform>().sizeDelta;
            // GetLinearValue pairs its first value with font size 12 and its second with 16.
            temp.y = GetLinearValue(25, 50, _fontSize);
            footerButtons.tr_footerBgImage.GetComponent<RectTransform>().sizeDelta = temp;
            // x is zeroed, so header sizeDelta width follows the anchors and only the height
            // changes.
            temp.x = 0;
            tr_uiCanvas.Find("Header/HeaderShadow/HeaderImage").GetComponent<RectTransform>().sizeDelta = temp;
            tr_uiCanvas.Find("Header").GetComponent<RectTransform>().sizeDelta = temp;
            tr_uiCanvas.Find("Header").GetComponent<HorizontalLayoutGroup>().spacing = GetLinearValue(15, 25, _fontSize);
            // The width is taken from holder child 1, the first tab button, and applied with the
            // new height to every child, including the template.
            temp.x = footerButtons.tr_holder.GetChild(1).GetComponent<RectTransform>().sizeDelta.x;
            for (int i = 0; i < footerButtons.tr_holder.childCount; i++)
            {
                footerButtons.tr_holder.GetChild(i).GetComponent<RectTransform>().sizeDelta = temp;
            }
            // This holder size is replaced again by SetTabButtonTextSize at the end of this
            // method.
            footerButtons.tr_holder.GetComponent<RectTransform>().sizeDelta = temp;
            footerButtons.tr_holder.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, temp.y / 2);

            temp = tr_footerPanel.GetComponent<RectTransform>().sizeDelta;
            temp.y = GetLinearValue(30, 50, _fontSize);
            tr_footerPanel.GetComponent<RectTransform>().sizeDelta = temp;
            // Only a raised footer (y above 0) is moved to the size-dependent raised height; a
            // lowered footer keeps its position.
            if (tr_footerPanel.GetComponent<RectTransform>().anchoredPosition.y > 0)
            {
                tr_footerPanel.GetComponent<RectTransform>().GetComponent<RectTransform>().anchoredPosition = new Vector2(400, GetLinearValue(27, 62, _fontSize));
            }
            temp = tr_uiCanvas.Find("Footer/PelmeLixLogo").GetComponent<RectTransform>().sizeDelta;
            temp.x = GetLinearValue(93, 185, _fontSize);
            temp.y = GetLinearValue(25, 50, _fontSize);
            tr_uiCanvas.Find("Footer/PelmeLixLogo").GetComponent<RectTransform>().sizeDelta = temp;

            // The same y value sets the settings panel position and the tips panel top offset,
            // while the tips panel keeps its own x.
            temp.y = GetLinearValue(0, -25, _fontSize);
            tr_uiCanvas.Find("SidePanel/SettingPanel").GetComponent<RectTransform>().anchoredPosition = new Vector2(13, temp.y);
            temp.x = tr_uiCanvas.Find("SidePanel/TipsPanel").GetComponent<RectTransform>().offsetMax.x;
            tr_uiCanvas.Find("SidePanel/TipsPanel").GetComponent<RectTransform>().offsetMax = temp;

            tr_uiCanvas.Find("Header/Heading").GetComponent<TextMeshProUGUI>().fontSize = _fontSize;

            float _scale = GetLinearValue(1.2f, 1.4f, _fontSize);
            tr_uiCanvas.Find("ViewCube").localScale = new Vector3(_scale, _scale, 1);
            tr_uiCanvas.Find("ViewCube").GetComponent<RectTransform>().anchoredPosition = new Vector3(20, GetLinearValue(-40, -60, _fontSize), 1);

            // Runs last so its holder size and viewport offsets are the ones that remain.
            SetTabButtonTextSize(_fontSize);
        }

        void SetTabButtonColor(int _currentIndex)
        {
            // Every child, including the template, is reset to normal colours before the current
            // one is highlighted.
            for (int i = 0; i < footerButtons.tr_holder.childCount; i++)
            {
                //Setting Background Images of Tabs
                footerButtons.tr_holder.GetChild(i).GetComponent<Image>().color = colorGroups.tabColor.buttonsNormal;
                //Setting Font Color
                footerButtons.tr_holder.GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>().color = colorGroups.tabColor.font;
            }

            //Setting Pressed tab font and background color
            if (colorGroups.tabColor.fontPressed.a > 0)
                footerButtons.tr_holder.GetChild(_currentIndex).GetChild(0).GetComponent<TextMeshProUGUI>().color = colorGroups.tabColor.fontPressed;
            // Only the background colour assignment is guarded by a range check.
            if (_currentIndex < footerButtons.tr_holder.childCount)
                footerButtons.tr_holder.GetChild(_currentIndex).GetComponent<Image>().color = colorGroups.tabColor.buttonsPressed;
        }

        protected override void SetColorGroups()
        {
            base.SetColorGroups();
            // Before any switch previousTab is 0, so button 1 is highlighted.
            SetTabButtonColor(previousTab == 0 ? 1 : previousTab);
            for (int i = 0; i < TabList.Count; i++)
            {
                for (int j = 0; j < TabList[i].sliderList.Count; j++)
                {
                    TabList[i].sliderList[j].SetColorGroup(colorGroups);
                }
                for (int j = 0; j < TabList[i].toggleList.Count; j++)
                {
                    TabList[i].toggleList[j].SetColorGroup(colorGroups);
                }
                for (int j = 0; j < TabList[i].toggleGroupList.Count; j++)
                {
                    foreach (KeyValuePair<string, Toggles> kvp in TabList[i].toggleGroupList[j].toggles)
                    {
                        kvp.Value.SetColorGroup(colorGroups);
                    }
                    TabList[i].toggleGroupList[j].SetColorGroup(colorGroups);
                }
            }
            if (seekBar != null) seekBar.SetColorGroup(colorGroups);

            tr_uiCanvas.Find("SidePanel/SettingPanel").GetComponent<Image>().color = colorGroups.popPanelsColor;
            tr_uiCanvas.Find("SidePanel/TipsPanel/Viewport/Content").GetComponent<Image>().color = colorGroups.popPanelsColor;

            // Every text under SidePanel uses the slider font colour.
            TextMeshProUGUI[] tempTexts = tr_uiCanvas.Find("SidePanel").GetComponentsInChildren<TextMeshProUGUI>();
            foreach (TextMeshProUGUI text in tempTexts)
                text.color = colorGroups.sliderColor.font;

            Toggle[] tempToggles = tr_uiCanvas.Find("SidePanel/SettingPanel").GetComponentsInChildren<Toggle>();
            foreach (Toggle toggle in tempToggles)
            {
                toggle.transform.GetChild(0).GetComponent<Image>().color = colorGroups.toggleColor.outerRing;
                toggle.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = colorGroups.toggleColor.innerRing;
            }

            Slider[] tempSliders = tr_uiCanvas.Find("SidePanel/SettingPanel").GetComponentsInChildren<Slider>();
            foreach (Slider _slider in tempSliders)
            {
                _slider.transform.Find("Fill Area/Fill").GetComponent<Image>().color = colorGroups.sliderColor.fill;
                _slider.transform.Find("Handle Slide Area/Handle/Handle").GetComponent<Image>().color = colorGroups.sliderColor.bgRing;
                _slider.transform.Find("Handle Slide Area/Handle/Handle2").GetComponent<Image>().color = colorGroups.sliderColor.innerRing;
                _slider.transform.Find("Handle Slide Area/Handle").GetComponent<Image>().color = colorGroups.sliderColor.outerRing;
                _slider.transform.Find("Background").GetComponent<Image>().color = colorGroups.sliderColor.background;
            }

            //footer panel background color
            tr_uiCanvas.Find("Footer/FooterShadow/FooterImage").GetComponent<Image>().color = colorGroups.tabColor.background;
            //footer settings panel background color
            tr_footerPanel.GetComponent<Image>().color = colorGroups.popPanelsColor;

            //header ui
            Transform headerPanel = tr_uiCanvas.Find("Header");

            //background
            headerPanel.Find("HeaderShadow/HeaderImage").GetComponent<Image>().color = colorGroups.headerColor.background;

            //buttons
            //Tips Button
            headerPanel.Find("Tips").GetComponent<Image>().color = colorGroups.headerColor.buttonsNormal;

            //Reload Button
            headerPanel.Find("Reload").GetComponent<Image>().color = colorGroups.headerColor.buttonsNormal;

            //Show Labels Button
            headerPanel.Find("ShowLabel").GetComponent<Image>().color = UIManager.isLabelsOn ? colorGroups.headerColor.buttonsPressed : colorGroups.headerColor.buttonsNormal;

            //Theme settings Button            
            headerPanel.Find("Settings").GetComponent<Image>().color = !initialThemeSet ? colorGroups.headerColor.buttonsNormal : colorGroups.headerColor.buttonsPressed;//for flip operation of theme

            //Home Button
            headerPanel.Find("Home").GetComponent<Image>().color = colorGroups.headerColor.buttonsNormal;

            //font color of header text
            headerPanel.Find("Heading").GetComponent<TextMeshProUGUI>().color = colorGroups.headerColor.font;

            // Set after the Settings button colour is read, so the first call shows it normal and
            // later calls show it pressed.
            initialThemeSet = true;

            // Colors of ViewCube
            Transform viewCube = tr_uiCanvas.Find("ViewCube");
            //Viewcube background color
            viewCube.GetComponent<Image>().color = colorGroups.viewCubeColor.background;
            // Child 0 of the view cube carries an image glyph, while every other child carries a
            // text label, so they are coloured through different components.
            for (int i = 0; i < viewCube.childCount; i++)
            {
                //Viewcube button's color
                viewCube.GetChild(i).GetComponent<Image>().color = colorGroups.viewCubeColor.buttons;
                if (i == 0)
                {
                    //Font color of button "N"
                    viewCube.GetChild(0).GetChild(0).GetComponent<Image>().color = colorGroups.viewCubeColor.font;
                }
                else
                {
                    //Font color of rest of buttons
                    viewCube.GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>().color = colorGroups.viewCubeColor.font;
                }
            }
        }

        /// <summary>
        /// The third argument receives a font size; values 12 and 16 map to _minValue and _maxValue
        /// through Utilities.GetLinearValue.
        /// </summary>
        float GetLinearValue(float _minValue, float _maxValue, float _percentage)
        {
            float defaultFontSize = 12, snappingFontSize = 16;
            return Utilities.GetLinearValue(defaultFontSize, snappingFontSize, _minValue, _maxValue, _percentage);
        }
        /// <summary>
        /// Holds the footer background, button holder and template button found in SetReferences.
        /// </summary>
        struct FooterButtons
        {
            public Transform tr_footerBgImage, tr_holder, tr_prefab;
        }
    }
}
