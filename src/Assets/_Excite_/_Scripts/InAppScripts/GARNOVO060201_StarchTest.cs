using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO060201_StarchTest : MonoBehaviour {
	// fields
	#region Public Fields

	[SerializeField]
	Specimen[] specimens;

	[Space(40)]
	[SerializeField] Transform			tr_cameraTarget;
	[SerializeField] Transform			tr_cameraLocation;

	[Header("Containers")]
	[SerializeField] GameObject			go_watchGlass;
	[SerializeField] GameObject			go_testTube;

	[Header("Reagent bottle")]
	[SerializeField] LiquidVolumeAnimator	liquid_reagentBottle;

	[Header("Dropper")]
	[SerializeField] Transform			tr_dropper;

	#endregion

	#region Private Fields
	
	// parameter data of UIManager
	ParameterData			parameterData;

	// initial liquid level of reagent bottle
	float					initialLiquidLevelOfReagentBottle;

	// dropper
	Animation				anim_dropper;
	LiquidVolumeAnimator	liquid_dropper;
	ParticleSystem			ps_dropperDrop;
	Vector3					vec_initialPositionOfDropper;

	// current specimen
	Specimen				currentSpecimen;

	// shader ids
	int						shaderId_Color;
	int						shaderId_SColor;

	// tab parameters
	short					currentTab;
	short					numberOfTabs;

	// tab, test and reset texts
	string[]				str_tabs		= new string[] { "rawPotato", "milk", "cookedRice", "boiledEgg", "salt" };
	/// <summary>
	/// These arrays run parallel to str_tabs, and CreateUI indexes specimens with the same i, so
	/// specimens needs at least as many entries.
	/// </summary>
	string[]				str_tests		= new string[] { "test1", "test2", "test3", "test4", "test5" };
	string[]				str_resets		= new string[] { "reset1", "reset2", "reset3", "reset4", "reset5" };

	// dropper animation text
	string					str_dropToWatchGlass	= "GARNOVO060201_DropIodineToWatchGlass";
	string					str_dropToTestTube		= "GARNOVO060201_DropIodineToTestTube";

	// test tube shake animation text
	string					str_shakeTestTube		= "GARNOVO0602_ShakeTestTube";

	// coroutine refs
	Coroutine				cr_changeLiquidLevel;

	#endregion

	#region Core Methods

	/// <summary>
	/// GetReferences must run before SetInitialParameters, which copies a specimen and plays its
	/// anim_specimen; CreateUI must run first too, since HideButton reads parameterData.
	/// </summary>
	void Start() {
		// get references
		GetReferences();
		
		// create UI
		CreateUI();

		// set initial parameters
		SetInitialParameters();

		// subscribe events
		SubscribeEvents();
	}

	/// <summary>
	/// The events are static, so this instance must unsubscribe or it would still be called after
	/// destruction.
	/// </summary>
	void OnDestroy() {
		UnsubscribeEvents();
	}

	#endregion

	#region GetReferences

	// 1. get references
	void GetReferences() {
		GetReferencesOfDropper();
		GetReferencesOfSpecimens();
	}

	// get references of dropper
	void GetReferencesOfDropper() {
		anim_dropper				= tr_dropper.GetComponent<Animation>();
        // The liquid and the drop particles are looked up by child position 2 and 3, so the
        // dropper's hierarchy order must not change.
        liquid_dropper				= tr_dropper.GetChild(2).GetComponent<LiquidVolumeAnimator>();
		ps_dropperDrop				= tr_dropper.GetChild(3).GetComponent<ParticleSystem>();
		// Captured once here so ResetScene can put the dropper back after each test.
		vec_initialPositionOfDropper= tr_dropper.position;
	}

	// get references of specimens
	void GetReferencesOfSpecimens() {
		for(int i = 0, n = specimens.Length; i < n; i++) {
			// Specimen is a struct, so the animation is written through the array index; assigning
			// it on a loop copy would be lost.
			specimens[i].anim_specimen	= specimens[i].tr_specimen.GetComponent<Animation>();
			specimens[i].tr_specimen.gameObject.SetActive(false);
		}
		// Only the first specimen starts visible, matching currentTab starting at 0.
		specimens[0].tr_specimen.gameObject.SetActive(true);
	}

	#endregion

	#region CreateUI

	// 2. create UI
	void CreateUI() {
		// get the number of tabs
		numberOfTabs = (short)str_tabs.Length;

		// create tabs
		for(int i = 0; i < numberOfTabs; i++) {
			// add a tab
			UIManager.AddTab(str_tabs[i]);

			// add buttons
			UIManager.AddWorldSpaceButton(str_tabs[i], str_tests[i], specimens[i].tr_specimen, specimens[i].vec_buttonOffset);
			// The test and reset buttons share one anchor and offset; ShowButton and HideButton
			// keep only one of them active at a time.
			UIManager.AddWorldSpaceButton(str_tabs[i], str_resets[i], specimens[i].tr_specimen, specimens[i].vec_buttonOffset);
		}

		// get the parameter data
		parameterData = UIManager.GetParameterData();
	}

	#endregion

	#region SetInitialParameters

	// 3. set initial parameters
	void SetInitialParameters() {
		// get the current specimen
		currentSpecimen = specimens[currentTab];

		// play reset animation of the current specimen
		Utilities.PlayAnimation(currentSpecimen.anim_specimen, currentSpecimen.str_resetAnimationName);

		// turn on or off the watch glass
		go_watchGlass.SetActive(!currentSpecimen.isLiquid);

		// turn on or off the test tube
		go_testTube.SetActive(currentSpecimen.isLiquid);

		// get the initial liquid level of reagent bottle
		initialLiquidLevelOfReagentBottle = liquid_reagentBottle.level;

		// hide the reset button
		HideButton(str_resets[currentTab]);
	}

	#endregion

	#region SubscribeEvents

	// 4. subscribe events
	void SubscribeEvents() {
		UIManager.OnTabChange			+= OnTabChange;
		UIManager.OnParametersChange	+= OnParameterChange;
	}

	// unsubscribe events
	void UnsubscribeEvents() {
		UIManager.OnTabChange			-= OnTabChange;
		UIManager.OnParametersChange	-= OnParameterChange;
	}

	#endregion

	#region OnTabChange

	/// <summary>
	/// Reset runs before currentSpecimen is replaced, so StopAnimations stops the outgoing
	/// specimen's animations.
	/// </summary>
	void OnTabChange(int _prevTab, int _currenttab) {
		// reset
		Reset();
		
		// backup
		currentSpecimen.tr_specimen.gameObject.SetActive(false);
		
		// retrieve
		currentTab				= (short)(_currenttab - 1);
		// Tab numbers from UIManager start at 1, so tab 1 maps to specimens[0]; specimens must
		// follow the order of str_tabs.
		currentSpecimen			= specimens[currentTab];
		
		currentSpecimen.tr_specimen.gameObject.SetActive(true);

		// reset scene
		ResetScene();
		
		// change camera
		CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, .5f);
	}

	#endregion

	#region Reset

	// 0. stop all coroutines, invokes and animations
	void Reset() {
		StopCoroutines();
		CancelInvoke();
		StopAnimations();
	}

	// stop coroutines
	void StopCoroutines() {
		StopAllCoroutines();
		Utilities.CancelExecution(cr_changeLiquidLevel);
	}

	// stop animations
	void StopAnimations() {
		anim_dropper.Stop();
		// anim_shake is optional and stays null for specimens without a shake.
		if(currentSpecimen.anim_shake != null) { currentSpecimen.anim_shake.Stop(); }
		currentSpecimen.anim_specimen.Stop();
	}

	#endregion

	#region ResetScene

	// 4. reset scene
	void ResetScene() {
		// turn on or off the watchglass and the test tube
		go_watchGlass.SetActive(!currentSpecimen.isLiquid);
		go_testTube.SetActive(currentSpecimen.isLiquid);

		// restore liquid level of reagent bottle
		liquid_reagentBottle.level	= initialLiquidLevelOfReagentBottle;

		// restore dropper's initial position
		tr_dropper.position			= vec_initialPositionOfDropper;

		// reset liquid level in dropper
		liquid_dropper.level		= 0f;

		// stop dropper drop particle system
		ps_dropperDrop.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

		// play reset animation
		Utilities.PlayAnimation(currentSpecimen.anim_specimen, currentSpecimen.str_resetAnimationName);
		
		// enable innitial button
		ShowButton(str_tests[currentTab]);
		
		// disable reset button
		HideButton(str_resets[currentTab]);
	}

	#endregion

	#region OnParameterChange

	void OnParameterChange(string _parameter) {
		// Only the current tab's button keys trigger anything; keys from other tabs are ignored.
		if(_parameter == str_tests[currentTab]) {
			OnTest();
		}
		else if(_parameter == str_resets[currentTab]) {
			OnReset();
		}
	}

	#endregion

	#region OnTest

	// 0. on test
	void OnTest() {
		// disable init button
		HideButton(str_tests[currentTab]);
		
		// Started by name, so StopAllCoroutines in Reset ends it partway through on a tab change
		// or reset.
		StartCoroutine("Test");
	}

	// run through test process
	IEnumerator Test() {
		// fill the reagent bottle and fill the dropper
		cr_changeLiquidLevel = Utilities.ChangeLiquidLevel(liquid_reagentBottle, 0.55f, .5f);
		// Both fills start together, but only the dropper fill is awaited. The dropper fills to
		// .15, then loses .05 every .5s; over the 1.4s drop window this happens at 0, .5 and 1.0s,
		// which empties it.
		yield return cr_changeLiquidLevel = Utilities.ChangeLiquidLevel(liquid_dropper, .15f, .5f);

		// get the drop animation name
		string _dropperAnimationName = (currentSpecimen.isLiquid) ? str_dropToTestTube : str_dropToWatchGlass;

		// play dropper animation
		Utilities.PlayAnimation(anim_dropper, _dropperAnimationName);

		// wait for a while
		yield return new WaitForSeconds(1f);

		// pause dropper animation
		Utilities.PauseAnimation(anim_dropper, _dropperAnimationName);

		// invoke to decrement the liquid level in the dropper
		InvokeRepeating("DecrementLiquidLevelInDropper", 0f, .5f);

		// wait till iodine touches the specimen
		yield return new WaitForSeconds(currentSpecimen.delayToTriggerAnimation);

		// play result animation of the specimen
		Utilities.PlayAnimation(currentSpecimen.anim_specimen, currentSpecimen.str_resultAnimationName);

		// wait till the dropping is done
		yield return new WaitForSeconds(1.4f - currentSpecimen.delayToTriggerAnimation);

		// show tip
		UIManager.ShowTip(1);
		
		// cancel invoke
		CancelInvoke();

		// stop dropper drop particle system
		ps_dropperDrop.Stop();

		// reverse dropper animation
		Utilities.PlayAnimationInReverse(anim_dropper, _dropperAnimationName);

		// wait till end of the animation
		yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_dropper, _dropperAnimationName));

		// show reset button
		ShowButton(str_resets[currentTab]);
	}

	// decrement dropper level
	void DecrementLiquidLevelInDropper() {
		// decrement dropper volume
		liquid_dropper.level		-= .05f;

		// play particle system
		ps_dropperDrop.Play();
	}

	#endregion

	#region OnReset

	// 0. on reset
	void OnReset() {
		// disable reset button
		HideButton(str_resets[currentTab]);

		// reset
		Reset();
		
		// reset scene
		ResetScene();
	}

	#endregion

	#region Methods

	// enable button
	void ShowButton(string _buttonKey) {
		parameterData.worldSpaceButton[_buttonKey].Enable();
	}

	// disable button
	void HideButton(string _buttonKey) {
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}

	#endregion

	[System.Serializable]
	struct Specimen {
		public Transform	tr_specimen;
		public Vector3		vec_buttonOffset;
		[HideInInspector]
		public Animation	anim_specimen;			// component of tr_specimen - hidden
		public Animation	anim_shake;				// component of tr_specimen (required only in iodine test)
		public string		str_resultAnimationName;
		public string		str_resetAnimationName;
		public bool			isLiquid;
		/// <summary>
		/// Must stay between 0 and 1.4, since Test waits 1.4 minus this after the result starts.
		/// For example, 0.6 plays the result at 0.6s and shows the tip 0.8s later.
		/// </summary>
		public float		delayToTriggerAnimation;
	}
}
