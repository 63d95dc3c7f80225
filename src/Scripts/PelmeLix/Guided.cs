/*
 * Runs a step-by-step guided simulation screen that walks the user through its tabs in order. The
 * constructor finds the UI elements, clears old button listeners and cloned footer tabs, then
 * wires the buttons again. AddTab clones the footer template once per tab. Start plays the intro,
 * which hands over to SwitchTabCoroutine, and each Proceed click moves on one tab. previousTab
 * holds the 1-based tab now shown. Once the last tab is passed, the final screen offers redo,
 * home, next and read-more. All animations run as coroutines on MasterScript.instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

namespace PelmeLix{
	public class Guided : CommonUIMode {
		/// <summary>
		/// proceedButtonOut and studentTipsOut record which way the last slide moved, so the show
		/// and toggle methods only animate when the state actually changes.
		/// </summary>
		private bool proceedButtonOut,studentTipsOut,isUserInteracted,isAudioPlayCompleted;

		private Transform tr_finalScreen;

		private RectTransform rectProceedButton;
		private CanvasGroup introCanvasGroup;
		/// <summary>
		/// Handles to running coroutines are kept so a new slide or a pending auto-toggle can be
		/// stopped before another one starts.
		/// </summary>
		private IEnumerator proceedButtonCoroutine,autoTipsCoroutine;
		public Guided(Transform _uicanvas){
			SetReferences(_uicanvas);
		}

		/// <summary>
		/// tr_finalScreen must be assigned before ResetPreviousValues, which looks up the
		/// final-screen buttons through it. Removing the listeners first means a repeated setup
		/// never adds a second handler to the same click.
		/// </summary>
		protected override void SetReferences(Transform _uiCanvas){
			base.SetReferences(_uiCanvas);
			rectProceedButton = tr_uiCanvas.Find("Procced").GetComponent<RectTransform>();
			introCanvasGroup = tr_uiCanvas.Find("IntroScreen").GetComponent<CanvasGroup>();
			rectTipsPanel = tr_uiCanvas.Find("SidePanel/TipPanel").GetComponent<RectTransform>();
			tr_finalScreen = tr_uiCanvas.Find("FinalScreen");
			ResetPreviousValues();
			rectProceedButton.GetComponent<Button>().onClick.AddListener(()=>{OnProceedClicked();});
			tr_finalScreen.gameObject.SetActive(false);
			tr_finalScreen.Find("Redo").GetComponent<Button>().onClick.AddListener(()=>{OnRedoClicked();});
			tr_finalScreen.Find("Home").GetComponent<Button>().onClick.AddListener(()=>{OnHomeClicked();});
			tr_finalScreen.Find("Next").GetComponent<Button>().onClick.AddListener(()=>{OnNextClicked();});
			tr_finalScreen.Find("ReadMore").GetComponent<Button>().onClick.AddListener(()=>{OnReadMore();});
			// The footer rests at y -45, its lowered position. SwitchTabCoroutine raises it to y
			// 12 to show a page.
			tr_footerPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(400,-45);
		}

		/// <summary>
		/// _tabIndex is 1-based and reads TabList[_tabIndex-1]. The title bar is resized to the
		/// text's preferred width plus 70, so a 200-wide title gives a 270-wide bar.
		/// </summary>
		private void SetTitleName(int _tabIndex = 0){
			if(_tabIndex <= TabList.Count){				
				Transform finalSimulationName =  tr_uiCanvas.Find("TitleBar/Title");
				finalSimulationName.GetComponent<LocalizedText>().key = TabList[_tabIndex-1].key;

				Vector2 textSizeDelta = finalSimulationName.parent.GetComponent<RectTransform>().sizeDelta;
				textSizeDelta.x = finalSimulationName.GetComponent<TMPro.TextMeshProUGUI>().preferredWidth;
				textSizeDelta.x += 70;
				finalSimulationName.parent.GetComponent<RectTransform>().sizeDelta = textSizeDelta;
			}
		}
		public override void AddTab(string _name){
			base.AddTab(_name);
			// Footer child 1 is the tab template that gets cloned. Tab N ends up as footer child
			// N+1, matching the 1-based index passed to Tab.
			GameObject newTab = GameObject.Instantiate(tr_footerPanel.GetChild(1).gameObject,tr_footerPanel);
			Tab tab = new Tab(_name,newTab.transform,TabList.Count+1);
			TabList.Add(tab);
		}
		/// <summary>
		/// Clears the listeners and the cloned tabs that earlier setups left behind.
		/// </summary>
		public void ResetPreviousValues(){
			rectProceedButton.GetComponent<Button>().onClick.RemoveAllListeners();
			tr_finalScreen.Find("Redo").GetComponent<Button>().onClick.RemoveAllListeners();
			tr_finalScreen.Find("Home").GetComponent<Button>().onClick.RemoveAllListeners();
			tr_finalScreen.Find("Next").GetComponent<Button>().onClick.RemoveAllListeners();
			tr_finalScreen.Find("ReadMore").GetComponent<Button>().onClick.RemoveAllListeners();
			// Starts at 2 so the first child and the template survive. Unity defers Destroy to the
			// end of the frame, so childCount does not shrink while this loop runs.
			for(int i=2;i<tr_footerPanel.childCount;i++){
				GameObject.Destroy(tr_footerPanel.GetChild(i).gameObject);
			}
			// A pivot x of 1 means the button is out. Setting the flag lets the following hide
			// call actually slide it back in.
			if(rectProceedButton.pivot.x == 1){
				proceedButtonOut = true;
			}
			ShowProceedButton(false);
		}
		public void Start(){
			StartSimulation();
		}
		/// <summary>
		/// The intro only plays when no tab has been shown yet.
		/// </summary>
		private void StartSimulation(){
			if(previousTab==0){
				MasterScript.instance.StartCoroutine(IntroScreen());
			}
		}
		private IEnumerator IntroScreen(){
			introCanvasGroup.transform.GetChild(0).GetComponent<LocalizedText>().key = "intro";
			LocalizedText _introText = introCanvasGroup.transform.GetChild(0).GetComponent<LocalizedText>();
			// Waits for the localized intro text to finish fading before the title is set and the
			// intro fades out.
			yield return new WaitWhile(()=>_introText.isCrossFading);
			SetTitleName(1);
			yield return new WaitForSeconds(1);
			MasterScript.instance.StartCoroutine(ChangeTransparency(introCanvasGroup,0,0.5f));
			MasterScript.instance.StartCoroutine(SwitchTabCoroutine(previousTab+1));
			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Pivot x of 1 slides the button out and 0.18 slides it in. Stopping the previous
		/// coroutine keeps two pivot slides from fighting over the same RectTransform.
		/// </summary>
		public void ShowProceedButton(bool _show = true){
			if(_show && !proceedButtonOut){
				if(proceedButtonCoroutine != null){
					MasterScript.instance.StopCoroutine(proceedButtonCoroutine);
				}
				proceedButtonCoroutine = LerpPivot(rectProceedButton,new Vector2(1,0),0.15f,Ease.In);
				MasterScript.instance.StartCoroutine(proceedButtonCoroutine);
				proceedButtonOut = true;
			}else if(!_show && proceedButtonOut){
				if(proceedButtonCoroutine != null){
					MasterScript.instance.StopCoroutine(proceedButtonCoroutine);
				}
				proceedButtonCoroutine = LerpPivot(rectProceedButton,new Vector2(0.18f,0),0.15f,Ease.In);
				MasterScript.instance.StartCoroutine(proceedButtonCoroutine);
				proceedButtonOut = false;
			}
		}
		/// <summary>
		/// Any pending automatic toggle from SetTip is cancelled, so a manual toggle is not undone
		/// a moment later.
		/// </summary>
		public void ShowTips(){
			if(autoTipsCoroutine!=null){
				MasterScript.instance.StopCoroutine(autoTipsCoroutine);
				autoTipsCoroutine = null;
			}
			if(!studentTipsOut){
				MasterScript.instance.StartCoroutine(LerpPivot(rectTipsPanel,new Vector2(1,1),0.25f,Ease.In));
				studentTipsOut = true;
			}else{
				MasterScript.instance.StartCoroutine(LerpPivot(rectTipsPanel,new Vector2(0.18f,1),0.2f,Ease.In));
				studentTipsOut = false;
			}
		}

		/// <summary>
		/// _tabIndex is 0-based here. Resetting studentTipsOut means the toggle scheduled below
		/// slides the panel out to pivot (1,1).
		/// </summary>
		private void SetTip(int _tabIndex){			
			studentTipsOut = false;
			rectTipsPanel.Find("Text").GetComponent<LocalizedText>().key = TabList[_tabIndex].tipKey;
			// The panel is only resized and scheduled when the displayed text differs from the raw
			// key. Its height becomes the text's preferred height plus 10.
			if(rectTipsPanel.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text!=TabList[_tabIndex].tipKey){
				Vector2 textPanelSize = rectTipsPanel.Find("Text").GetComponent<RectTransform>().sizeDelta;
				textPanelSize.y = rectTipsPanel.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().preferredHeight;
				rectTipsPanel.Find("Text").GetComponent<RectTransform>().sizeDelta = textPanelSize;

				textPanelSize.x = rectTipsPanel.sizeDelta.x;
				textPanelSize.y += 10;
				rectTipsPanel.sizeDelta = textPanelSize;
				MasterScript.instance.StartCoroutine(LerpPivot(rectTipsPanel,new Vector2(0.18f,1),0.1f,Ease.In));
				// After 3 seconds ShowTips runs and pops the tip out automatically.
				autoTipsCoroutine = ExecuteAfterDelay(ShowTips, 3);
				MasterScript.instance.StartCoroutine(autoTipsCoroutine);
			}
		}
		private void OnProceedClicked(){
			ShowProceedButton(false);
			SetTitleName(previousTab+1);
			MasterScript.instance.StartCoroutine(SwitchTabCoroutine(previousTab+1));
		}
		/// <summary>
		/// Lowers the footer, tears down the previous page, swaps the world-space tab, then raises
		/// the new page. For example, going from 0 to 1 checks footer child 1, shows footer child 2
		/// if it has active content, and sets the tip from TabList[0].
		/// </summary>
		private IEnumerator SwitchTabCoroutine(int _currentTab){
			isUserInteracted = false;
			isAudioPlayCompleted = false;
			//Ready screen to Description
			if(tr_footerPanel.GetChild(previousTab+1).gameObject.activeSelf){
				MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel,new Vector2(400,-45),0.3f,Ease.Out));
				yield return new WaitForSeconds(0.5f);
				for(int i=1;i<tr_footerPanel.childCount;i++){
					tr_footerPanel.GetChild(i).gameObject.SetActive(false);
				}
			}
			//Explanation to Description
			else if(tr_seekBar.gameObject.activeSelf){
				MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel,new Vector2(400,-45),0.3f,Ease.Out));
				yield return new WaitForSeconds(0.5f);
				tr_seekBar.gameObject.SetActive(false);
			}
			DisableWorldSpaceTab();
			MasterScript.instance.StartCoroutine(LerpPivot(rectTipsPanel,new Vector2(0,1),0.1f,Ease.In));

			// previousTab is updated only after SceneChangeTrigger has received both the old and
			// the new index.
			if(_currentTab <= TabList.Count){
				SceneChangeTrigger(previousTab,_currentTab);
				EnableWorldSpaceTab(_currentTab);
				previousTab = _currentTab;
				float _targetY = 12;
				//Switch to ready page
				if(tr_footerPanel.GetChild(_currentTab+1).GetChild(0).gameObject.activeSelf || tr_footerPanel.GetChild(_currentTab+1).GetChild(1).gameObject.activeSelf){
					tr_footerPanel.GetChild(_currentTab+1).gameObject.SetActive(true);
					MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel,new Vector2(400,_targetY),0.3f,Ease.In));
					yield return new WaitForSeconds(0.4f);
				}
				//Switch to explanation page
				else if(_currentTab!=0 && TabList[_currentTab-1].key == explanationTabKey){
					seekBar.value = 0;
					tr_seekBar.gameObject.SetActive(true);
					MasterScript.instance.StartCoroutine(LerpAnchoredPosition(tr_footerPanel,new Vector2(400,_targetY),0.3f,Ease.In));
					yield return new WaitForSeconds(0.4f);
				}
				SetTip(_currentTab-1);
				SetDefaultToast(_currentTab-1);
			}else{
				SceneChangeTrigger(previousTab,_currentTab);
				ShowFinishedScreen();
			}
		}
		/// <summary>
		/// Fades the description out over 0.1 s while the final screen fades in over 0.2 s.
		/// </summary>
		private void ShowFinishedScreen(){
			CanvasGroup finalScreen = tr_uiCanvas.Find("FinalScreen").GetComponent<CanvasGroup>();
			finalScreen.transform.GetChild(0).GetComponent<LocalizedText>().key = "finished";
			MasterScript.instance.StartCoroutine(ChangeTransparency(rectDescription.GetComponent<CanvasGroup>(),0,0.1f));
			MasterScript.instance.StartCoroutine(ChangeTransparency(finalScreen,1,0.2f));
		}

		private void OnHomeClicked(){
			SceneManager.LoadScene("SceneManager");
		}
		private void OnRedoClicked(){
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
		private void OnNextClicked(){
			// When no next scene name is set, this falls back to the home scene.
			if(MasterScript.instance.nextSceneName!=null && MasterScript.instance.nextSceneName!=string.Empty){
				SceneManager.LoadScene(MasterScript.instance.nextSceneName);
			}else{
				OnHomeClicked();
			}
		}
		private void OnReadMore(){
			ShowDescription(0.5f);
		}
	}

}
