/*
 * Runs a two-tab electroplating scene. In tab 0 the user pours CuSO4, adds H2SO4, picks a negative
 * plate, closes the plug key, may reverse the plates once, then resets. In tab 1, closing the key
 * plates a coin and then shows a medal. Start resolves scene objects by child index, builds the
 * controls through UIManager, sets the first state and subscribes; every later input arrives as a
 * string key in OnParameterChange. Timed steps run as coroutines and Invoke calls that Reset stops
 * together. The plate fields follow the child order under tr_electroPlating: child 0 is the
 * positive plate and child 1 the negative plate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO081407_Electroplating : MonoBehaviour
{
    /// <summary>
    /// Negative plate materials for one tab. materials_negativePlates is indexed first by tab, then
    /// by plate id, in the same order as that tab's plate list.
    /// </summary>
    [System.Serializable]
    private struct Materials
    {
        public List<Material> materials;
    }

    [Header("UI")]
    [SerializeField]
    private Sprite[] sprites_plugKeys;


    [Header("Watch glass")]
    [SerializeField]
    private Transform tr_watchGlass;


    [Header("Bottle")]
    [SerializeField]
    private Transform tr_reagentBottle;


    [Header("Glass rod")]
    [SerializeField]
    private Animator animator_glassRod;


    [Header("Plug key")]
    [SerializeField]
    private Transform tr_plugKey;


    [Header("Battery")]
    [SerializeField]
    private GameObject[] go_batteryCells;


    [Header("Beaker")]
    [SerializeField]
    private Transform tr_beaker;
    [SerializeField]
    private Color[] col_beakerLiquid;


    [Header("Eletroplating")]
    [SerializeField]
    private Transform tr_electroPlating;
    [SerializeField]
    private Material mat_wire;
    [SerializeField]
    private Materials[] materials_negativePlates;
    [SerializeField]
    private Material[] mat_positivePlates;

    #region parameter keys
    
    /// <summary>
    /// Every two-entry key array below is indexed by currentTab, so index 0 belongs to "simulation"
    /// and index 1 to "application".
    /// </summary>
    private string[] str_tabs = new string[] { "simulation", "application" };
    
    private string str_addCuSO4 = "addCuSO4";
    private string str_addH2SO4 = "addH2SO4";
    private string[] str_plugKeys = new string[] { "plugKeyInTab1", "plugKeyInTab2" };
    private string str_negativePlateType = "negativePlateType";
    /// <summary>
    /// Serves as the toggle group options and as the name prefix for a plate that is taken off; its
    /// index is negativePlateId.
    /// </summary>
    private List<string> str_negativePlates = new List<string>
    {
        "copper",
        "carbon",
        "zinc"
    };
    private string str_reverse = "reverse";
    private string[] str_voltages = new string[] { "voltageInTab1", "voltageInTab2" };
    private string str_voltageUnit = "voltageUnit";
    private string[] str_resets = new string[] { "resetInTab1", "resetInTab2" };
    #endregion
    
    private ParameterData parameterData;
    #region animation names
    
    private string str_addH2SO4AnimationName = "GARNOVO081407_AddH2SO4";
    /// <summary>
    /// Clip names indexed [tab][plate], matching the shape of anim_placeNegativePlate. Tab 1 has a
    /// single clip, which places the medal.
    /// </summary>
    private List<string>[] str_placeNegativePlate = new List<string>[]
    {
        new List<string>
        {
           "GARNOVO081407_PlaceCopperPlate",
            "GARNOVO081407_PlaceCarbonPlate",
            "GARNOVO081407_PlaceZincPlate"
        },
        new List<string>
        {
            "GARNOVO081407_ShowMedal"
        }
    };
    #endregion
    
    #region watch glass related
    
    private Animation anim_pourCuSO4;
    private Transform tr_watchGlassSalt;
    private ParticleSystem ps_watchGlassSalt;
    private Vector3 vec_initialPositionOfWatchGalss;
    /// <summary>
    /// Together with isH2SO4Added, decides which step button ChangeNegativePlate hides and then
    /// brings back.
    /// </summary>
    private bool isSaltAdded = false;
    #endregion
    
    #region dropper related
    
    private Animation anim_addH2SO4;
    private LiquidVolumeAnimator liquid_reagentBottle;
    private LiquidVolumeAnimator liquid_dropper;
    /// <summary>
    /// Bottle level captured at start so ResetDropper can refill the bottle.
    /// </summary>
    private float initialLevelOfReagentBottle;
    private ParticleSystem ps_drop;
    private Vector3 vec_initialPositionOfDropper;
    private bool isH2SO4Added = false;
    #endregion
    
    #region stir related
    
    /// <summary>
    /// Animator trigger hashes for the glass rod, computed once in GetReferencesOfDropper.
    /// </summary>
    private int animatorId_startStirring;
    private int animatorId_stopStirring;
    private int animatorId_resetStirring;
    #endregion
    
    #region plug key related

    private PlugKey scr_plugKey;
    private int shaderId_isCurrentFlowing;
    private int shaderId_masterSpeed;
    #endregion
    
    #region beaker related
    
    private MeshRenderer mr_beakerLiquid;
    private Transform tr_cuSO4PivotInBeaker;
    private ParticleSystem ps_rippleEffectInBeaker;
    private GameObject go_cuSO4SolutionInBeakerLabel;
    private GameObject go_waterLabel;
    private GameObject go_cuSO4H2SO4SolutionInBeakerLabel;
    private Coroutine cr_beakerColorChange;
    private Coroutine cr_scaleCuSO4Pivot;
    private Color col_initialBeakerLiquid;
    private int shaderId_sColor;
    private int shaderId_color;
    #endregion
    
    #region plate related
    
    /// <summary>
    /// Plate placement animations indexed [tab][plate]: three for tab 0 and one for tab 1.
    /// </summary>
    private List<Animation>[] anim_placeNegativePlate;

    /// <summary>
    /// Re-read from children 0 and 1 whenever the sibling order changes, so these always point at
    /// whichever plate is currently in each role.
    /// </summary>
    private Transform tr_positivePlate;
    private Transform tr_negativePlate;

    private MeshRenderer mr_negativePlate;
    private MeshRenderer mr_positivePlate;

    private Coroutine cr_negativePlateScaleObject;
    private Coroutine cr_positivePlateScaleObject;
    private Coroutine cr_negativePlateColorChange;

    private Vector3 vec_intialPositionOfPositivePlate;
    private Vector3 vec_intialPositionOfNegativePlate;
    private Vector3 vec_initialScaleOfPlates;

    /// <summary>
    /// Resting positions that DisableTab restores, indexed [tab][plate]. Entry 0 of each list is
    /// overwritten in GetReferencesOfElectroplating.
    /// </summary>
    private List<Vector3>[] vec_initialPositionsOfNegativePlates;
    private GameObject go_positivePlateLabel;
    private GameObject go_negativePlateLabel;
    private List<GameObject>[] go_negativePlateLabels;
    /// <summary>
    /// Index into the current tab's plate list; always 0 in tab 1.
    /// </summary>
    private int negativePlateId;
    #endregion
    
    #region others
    
    private bool isPlugKeyClosed = false;
    private bool isPlateReversed = false;
    /// <summary>
    /// Slider range and default voltage. These bounds also feed the deposit time and wire speed
    /// mappings.
    /// </summary>
    private float minVoltage = 1.5f;
    private float maxVoltage = 12f;
    private float defaultVoltage = 1.5f;
    private float currentVoltage;
    private Coroutine cr_positivePlateColorChange;
    /// <summary>
    /// One slot for each of the four lerp steps in Reverse, so StopCoroutines can cancel them.
    /// </summary>
    private Coroutine[] cr_reversePlates = new Coroutine[4];
    /// <summary>
    /// 0 or 1. It is 0 before any tab event arrives, so the initial setup builds tab 0.
    /// </summary>
    private short currentTab;
    #endregion

    #region base methods
    
    private void Start()
    {
        // References must exist before CreateUI anchors buttons to them, and parameterData must
        // exist before SetInitialParameters reads it.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        // mat_wire is a serialized material rather than a per-renderer copy, so its flow flags are
        // cleared here to keep them from staying set on that material.
        mat_wire.SetFloat(shaderId_isCurrentFlowing, 0f);
        mat_wire.SetFloat(shaderId_masterSpeed, 0f);
        UnsubscribeEvents();
    }
    #endregion
    
    #region get references and scene setup
    
    private void GetReferences()
    {
        GetReferencesOfWatchGlass();
        GetReferencesOfDropper();
        GetReferencesOfBeaker();
        GetReferencesOfPlugKey();
        GetReferencesOfElectroplating();
        GetReferencesOfPlates();
    }

    private void GetReferencesOfWatchGlass()
    {
        anim_pourCuSO4 = tr_watchGlass.GetComponent<Animation>();
        tr_watchGlassSalt = tr_watchGlass.GetChild(1);
        ps_watchGlassSalt = tr_watchGlass.GetChild(2).GetComponent<ParticleSystem>();
        vec_initialPositionOfWatchGalss = tr_watchGlass.position;
    }

    private void GetReferencesOfDropper()
    {
        anim_addH2SO4 = tr_reagentBottle.GetChild(2).GetComponent<Animation>();
        liquid_reagentBottle = tr_reagentBottle.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        liquid_dropper = anim_addH2SO4.transform.GetChild(2).GetComponent<LiquidVolumeAnimator>();
        ps_drop = anim_addH2SO4.transform.GetChild(3).GetComponent<ParticleSystem>();
        // Kept so ResetDropper can restore the bottle level and the dropper position.
        initialLevelOfReagentBottle = liquid_reagentBottle.level;
        vec_initialPositionOfDropper = anim_addH2SO4.transform.localPosition;
        animatorId_startStirring = Animator.StringToHash("StartStirring");
        animatorId_stopStirring = Animator.StringToHash("StopStirring");
        animatorId_resetStirring = Animator.StringToHash("ResetStirring");
    }

    private void GetReferencesOfBeaker()
    {
        tr_cuSO4PivotInBeaker = tr_beaker.GetChild(2);
        ps_rippleEffectInBeaker = tr_beaker.GetChild(3).GetComponent<ParticleSystem>();
        mr_beakerLiquid = tr_beaker.GetChild(1).GetComponent<MeshRenderer>();
        go_waterLabel = tr_beaker.GetChild(4).gameObject;
        go_cuSO4SolutionInBeakerLabel = tr_beaker.GetChild(5).gameObject;
        go_cuSO4H2SO4SolutionInBeakerLabel = tr_beaker.GetChild(6).gameObject;
        shaderId_sColor = Shader.PropertyToID("_SColor");
        shaderId_color = Shader.PropertyToID("_Color");
        // The starting liquid colour, restored by ResetBeaker in tab 0 and faded back to in the
        // reversed carbon case.
        col_initialBeakerLiquid = mr_beakerLiquid.material.GetColor(shaderId_color);
    }

    private void GetReferencesOfPlugKey()
    {
        scr_plugKey = tr_plugKey.GetComponent<PlugKey>();
        shaderId_isCurrentFlowing = Shader.PropertyToID("_IsCurrentFlowing");
        shaderId_masterSpeed = Shader.PropertyToID("_MasterSpeed");
    }

    private void GetReferencesOfElectroplating()
    {
        anim_placeNegativePlate = new List<Animation>[2];
        go_negativePlateLabels = new List<GameObject>[2];
        vec_initialPositionsOfNegativePlates = new List<Vector3>[2];
        Transform tr_plate;
        
        anim_placeNegativePlate[0] = new List<Animation>();
        go_negativePlateLabels[0] = new List<GameObject>();
        vec_initialPositionsOfNegativePlates[0] = new List<Vector3>();
        // Children 1 to 3 are the tab 0 plates, in the same order as str_negativePlates.
        for (int i = 1; i <= 3; i++)
        {
            tr_plate = tr_electroPlating.GetChild(i);
            anim_placeNegativePlate[0].Add(tr_plate.GetComponent<Animation>());
            go_negativePlateLabels[0].Add(tr_plate.transform.GetChild(1).gameObject);
            vec_initialPositionsOfNegativePlates[0].Add(tr_plate.localPosition);
        }
        // Child 1 starts as the mounted negative plate, so its own label starts hidden; EnableTab
        // hides entry 0 again for the same reason.
        go_negativePlateLabels[0][0].SetActive(false);
        
        
        anim_placeNegativePlate[1] = new List<Animation>();
        go_negativePlateLabels[1] = new List<GameObject>();
        vec_initialPositionsOfNegativePlates[1] = new List<Vector3>();
        tr_plate = tr_electroPlating.GetChild(4);
        anim_placeNegativePlate[1].Add(tr_plate.GetComponent<Animation>());
        go_negativePlateLabels[1].Add(tr_plate.transform.GetChild(1).gameObject);
        vec_initialPositionsOfNegativePlates[1].Add(tr_plate.localPosition);
        go_negativePlateLabels[1][0].SetActive(false);

        go_positivePlateLabel = tr_electroPlating.GetChild(9).gameObject;
        go_negativePlateLabel = tr_electroPlating.GetChild(10).gameObject;

        // Both first entries share this fixed resting position, so DisableTab sends them there
        // instead of to their scene positions.
        vec_initialPositionsOfNegativePlates[0][0] = vec_initialPositionsOfNegativePlates[1][0] = new Vector3(2.803f, 0.012f, 0f);
    }

    private void GetReferencesOfPlates()
    {
        tr_positivePlate = tr_electroPlating.GetChild(0);
        mr_positivePlate = tr_positivePlate.GetChild(0).GetComponent<MeshRenderer>();
        vec_intialPositionOfPositivePlate = tr_positivePlate.localPosition;
        
        
        #region negative plate

        // At start, child 1 is the first tab 0 plate, which is therefore the initial negative
        // plate.
        tr_negativePlate = tr_electroPlating.GetChild(1);
        mr_negativePlate = tr_negativePlate.GetChild(0).GetComponent<MeshRenderer>();
        vec_intialPositionOfNegativePlate = tr_negativePlate.localPosition;
        vec_initialScaleOfPlates = tr_negativePlate.localScale;
        #endregion
    }

    private void CreateUI()
    {
        int count = str_tabs.Length;
        for (int i = 0; i < count; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            // Each tab gets its own plug key button, reset button and voltage slider, keyed by
            // that tab's entry in the key arrays.
            UIManager.AddWorldSpaceButton(str_tabs[i], str_plugKeys[i], tr_plugKey.GetChild(2), new Vector3(0f, 0.5f, 0f), sprites_plugKeys);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_resets[i], tr_beaker, new Vector3(0f, 1.2f, 0f));
            UIManager.AddSlider(str_tabs[i], str_voltages[i], str_voltageUnit, minVoltage, maxVoltage, defaultVoltage);
        }
        // Only tab 0 gets the salt, acid, plate-type and reverse controls.
        UIManager.AddWorldSpaceButton(str_tabs[0], str_addCuSO4, tr_watchGlass, new Vector3(0f, 0.5f, 0f));
        UIManager.AddWorldSpaceButton(str_tabs[0], str_addH2SO4, tr_reagentBottle, new Vector3(0f, 1.2f, 0f));
        UIManager.AddToggleGroup(str_tabs[0], str_negativePlateType, str_negativePlates);
        UIManager.AddWorldSpaceButton(str_tabs[0], str_reverse, tr_beaker, new Vector3(0f, 1.2f, 0f));
        // Fetched after every control is added so it covers all the keys used later.
        parameterData = UIManager.GetParameterData();
    }
    #endregion
    
    #region set initial parameters
    
    private void SetInitialParameters()
    {
        ResetUI();
        // Hides the single tab 1 plate, since the scene starts on tab 0.
        SetNegativePlatesTo(1, false);
        HideCurrent();
        // The CuSO4 pivot stays at zero scale until PourSalt grows it.
        tr_cuSO4PivotInBeaker.localScale = new Vector3(0f, 0f, 0f);
        go_cuSO4SolutionInBeakerLabel.SetActive(false);
        go_cuSO4H2SO4SolutionInBeakerLabel.SetActive(false);
        currentVoltage = defaultVoltage;
        OnVoltageChange();
    }
    #endregion
    
    #region Events
    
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
    #endregion
    
    #region Tab Related
    
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab number 3 is ignored. Numbers 1 and 2 map to currentTab 0 and 1.
        if (_currentTab == 3)
            return;

        currentTab = (short)(_currentTab - 1);
        // Runs SwitchTab 0.1 s later. Two tab changes within that time queue two calls, and both
        // read the latest currentTab.
        Invoke("SwitchTab", 0.1f);
    }

    private void SwitchTab()
    {
        Reset();
        currentVoltage = parameterData.slider[str_voltages[currentTab]].value;
        OnVoltageChange();
        // Clears the tab being left. This runs before negativePlateId is updated, so DisableTab
        // still sees the id from that tab.
        DisableTab((short)(1 - currentTab));
        // Tab 1 has only one plate, so its id is 0.
        negativePlateId = currentTab == 0 ? parameterData.toggleGroup[str_negativePlateType].selected : 0;
        EnableTab(currentTab);
    }

    private void Reset()
    {
        Stop();
        ResetWatchGlass();
        ResetDropper();
        ResetBeaker();
        ResetPlugKey();
        ResetPlates();
        ResetUI();
    }

    private void Stop()
    {
        CancelInvoke();
        StopCoroutines();
        StopAllAnimations();
        StopDepositing();
    }

    private void StopCoroutines()
    {
        // The reverse lerps are cancelled through Utilities before StopAllCoroutines runs.
        int count = cr_reversePlates.Length;
        for (int i = 0; i < count; i++)
        {
            Utilities.CancelExecution(cr_reversePlates[i]);
        }
        StopAllCoroutines();
    }

    private void StopAllAnimations()
    {
        anim_pourCuSO4.Stop();
        anim_addH2SO4.Stop();
        // Returns the glass rod Animator to its idle state from wherever stirring stopped.
        animator_glassRod.SetTrigger(animatorId_resetStirring);
        int count1 = anim_placeNegativePlate.Length, count2;
        for (int i = 0; i < count1; i++)
        {
            count2 = anim_placeNegativePlate[i].Count;
            for (int j = 0; j < count2; j++)
            {
                anim_placeNegativePlate[i][j].Stop();
            }
        }
    }

    private void ResetWatchGlass()
    {
        tr_watchGlass.position = vec_initialPositionOfWatchGalss;
        tr_watchGlass.eulerAngles = new Vector3(0f, 0f, 0f);
        tr_watchGlassSalt.localScale = new Vector3(1f, 1f, 1f);
        tr_watchGlassSalt.localPosition = new Vector3(0f, 0f, 0f);
        tr_watchGlassSalt.gameObject.SetActive(true);
        // The watch glass and the bottle below are shown only in tab 0.
        tr_watchGlass.gameObject.SetActive(currentTab == 0);
        isSaltAdded = false;
    }
    
    private void ResetDropper()
    {
        liquid_reagentBottle.level = initialLevelOfReagentBottle;
        anim_addH2SO4.transform.localPosition = vec_initialPositionOfDropper;
        liquid_dropper.level = 0f;
        liquid_reagentBottle.transform.parent.gameObject.SetActive(currentTab == 0);
        isH2SO4Added = false;
    }
    
    private void ResetBeaker()
    {
        // Tab 0 starts from the captured colour; tab 1 uses its own colour from col_beakerLiquid.
        mr_beakerLiquid.material.SetColor(shaderId_sColor, currentTab == 0 ? col_initialBeakerLiquid : col_beakerLiquid[currentTab]);
        mr_beakerLiquid.material.SetColor(shaderId_color, currentTab == 0 ? col_initialBeakerLiquid : col_beakerLiquid[currentTab]);
        go_cuSO4SolutionInBeakerLabel.SetActive(false);
        go_cuSO4H2SO4SolutionInBeakerLabel.SetActive(false);
        go_waterLabel.SetActive(currentTab == 0);
        tr_cuSO4PivotInBeaker.localScale = new Vector3(0f, 0f, 0f);
    }

    private void ResetPlugKey()
    {
        scr_plugKey.ResetKey();
        HideCurrent();
        isPlugKeyClosed = false;
    }

    private void ResetPlates()
    {
        #region positive plate
        
        // Undoes the child swap from Reverse, so child 0 is again the original positive plate
        // before it is reset.
        if(isPlateReversed)
        {
            SwitchPlates();
            isPlateReversed = false;
        }
        tr_positivePlate.localPosition = vec_intialPositionOfPositivePlate;
        tr_positivePlate.localScale = vec_initialScaleOfPlates;
        mr_positivePlate.material = mat_positivePlates[currentTab];
        go_positivePlateLabel.SetActive(true);
        #endregion
        
        #region negative plate
        
        tr_negativePlate.localPosition = vec_intialPositionOfNegativePlate;
        tr_negativePlate.localEulerAngles = new Vector3(0f, 0f, 0f);
        tr_negativePlate.localScale = vec_initialScaleOfPlates;
        // The tab 0 negative material follows the current toggle choice; tab 1 always uses entry
        // 0.
        int negativeType = currentTab == 0 ? parameterData.toggleGroup[str_negativePlateType].selected : 0;
        mr_negativePlate.material = materials_negativePlates[currentTab].materials[negativeType];
        go_negativePlateLabel.SetActive(true);
        #endregion
    }

    private void ResetUI()
    {
        ShowToggleGroup();
        // Unlocks the slider, which OnPlaceKey locks while current flows.
        parameterData.slider[str_voltages[currentTab]].interactable = true;
        parameterData.worldSpaceButton[str_plugKeys[currentTab]].Reset();
        // Tab 0 restarts at the salt step, with the plug key hidden until acid is added. Tab 1
        // offers the plug key at once.
        if(currentTab == 0)
        {
            ShowButton(str_addCuSO4);
            HideButton(str_addH2SO4);
            HideButton(str_plugKeys[currentTab]);
        }
        else
        {
            ShowButton(str_plugKeys[currentTab]);
        }
        HideButton(str_reverse);
        HideButton(str_resets[currentTab]);
    }

    private void DisableTab(short _tab)
    {
        SetNegativePlatesTo(_tab, false);
        // Gives the mounted plate back a type name, "CoinPlatePivot" for tab 1, before EnableTab
        // renames the newly mounted one.
        string namePrefix = _tab == 0 ? str_negativePlates[negativePlateId] : "Coin";
        tr_negativePlate.name = namePrefix + "PlatePivot";
        // Iterates the list of currentTab (the tab being entered), not _tab, putting each of its
        // plates back to its resting position, rotation and base material.
        int count = anim_placeNegativePlate[currentTab].Count;
        Transform tr;
        for (int i = 0; i < count; i++)
        {
            tr = anim_placeNegativePlate[currentTab][i].transform;
            tr.localPosition = vec_initialPositionsOfNegativePlates[currentTab][i];
            tr.localEulerAngles = new Vector3(-90f, 0f, 0f);
            tr.GetChild(0).GetComponent<MeshRenderer>().material = materials_negativePlates[currentTab].materials[i];
        }
        tr_negativePlate.localPosition = vec_intialPositionOfNegativePlate;
        tr_negativePlate.localEulerAngles = new Vector3(0f, 0f, 0f);
        // The material comes from _tab with the previous negativePlateId.
        mr_negativePlate.material = materials_negativePlates[_tab].materials[negativePlateId];
    }

    private void SetNegativePlatesTo(short _tab, bool _setActive)
    {
        int count = anim_placeNegativePlate[_tab].Count;
        for (int i = 0; i < count; i++)
        {
            anim_placeNegativePlate[_tab][i].gameObject.SetActive(_setActive);
            go_negativePlateLabels[_tab][i].SetActive(_setActive);
        }
    }

    private void EnableTab(short _tab)
    {
        SetNegativePlatesTo(_tab, true);
        // Hides the first label again, then moves the chosen plate to sibling index 1 so
        // GetChild(1) below returns it as the negative plate.
        go_negativePlateLabels[_tab][0].SetActive(false);
        anim_placeNegativePlate[currentTab][negativePlateId].transform.SetSiblingIndex(1);

        // Re-reads the negative plate after the sibling move, since the old reference may now
        // point at another plate.
        tr_negativePlate = tr_electroPlating.GetChild(1);
        tr_negativePlate.name = "NegativePlatePivot";
        tr_negativePlate.localPosition = vec_intialPositionOfNegativePlate;
        tr_negativePlate.localEulerAngles = new Vector3(0f, 0f, 0f);
        tr_negativePlate.localScale = vec_initialScaleOfPlates;
        mr_negativePlate = tr_negativePlate.GetChild(0).GetComponent<MeshRenderer>();
        mr_negativePlate.material = materials_negativePlates[currentTab].materials[negativePlateId];

        tr_positivePlate.localPosition = vec_intialPositionOfPositivePlate;
        tr_positivePlate.localScale = vec_initialScaleOfPlates;
        mr_positivePlate.material = mat_positivePlates[_tab];
    }
    #endregion
    
    #region Parameter Related
    
    private void OnParameterChange(string _parameter)
    {
        // Dispatches on the key that changed. Plug key, voltage and reset keys are compared only
        // against the current tab's entry, so events for the other tab's controls fall through.
        if(_parameter == str_addCuSO4)
        {
            OnAddSalt();
        }
        else if(_parameter == str_addH2SO4)
        {
            OnAddH2SO4();
        }
        else if(_parameter == str_plugKeys[currentTab])
        {
            OnPlugKeyToggle();
        }
        else if(_parameter == str_reverse)
        {
            OnReverse();
        }
        else if(_parameter == str_negativePlateType)
        {
            OnNegativePlateChange();
        }
        else if(_parameter == str_voltages[currentTab])
        {
            OnVoltageChange();
            if (currentTab == 0)
            {
                UIManager.ShowTip(1);
            }
        }
        else if(_parameter == str_resets[currentTab])
        {
            OnReset();
        }
    }
    #endregion
    
    #region Add Salt
    
    private void OnAddSalt()
    {
        HideButton(str_addCuSO4);
        StartCoroutine(PourSalt());
    }

    private IEnumerator PourSalt()
    {
        // Timeline: the salt particles start 0.835 s after the pour animation, the CuSO4 pivot
        // grows over 1 s from about 1.8 s, the salt vanishes a frame later, and the labels swap
        // about 1 s after that.
        WaitForSeconds _waitforOneSecond = new WaitForSeconds(1f);
        HideToggleGroup();
        anim_pourCuSO4.Play();
        yield return new WaitForSeconds(0.835f);
        ps_watchGlassSalt.Play();
        yield return new WaitForSeconds(1f);
        // Stored so StopDepositing can cancel the scaling if a reset comes mid-pour.
        cr_scaleCuSO4Pivot = Utilities.ScaleObject(tr_cuSO4PivotInBeaker, new Vector3(1f, 1f, 1f), 1f);
        yield return new WaitForSeconds(0f);
        ps_watchGlassSalt.Stop();
        tr_watchGlassSalt.gameObject.SetActive(false);
        yield return _waitforOneSecond;
        go_waterLabel.SetActive(false);
        go_cuSO4SolutionInBeakerLabel.SetActive(true);
        isSaltAdded = true;
        ShowToggleGroup();
        ShowButton(str_addH2SO4);
    }
    #endregion
    
    #region Add H2SO4
    
    private void OnAddH2SO4()
    {
        HideButton(str_addH2SO4);
        StartCoroutine(AddH2SO4());
    }

    private IEnumerator AddH2SO4()
    {
        HideToggleGroup();
        // Lowers the bottle level without waiting, while the yield below waits for the dropper
        // fill to finish.
        Utilities.ChangeLiquidLevel(liquid_reagentBottle, 0.5f, 0.5f);
        yield return Utilities.ChangeLiquidLevel(liquid_dropper, 0.3f, 0.5f);
        Utilities.PlayAnimation(anim_addH2SO4, str_addH2SO4AnimationName, 1f);
        WaitForSeconds _addH2SO4AnimationLenght = new WaitForSeconds(Utilities.GetAnimationLength(anim_addH2SO4, str_addH2SO4AnimationName));
        yield return _addH2SO4AnimationLenght;
        // Drops fire every 0.5 s from 0 s and ripples from 0.25 s. Over 2.7 s that gives 6 drops
        // (0.3 of dropper level at 0.05 each) and 5 ripples.
        InvokeRepeating("DecreaseLiquidLevelInDropper", 0f, 0.5f);
        InvokeRepeating("ShowRippleEffectInBeaker", 0.25f, 0.5f);
        yield return new WaitForSeconds(2.7f);
        CancelInvoke("DecreaseLiquidLevelInDropper");
        CancelInvoke("ShowRippleEffectInBeaker");
        Utilities.PlayAnimationInReverse(anim_addH2SO4, str_addH2SO4AnimationName, -1f);
        animator_glassRod.SetTrigger(animatorId_startStirring);
        yield return new WaitForSeconds(2f);
        // The crystal pivot shrinks over 2 s while the liquid fades to
        // col_beakerLiquid[currentTab] over 1 s; stirring stops 3 s later.
        cr_scaleCuSO4Pivot = Utilities.ScaleObject(tr_cuSO4PivotInBeaker, new Vector3(0f, 0f, 0f), 2f);
        cr_beakerColorChange = Utilities.ChangeLiquidColor(mr_beakerLiquid.material, col_beakerLiquid[currentTab], 1f);
        yield return new WaitForSeconds(3f);
        animator_glassRod.SetTrigger(animatorId_stopStirring);
        go_cuSO4SolutionInBeakerLabel.SetActive(false);
        go_cuSO4H2SO4SolutionInBeakerLabel.SetActive(true);
        isH2SO4Added = true;
        ShowToggleGroup();
        // Only now is the plug key offered, so current can't flow before the acid step ends.
        ShowButton(str_plugKeys[currentTab]);
    }

    private void DecreaseLiquidLevelInDropper()
    {
        liquid_dropper.level -= 0.05f;
        ps_drop.Play();
    }

    private void ShowRippleEffectInBeaker()
    {
        ps_rippleEffectInBeaker.Play();
    }
    #endregion
    
    #region Toggle plug key
    
    private void OnPlugKeyToggle()
    {
        HideButton(str_plugKeys[currentTab]);
        // Each call flips the key. Reverse relies on this by calling it once to open the key and
        // once to close it.
        isPlugKeyClosed = !isPlugKeyClosed;
        if(isPlugKeyClosed)
        {
            // OnPlaceKey runs as the callback passed to PlaceKey, so depositing starts through
            // that callback rather than here.
            scr_plugKey.PlaceKey(OnPlaceKey);
        }
        else
        {
            OnRemoveKey();
            scr_plugKey.RemoveKey();
        }
    }

    private void OnPlaceKey()
    {
        HideToggleGroup();
        parameterData.slider[str_voltages[currentTab]].interactable = false;
        ShowCurrent();
        // Started by name so the StopCoroutine("StartDepositing") calls can stop it.
        StartCoroutine("StartDepositing");
    }

    private void ShowCurrent()
    {
        mat_wire.SetFloat(shaderId_isCurrentFlowing, 1f);
    }

    private IEnumerator StartDepositing()
    {
        float timeToDepositInSeconds, timeToDepositInHours;
        if(currentTab == 0)
        {
            if (!isPlateReversed)
            {
                // First run in tab 0: the negative plate grows to full scale while the positive
                // plate shrinks to (0.2, 0.13). The colour shift always takes 5 s, and the reverse
                // button appears halfway through.
                timeToDepositInSeconds = GetTimeToDepositInSeconds(1f);
                timeToDepositInHours = GetTimeToDepositInHours(timeToDepositInSeconds);
                float showReverseButtonIn = timeToDepositInSeconds / 2f;
                float timeToChangeColorCompletely = 5f;
                UIManager.ShowStopWatch(timeToDepositInHours, showReverseButtonIn);
                cr_negativePlateScaleObject = Utilities.ScaleObject(tr_negativePlate, new Vector3(1f, 1f, 1f), timeToDepositInSeconds);
                cr_positivePlateScaleObject = Utilities.ScaleObject(tr_positivePlate, new Vector3(0.2f, 0.13f, 1f), timeToDepositInSeconds);
                cr_negativePlateColorChange = Utilities.ChangeMaterialColor(mr_negativePlate.material, mr_positivePlate.material.color, timeToChangeColorCompletely);
                Invoke("ShowReverseButton", showReverseButtonIn);
                Invoke("AfterCompleteDeposition", timeToDepositInSeconds);
            }
            else
            {
                // After a reverse the roles are swapped, so the growing negative plate is the old
                // positive plate. Both plates move to 0.6 scale and trade colours; the new
                // positive plate takes the chosen plate type's base colour.
                timeToDepositInSeconds = GetTimeToDepositInSeconds(0.6f);
                timeToDepositInHours = GetTimeToDepositInHours(timeToDepositInSeconds);
                UIManager.ShowStopWatch(timeToDepositInHours, timeToDepositInSeconds);
                cr_negativePlateScaleObject = Utilities.ScaleObject(tr_negativePlate, new Vector3(0.6f, 0.6f, 1f), timeToDepositInSeconds);
                cr_positivePlateScaleObject = Utilities.ScaleObject(tr_positivePlate, new Vector3(0.6f, 0.6f, 1f), timeToDepositInSeconds);
                cr_negativePlateColorChange = Utilities.ChangeMaterialColor(mr_negativePlate.material, mr_positivePlate.material.color, timeToDepositInSeconds);
                cr_positivePlateColorChange = Utilities.ChangeMaterialColor(mr_positivePlate.material, materials_negativePlates[currentTab].materials[negativePlateId].color, timeToDepositInSeconds);
                Invoke("ShowResetButton", timeToDepositInSeconds);
                // The extra 0.01 s lets the Invoke of ShowResetButton at the same time fire first.
                yield return new WaitForSeconds(timeToDepositInSeconds + 0.01f);
                
                UIManager.ShowTip(3);
                timeToDepositInSeconds = GetTimeToDepositInSeconds(1f);
                float _timeToChangeColorCompletely = 5f;
                // For every plate type except index 1 ("carbon"), plating resumes as in the first
                // run. For carbon, only the negative plate grows and the beaker returns to its
                // starting colour.
                if (negativePlateId != 1)
                {
                    cr_negativePlateScaleObject = Utilities.ScaleObject(tr_negativePlate, new Vector3(1f, 1f, 1f), timeToDepositInSeconds);
                    cr_positivePlateScaleObject = Utilities.ScaleObject(tr_positivePlate, new Vector3(0.2f, 0.13f, 1f), timeToDepositInSeconds);
                    cr_negativePlateColorChange = Utilities.ChangeMaterialColor(mr_negativePlate.material, mr_positivePlate.material.color, _timeToChangeColorCompletely);
                }
                else
                {
                    cr_negativePlateScaleObject = Utilities.ScaleObject(tr_negativePlate, new Vector3(1f, 1f, 1f), timeToDepositInSeconds);          
                    cr_beakerColorChange = Utilities.ChangeLiquidColor(mr_beakerLiquid.material, col_initialBeakerLiquid, _timeToChangeColorCompletely);
                }
                Invoke("AfterCompleteDeposition", timeToDepositInSeconds);
            }
        }
        else
        {
            // Tab 1: only the positive plate shrinks, the coin takes its colour over half the
            // time, and the medal appears at that halfway point.
            timeToDepositInSeconds = GetTimeToDepositInSeconds(1f);
            timeToDepositInHours = GetTimeToDepositInHours(timeToDepositInSeconds);
            float showMedalIn = timeToDepositInSeconds / 2f;
            UIManager.ShowStopWatch(timeToDepositInHours, showMedalIn);
            cr_positivePlateScaleObject = Utilities.ScaleObject(tr_positivePlate, new Vector3(0.55f, 0.55f, 1f), timeToDepositInSeconds);
            cr_negativePlateColorChange = Utilities.ChangeMaterialColor(mr_negativePlate.material, mr_positivePlate.material.color, showMedalIn);
            Invoke("ShowMedalAfterDepositing", showMedalIn);
        }
    }

    private float GetTimeToDepositInSeconds(float _finalScaleOfNegativePlate)
    {
        // Time grows with the scale still to gain and falls with voltage. For example, x = 0.6,
        // target 1 and 3 V give 10 × (0.4 / 0.4) × (12 / 3) = 40 s. A plate already at or past the
        // target gives zero or a negative time.
        return 10f * ((_finalScaleOfNegativePlate - tr_negativePlate.localScale.x) / 0.4f) * (maxVoltage / currentVoltage);
    }

    private float GetTimeToDepositInHours(float _timeToDepositInSeconds)
    {
        // Stopwatch hours are half the seconds divided by 30, so 40 s shows as about 0.67 h.
        return 0.5f * (_timeToDepositInSeconds / 30f);
    }

    private void ShowReverseButton()
    {
        ShowButton(str_reverse);
        UIManager.ShowTip(2);
    }

    private void AfterCompleteDeposition()
    {
        StopDepositing();
        HideButton(str_reverse);
        ShowButton(str_resets[currentTab]);
        HideCurrent();
    }

    private void ShowResetButton()
    {
        ShowButton(str_resets[currentTab]);
    }

    private void ShowMedalAfterDepositing()
    {
        // Ends depositing without StopDepositing, so the positive plate keeps scaling; the key and
        // wire are reset directly here.
        StopCoroutine("StartDepositing");
        scr_plugKey.ResetKey();
        HideCurrent();
        anim_placeNegativePlate[currentTab][negativePlateId].Play();
        // The reset button waits for the medal clip's length before it appears.
        Invoke("ShowResetButton", Utilities.GetAnimationLength(anim_placeNegativePlate[currentTab][negativePlateId], str_placeNegativePlate[currentTab][negativePlateId]));
        UIManager.ShowTip(1);
    }

    private void OnRemoveKey()
    {
        HideCurrent();
        StopDepositing();
    }

    private void HideCurrent()
    {
        mat_wire.SetFloat(shaderId_isCurrentFlowing, 0f);
    }

    private void StopDepositing()
    {
        // Stops the depositing routine and every tracked effect, including the beaker and CuSO4
        // pivot changes started by the solution steps, and hides the stopwatch.
        StopCoroutine("StartDepositing");
        Utilities.CancelExecution(cr_positivePlateScaleObject);
        Utilities.CancelExecution(cr_negativePlateScaleObject);
        Utilities.CancelExecution(cr_negativePlateColorChange);
        Utilities.CancelExecution(cr_positivePlateColorChange);
        Utilities.CancelExecution(cr_beakerColorChange);
        Utilities.CancelExecution(cr_scaleCuSO4Pivot);
        UIManager.HideStopWatch();
    }
    #endregion
    
    #region Reverse
    
    private void OnReverse()
    {
        // Cancels the pending end of the first run so the reversed run can take over.
        CancelInvoke("AfterCompleteDeposition");
        HideButton(str_reverse);
        StartCoroutine(Reverse());
    }

    private IEnumerator Reverse()
    {
        // Opens the key, stopping deposition, before the plates move.
        OnPlugKeyToggle();
        yield return new WaitForSeconds(0.5f);
        go_positivePlateLabel.SetActive(false);
        go_negativePlateLabel.SetActive(false);

        tr_negativePlate.localEulerAngles = new Vector3(0f, 0f, 0f);
        // Four 0.334 s steps, each waiting for the one before: positive up, negative up and
        // across, positive down at the old negative x, negative down at the old positive x.
        yield return cr_reversePlates[0] = Utilities.LerpLocalPosition(tr_positivePlate, new Vector3(0.155f, 1.836f, 1.37f), 0.334f, Ease.Linear);
        yield return cr_reversePlates[1] = Utilities.LerpLocalPosition(tr_negativePlate, new Vector3(-0.23f, 1.836f, 1.37f), 0.334f, Ease.Linear);
        yield return cr_reversePlates[2] = Utilities.LerpLocalPosition(tr_positivePlate, new Vector3(-0.23f, 0.758f, 1.37f), 0.334f, Ease.Linear);
        yield return cr_reversePlates[3] = Utilities.LerpLocalPosition(tr_negativePlate, new Vector3(0.155f, 0.758f, 1.37f), 0.334f, Ease.Linear);

        isPlateReversed = true;
        // Swaps the child order so the moved plates take on their new roles.
        SwitchPlates();
        go_positivePlateLabel.SetActive(true);
        go_negativePlateLabel.SetActive(true);
        // Closes the key again, which starts StartDepositing through OnPlaceKey, now with
        // isPlateReversed set.
        OnPlugKeyToggle();
    }

    private void SwitchPlates()
    {
        // Moving child 1 to index 0 makes the old negative plate child 0 and the old positive
        // plate child 1, so calling this twice restores the order.
        tr_negativePlate.SetAsFirstSibling();
        UpdatePlatesProperties();
    }

    private void UpdatePlatesProperties()
    {
        tr_positivePlate = tr_electroPlating.GetChild(0);
        mr_positivePlate = tr_positivePlate.GetChild(0).GetComponent<MeshRenderer>();
        tr_negativePlate = tr_electroPlating.GetChild(1);
        mr_negativePlate = tr_negativePlate.GetChild(0).GetComponent<MeshRenderer>();
    }
    #endregion
    
    #region Negative Plate Change
    
    private void OnNegativePlateChange()
    {
        // Restarted by name so a new toggle choice cancels a change already in progress.
        StopCoroutine("ChangeNegativePlate");
        StartCoroutine("ChangeNegativePlate");
    }

    private IEnumerator ChangeNegativePlate()
    {
        HideToggleGroup();
        // Hides whichever step button is showing; the same checks at the end bring that button
        // back.
        if (!isSaltAdded)
        {
            HideButton(str_addCuSO4);
        }
        else if (!isH2SO4Added)
        {
            HideButton(str_addH2SO4);
        }
        else
        {
            HideButton(str_plugKeys[currentTab]);
        }
        go_negativePlateLabel.SetActive(false);
        // Gives the outgoing plate a type name and plays its placement clip backwards to take it
        // off.
        anim_placeNegativePlate[currentTab][negativePlateId].transform.name = str_negativePlates[negativePlateId] + "PlatePivot";
        Utilities.PlayAnimationInReverse(anim_placeNegativePlate[currentTab][negativePlateId], str_placeNegativePlate[currentTab][negativePlateId], -1f);
        WaitForSeconds _wfsOne = new WaitForSeconds(1f);
        yield return _wfsOne;
        go_negativePlateLabels[currentTab][negativePlateId].SetActive(true);
        // The new id is read only after the old plate is off, so the old label and clip are
        // handled with the previous id.
        negativePlateId = parameterData.toggleGroup[str_negativePlateType].selected;
        go_negativePlateLabels[currentTab][negativePlateId].SetActive(false);
        Utilities.PlayAnimation(anim_placeNegativePlate[currentTab][negativePlateId], str_placeNegativePlate[currentTab][negativePlateId], 1f);
        yield return _wfsOne;
        go_negativePlateLabel.SetActive(true);
        // The new plate becomes child 1 and takes the negative plate name, so the references
        // re-read below point at it.
        anim_placeNegativePlate[currentTab][negativePlateId].transform.SetSiblingIndex(1);
        anim_placeNegativePlate[currentTab][negativePlateId].transform.name = "NegativePlatePivot";
        tr_negativePlate = tr_electroPlating.GetChild(1);
        mr_negativePlate = tr_negativePlate.GetChild(0).GetComponent<MeshRenderer>();
        ShowToggleGroup();
        if (!isSaltAdded)
        {
            ShowButton(str_addCuSO4);
        }
        else if (!isH2SO4Added)
        {
            ShowButton(str_addH2SO4);
        }
        else
        {
            ShowButton(str_plugKeys[currentTab]);
        }
    }
    #endregion
    
    #region Voltage Change
    
    private void OnVoltageChange()
    {
        currentVoltage = parameterData.slider[str_voltages[currentTab]].value;
        // Passes the 1.5–12 V slider range and a 0.5–2.5 output range to set the wire's flow
        // speed.
        mat_wire.SetFloat(shaderId_masterSpeed, Utilities.GetLinearValue(minVoltage, maxVoltage, 0.5f, 2.5f, currentVoltage));
        int count = go_batteryCells.Length;
        // One cell per 1.5 V rounded up: 1.5 V gives 1 and 4 V gives 3. If there are fewer cells
        // than that, all of them are shown.
        int activeCellsCount = (int)Mathf.Ceil(currentVoltage / 1.5f);
        for (int i = 0; i < count; i++)
        {
            go_batteryCells[i].SetActive(i < activeCellsCount);
        }
    }
    #endregion
    
    #region OnReset
    
    private void OnReset()
    {
        // Hides the reset button first, since ResetUI also hides it and Reset then rebuilds the
        // current tab.
        HideButton(str_resets[currentTab]);
        Reset();
    }
    #endregion
    
    #region Utilities
    
    private void ShowButton(string _buttonKey)
    {
        // Enables the world-space button with this key; HideButton below disables it.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    private void ShowToggleGroup()
    {
        // Locks or unlocks the plate-type toggles. They are locked during each timed step so the
        // plate can't change mid-animation.
        parameterData.toggleGroup[str_negativePlateType].interactable = true;
    }

    private void HideToggleGroup()
    {
        parameterData.toggleGroup[str_negativePlateType].interactable = false;
    }
    #endregion
}
