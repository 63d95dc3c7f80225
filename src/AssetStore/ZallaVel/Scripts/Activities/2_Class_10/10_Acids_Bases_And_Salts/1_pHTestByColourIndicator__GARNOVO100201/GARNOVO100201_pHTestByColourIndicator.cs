/*
 * Runs an interactive pH indicator experiment: the user picks an acid or a base from a toggle
 * group on one of two tabs, then presses four world-space buttons in a fixed order, each of which
 * animates a dropper carrying red litmus, blue litmus, phenolphthalein or methyl orange into its
 * own watch glass and may fade that glass's solution to a new colour. Start builds the UI, resets
 * the scene and subscribes to UIManager's tab and parameter events, which drive everything
 * afterwards. Selecting a solution or a tab goes through ChangeSetup, which halts running effects;
 * 0.1 s later SwitchSolution restores the scene and re-enables the first button. Each button
 * points a set of shared fields at its own dropper, bottle, particles and watch glass, then
 * TestCoroutine plays the sequence and ProceedToNextTest unlocks the next button.
 */
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO100201_pHTestByColourIndicator : MonoBehaviour
{
	// Serialized
	[SerializeField]private Transform tr_cameraTarget;
	[SerializeField]private Transform tr_cameraLocation;

	/// <summary>
	/// One object per solution, indexed by currentSolutionId; HandleLabelReferncedObjects shows
	/// only the one for the selected solution, so the array needs an entry for each id from 0 to 8
	/// (four acids, then five bases).
	/// </summary>
	[SerializeField]private GameObject[] go_labelReferencedObjects;

	[Header("World space buttons")]
	[SerializeField]private Transform tr_followTargetForRedLitmusButton;
	[SerializeField]private Transform tr_followTargetForBlueLitmusButton;
	[SerializeField]private Transform tr_followTargetForPhenolphthaleinButton;
	[SerializeField]private Transform tr_followTargetForMethylOrangeButton;
	/// <summary>
	/// The same offset is applied to all eight world-space buttons; acid and base buttons with the
	/// same index share one follow target, one target per indicator.
	/// </summary>
	[SerializeField]private Vector3 vec_buttonOffset;

	[Header("Solutions")]
	[SerializeField]private Color32[] col_solutions;
	[SerializeField]private Material mat_solution;
	[SerializeField]private MeshRenderer mr_solutionInWatchGlass1;
	[SerializeField]private MeshRenderer mr_solutionInWatchGlass2;
	[SerializeField]private MeshRenderer mr_solutionInWatchGlass3;
	[SerializeField]private MeshRenderer mr_solutionInWatchGlass4;

	[Header("Colors")]
	[SerializeField]private Color32 col_default;
	[SerializeField]private Color32 col_red;
	[SerializeField]private Color32 col_blue;
	[SerializeField]private Color32 col_pink;
	[SerializeField]private Color32 col_orange;
	
	[Header("Droppers")]
	[SerializeField]private Animation anim_redLitmus;
	[SerializeField]private Animation anim_blueLitmus;
	[SerializeField]private Animation anim_phenolphthaleinDropper;
	[SerializeField]private Animation anim_methylOrangeDropper;
	
	[Header("Particle systems")]
	[SerializeField]private ParticleSystem ps_dropInRedLitmus;
	[SerializeField]private ParticleSystem ps_dropInBlueLitmus;
	[SerializeField]private ParticleSystem ps_dropInPhenolphthalein;
	[SerializeField]private ParticleSystem ps_dropInMethylOrange;

	[Header("Liquids in bottles")]
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_redLitmusBottle;
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_blueLitmusBottle;
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_phenolphthaleinBottle;
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_methylOrangeBottle;
	
	[Header("Liquids in droppers")]
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_redLitmusDropper;
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_blueLitmusDropper;
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_phenolphthaleinDropper;
	[SerializeField]private LiquidVolumeAnimator liquidAnimator_methylOrangeDropper;

	// Private 
	private string str_phTestForAcids = "pHTestForAcids";
	private string str_acids = "acids";
	/// <summary>
	/// The toggle order here fixes the ids: the selected index becomes currentAcidId and is used
	/// unchanged as currentSolutionId.
	/// </summary>
	private List<string> str_acidSolutions = new List<string> { "HCl", "H2SO4", "HNO3", "CH3COOH" };
	/// <summary>
	/// Button names in test order; the index into this array (and into str_buttonsForBases) equals
	/// currentTest while that button is enabled.
	/// </summary>
	private string[] str_buttonsForAcids = { "redLitmusForAcids", "blueLitmusForAcids", "phenolphthaleinForAcids", "methylOrangeForAcids" };

	private string str_pHTestForBases = "pHTestForBases";
	private string str_bases = "bases";
	/// <summary>
	/// A base's selected index is offset by 4 to form currentSolutionId, so KOH (index 2) maps to
	/// solution id 6.
	/// </summary>
	private List<string> str_baseSolutions = new List<string> { "NaOH", "Ca(OH)2", "KOH", "Mg(OH)2", "NH4OH" };
	private string[] str_buttonsForBases = { "redLitmusForBases", "blueLitmusForBases", "phenolphthaleinForBases", "methylOrangeForBases" };
	
	private ParameterData parameterData;

	private Transform tr_redLitmus;
	private Transform tr_blueLitmus;
	private Transform tr_phenolphthaleinDropper;
	private Transform tr_methylOrangeDropper;
	
	/// <summary>
	/// Captured from the phenolphthalein dropper only and written back to all four droppers on
	/// every reset.
	/// </summary>
	private Vector3 vec_initialPositionOfDropper;
	private Vector3 vec_zer0 = new Vector3(0f, 0f, 0f);
	
	private Animation anim_watchGlass1;
	private Animation anim_watchGlass2;
	private Animation anim_watchGlass3;
	private Animation anim_watchGlass4;
	
	/// <summary>
	/// Index into col_solutions and go_labelReferencedObjects; values 0–3 are acids and 4 and above
	/// are bases, which is how each indicator test decides whether the colour changes.
	/// </summary>
	private short currentSolutionId;
	/// <summary>
	/// This and currentAcidId keep the last selection in each tab, so switching tabs restores the
	/// solution that tab last showed.
	/// </summary>
	private short currentBaseId;
	private short currentAcidId;
	
	private string str_dropperPour = "GARNOVO100201_DropperPour";
	
	/// <summary>
	/// Index of the button currently enabled; -1 means no test has run since the last reset.
	/// ProceedToNextTest advances it and DisableCurrentButton reads it.
	/// </summary>
	private short currentTest = -1;
	private short currentTab = 1; //Acids tab: 1, Bases tab: 2

	private int lenghtOfLabelReferecnedObjects;
	
	/// <summary>
	/// These fields down to col_changedSolution are set by the four On...Test methods just before
	/// TestCoroutine starts and are read by it and by ChangeLiquidLevelInstantly, so only one
	/// test's targets are held at a time.
	/// </summary>
	private LiquidVolumeAnimator liquidAnimator_dropper;
	private LiquidVolumeAnimator liquidAnimator_bottle;
	
	private Animation anim_dropper;
	
	private ParticleSystem ps_drop;
	
	private MeshRenderer mr_watchGlass;
	private Animation anim_watchGlass;
	private bool isColorChange;
	
	private Color32 col_changedSolution;


	//--------------------------------------------------- MonoBehaviour methods --------------------------------------------------------------

	private void Start ()
	{
		// CreateUI must run first: it fills parameterData, in which DisableAllButtons and
		// EnableNextButton, called from SetInitialParameters, look up the buttons.
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void OnDestroy()
	{
		// The events are static on UIManager, so without this they would keep referencing and
		// calling into this destroyed component.
		UnsubscribeEvents();
	}

	//***********************************************************************************************************************************************

	// User interface
	private void CreateUI()
	{
		// Acids tab
		UIManager.AddTab(str_phTestForAcids);
		UIManager.AddToggleGroup(str_phTestForAcids, str_acids, str_acidSolutions);
		UIManager.AddWorldSpaceButton(str_phTestForAcids, str_buttonsForAcids[0], tr_followTargetForRedLitmusButton, vec_buttonOffset);
		UIManager.AddWorldSpaceButton(str_phTestForAcids, str_buttonsForAcids[1], tr_followTargetForBlueLitmusButton, vec_buttonOffset);
		UIManager.AddWorldSpaceButton(str_phTestForAcids, str_buttonsForAcids[2], tr_followTargetForPhenolphthaleinButton, vec_buttonOffset);
		UIManager.AddWorldSpaceButton(str_phTestForAcids, str_buttonsForAcids[3], tr_followTargetForMethylOrangeButton, vec_buttonOffset);
		
		// Bases tab
		UIManager.AddTab(str_pHTestForBases);
		UIManager.AddToggleGroup(str_pHTestForBases, str_bases, str_baseSolutions); 
		UIManager.AddWorldSpaceButton(str_pHTestForBases, str_buttonsForBases[0], tr_followTargetForRedLitmusButton, vec_buttonOffset);
		UIManager.AddWorldSpaceButton(str_pHTestForBases, str_buttonsForBases[1], tr_followTargetForBlueLitmusButton, vec_buttonOffset);
		UIManager.AddWorldSpaceButton(str_pHTestForBases, str_buttonsForBases[2], tr_followTargetForPhenolphthaleinButton, vec_buttonOffset);
		UIManager.AddWorldSpaceButton(str_pHTestForBases, str_buttonsForBases[3], tr_followTargetForMethylOrangeButton, vec_buttonOffset);

		// Fetched after every tab, toggle group and button has been added; all later button and
		// toggle lookups go through this object.
		parameterData = UIManager.GetParameterData();

	}

	//***********************************************************************************************************************************************

	private void SetInitialParameters()
	{
		lenghtOfLabelReferecnedObjects = go_labelReferencedObjects.Length;
		
		tr_redLitmus = anim_redLitmus.transform;
		tr_blueLitmus = anim_blueLitmus.transform;
		tr_phenolphthaleinDropper = anim_phenolphthaleinDropper.transform;
		tr_methylOrangeDropper = anim_methylOrangeDropper.transform;

		// ResetDropperPositions puts all four droppers at this same local position.
		vec_initialPositionOfDropper = tr_phenolphthaleinDropper.localPosition;
		
		// Each watch glass animation sits on the parent of the renderer that holds its solution.
		anim_watchGlass1 = mr_solutionInWatchGlass1.transform.parent.GetComponent<Animation>();
		anim_watchGlass2 = mr_solutionInWatchGlass2.transform.parent.GetComponent<Animation>();
		anim_watchGlass3 = mr_solutionInWatchGlass3.transform.parent.GetComponent<Animation>();
		anim_watchGlass4 = mr_solutionInWatchGlass4.transform.parent.GetComponent<Animation>();

		// Runs with currentSolutionId still 0, currentTab 1 and currentTest -1, so the first
		// acid's label shows, all eight buttons are disabled and ProceedToNextTest then enables
		// only the acid red litmus button.
		HandleLabelReferncedObjects();
		DisableAllButtons();
		ProceedToNextTest();
	}

	//***********************************************************************************************************************************************

	private void SubscribeEvents()
	{
		UIManager.OnTabChange += OnTabChange;
		UIManager.OnParametersChange += OnParameterChange;
	}

	private void UnsubscribeEvents()
	{
		UIManager.OnTabChange -= OnTabChange;
		UIManager.OnParametersChange -= OnParameterChange;
	}

	//***********************************************************************************************************************************************
	
	// Basic concept of UI:

	// There are two tabs ACIDS and BASES. Depending on the tab, different solutions are tested.
	// Each tab consists of 4 buttons (test must be performed in specific order):
	// RED_LITMUS, BLUE_LITMUS, PHENOLPTHALEIN, METHYL ORANGE

	// Each button is followed by the dropper object that gets a certain droplets from the bottle, pours them to the watch glass (in which solution is SOLUTION),
	// and the solution in the watch glass turns to certain color (or not).

	// When the tab is changed, the setup is reset: OnTabChange()

	//***********************************************************************************************************************************************

	// Function that is executed when the tab changes: (Tabs: 1 -> acids, 2 -> bases)
	private void OnTabChange(int _prevTab, int _nextTab)
	{
		// Stored before ChangeSetup so that the later SwitchSolution and EnableNextButton act on
		// the new tab's buttons.
		currentTab = (short)_nextTab;

		// Only a real switch between the two tabs changes the solution; any other pair of tab
		// numbers keeps the current id. Example: with base index 1 stored, moving from tab 1 to
		// tab 2 gives id 5.
		if (_nextTab == 1 && _prevTab == 2)
		{
			currentSolutionId = currentAcidId;
		}
		else if (_nextTab == 2 && _prevTab == 1)
		{
			currentSolutionId = (short)(currentBaseId + 4);
		}

		currentTest = -1;
		
		ChangeSetup();
	}

	//***********************************************************************************************************************************************
	
	// Change setup
	private void ChangeSetup()
	{
		StopAllAnimations();
		StopAllParticleSystems();

		// Stops TestCoroutine and the level and colour fades it started; invoked methods are not
		// coroutines, so the repeating level drop has to be cancelled separately on the next line.
		StopAllCoroutines();
		CancelInvoke("ChangeLiquidLevelInstantly");
		
		currentTest = -1;
		
		// Camera move
		CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);

		// Switch the solution after a short delay
		Invoke("SwitchSolution", 0.1f);

	}

	//***********************************************************************************************************************************************

	private void StopAllAnimations()
	{
		// Only the pour clip is stopped on the droppers, while each watch glass has all its clips
		// stopped; nothing is moved back here, that happens later in SwitchSolution.
		anim_redLitmus.Stop(str_dropperPour);
		anim_blueLitmus.Stop(str_dropperPour);
		anim_phenolphthaleinDropper.Stop(str_dropperPour);
		anim_methylOrangeDropper.Stop(str_dropperPour);

		anim_watchGlass1.Stop();
		anim_watchGlass2.Stop();
		anim_watchGlass3.Stop();
		anim_watchGlass4.Stop();
	}

	//***********************************************************************************************************************************************

	private void StopAllParticleSystems()
	{
		// Stop with default arguments only halts emission, so droplets already in the air can
		// finish their flight.
		ps_dropInRedLitmus.Stop();
		ps_dropInBlueLitmus.Stop();
		ps_dropInPhenolphthalein.Stop();
		ps_dropInMethylOrange.Stop();
	}

	//***********************************************************************************************************************************************

	// Switch the solution that is being tested
	private void SwitchSolution()
	{
		// Uses the currentSolutionId set by OnParameterChange or OnTabChange before ChangeSetup
		// was called.
		HandleLabelReferncedObjects();
	
		ResetWatchGlassPositions();
		
		ResetWatchGlassSolutionColors();

		ResetDropperPositions();
		ResetDropperLiquidLevels();

		ResetBottleLiquidLevels();
		
		// Every button of the active tab is disabled so that ProceedToNextTest, with currentTest
		// back at -1, leaves exactly the first one enabled.
		DisableButtonsOfCurrentTab();
		
		// New setup is prepared, now start the testing process
		ProceedToNextTest();
	}

	//***********************************************************************************************************************************************

	private void HandleLabelReferncedObjects()
	{
		for(int i = 0; i < lenghtOfLabelReferecnedObjects; i++)
		{
			go_labelReferencedObjects[i].SetActive(false);
		}
		// With id 6, every object is hidden first and then element 6 alone is shown.
		go_labelReferencedObjects[currentSolutionId].SetActive(true);

	}
	
	//*********************************************************************************************************************************************

	private void ResetWatchGlassPositions()
    {
		// Undoes whatever the watch glass animations moved or rotated, since stopping an animation
		// leaves the transform where it stopped.
		anim_watchGlass1.transform.localPosition = vec_zer0;
		anim_watchGlass1.transform.localEulerAngles = vec_zer0;
		
		anim_watchGlass2.transform.localPosition = vec_zer0;
		anim_watchGlass2.transform.localEulerAngles = vec_zer0;
		
		anim_watchGlass3.transform.localPosition = vec_zer0;
		anim_watchGlass3.transform.localEulerAngles = vec_zer0;
		
		anim_watchGlass4.transform.localPosition = vec_zer0;
		anim_watchGlass4.transform.localEulerAngles = vec_zer0;
	}
	
	//************************************************************************************************************************************************
	
	private void ResetWatchGlassSolutionColors()
	{
		// Every glass starts with the plain colour of the selected solution and a test then fades
		// only its own glass; reading .material gives each renderer its own material instance.
		mr_solutionInWatchGlass1.material.color = col_solutions[currentSolutionId];
		mr_solutionInWatchGlass2.material.color = col_solutions[currentSolutionId];
		mr_solutionInWatchGlass3.material.color = col_solutions[currentSolutionId];
		mr_solutionInWatchGlass4.material.color = col_solutions[currentSolutionId];
	}
	
	//*************************************************************************************************************************************************
	
	private void ResetDropperPositions()
	{
		tr_redLitmus.localPosition = vec_initialPositionOfDropper;
		tr_blueLitmus.localPosition = vec_initialPositionOfDropper;
		tr_phenolphthaleinDropper.localPosition = vec_initialPositionOfDropper;
		tr_methylOrangeDropper.localPosition = vec_initialPositionOfDropper;
	}
	
	//*************************************************************************************************************************************************
	
	private void ResetDropperLiquidLevels()
	{
		// Droppers start empty; each test fills its dropper by 0.1 and then drains it.
		liquidAnimator_redLitmusDropper.level = 0f;
		liquidAnimator_blueLitmusDropper.level = 0f;
		liquidAnimator_phenolphthaleinDropper.level = 0f;
		liquidAnimator_methylOrangeDropper.level = 0f;
	}
	
	//*************************************************************************************************************************************************
	
	private void ResetBottleLiquidLevels()
	{
		// Bottles are refilled to 0.6 on each reset, undoing the 0.028 drawn per test.
		liquidAnimator_redLitmusBottle.level = 0.6f;
		liquidAnimator_blueLitmusBottle.level = 0.6f;
		liquidAnimator_phenolphthaleinBottle.level = 0.6f;
		liquidAnimator_methylOrangeBottle.level = 0.6f;
	}

	//***********************************************************************************************************************************************
	
	// Called when the specific solution is selected (either the acid or the base)
	private void OnParameterChange(string _parameter)
	{
		// Acids or bases solution is changed
		if(_parameter == str_acids)
		{
			// For acids the toggle's selected index is used as the solution id directly.
			currentAcidId = (short)parameterData.toggleGroup[str_acids].selected;
			currentSolutionId = currentAcidId;
			
			ChangeSetup();
		}
		else if(_parameter == str_bases)
		{
			currentBaseId = (short)parameterData.toggleGroup[str_bases].selected;
			currentSolutionId = (short)(currentBaseId + 4);
			
			ChangeSetup();
		}
		
		// The button for red litmus is pressed
		else if(_parameter == str_buttonsForAcids[0] || _parameter == str_buttonsForBases[0])
		{
			OnRedLitmusTest();
		}
		
		// The button for blue litmus is pressed
		else if(_parameter == str_buttonsForAcids[1] || _parameter == str_buttonsForBases[1])
		{
			OnBlueLitmusTest();
		}
		
		// The button for phenolphthalein is pressed
		else if(_parameter == str_buttonsForAcids[2] || _parameter == str_buttonsForBases[2])
		{
			OnPhenolphthaleinTest();
		}
		
		// The button for methyl orange is pressed
		else if(_parameter == str_buttonsForAcids[3] || _parameter == str_buttonsForBases[3])
		{
			OnMethylOrangeTest();
		}

	}

	//***********************************************************************************************************************************************
	
	private void OnRedLitmusTest()
	{
		// Reset the change animation of solution color
		isColorChange = false;
		
		// Pointers
		liquidAnimator_dropper = liquidAnimator_redLitmusDropper;
		// Red litmus uses watch glass 1 and turns blue only for bases (id above 3); for acids
		// isColorChange stays false and the glass keeps its colour.
		liquidAnimator_bottle = liquidAnimator_redLitmusBottle;
		anim_dropper = anim_redLitmus;
		ps_drop = ps_dropInRedLitmus;
		mr_watchGlass = mr_solutionInWatchGlass1;
		anim_watchGlass = anim_watchGlass1;
	   
		// Determine if color should change
		if(currentSolutionId > 3)
		{
			isColorChange = true;
			col_changedSolution = col_blue;
		}
		
		// Start coroutine
		StartCoroutine("TestCoroutine");
	}

	//***********************************************************************************************************************************************
	
	private void OnBlueLitmusTest()
	{
		// Reset the change animation of solution color
		isColorChange = false;
		
		// Pointers
		liquidAnimator_dropper = liquidAnimator_blueLitmusDropper;
		// Blue litmus uses watch glass 2 and turns red only for acids (ids 0–3).
		liquidAnimator_bottle = liquidAnimator_blueLitmusBottle;
		anim_dropper = anim_blueLitmus;
		ps_drop = ps_dropInBlueLitmus;
		mr_watchGlass = mr_solutionInWatchGlass2;
		anim_watchGlass = anim_watchGlass2;
	   
		// Determine if color should change
		if(currentSolutionId < 4)
		{
			isColorChange = true;
			col_changedSolution = col_red;
		}
		
		// Start coroutine
		StartCoroutine("TestCoroutine");
	}

	//***********************************************************************************************************************************************
	
	private void OnPhenolphthaleinTest()
	{
		// Reset the change animation of solution color
		isColorChange = false;
		
		// Pointers
		liquidAnimator_dropper = liquidAnimator_phenolphthaleinDropper;
		// Phenolphthalein uses watch glass 3 and turns pink only for bases.
		liquidAnimator_bottle = liquidAnimator_phenolphthaleinBottle;
		anim_dropper = anim_phenolphthaleinDropper;
		ps_drop = ps_dropInPhenolphthalein;
		mr_watchGlass = mr_solutionInWatchGlass3;
		anim_watchGlass = anim_watchGlass3;
	   
		// Determine if color should change
		if(currentSolutionId > 3)
		{
			isColorChange = true;
			col_changedSolution = col_pink;
		}
		
		// Start coroutine
		StartCoroutine("TestCoroutine");
	}

	//***********************************************************************************************************************************************
	
	private void OnMethylOrangeTest()
	{
		// Reset the change animation of solution color
		isColorChange = false;
		
		// Pointers
		liquidAnimator_dropper = liquidAnimator_methylOrangeDropper;
		// Methyl orange uses watch glass 4 and is the one indicator whose colour changes in both
		// branches: red for acids, orange for bases.
		liquidAnimator_bottle = liquidAnimator_methylOrangeBottle;
		anim_dropper = anim_methylOrangeDropper;
		ps_drop = ps_dropInMethylOrange;
		mr_watchGlass = mr_solutionInWatchGlass4;
		anim_watchGlass = anim_watchGlass4;
	   
		// Determine if color should change
		if(currentSolutionId < 4)
		{
			isColorChange = true;
			col_changedSolution = col_red;
		}
		else
		{
			isColorChange = true;
			col_changedSolution = col_orange;
		}


		// Start coroutine
		StartCoroutine("TestCoroutine");
	}
	//***********************************************************************************************************************************************

	private IEnumerator TestCoroutine()
	{	
		// Disable the current button
		DisableCurrentButton();

		// Change the liquid levels - complex animation
		StartCoroutine(ChangeLiquidLevel(liquidAnimator_bottle, -0.028f));
		// Both fades last 0.5 s, matching the wait below. The repeating call further down fires at
		// once and then every second, and is cancelled 1.9 s later (0.5 + 1.4), so it normally
		// runs twice, and 2 × 0.05 takes back the 0.1 added to the dropper here.
		StartCoroutine(ChangeLiquidLevel(liquidAnimator_dropper, 0.1f));
		
		// Wait for the animation for dropper to go to the mouth - rotate
		yield return new WaitForSeconds(0.5f);

		// Rotate dropper towards the container - dropper pour animaition
		PelmeLix.Utilities.PlayAnimation(anim_dropper, str_dropperPour);

		// The watch glass animation starts together with the pour, on the glass chosen by the
		// selected test.
		anim_watchGlass.Play();
		
		// Wait for the pour animation to end
		yield return new WaitForSeconds(anim_dropper[str_dropperPour].length);
	
		// Play the particle system that represents the liquid
		ps_drop.Play(true);

		// To show that the level is going down, set it with the function
		InvokeRepeating("ChangeLiquidLevelInstantly", 0f, 1f);

		// Wait for the liquid to leave the dropper
		yield return new WaitForSeconds(0.5f);
		
		// Change the solution color
		if(isColorChange)
			StartCoroutine(ChangeSolutionColorTo(mr_watchGlass, col_changedSolution));
		
		// Wait for the liquid animation to end
		yield return new WaitForSeconds(1.4f);
		
		// Stop the liquid particle system
		ps_drop.Stop(true);

		// Cancel the chanching liquid level
		CancelInvoke("ChangeLiquidLevelInstantly");

		// Wait for the animation play
		yield return new WaitForSeconds(0.2f);
		
		// Back:)
		PelmeLix.Utilities.PlayAnimationInReverse(anim_dropper, str_dropperPour, -1);

		// Start the next test
		ProceedToNextTest();
	}

	//***********************************************************************************************************************************************
	
	private IEnumerator ChangeSolutionColorTo(MeshRenderer _mr, Color32 _endCOlor)
	{
		// Fades from the glass's current colour over about one second, because raw deltaTime is
		// added with no duration; Color32.Lerp clamps the factor, so the last frame lands exactly
		// on the end colour.
		Color32 _startColor = _mr.material.color;

		float _normalizedTimeLapse = 0f;
		
		while (_normalizedTimeLapse < 1)
		{
			_normalizedTimeLapse += Time.deltaTime ;
			_mr.material.color = Color32.Lerp(_startColor, _endCOlor, _normalizedTimeLapse);
			yield return true;
		}
	}

	//***********************************************************************************************************************************************

	private IEnumerator ChangeLiquidLevel(LiquidVolumeAnimator _liquidAnimator, float _changeBy)
	{
		// The level is read when the coroutine starts, so the change is relative: a bottle at 0.6
		// changed by -0.028 ends at 0.572.
		float _startLevel = _liquidAnimator.level;
		float _endLevel = _startLevel + _changeBy;

		float durartion = 0.5f;
		
		float _normalizedTimeLapse = 0f;
		
		while(_normalizedTimeLapse < 1)
		{
			// Dividing by the duration makes the change take 0.5 s regardless of frame rate;
			// Mathf.Lerp clamps a factor past 1, so the last frame sets the exact end level.
			_normalizedTimeLapse += Time.deltaTime/durartion;
			
			_liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLapse);
			yield return true;
		}
		
	}
	
	//***********************************************************************************************************************************************

	private void ChangeLiquidLevelInstantly()
	{
		// Acts on the dropper chosen by the last test; each call lowers it by 0.05, so the amount
		// drained depends on how many times TestCoroutine's repeating invoke fires.
		liquidAnimator_dropper.level -= 0.05f;
	}
	
	//***********************************************************************************************************************************************

	private void ProceedToNextTest()
	{
		// Skipped on the first call after a reset; after test k finishes, tip k+1 is shown, so
		// finishing red litmus (0) shows tip 1 and enables button 1. Reached either from the end
		// of TestCoroutine or from SwitchSolution, because a coroutine stopped by ChangeSetup
		// never gets this far.
		if(currentTest != -1)
		{
			UIManager.ShowTip(currentTest+1);
		}
	
		// After the fourth test currentTest becomes 4 and no button is enabled until the next
		// reset; the check below uses the acid array's length for both tabs, and both arrays hold
		// four names.
		currentTest++;

		// If testing for current solution is not yet over, proceed with the test (enabling the button)
		if(currentTest < str_buttonsForAcids.Length)
		{
			EnableNextButton();
		}
		

	}
	
	//***********************************************************************************************************************************************
	
	private void EnableNextButton()
	{
		// Acids tab
		if(currentTab == 1)
		{
			// Looks up the button by its name, taken from the active tab's array at index
			// currentTest, which ProceedToNextTest keeps below 4 before calling.
			parameterData.worldSpaceButton[str_buttonsForAcids[currentTest]].Enable();
		}
		// Bases tab
		else if(currentTab == 2)
		{
			parameterData.worldSpaceButton[str_buttonsForBases[currentTest]].Enable();
		}
		
		
	}

	//***********************************************************************************************************************************************

	private void DisableCurrentButton()
	{
		if(currentTab == 1)
		{
			// currentTest still holds the index enabled by the last ProceedToNextTest, so this
			// disables the button that was just pressed.
			parameterData.worldSpaceButton[str_buttonsForAcids[currentTest]].Disable();
		}
		else if(currentTab == 2)
		{
			parameterData.worldSpaceButton[str_buttonsForBases[currentTest]].Disable();
		}
	}
	
	//***********************************************************************************************************************************************
	
	private void DisableButtonsOfCurrentTab()
	{
		// The array is chosen from currentTab, which is why DisableAllButtons temporarily
		// overwrites that field.
		string[] array = currentTab == 1 ? str_buttonsForAcids : str_buttonsForBases;

		int size = array.Length;
		
		for(int i = 0; i < size; i++)
		{
			parameterData.worldSpaceButton[array[i]].Disable();
		}
	}

	//***********************************************************************************************************************************************

	private void DisableAllButtons()
	{
		// Current tab
		short _currentTab = currentTab;
		
		// Setting currentTab to each tab in turn reuses DisableButtonsOfCurrentTab for both; the
		// saved value is restored afterwards so the active tab is unchanged.
		currentTab = 1;
		DisableButtonsOfCurrentTab();
		
		currentTab = 2;
		DisableButtonsOfCurrentTab();
		
		currentTab = _currentTab;
	}
	
}
