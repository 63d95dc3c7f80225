/*
 * Simulates a bulb circuit that shows the heating effect of current, with a working view and a
 * construction view. Start builds one tab holding a mode toggle group and a world-space plug key
 * button. It then caches scene objects, sets a 6 V supply and a 20 ohm bulb, and subscribes to
 * UIManager parameter events; OnDestroy removes that subscription. A plug key press flips
 * isPlugKeyOn, recomputes the current and animates the key, and the animation callback re-enables
 * the button and lights the wire and bulb. A mode change moves the camera, refreshes the glow and
 * swaps which label group is shown.
 */
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public class GARNOVO101209_ApplicationsOfHeatingEffect : MonoBehaviour
{
    #region Variables
    private string str_tabName = "tab1";

    private string str_keyPlugKey = "plugKey";

    private string str_selectModes = "SelectMode";
    /// <summary>
    /// Toggle indices follow this list order, so selection 0 means working mode and 1 means
    /// construction mode, as OnParameterChange reads them.
    /// </summary>
    private List<string> str_constructionAndWorking = new List<string>(){"working","construction"};//default is working

    private DigitalMeter scr_ammeterReading;

    public Material mat_wireCurrentFlow;//current flow speed and direction

    public GameObject go_filament;
    private GlowFromMKMaterial scr_filamentGlow;

    public GameObject go_bulbLensFlare;
    public MeshRenderer mr_bulbGlass;
    public Material mat_bulbGlass;
    public Material mat_bulbGlassGlowMK;

    private BulbIntensityControl scr_bulbIntensity;

    private GameObject go_structureLabelsControl;
    private GameObject go_mainLabelsControl;

    private PlugKey scr_plugKeyUpDown;
    public Transform tr_plugKey;
    public Sprite[] spr_plugKey;

    /// <summary>
    /// Filled by CreateUI and read by every handler that reaches the mode toggle or the plug key
    /// button, so CreateUI must run before events are subscribed.
    /// </summary>
    private ParameterData parameterData;

    //Float Variables
    private float currentInCircuit;
    private float supplyVoltageValue;

    private float wireCurrentSpeed;

    private float bulbResistance;

    //Bool Variables
    private bool isPlugKeyOn;

    private bool isWorkingModeOn;

    private float filamentGlowIntensityCoEfficient = 5;
    #endregion

    // Use this for initialization

    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    #region UI
    private void CreateUI()
    {
        UIManager.AddTab(str_tabName);
        UIManager.AddToggleGroup(str_tabName, str_selectModes, str_constructionAndWorking);

        UIManager.AddWorldSpaceButton(str_tabName, str_keyPlugKey, tr_plugKey, new Vector3(0f, 1f, 0f), spr_plugKey);

        parameterData = UIManager.GetParameterData();
    }
    #endregion

    #region Initialisations
    private void SetInitialParameters()
    {
        scr_plugKeyUpDown = transform.Find("SceneSetup/PlugKey").GetComponent<PlugKey>();
        go_structureLabelsControl = transform.Find("SceneSetup/StructureLabelsControl").gameObject;
        go_mainLabelsControl = transform.Find("SceneSetup/MainLabelsControl").gameObject;

        go_structureLabelsControl.SetActive(false);
        go_mainLabelsControl.SetActive(true);

        scr_filamentGlow = go_filament.GetComponent<GlowFromMKMaterial>();

        currentInCircuit = 0f;
        // With these values FindCircuitCurrent gives 6 / 20 = 0.3 while the key is in, and 0
        // otherwise.
        bulbResistance = 20f;

        supplyVoltageValue = 6f;

        wireCurrentSpeed = 0f;

        isPlugKeyOn = false;
        isWorkingModeOn = true;


        // The wire gets its fixed speed but starts with the flow hidden, so the wires look idle
        // until the key is placed.
        SetWirecurrentflowSpeedDirection();
        HideWireCurrent();
        scr_bulbIntensity = go_bulbLensFlare.GetComponent<BulbIntensityControl>();

        CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, false, true);
    }
    #endregion

    #region Events
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_keyPlugKey)
        {
            // Each press flips the state, so two presses return the circuit to off.
            isPlugKeyOn = !isPlugKeyOn;
            OnPlugKeyToggle();
        }

        else if (_parameter == str_selectModes)
        {
            //toggle 1 is working mode
            if (parameterData.toggleGroup[str_selectModes].selected == 0)
            {
                isWorkingModeOn = true;
                WorkingModeExecution();
            }

            //toggle 2 is construction mode
            else if (parameterData.toggleGroup[str_selectModes].selected == 1)
            {
                isWorkingModeOn = false;
                ConstructionModeExecution();
            }

            //Enable disable labels and lines
            StopCoroutine(ControlLabels());
            // Label groups switch at once; the coroutine then waits 0.5 s before asking UIManager
            // to show labels.
            StartCoroutine(ControlLabels());
        }
    }

    private void OnPlugKeyToggle()
    {
        // The button stays disabled until PlaceKey or RemoveKey invokes PlugKeyCallBack, so no
        // second press can arrive while the key is animating.
        parameterData.worldSpaceButton[str_keyPlugKey].Disable();

        // The current is recomputed before either branch, so the glow calls below and in the
        // callback see the new value.
        FindCircuitCurrent();
        SetWirecurrentflowSpeedDirection();

        if (isPlugKeyOn == true)
        {
            scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
        }

        else
        {
            // On removal the wire flow is hidden and the glow is updated at once with current 0,
            // without waiting for the callback.
            scr_plugKeyUpDown.RemoveKey(PlugKeyCallBack);
            HideWireCurrent();
            ControlBulbFilamentBrightness();
        }
    }

    private void PlugKeyCallBack()
    {
        parameterData.worldSpaceButton[str_keyPlugKey].Enable();

        // Only the placing path lights the wire and bulb here, after the key animation has
        // finished.
        if (isPlugKeyOn == true)
        {
            ShowWireCurrent();
            ControlBulbFilamentBrightness();
        }
    }

    private void WorkingModeExecution()
    {
        //bulb intensity control
        ControlBulbFilamentBrightness();

        CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, false, true);
    }

    private void ConstructionModeExecution()
    {
        //bulb intensity control function executes always but 
        //changes bulb intensity only in working mode
        ControlBulbFilamentBrightness();

        CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocationBulb"), transform.Find("CameraSetup/CameraTargetBulb"), 0.5f, false, true);

    }

    IEnumerator ControlLabels()
    {
        if (isWorkingModeOn == true)
        {
            go_structureLabelsControl.SetActive(false);
            go_mainLabelsControl.SetActive(true);
        }

        else
        {
            go_structureLabelsControl.SetActive(true);
            go_mainLabelsControl.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        UIManager.ShowLabel(true);

        yield return null;
    }
    #endregion

    #region Execution
    /// <summary>
    /// Turn on filament glow
    /// Intensity of glow depends upon the current flowing in the circuit
    /// Bulb glow is high intensity when plug key IS ON
    /// </summary>
    private void ControlBulbFilamentBrightness()
    {
        //if construction mode is on do not increase brightness of bulb
        if (isWorkingModeOn == true && isPlugKeyOn == true)
        {
            // Bulb intensity is raised only when working mode and the plug key are both on, so
            // construction mode skips it.
            scr_bulbIntensity.SetBulbIntensity(3f, 16f, 1f, 5f);
        }

        // The filament glow is always driven by the circuit current, so in either mode it follows
        // 0.3 with the key in and 0 with it out.
        scr_filamentGlow.GlowTheObject(currentInCircuit, 3f, 2f);
    }

    private void FindCircuitCurrent()
    {
        if (isPlugKeyOn == true)
        {
            // Ohm's law: 6 V / 20 ohm = 0.3.
            currentInCircuit = supplyVoltageValue / bulbResistance;
        }
        else
        {
            currentInCircuit = 0;
        }

    }

    private void SetWirecurrentflowSpeedDirection()
    {
        // The speed is a constant 3.5 whatever the current; only _IsCurrentFlowing decides whether
        // flow is visible.
        wireCurrentSpeed = 3.5f;
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", wireCurrentSpeed);
    }

    private void ShowWireCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
    }

    private void HideWireCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
    }

    #endregion
}
