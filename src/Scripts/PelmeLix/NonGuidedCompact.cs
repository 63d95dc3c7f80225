/*
 * Builds and drives a compact UI layout: a title bar sized to its localized text, a scrollable row
 * of footer tab buttons each paired with a cloned footer panel, and a side panel holding one tip
 * stack per tab. Tabs must be added with AddTab before Start, because Start sizes everything for
 * font 15, clones one tip panel per existing tab and then opens tab 1. Clicking a button calls
 * SwitchTab with the button's sibling index. SwitchTab recolours the buttons, scrolls the row and
 * runs a coroutine that lowers the previous footer panel or seek bar, raises the new one, then
 * refreshes tips and toast. Tab numbers are 1-based in SwitchTab and previousTab, while CurrentTab
 * is the 0-based index into TabList and the tip lists, and every coroutine runs on
 * MasterScript.instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace PelmeLix
{
    /// <summary>
    /// Non guided compact mode has tabs at the bottom, titlebar at the top and a side panel with tips. ToastMessages are displayed at the bottom above the tabs/holder. The entire left and right side is occupied by the component
    /// </summary>
    public class NonGuidedCompact : CommonUIMode
    {
        /// <summary>
        /// Zero-based index of the open tab into TabList, rectTipsPanelList and rect_lastTipList;
        /// SetTips resets it to 0 and SwitchTabCoroutine sets it to the 1-based tab number minus
        /// one.
        /// </summary>
        private int CurrentTab = 1;
        /// <summary>
        /// Filled by SetReferences; every other method reads these three transforms, so
        /// SetReferences must have run first.
        /// </summary>
        private FooterButtons footerButtons = new FooterButtons();
        /// <summary>
        /// Localization key passed together with the current experiment to LanguageManager.GetWord
        /// for the title text.
        /// </summary>
        private string headerKey = "header";
        private string descriptionTabKey = "descriptionTab";
        /// <summary>
        /// The first two are cleared at the end of every tab switch; isTipsOpen records whether the
        /// current tip panel is in its open pose and decides which way OpenTips slides it.
        /// </summary>
        private bool isUserInteracted, isAudioPlayCompleted, isTipsOpen;
        /// <summary>
        /// Per tab, the tip text rect placed lowest so far; AddTip stacks the next tip directly
        /// under it and then replaces the entry.
        /// </summary>
        private List<RectTransform> rect_lastTipList;
        /// <summary>
        /// Stopped and cleared by OpenTips when set, before the tip panel is moved.
        /// </summary>
        private IEnumerator autoTipsCoroutine;

        /// <summary>
        /// Groups the footer background image, the button holder inside the scroll view and the
        /// template button cloned for each tab.
        /// </summary>
        private struct FooterButtons
        {
            public Transform tr_footerBgImage, tr_holder, tr_prefab;
        }

        public NonGuidedCompact(Transform _uiCanvas)
        {
            // All lookups happen at construction, so the canvas must already contain the Footer
            // and TitleBar objects these paths name.
            SetReferences(_uiCanvas);
        }

        protected override void SetReferences(Transform _uiCanvas)
        {
            // Runs the base setup before the footer lookups and the footer panel placement below,
            // which uses tr_footerPanel.
            base.SetReferences(_uiCanvas);
            footerButtons.tr_footerBgImage = _uiCanvas.Find("Footer/FooterShadow/FooterImage");
            footerButtons.tr_holder = _uiCanvas.Find("Footer/Buttons Scroll View/Viewport/ButtonsHolder");
            // The template button is looked up by name inside the holder, so it is itself a holder
            // child; AddTab clones it and ClearPreviousValues keeps child 0.
            footerButtons.tr_prefab = footerButtons.tr_holder.Find("Button1");
            // Falls back to DataManager's experiment when none is set, so the scene parameters and
            // the title lookup get a name.
            if (string.IsNullOrEmpty(SceneController.currentExperiment))
            {
                SceneController.currentExperiment = DataManager.currentExperiment;
            }
            // Scene parameters are built from the active scene's name only when none exist yet; an
            // existing object is left in place.
            if (SceneController.currentSimulation == null)
                SceneController.currentSimulation = new SceneParameters(SceneManager.GetActiveScene().name, SceneController.currentExperiment);

            // (400, -27) is a lowered footer panel position; SwitchTabCoroutine later slides it
            // down to y -25 and up to a font-dependent height.
            tr_footerPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(400f, -27f);
            // Runs before any AddTab, so buttons left in the holder from earlier are removed
            // before new ones are cloned.
            ClearPreviousValues();
            SetTitleName();
        }

        private void SetTitleName()
        {
            Transform tr_title = tr_uiCanvas.Find("TitleBar/Title");
            if (string.IsNullOrEmpty(SceneController.currentExperiment))
            {
                SceneController.currentExperiment = DataManager.currentExperiment;
            }
            tr_title.GetComponent<TextMeshProUGUI>().text = LanguageManager.GetWord(headerKey, SceneController.currentExperiment);
            Vector2 _tempSize = tr_title.parent.GetComponent<RectTransform>().sizeDelta;
            // Width follows the rendered text plus 70 units of padding, so a title whose preferred
            // width is 200 gets a 270-wide bar.
            _tempSize.x = tr_title.GetComponent<TextMeshProUGUI>().preferredWidth;
            _tempSize.x += 70;
            tr_title.parent.GetComponent<RectTransform>().sizeDelta = _tempSize;
        }

        /// <summary>
        /// Destroy previous tab buttons if any
        /// </summary>
        private void ClearPreviousValues()
        {
            // Starts at 1, so child 0 survives. Object.Destroy is deferred to the end of the
            // frame, so childCount and the indices stay stable while the loop runs.
            for (int i = 1; i < footerButtons.tr_holder.childCount; i++)
            {
                UnityEngine.Object.Destroy(footerButtons.tr_holder.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Adds a tab button and a simulation tab panel for the given tab name.
        /// </summary>
        public override void AddTab(string _name)
        {
            base.AddTab(_name);

            //Adds a new button to the tab holder
            GameObject _temp = GameObject.Instantiate(footerButtons.tr_prefab.gameObject, footerButtons.tr_holder);
            // The button is named after the tab and activated, since the template it is cloned
            // from may be inactive.
            _temp.name = _name;
            _temp.SetActive(true);

            //Creates a new simulation tab
            GameObject _tempSimulationTab = GameObject.Instantiate(tr_footerPanel.GetChild(1).gameObject, tr_footerPanel);

            //Adds listener to the newly created tab
            _temp.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Reads the sibling index at click time, not at creation, so it equals the tab
                // number while child 0 is the template and buttons stay in the order added.
                SwitchTab(_temp.transform.GetSiblingIndex());
            });
            // The number is 1-based like SwitchTab: with an empty TabList the first tab gets 1.
            // SwitchTabCoroutine finds tab n's panel as footer child n + 1, which lines up when
            // the footer panel starts with child 0 and the cloned template at child 1.
            Tab tempTab = new Tab(_temp.transform, _name, _tempSimulationTab.transform, TabList.Count + 1);
            TabList.Add(tempTab);
        }

        public void SetUiTheme(ColorGroups _colorGroup)
        {
            // Assigned before applying, since SetColorGroups reads colorGroups.
            colorGroups = _colorGroup;
            SetColorGroups();
        }

        /// <summary>
        /// Adjust the height of the tab and toast placeholders to text size, sets tip buttons and clicks first tab
        /// </summary>
        public void Start()
        {
            // Must follow every AddTab: SetTips clones one tip panel per tab, and SwitchTab(1)
            // then reaches those lists through ChooseTip.
            SetDescriptionContentSize();
            // The footer label object is shown only when UIManager reports labels.
            if (UIManager.IsLabelsEmpty())
            {
                tr_uiCanvas.Find("Footer/Lable").gameObject.SetActive(false);
            }
            else
            {
                tr_uiCanvas.Find("Footer/Lable").gameObject.SetActive(true);
            }
            // Font 15 sizes the tab controls, footer, logo and tab buttons; ChangeUIHoldersHeight
            // reads holder child 1, so at least one tab must exist by now.
            ChangeFontSize(15);
            SetTips();
            SwitchTab(1);
        }
        #region Tip Methods

        private void SetTips()
        {
            CurrentTab = 0;
            // The side panel's Tip object serves as a template; each tab gets its own clone under
            // the same parent.
            RectTransform rect_sampleTip = tr_uiCanvas.Find("SidePanel/Tip").GetComponent<RectTransform>();
            rectTipsPanelList = new List<RectTransform>();
            rect_lastTipList = new List<RectTransform>();
            //Sets position of the tip for every tab
            for (int i = 0; i < TabList.Count; i++)
            {
                RectTransform rect_tip = GameObject.Instantiate(rect_sampleTip);
                rect_tip.parent = rect_sampleTip.parent;
                // Every clone gets the same position, scale and a pivot of (-1, 1), the pose
                // ChooseTip and HideTips also return to; ChooseTip later shows only the current
                // tab's clone.
                rect_tip.anchoredPosition = new Vector3(737, -38.2438f, 0);
                rect_tip.localScale = new Vector3(1.15f, 1.15f, 1);
                rect_tip.pivot = new Vector2(-1, 1);
                rectTipsPanelList.Add(rect_tip);
                // The clone's Text child starts as the tab's last tip; AddTip reuses it for the
                // first tip and stacks later ones under it.
                rect_lastTipList.Add(rect_tip.transform.Find("Text").GetComponent<RectTransform>());
            }
            isTipsOpen = false;
        }

        private void ChooseTip()
        {
            // All tip panels go back to the (-1, 1) pivot and are hidden, then only the current
            // tab's panel is shown.
            for (int i = 0; i < TabList.Count; i++)
            {
                rectTipsPanelList[i].pivot = new Vector2(-1, 1);
                rectTipsPanelList[i].gameObject.SetActive(false);
            }
            rectTipsPanelList[CurrentTab].gameObject.SetActive(true);
            // isTipsOpen is forced false so OpenTips takes its opening branch here, whatever state
            // the previous tab left.
            if (TabList[CurrentTab].tipList.Count > 0)
            {
                isTipsOpen = false;
                OpenTips();
            }
            else
            {
                HideTips();
            }
        }

        #region SetTips
        public void OpenTips()
        {
            if (autoTipsCoroutine != null)
            {
                MasterScript.instance.StopCoroutine(autoTipsCoroutine);
                autoTipsCoroutine = null;
            }

            // Toggles the pose: from closed it starts LerpPivot toward (4.5, 1) over 0.25 s, from
            // open toward (0, 1) over 0.2 s. The toggle's closed pose has pivot x 0, unlike the -1
            // set by SetTips, ChooseTip and HideTips.
            if (!isTipsOpen)
            {
                MasterScript.instance.StartCoroutine(LerpPivot(rectTipsPanelList[CurrentTab], new Vector2(4.5f, 1), 0.25f, Ease.In));
                isTipsOpen = true;
            }
            else
            {
                MasterScript.instance.StartCoroutine(LerpPivot(rectTipsPanelList[CurrentTab], new Vector2(0, 1), 0.2f, Ease.In));
                isTipsOpen = false;
            }
        }

        private void HideTips()
        {
            // Snaps to the hidden pivot with no animation and marks the panel closed.
            isTipsOpen = false;
            rectTipsPanelList[CurrentTab].pivot = new Vector2(-1, 1);
        }

        public void ShowTip(int _index)
        {
            // A tip index already shown on this tab is ignored, so each index appears at most once
            // per tab.
            foreach (int Index in TabList[CurrentTab].tipList)
            {
                if (Index == _index)
                {
                    return;
                }
            }

            // Added to the list before AddTip, which tells the first tip from later ones by the
            // list count being 1.
            TabList[CurrentTab].tipList.Add(_index);
            AddTip(_index);
            // Only the first tip opens the panel; later tips slide into the already open panel.
            if (TabList[CurrentTab].tipList.Count == 1)
            {
                isTipsOpen = false;
                OpenTips();
            }
        }

        private void AddTip(int _index)
        {
            // First tip on the tab: the panel's own Text element is reused instead of cloned.
            if (TabList[CurrentTab].tipList.Count == 1)
            {
                RectTransform rect_tip = rectTipsPanelList[CurrentTab].Find("Text").GetComponent<RectTransform>();
                // The key is the tab's tipKey followed by the index as text, so index 3 with
                // tipKey K gives K3.
                rect_tip.GetComponent<LocalizedText>().key = TabList[CurrentTab].tipKey + _index;
                Vector2 _tempSize = rect_tip.sizeDelta;
                _tempSize.y = rect_tip.GetComponent<TextMeshProUGUI>().preferredHeight;
                rect_tip.sizeDelta = _tempSize;

                RectTransform rect_BasePanel = rectTipsPanelList[CurrentTab].Find("BasePanel").GetComponent<RectTransform>();

                // Example: a tip at y -10 with height 20 gives bottom 30, raised to the 38.75
                // minimum; height 40 gives 50, plus 5 padding, so 55.
                float bottom = Mathf.Abs(rect_tip.anchoredPosition.y) + (rect_tip.sizeDelta.y);
                if (bottom <= 38.75f)
                {
                    bottom = 38.75f;
                }
                else
                {
                    bottom += 5.0f;
                }

                // The base panel keeps a fixed width of 246 and grows only in height.
                rect_BasePanel.sizeDelta = new Vector2(246.0f, bottom);
                rect_lastTipList[CurrentTab] = rect_tip;
            }
            else
            {
                // Later tips clone the last tip, copying its components and size before the key
                // and height are reset.
                RectTransform rect_instance = UnityEngine.Object.Instantiate(rect_lastTipList[CurrentTab]);
                rect_instance.transform.parent = rectTipsPanelList[CurrentTab];
                rect_instance.localScale = new Vector3(1, 1, 1);

                rect_instance.GetComponent<LocalizedText>().key = TabList[CurrentTab].tipKey + _index;
                Vector2 _tempSize = rect_instance.sizeDelta;
                _tempSize.y = rect_instance.GetComponent<TextMeshProUGUI>().preferredHeight;
                rect_instance.sizeDelta = _tempSize;

                // Placed at x 350 directly under the previous tip: its y is the previous y minus
                // the previous height, so a tip at -10 with height 20 puts the next at -30.
                rect_instance.anchoredPosition = new Vector3(350, rect_lastTipList[CurrentTab].anchoredPosition.y - rect_lastTipList[CurrentTab].sizeDelta.y, 0);
                // Updated before the coroutine starts, so the coroutine reads this entry as the
                // new tip itself.
                rect_lastTipList[CurrentTab] = rect_instance;

                MasterScript.instance.StartCoroutine(AddTipCoroutine(rect_instance));

            }
        }

        /// <summary>
        /// Slides a newly stacked tip from x 350 to x 62 in about half a second (t advances at
        /// twice deltaTime) with an ease of 1 - cos(t·π/2). When the new tip reaches below the base
        /// panel, a message panel slides in beside it to cover the gap; afterwards the base panel
        /// is grown and the message panel is moved back.
        /// </summary>
        IEnumerator AddTipCoroutine(RectTransform _message)
        {
            Vector3 _startPosition = _message.anchoredPosition;
            Vector3 _finalPosition = _message.anchoredPosition;

            RectTransform _messagePanel = rectTipsPanelList[CurrentTab].Find("MessagePanel").GetComponent<RectTransform>();
            RectTransform _basePanel = rectTipsPanelList[CurrentTab].Find("BasePanel").GetComponent<RectTransform>();

            _finalPosition.x = 62;

            Vector3 _startPositionPanel = new Vector3(0, 0, 0);
            Vector3 _finalPositionPanel = new Vector3(0, 0, 0);

            // rect_lastTipList already holds _message here, so bottom is the new tip's lower edge.
            float bottom = rect_lastTipList[CurrentTab].anchoredPosition.y - rect_lastTipList[CurrentTab].sizeDelta.y;
            float Basebottom = _basePanel.anchoredPosition.y - _basePanel.sizeDelta.y;
            float _finalBaseHeight = Mathf.Abs(_message.anchoredPosition.y) + (_message.sizeDelta.y) + 5.0f;
            bool isMessagePanelNeeded = false;

            // Larger y is higher, so this holds when the base panel ends above the new tip's
            // bottom. Example: base at y 0 with height 38.75 ends at -38.75; a tip at -30 with
            // height 20 ends at -50, so the message panel is needed, sized 30 + 20 + 5 - 38.75 =
            // 16.25 high.
            if (Basebottom > bottom)
            {
                isMessagePanelNeeded = true;
                // Starts 88 units right of the tip's start x, at the base panel's bottom edge, and
                // moves to x 150.
                _startPositionPanel = new Vector3(_startPosition.x + 88, Basebottom, 0);
                _finalPositionPanel = _startPositionPanel;
                _finalPositionPanel.x = 150;
                _messagePanel.sizeDelta = new Vector2(246.0f, _finalBaseHeight - _basePanel.sizeDelta.y);
            }

            float _t = 0;
            while (_t < 1)
            {
                _message.anchoredPosition = Vector3.Lerp(_startPosition, _finalPosition, 1 - Mathf.Cos(_t * Mathf.PI * 0.5f));
                if (isMessagePanelNeeded)
                {
                    _messagePanel.anchoredPosition = Vector3.Lerp(_startPositionPanel, _finalPositionPanel, 1 - Mathf.Cos(_t * Mathf.PI * 0.5f));
                }
                _t += Time.deltaTime * 2;
                yield return null;
            }
            // Final values are set after the loop because the last frame's t can stop short of 1.
            _message.anchoredPosition = _finalPosition;
            if (isMessagePanelNeeded)
            {
                // The message panel returns to its start position once the grown base panel covers
                // the full height.
                _messagePanel.anchoredPosition = _startPositionPanel;
                _basePanel.sizeDelta = new Vector2(246, _finalBaseHeight);
            }
        }
        #endregion
        #endregion
        #region CommonTabFunctionality
        /// <summary>
        /// Slides panel rect up or down depending on its initial position, changes Text, ToastMessage and Tips if it is not the current tab
        /// </summary>
        public void SwitchTab(int _currentIndex)
        {
            // Clicking the open tab does nothing; previousTab only changes inside
            // SwitchTabCoroutine, after any closing wait.
            if (previousTab == _currentIndex)
            {
                return;
            }
            // Button colours and the scroll position change at once; the footer animation follows
            // in the coroutine.
            SetTabButtonColor(_currentIndex);

            // A switch still in progress is stopped before the new one starts; coroutines it
            // already launched through MasterScript keep running.
            if (switchTabCoroutine != null)
            {
                MasterScript.instance.StopCoroutine(switchTabCoroutine);
            }
            MoveTab(_currentIndex);
            switchTabCoroutine = SwitchTabCoroutine(_currentIndex);
            MasterScript.instance.StartCoroutine(switchTabCoroutine);
        }

        private IEnumerator SwitchTabCoroutine(int _currentTab)
        {
            // Converts the 1-based tab number to the 0-based index used by TabList and the tip
            // lists.
            CurrentTab = _currentTab - 1;
            // The previous tab's panel is footer child previousTab + 1. If it is visible, the
            // footer panel slides down to y -25 over 0.3 s, and after 0.5 s every footer child
            // from index 1 on is hidden, leaving child 0.
            if (tr_footerPanel.GetChild(previousTab + 1).gameObject.activeSelf)
            {
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400f, -25f), 0.3f, Ease.Out));
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                yield return new WaitForSeconds(0.5f);
                for (int i = 1; i < tr_footerPanel.childCount; i++)
                {
                    tr_footerPanel.GetChild(i).gameObject.SetActive(false);
                }
            }
            else if (tr_seekBar.gameObject.activeSelf)
            {
                // The same closing slide and wait run when the seek bar was showing instead of a
                // panel.
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400f, -25f), 0.3f, Ease.Out));
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                yield return new WaitForSeconds(0.5f);
                tr_seekBar.gameObject.SetActive(false);
            }
            else if (rectDescription.gameObject.activeSelf)
            {
                // A visible description is hidden with no slide and no wait.
                HideDescription();
            }

            // Raised y from the panel height: 30 gives 27 and 50 gives 62, the end values
            // ChangeUIHoldersHeight passes for a raised panel; 45 gives 53.25.
            float _targetY = tr_footerPanel.GetComponent<RectTransform>().sizeDelta.y;
            _targetY = (_targetY * 1.75f) - 25.5f;

            // The old number is kept for SceneChangeTrigger before previousTab moves on.
            int _previousTab = previousTab;
            previousTab = _currentTab;

            // A tab counts as having a panel when that panel's first or second child is active;
            // all three branches swap world-space tabs and fire the scene trigger in the same
            // order.
            if (tr_footerPanel.GetChild(_currentTab + 1).GetChild(0).gameObject.activeSelf || tr_footerPanel.GetChild(_currentTab + 1).GetChild(1).gameObject.activeSelf)
            {
                DisableWorldSpaceTab();
                SceneChangeTrigger(_previousTab, _currentTab);
                EnableWorldSpaceTab(_currentTab);
                tr_footerPanel.GetChild(_currentTab + 1).gameObject.SetActive(true);
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400f, _targetY), 0.3f, Ease.In));
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                yield return new WaitForSeconds(0.4f);
            }
            else if (_currentTab != 0 && TabList[_currentTab - 1].key == explanationTabKey)
            {
                // Reached for the tab whose key is explanationTabKey; the _currentTab != 0 check
                // keeps TabList[_currentTab - 1] in range. The seek bar, reset to 0, is raised in
                // place of a panel.
                DisableWorldSpaceTab();
                SceneChangeTrigger(_previousTab, _currentTab);
                EnableWorldSpaceTab(_currentTab);

                seekBar.value = 0;
                tr_seekBar.gameObject.SetActive(true);
                MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel, new Vector2(400f, _targetY), 0.3f, Ease.In));
                MasterScript.instance.StartCoroutine(ExecuteFunction(AdjustSettingPanelHeight, 0.4f));
                yield return new WaitForSeconds(0.4f);
            }
            else
            {
                // Tabs with neither panel content nor the explanation key leave the footer panel
                // down.
                DisableWorldSpaceTab();
                SceneChangeTrigger(_previousTab, _currentTab);
                EnableWorldSpaceTab(_currentTab);
            }

            // Tips and toast refresh after the footer animation, using the index set at the top.
            ChooseTip();
            SetDefaultToast(_currentTab - 1);
            isUserInteracted = false;
            isAudioPlayCompleted = false;
        }
        #endregion
        #region UIManagement
        /// <summary>
        /// Moves Tab when overflowing from the screen.
        /// </summary>
        private void MoveTab(int _currentIndex)
        {
            // A holder narrower than 700 units is not scrolled.
            if (footerButtons.tr_holder.GetComponent<RectTransform>().rect.width < 700)
            {
                return;
            }
            // One scrollbar step per gap between tabs: childCount includes the template, so with 6
            // tabs childCount is 7 and size is 1/5 = 0.2.
            float size = 1 / Mathf.Floor(footerButtons.tr_holder.childCount - 2);
            // Tabs past the middle scroll toward the end. With 6 tabs, tab 5 gives 4 > 3, and
            // since 5 equals childCount - 2 its target is 1 - 0.1 = 0.9 instead of 0.2 × 5 = 1.0.
            if ((_currentIndex - 1) > TabList.Count / 2)
            {
                float endstepSize = (size * _currentIndex);
                if (_currentIndex == footerButtons.tr_holder.childCount - 2)
                {
                    endstepSize = 1f - (size / 2f);
                }

                MasterScript.instance.StartCoroutine(TabsScrollCoroutine(endstepSize, 0.3f));
            }
            else
            {
                // Earlier tabs scroll toward the start: with size 0.2, tab 3 gives 0.2 × 1 × 1.2 =
                // 0.24, and tab 2 gives size / 2 = 0.1 instead of 0.
                float endstepSize = (size * (_currentIndex - 2)) * 1.2f;
                if ((_currentIndex - 2) == 0)
                {
                    endstepSize = (size / 2f);
                }

                MasterScript.instance.StartCoroutine(TabsScrollCoroutine(endstepSize, 0.3f));
            }
        }

        private IEnumerator TabsScrollCoroutine(float _target, float _time)
        {
            // The ScrollRect sits two levels above the holder: holder, viewport, scroll view.
            float _startScrollValue = footerButtons.tr_holder.parent.parent.GetComponent<ScrollRect>().horizontalScrollbar.value;

            float _t = 0;
            // Interpolates linearly over _time seconds from wherever the scrollbar is now, then
            // snaps to the target.
            while (_t < 1)
            {
                footerButtons.tr_holder.parent.parent.GetComponent<ScrollRect>().horizontalScrollbar.value = Mathf.Lerp(_startScrollValue, _target, _t);
                _t += Time.deltaTime / _time;
                yield return null;
            }
            footerButtons.tr_holder.parent.parent.GetComponent<ScrollRect>().horizontalScrollbar.value = _target;
        }

        private void AdjustSettingPanelHeight()
        {

        }

        public override void ChangeFontSize(float _fontSize)
        {
            // After the base sizes, every slider, toggle, toggle group with its toggles and the
            // seek bar get the new size, on all tabs and not only the open one.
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
                    foreach (var toggle in TabList[i].toggleGroupList[j].toggles)
                    {
                        toggle.Value.SetTextSize(_fontSize);
                    }
                    TabList[i].toggleGroupList[j].SetTextSize(_fontSize);
                }
            }

            if (seekBar != null)
            {
                seekBar.SetTextSize(_fontSize);
            }
            // Footer, logo and tab button sizes follow the font after the controls.
            ChangeUIHoldersHeight(_fontSize);
            AdjustSettingPanelHeight();
        }

        private void SetTabButtonTextSize(float _fontSize)
        {
            // Two passes: find the widest label at the new size among active buttons, then give
            // every active button that width.
            float width = 0;
            foreach (Transform tab in footerButtons.tr_holder)
            {
                if (tab.gameObject.activeSelf)
                {
                    tab.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = _fontSize;

                    if (tab.GetChild(0).GetComponent<TextMeshProUGUI>().preferredWidth > width)
                    {
                        width = tab.GetChild(0).GetComponent<TextMeshProUGUI>().preferredWidth;
                    }
                }
            }

            // Padding adds the font size plus 8, with 130 as a floor: a widest label of 100 at
            // font 15 gives 123, raised to 130.
            width = width + _fontSize + 8;

            if (width < 130.0f)
            {
                width = 130.0f;
            }

            foreach (Transform tab in footerButtons.tr_holder)
            {
                if (tab.gameObject.activeSelf)
                {
                    tab.GetComponent<LayoutElement>().minWidth = width;
                    tab.GetComponent<LayoutElement>().preferredWidth = width;
                }
            }

            // Counts every holder child but one, active or not.
            float _holderWidth = width * (footerButtons.tr_holder.childCount - 1);

            float maxFont = 16.0f;
            float minFont = 12.0f;

            float WidthChange = 0;

            // Mathf.Lerp clamps its fraction, so fonts 12 to 16 map to 0 to 100 and values outside
            // stay at the ends. Example: font 15 gives 75; with 130-wide buttons and childCount 6
            // the holder is 650 - 708 + 75 = 17 wide.
            WidthChange = Mathf.Lerp(0, +100, (_fontSize - minFont) / (maxFont - minFont));

            footerButtons.tr_holder.GetComponent<RectTransform>().sizeDelta = new Vector2((_holderWidth - 708) + WidthChange, 25);

            // The viewport's top-right offset: y is 6.25 × font - 75 (0 at 12, 25 at 16, 18.75 at
            // 15) and x runs from -94 to -186 (-163 at 15).
            Vector2 _tempVector = new Vector2(0, (6.25f * _fontSize) - 75);
            _tempVector.x = Mathf.Lerp(-94f, -186, (_fontSize - minFont) / (maxFont - minFont));

            footerButtons.tr_holder.parent.GetComponent<RectTransform>().offsetMax = _tempVector;
        }

        private void ChangeUIHoldersHeight(float _fontSize)
        {
            Vector2 _tempHeight = footerButtons.tr_footerBgImage.GetComponent<RectTransform>().sizeDelta;
            // Heights pass the font range 12 to 16 and the given end values to
            // Utilities.GetLinearValue through the helper below.
            _tempHeight.y = GetLinearValue(25f, 50f, _fontSize);
            footerButtons.tr_footerBgImage.GetComponent<RectTransform>().sizeDelta = _tempHeight;

            // Every holder child takes child 1's width and the new height, so child 1 must exist,
            // which needs at least one added tab.
            _tempHeight.x = footerButtons.tr_holder.GetChild(1).GetComponent<RectTransform>().sizeDelta.x;
            for (int i = 0; i < footerButtons.tr_holder.childCount; i++)
            {
                footerButtons.tr_holder.GetChild(i).GetComponent<RectTransform>().sizeDelta = _tempHeight;
            }
            footerButtons.tr_holder.GetComponent<RectTransform>().sizeDelta = _tempHeight;
            // The holder is raised by half its height; its size is set again by
            // SetTabButtonTextSize at the end of this method, and that later value remains.
            footerButtons.tr_holder.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, _tempHeight.y / 2f);
            _tempHeight = tr_footerPanel.GetComponent<RectTransform>().sizeDelta;
            _tempHeight.y = GetLinearValue(30f, 50f, _fontSize);

            tr_footerPanel.GetComponent<RectTransform>().sizeDelta = _tempHeight;
            // Only a raised footer panel (y above 0) is moved, to the same end values
            // SwitchTabCoroutine's raise formula gives; a lowered one stays where it is.
            if (tr_footerPanel.GetComponent<RectTransform>().anchoredPosition.y > 0)
            {
                tr_footerPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(400f, GetLinearValue(27f, 62f, _fontSize));
            }

            _tempHeight = tr_uiCanvas.Find("Footer/PelmeLixLogo").GetComponent<RectTransform>().sizeDelta;
            _tempHeight.x = GetLinearValue(93f, 185f, _fontSize);
            _tempHeight.y = GetLinearValue(25f, 50f, _fontSize);
            tr_uiCanvas.Find("Footer/PelmeLixLogo").GetComponent<RectTransform>().sizeDelta = _tempHeight;
            _tempHeight.y = GetLinearValue(0f, -25f, _fontSize);
            SetTabButtonTextSize(_fontSize);
        }

        private void SetTabButtonColor(int _currentIndex)
        {
            // All buttons, the template included, get the normal colours before the selected one
            // is marked.
            for (int i = 0; i < footerButtons.tr_holder.childCount; i++)
            {
                footerButtons.tr_holder.GetChild(i).GetComponent<Image>().color = colorGroups.tabColor.buttonsNormal;
                footerButtons.tr_holder.GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>().color = colorGroups.tabColor.font;
            }

            // A fully transparent pressed font colour leaves the label in the normal font colour.
            if (colorGroups.tabColor.fontPressed.a > 0)
            {
                footerButtons.tr_holder.GetChild(_currentIndex).GetChild(0).GetComponent<TextMeshProUGUI>().color = colorGroups.tabColor.fontPressed;
            }
            // The pressed background is applied only when the index is inside the holder.
            if (_currentIndex < footerButtons.tr_holder.childCount)
            {
                footerButtons.tr_holder.GetChild(_currentIndex).GetComponent<Image>().color = colorGroups.tabColor.buttonsPressed;
            }
        }

        /// <summary>
        /// Applies the color group to the tab buttons, the tab controls, the seek bar and the footer panels
        /// </summary>
        protected override void SetColorGroups()
        {
            base.SetColorGroups();
            // A previousTab of 0 means no tab has been opened yet, so button 1 is highlighted.
            SetTabButtonColor(previousTab == 0 ? 1 : previousTab);

            // Colours go to the controls on every tab, not only the open one.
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
                    foreach (var toggle in TabList[i].toggleGroupList[j].toggles)
                    {
                        toggle.Value.SetColorGroup(colorGroups);
                    }
                    TabList[i].toggleGroupList[j].SetColorGroup(colorGroups);
                }
            }

            if (seekBar != null)
            {
                seekBar.SetColorGroup(colorGroups);
            }

            tr_uiCanvas.Find("Footer/FooterShadow/FooterImage").GetComponent<Image>().color = colorGroups.tabColor.background;
            tr_footerPanel.GetComponent<Image>().color = colorGroups.popPanelsColor;
            initialThemeSet = true;
        }
        #endregion
        #region Utilities
        /// <summary>
        /// Callers pass a font size as _percentage; the font range 12 to 16 and the two end values
        /// are handed to Utilities.GetLinearValue.
        /// </summary>
        private float GetLinearValue(float _minValue, float _maxValue, float _percentage)
        {
            float minFont = 12.0f;
            float maxFont = 16.0f;

            return Utilities.GetLinearValue(minFont, maxFont, _minValue, _maxValue, _percentage);
        }
        #endregion
    }
}
