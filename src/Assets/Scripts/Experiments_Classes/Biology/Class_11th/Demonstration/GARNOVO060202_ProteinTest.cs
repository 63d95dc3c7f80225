/*
 * Runs a step-by-step demonstration that moves a specimen from a watch glass into a test tube and
 * then drips in three reagents, changing the test-tube liquid's colour after each one. Start
 * gathers scene references and initial transforms, builds one UI tab per specimen with five
 * world-space buttons, resets the scene and subscribes to UIManager events. OnParameterChange
 * routes each button press to a coroutine that plays animations, changes liquid levels and then
 * enables the next button. The buttons therefore run in a fixed order: add specimen, water, CuSO4,
 * caustic soda, reset. A tab change or a reset stops running coroutines and invokes, then puts
 * every object back to its recorded state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO060202_ProteinTest : MonoBehaviour
{
    /// <summary>
    /// One reagent bottle with its dropper. The array order matters: CreateUI puts buttons 1 to 3
    /// on the droppers of entries 0 to 2, and the add-water, add-CuSO4 and add-soda handlers pick
    /// entries 0, 1 and 2. The hidden fields are filled by GetReferencesOfSolutions.
    /// </summary>
    [System.Serializable]
    private struct Solution
    {
        public LiquidVolumeAnimator liquid_reagentBottle;
        public Transform tr_dropper;
        public string str_dropperAnimationName;
        /// <summary>
        /// Drives three values in AddSolution. The bottle level falls to 0.6 minus 0.01 per drop,
        /// and the dropper fills to 0.1 per drop. Dripping lasts about 0.5 s per drop. For example,
        /// 4 drops gives a bottle at 0.56, a dropper at 0.4 and roughly 1.9 s of dripping.
        /// </summary>
        public float numberOfDrops;
        [HideInInspector]
        public float initialLevelOfReagentBottle;
        [HideInInspector]
        public Animation anim_dropper;
        [HideInInspector]
        public LiquidVolumeAnimator liquid_dropper;
        [HideInInspector]
        public ParticleSystem ps_dropperDrop;
        [HideInInspector]
        public Vector3 vec_initialPositionOfDropper;
    }

    /// <summary>
    /// isRigidbody and isLiquid choose how the specimen is transferred and reset. When both are
    /// false, the specimen is treated as a solid that appears in the tube by scaling the salt
    /// pivot.
    /// </summary>
    [System.Serializable]
    private struct Specimen
    {
        public Transform tr_specimen;
        public GameObject go_specimenInWatchGlass;
        public ParticleSystem ps_pouringParticle;
        public bool isRigidbody;
        public bool isLiquid;
        public GameObject go_label;
        /// <summary>
        /// Index 0 is applied whenever the tube is reset. Index n+1 is faded in after solution n,
        /// so each specimen needs at least four entries.
        /// </summary>
        public Material[] mat_testTubeLiquids;
        [HideInInspector]
        public Vector3 vec_initialPosition;
        [HideInInspector]
        public Quaternion qt_initialRotation;
        [HideInInspector]
        public Vector3 vec_initialScale;
    }

    [SerializeField]
    private Solution[] solutions;

    [Header("Camera")]
    [SerializeField]
    private Transform tr_cameraTarget;
    [SerializeField]
    private Transform tr_cameraLocation;

    [Header("Watch glass")]
    [SerializeField]
    private Transform tr_watchGlass;

    [Header("Test tube")]
    [SerializeField]
    private Transform tr_testTube;

    [Header("Specimen")]
    [SerializeField]
    private Specimen[] specimens;

    [Header("Spoon")]
    [SerializeField]
    private Transform tr_spoon;

    /// <summary>
    /// Filled at the end of CreateUI. Its worldSpaceButton lookup is keyed by the strings in
    /// str_buttons.
    /// </summary>
    private ParameterData parameterData;

    private Animation anim_putSpecimenInTestTube;
    private Animation anim_shakeTestTube;

    private LiquidVolumeAnimator liquid_testTube;
    private MeshRenderer mr_liquidTestTube;

    private Transform tr_saltPivotInTestTube;
    private MeshRenderer mr_saltInTestTube;

    /// <summary>
    /// Handles returned by Utilities, kept only so that StopCoroutines can cancel them. Each new
    /// call overwrites the previous handle.
    /// </summary>
    private Coroutine cr_changeLiquidLevelInTestTube;
    private Coroutine cr_scaleObjectInTestTube;

    private int shaderId_color;
    private int shaderId_sColor;
    private int shaderId_surfaceFade;
    private int shaderId_volumeFade;
    private int shaderId_emissionScalar;

    private GameObject go_specimenInTestTubeLabel;

    private Vector3 vec_initialPositionOfSpoon;
    private Quaternion qt_initialRotationOfSpoon;

    /// <summary>
    /// Solution and Specimen are structs, so these fields hold copies of array entries. Changes to
    /// the referenced components affect the scene, but assigning a field on the copy does not
    /// update the array.
    /// </summary>
    private Solution currentSolution;
    private Specimen currentSpecimen;

    /// <summary>
    /// Zero-based index into str_tabs, str_buttons, specimens and the first five put animations.
    /// OnTabChange stores the UIManager tab value minus one.
    /// </summary>
    private short currentTab;
    private short currentSolutionId;
    private int numnerOfSpecimens;

    private string[] str_tabs = { "groundnut", "milk", "rawPotato", "uncookedPowderedRice", "eggWhite" };
    /// <summary>
    /// Rows line up with str_tabs and specimens. The column order fixes the step sequence: 0 add
    /// specimen, 1 water, 2 CuSO4, 3 soda, 4 reset. The same strings serve as button IDs and as the
    /// parameter values compared in OnParameterChange.
    /// </summary>
    private string[][] str_buttons = { new string[]{ "add1", "addWater1", "addCuSO41", "addCausticSoda1", "reset1" },
						  			  new string[]{ "add2", "addWater2", "addCuSO42", "addCausticSoda2", "reset2" },
							   		  new string[]{ "add3", "addWater3", "addCuSO43", "addCausticSoda3", "reset3" },
							   		  new string[]{ "add4", "addWater4", "addCuSO44", "addCausticSoda4", "reset4" },
							   		  new string[]{ "add5", "addWater5", "addCuSO45", "addCausticSoda5", "reset5" }};

    /// <summary>
    /// The first five entries are picked by currentTab, so their order must match specimens. The
    /// last entry returns the spoon and is played after every transfer.
    /// </summary>
    private string[] str_putSpecimensInTestTube = { "GARNOVO060202_PutGroundnut",
													"GARNOVO060202_PutMilk",
													"GARNOVO060202_PutPotato",
													"GARNOVO060202_PutRice",
													"GARNOVO060202_PutEggWhite",
													"GARNOVO060202_PlaceBackSpoon" };

    /// <summary>
    /// The order matters. CreateUI reads the dropper transforms and produces parameterData, and
    /// SetInitialParameters needs both the references and parameterData before it can hide buttons.
    /// </summary>
    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void GetReferences()
    {
        GetReferencesOfSolutions();
        GetReferencesOfWatchGlass();
        GetReferencesOfTestTube();
        GetReferencesOfSpecimens();
        GetReferencesOfSpoon();

	}

	private void GetReferencesOfSolutions()
	{
		for (int i = 0, count = solutions.Length; i < count; i++)
		{   
			solutions[i].initialLevelOfReagentBottle = solutions[i].liquid_reagentBottle.level;
			solutions[i].vec_initialPositionOfDropper = solutions[i].tr_dropper.position;
			solutions[i].anim_dropper = solutions[i].tr_dropper.GetComponent<Animation>();
			// Relies on the dropper's child order: child 2 carries the liquid and child 3 the drop
			// particle.
			solutions[i].liquid_dropper = solutions[i].tr_dropper.GetChild(2).GetComponent<LiquidVolumeAnimator>();
			solutions[i].ps_dropperDrop = solutions[i].tr_dropper.GetChild(3).GetComponent<ParticleSystem>();
		}
	}

	private void GetReferencesOfWatchGlass()
	{
		anim_putSpecimenInTestTube = tr_watchGlass.GetComponent<Animation>();
	}

	private void GetReferencesOfTestTube()
	{		
		anim_shakeTestTube = tr_testTube.GetComponent<Animation>();

		// Relies on the test tube's child order: 1 is the liquid, 2 is the salt pivot with its
		// mesh as child 0, and 3 is the label.
		liquid_testTube = tr_testTube.GetChild(1).GetComponent<LiquidVolumeAnimator>();
		mr_liquidTestTube = liquid_testTube.GetComponent<MeshRenderer>();

		tr_saltPivotInTestTube = tr_testTube.GetChild(2);
		mr_saltInTestTube = tr_saltPivotInTestTube.GetChild(0).GetComponent<MeshRenderer>();

		// Cached IDs shared by SetTestTubeLiquidMaterialProperties and
		// ChangeTestTubeLiquidMaterialProperties.
		shaderId_color = Shader.PropertyToID("_Color");
		shaderId_sColor = Shader.PropertyToID("_SColor");
		shaderId_surfaceFade = Shader.PropertyToID("_SurfaceFade");
		shaderId_volumeFade = Shader.PropertyToID("_VolumeFade");
		shaderId_emissionScalar = Shader.PropertyToID("_EmissionScalar");

		go_specimenInTestTubeLabel = tr_testTube.GetChild(3).gameObject;
	}

	private void GetReferencesOfSpecimens()
	{
		// Captured once as local values, which ResetSpecimen restores. For rigidbody specimens
		// these values are relative to the spoon, because the specimen is re-parented there before
		// they are applied.
		numnerOfSpecimens = specimens.Length;
		for (int i = 0; i < numnerOfSpecimens; i++)
		{
			specimens[i].vec_initialPosition = specimens[i].tr_specimen.localPosition;
			specimens[i].qt_initialRotation = specimens[i].tr_specimen.localRotation;
			specimens[i].vec_initialScale = specimens[i].tr_specimen.localScale;
		}
	}

	private void GetReferencesOfSpoon()
	{
		vec_initialPositionOfSpoon = tr_spoon.localPosition;
		qt_initialRotationOfSpoon = tr_spoon.localRotation;
	}

	private void CreateUI()
    {
        for (int i = 0, tabCount = str_tabs.Length; i < tabCount; i++)
        {
            UIManager.AddTab(str_tabs[i]);

			int buttonCount = str_buttons[i].Length;

			// Button 0 sits over the watch glass, buttons 1 to 3 over the dropper of solution j-1,
			// and button 4 over the test tube, slightly lower.
			UIManager.AddWorldSpaceButton(str_tabs[i], str_buttons[i][0], tr_watchGlass, new Vector3(0f, 1f, 0f));

            for(int j = 1; j < 4; j++){
				UIManager.AddWorldSpaceButton(str_tabs[i], str_buttons[i][j], solutions[j-1].tr_dropper, new Vector3(0f, 1f, 0f));
			}

			UIManager.AddWorldSpaceButton(str_tabs[i], str_buttons[i][4], tr_testTube, new Vector3(0f, 0.75f, 0f));
		}
        parameterData = UIManager.GetParameterData();
	}

	private void SetInitialParameters()
	{
		for (int i = 0; i < numnerOfSpecimens; i++)
		{
			specimens[i].go_specimenInWatchGlass.SetActive(false);
		}

		// currentTab is still 0 here, so the first specimen is set up.
		currentSpecimen = specimens[currentTab];
		currentSpecimen.go_specimenInWatchGlass.SetActive(true);
		// The solid shown in the tube takes the colour of the specimen's own material.
		mr_saltInTestTube.material.color = currentSpecimen.tr_specimen.GetComponent<MeshRenderer>().material.color;

		ResetSpecimen();

		tr_saltPivotInTestTube.localScale = new Vector3(0f, 0f, 0f);

		/* test tube liquid */
		liquid_testTube.level = 0f;

		SetTestTubeLiquidMaterialProperties(currentSpecimen.mat_testTubeLiquids[0]);

		/* specimen in test tube label */
		go_specimenInTestTubeLabel.SetActive(false);

		for (int i = 0, tabCount = str_buttons.Length; i < tabCount; i++)
		{
			for (int j = 0, buttonCount = str_buttons[i].Length; j < buttonCount; j++)
			{
				HideButton(i, j);
			}
		}
		// After every button of every tab is disabled, only the first step of tab 0 is enabled.
		ShowButton(0);
	}

	/// <summary>
	/// Hides the specimen and puts it back according to its kind. A rigidbody goes back under the
	/// spoon with physics on. A liquid is emptied while the watch glass is refilled to 1. Any other
	/// kind is shrunk to zero. Finally the watch-glass label is shown again.
	/// </summary>
	private void ResetSpecimen()
	{
		anim_putSpecimenInTestTube.Stop();
		currentSpecimen.tr_specimen.gameObject.SetActive(false);

		if (currentSpecimen.isRigidbody)
		{
			currentSpecimen.tr_specimen.parent = tr_spoon;
			currentSpecimen.tr_specimen.GetComponent<Rigidbody>().isKinematic = false;
			currentSpecimen.tr_specimen.localPosition = currentSpecimen.vec_initialPosition;
			currentSpecimen.tr_specimen.localRotation = currentSpecimen.qt_initialRotation;
			currentSpecimen.tr_specimen.localScale = currentSpecimen.vec_initialScale;
			currentSpecimen.go_specimenInWatchGlass.transform.localScale = new Vector3(1, 1, 1);
		}
		else if (currentSpecimen.isLiquid)
		{
			currentSpecimen.tr_specimen.GetComponent<LiquidVolumeAnimator>().level = 0f;

			currentSpecimen.go_specimenInWatchGlass.GetComponent<LiquidVolumeAnimator>().level = 1f;
		}
		else
		{
			currentSpecimen.tr_specimen.localPosition = currentSpecimen.vec_initialPosition;
			currentSpecimen.tr_specimen.localScale = new Vector3(0, 0, 0);
			currentSpecimen.go_specimenInWatchGlass.transform.localScale = new Vector3(1, 1, 1);
		}

		if (currentSpecimen.ps_pouringParticle != null)
		{
			currentSpecimen.ps_pouringParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
		currentSpecimen.go_label.SetActive(true);
	}

	private void SetTestTubeLiquidMaterialProperties(Material _mat)
	{
		mr_liquidTestTube.material.SetColor(shaderId_color, _mat.GetColor(shaderId_color));
		mr_liquidTestTube.material.SetColor(shaderId_sColor, _mat.GetColor(shaderId_sColor));
		mr_liquidTestTube.material.SetFloat(shaderId_surfaceFade, _mat.GetFloat(shaderId_surfaceFade));
		mr_liquidTestTube.material.SetFloat(shaderId_volumeFade, _mat.GetFloat(shaderId_volumeFade));
		mr_liquidTestTube.material.SetFloat(shaderId_emissionScalar, _mat.GetFloat(shaderId_emissionScalar));
	}
    
    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
	{
        UnsubscribeEvents();
	}

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// The order matters. HideButtons and the first ResetSpecimen must run while currentTab still
    /// points at the old tab. Reset then stops its coroutines before the index switches and
    /// ResetScene prepares the new specimen.
    /// </summary>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        HideButtons();
        ResetSpecimen();

		specimens[currentTab].go_specimenInWatchGlass.SetActive(false);

        Reset();
        currentTab = (short)(_currentTab - 1);
		currentSpecimen = specimens[currentTab];
		ResetScene();

		specimens[currentTab].go_specimenInWatchGlass.SetActive(true);
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.5f);
	}

	/// <summary>
	/// Uses currentTab, so it only disables the current tab's buttons.
	/// </summary>
	private void HideButtons()
	{
		for (int i = 0, count = str_buttons[currentTab].Length; i < count; i++)
		{
			HideButton(i);
		}
    }

    private void Reset()
    {
        StopCoroutines();
        // Stops the drip InvokeRepeating calls that AddSolution starts.
        CancelInvoke();
	}
    
    private void StopCoroutines()
    {
		StopAllCoroutines();

        // StopAllCoroutines only covers coroutines started on this component, so the handles from
        // Utilities are also passed to Utilities.CancelExecution.
        Utilities.CancelExecution(cr_changeLiquidLevelInTestTube);
        Utilities.CancelExecution(cr_scaleObjectInTestTube);
	}

    private void ResetScene()
    {
        ResetSolutions();
        ResetTestTube();
		ResetSpecimen();
		ResetSpoon();

		// Re-enables the first step, making the add-specimen button available again after any
		// reset.
		ShowButton(0);
    }

	private void ResetSolutions()
	{
		for (int i = 0, count = solutions.Length; i < count; i++)
		{
			solutions[i].liquid_reagentBottle.level = solutions[i].initialLevelOfReagentBottle;
			solutions[i].anim_dropper.Stop();
			solutions[i].tr_dropper.position = solutions[i].vec_initialPositionOfDropper;
			solutions[i].liquid_dropper.level = 0f;
			solutions[i].ps_dropperDrop.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
	}

	private void ResetTestTube()
	{
		anim_shakeTestTube.Stop();

		liquid_testTube.level = 0f;
		tr_saltPivotInTestTube.localScale = new Vector3(0f, 0f, 0f);
		SetTestTubeLiquidMaterialProperties(currentSpecimen.mat_testTubeLiquids[0]);

		mr_saltInTestTube.material.color = currentSpecimen.tr_specimen.GetComponent<MeshRenderer>().material.color;

		go_specimenInTestTubeLabel.SetActive(false);
	}

	private void ResetSpoon()
	{
		tr_spoon.localPosition = vec_initialPositionOfSpoon;
		tr_spoon.localRotation = qt_initialRotationOfSpoon;
	}

	/// <summary>
	/// Only the current tab's row is compared, so an ID from another tab falls through every branch
	/// and does nothing.
	/// </summary>
	private void OnParameterChange(string _parameter)
    {
		if (_parameter == str_buttons[currentTab][0])
		{
			OnAddSpecimen();
		}
		else if (_parameter == str_buttons[currentTab][1])
		{
			OnAddWater();
		}
		else if (_parameter == str_buttons[currentTab][2])
		{
			OnAddCuSO4();
		}
		else if (_parameter == str_buttons[currentTab][3])
		{
			OnAddSoda();
		}
		else if (_parameter == str_buttons[currentTab][4])
		{
			OnReset();
		}
    }

    private void OnAddSpecimen()
    {
        HideButton(0);
        StartCoroutine(AddSpecimen());
	}

	/// <summary>
	/// Pouring starts 1.835 s into the put animation. For liquids and solids, the tube is filled to
	/// 0.1 or the salt is scaled to full size after another 0.5 s. Both then wait out the rest of
	/// the clip plus 0.1 s; with a 4 s clip that wait is 4 - 1.835 - 0.5 + 0.1 = 1.765 s. A
	/// rigidbody waits until 0.05 s past the clip's end and then becomes a child of the test tube.
	/// </summary>
	private IEnumerator AddSpecimen()
	{
		Utilities.PlayAnimation(anim_putSpecimenInTestTube, str_putSpecimensInTestTube[currentTab], 1f);
		currentSpecimen.go_label.SetActive(false);

		yield return new WaitForSeconds(1.835f);

		if (currentSpecimen.ps_pouringParticle != null)
		{
			currentSpecimen.ps_pouringParticle.Play();
		}

		if (currentSpecimen.isLiquid)
		{
			yield return new WaitForSeconds(0.5f);

			cr_changeLiquidLevelInTestTube = Utilities.ChangeLiquidLevel(liquid_testTube, 0.1f, 0.5f);

			yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_putSpecimenInTestTube, str_putSpecimensInTestTube[currentTab]) - 1.835f - 0.5f + 0.1f);

		}
        else if (!currentSpecimen.isRigidbody)
        {
			yield return new WaitForSeconds(0.5f);

			cr_scaleObjectInTestTube = Utilities.ScaleObject(tr_saltPivotInTestTube, new Vector3(1f, 1f, 1f), 0.5f);

			yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_putSpecimenInTestTube, str_putSpecimensInTestTube[currentTab]) - 1.835f - 0.5f + 0.1f);
        }
		else
		{
			yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_putSpecimenInTestTube, str_putSpecimensInTestTube[currentTab]) - 1.835f + 0.05f);
		}

        if(currentSpecimen.isRigidbody){
			currentSpecimen.tr_specimen.parent = tr_testTube;
        }

		yield return new WaitForSeconds(0.1f);

        if(currentSpecimen.isRigidbody){
			currentSpecimen.tr_specimen.parent = tr_testTube;
        }

        if (currentSpecimen.ps_pouringParticle != null){
            currentSpecimen.ps_pouringParticle.Stop();
        }

        // After the transfer, the spoon return clip plays on the same Animation, and the water
        // step and the tube label appear only once that clip has finished.
        Utilities.PlayAnimation(anim_putSpecimenInTestTube, str_putSpecimensInTestTube[5], 1f);

		yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_putSpecimenInTestTube, str_putSpecimensInTestTube[5]));

		ShowButton(1);
		go_specimenInTestTubeLabel.SetActive(true);
	}

	private void OnAddWater()
	{
		HideButton(1);
		currentSolutionId = 0;
		currentSolution = solutions[currentSolutionId];
		StartCoroutine(AddSolution());
	}

	/// <summary>
	/// First the bottle level drops and the dropper fills over 1 s, and the coroutine waits for the
	/// fill. The dropper animation then plays for 1 s and pauses. Drips follow every 0.5 s, and the
	/// tube rises 0.01 per tick starting 0.5 s later. With 3 drops, the wait is 1.4 s: the dropper
	/// ticks at 0, 0.5 and 1.0 s (0.3 to 0), and the tube ticks at 0.5, 1.0 and 1.5 s before it is
	/// cancelled at 1.9 s.
	/// </summary>
	private IEnumerator AddSolution()
	{
		Utilities.ChangeLiquidLevel(currentSolution.liquid_reagentBottle, 0.6f - (0.01f * currentSolution.numberOfDrops), 1f);
		yield return Utilities.ChangeLiquidLevel(currentSolution.liquid_dropper, 0.1f * currentSolution.numberOfDrops, 1f);

		Utilities.PlayAnimation(currentSolution.anim_dropper, currentSolution.str_dropperAnimationName, 1f);

		yield return new WaitForSeconds(1f);

		Utilities.PauseAnimation(currentSolution.anim_dropper, currentSolution.str_dropperAnimationName);

		InvokeRepeating("DecrementLiquidLevelInDropper", 0f, 0.5f);
		InvokeRepeating("IncrementLiquidLevelInTestTube", 0.5f, 0.5f);

		yield return new WaitForSeconds(0.5f * currentSolution.numberOfDrops - 0.1f);

		CancelInvoke("DecrementLiquidLevelInDropper");

		Utilities.PlayAnimationInReverse(currentSolution.anim_dropper, currentSolution.str_dropperAnimationName, -1f);

		yield return new WaitForSeconds(0.5f);

		CancelInvoke("IncrementLiquidLevelInTestTube");

		anim_shakeTestTube.Play();

		// Only the water step shrinks a solid or rigidbody specimen to nothing over 1 s. A liquid
		// specimen has no object to shrink.
		if (currentSolutionId == 0)
		{
            Transform tr = null;
            if (currentSpecimen.isRigidbody)
            {
                tr = currentSpecimen.tr_specimen;
            }
            else if (!currentSpecimen.isLiquid)
            {
				tr = tr_saltPivotInTestTube;
			}

			if (tr != null)
			{
                cr_scaleObjectInTestTube = Utilities.ScaleObject(tr, new Vector3(0f, 0f, 0f), 1f);
            }
		}
        // Fades the tube liquid to the material for this step over 0.5 s: index 1 after water, 2
        // after CuSO4 and 3 after soda.
        StartCoroutine(ChangeTestTubeLiquidMaterialProperties(currentSpecimen.mat_testTubeLiquids[currentSolutionId + 1], 0.5f));

        if(currentSolutionId == 2){
            UIManager.ShowTip(1);
        }
		// Waits out the rest of the dropper clip, of which 1 s has already played. Water then
		// enables button 2 and CuSO4 enables button 3. After soda, AddSodaAndShowResult enables
		// reset.
		yield return new WaitForSeconds(Utilities.GetAnimationLength(currentSolution.anim_dropper, currentSolution.str_dropperAnimationName) - 1f);
        if(currentSolutionId < 2){
            ShowButton(currentSolutionId + 2);
        }
	}

	/// <summary>
	/// Called by InvokeRepeating. Each call removes one drop, matching the 0.1-per-drop fill from
	/// AddSolution.
	/// </summary>
	private void DecrementLiquidLevelInDropper()
	{
		currentSolution.liquid_dropper.level -= 0.1f;
		currentSolution.ps_dropperDrop.Play();
	}

	private void IncrementLiquidLevelInTestTube()
	{
		liquid_testTube.level += 0.01f;
	}

	/// <summary>
	/// Blends from the tube's current values toward the target material. On the last frame _t can
	/// pass 1, but Color.Lerp and Mathf.Lerp clamp t, so the values end exactly at the target. A
	/// zero duration makes _t infinite on the first frame, which finishes in one step.
	/// </summary>
	private IEnumerator ChangeTestTubeLiquidMaterialProperties(Material _mat, float _timeToChange)
	{
		Color _startColor = mr_liquidTestTube.material.GetColor(shaderId_color);
		Color _endColor = _mat.GetColor(shaderId_color);
		Color _startSColor = mr_liquidTestTube.material.GetColor(shaderId_sColor);
		Color _endSColor = _mat.GetColor(shaderId_sColor);
		float _startSurfaceFade = mr_liquidTestTube.material.GetFloat(shaderId_surfaceFade);
		float _endSurfaceFade = _mat.GetFloat(shaderId_surfaceFade);
		float _startVolumeFade = mr_liquidTestTube.material.GetFloat(shaderId_volumeFade);
		float _endVolumeFade = _mat.GetFloat(shaderId_volumeFade);
		float _startEmissionScalar = mr_liquidTestTube.material.GetFloat(shaderId_emissionScalar);
		float _endEmissionScalar = _mat.GetFloat(shaderId_emissionScalar);
		float _t = 0f;
		while (_t < 1f)
		{
			_t += Time.deltaTime / _timeToChange;

			Color _tempColor = Color.Lerp(_startColor, _endColor, _t);
			Color _tempSColor = Color.Lerp(_startSColor, _endSColor, _t);
			float _tempSurfaceFade = Mathf.Lerp(_startSurfaceFade, _endSurfaceFade, _t);
			float _tempVolumeFade = Mathf.Lerp(_startVolumeFade, _endVolumeFade, _t);
			float _tempEmissionScalar = Mathf.Lerp(_startEmissionScalar, _endEmissionScalar, _t);

			mr_liquidTestTube.material.SetColor(shaderId_color, _tempColor);
			mr_liquidTestTube.material.SetColor(shaderId_sColor, _tempSColor);
			mr_liquidTestTube.material.SetFloat(shaderId_surfaceFade, _tempSurfaceFade);
			mr_liquidTestTube.material.SetFloat(shaderId_volumeFade, _tempVolumeFade);
			mr_liquidTestTube.material.SetFloat(shaderId_emissionScalar, _tempEmissionScalar);

			yield return null;
		}
	}

	private void OnAddCuSO4()
	{
		HideButton(2);
		currentSolutionId = 1;
		currentSolution = solutions[currentSolutionId];
		StartCoroutine(AddSolution());
	}

	private void OnAddSoda()
	{
		HideButton(3);
		currentSolutionId = 2;
		currentSolution = solutions[currentSolutionId];
        StartCoroutine(AddSodaAndShowResult());
	}

    private IEnumerator AddSodaAndShowResult()
    {
        // Yielding on StartCoroutine waits until the whole solution sequence, including its final
        // wait, is done before the reset button is enabled.
        yield return StartCoroutine(AddSolution());
        ShowButton(4);
    }

	/// <summary>
	/// ResetScene re-enables button 0. The specimen, which ResetSpecimen had deactivated, is then
	/// shown again.
	/// </summary>
	private void OnReset()
	{
		HideButton(4);

        Reset();
        ResetScene();

        specimens[currentTab].tr_specimen.gameObject.SetActive(true);
	}

	/// <summary>
	/// Indexes the current tab's row. The two-argument HideButton is used at start to reach every
	/// tab.
	/// </summary>
	private void ShowButton(int _index)
	{
		parameterData.worldSpaceButton[str_buttons[currentTab][_index]].Enable();
	}

	private void HideButton(int _index)
	{
		parameterData.worldSpaceButton[str_buttons[currentTab][_index]].Disable();
	}

	private void HideButton(int _tab, int _index)
	{
		parameterData.worldSpaceButton[str_buttons[_tab][_index]].Disable();
	}
}
