/*
 * Simulates a stone dropped from an adjustable height and shows its potential, kinetic and total
 * energy as it falls. Sliders set mass (1 to 10) and height (10 to 100). Mass scales the stone,
 * its clamp hooks and the clamp offset, and height places the stone and clamp. Dropping makes the
 * rigidbody non-kinematic with heavy drag. Each frame, Update then reads the stone's height for
 * potential energy and takes kinetic energy as the energy captured at the drop minus that. A
 * collision reported by GARNOVO091102_Stone pins the readout to all-kinetic and offers reset,
 * which puts the stone back at the slider height.
 */
using UnityEngine;
using TMPro;
using PelmeLix;

public class GARNOVO091102_ConservationOfEnergy : MonoBehaviour
{
    [Header("Stone")]
    [SerializeField] private Transform tr_stonePivot;
    /// <summary>
    /// Uniform stone scale at minMass and at maxMass; SetMassOfStone interpolates between them by
    /// the mass fraction, and the clamp hooks copy the resulting y scale.
    /// </summary>
    [SerializeField] private float scaleForMinMass;
    [SerializeField] private float scaleForMaxMass;
    [SerializeField] private float heightOffset;

    [Header("Stand")]
    [SerializeField] private Transform tr_clamp;
    /// <summary>
    /// Clamp height above the stone at minMass and maxMass, interpolated by the same mass fraction
    /// as the stone scale.
    /// </summary>
    [SerializeField] private float clampOffsetforMinMass;
    [SerializeField] private float clampOffsetForMaxMass;

    [Header("UI")]
    [SerializeField] private Transform tr_resetButtonTarget;
    [SerializeField] private TextMeshProUGUI tmProUGUI_potentialEnergyFormula;
    [SerializeField] private TextMeshProUGUI tmProUGUI_kineticEnergyFormula;
    [SerializeField] private TextMeshProUGUI tmProUGUI_potentialEnergy;
    [SerializeField] private TextMeshProUGUI tmProUGUI_kineticEnergy;
    [SerializeField] private TextMeshProUGUI tmproUGUI_totalEnergy;
    [SerializeField] private GameObject go_hitGroundMessage;

    private ParameterData parameterData;

    private Rigidbody rb_stone;
    private Vector3 vec_intialPositionOfStone;
    private Quaternion qt_intialRotationOfStone;
    private Transform tr_rightClamp;
    private Transform tr_leftClmap;

    private string str_simulation = "simulation";
    private string str_mass = "mass";
    private string str_massUnit = "massUnit";
    private string str_height = "height";
    private string str_heightUnit = "heightUnit";
    private string str_slowModrop = "slowMoDrop";
    private string str_reset = "reset";
    private string str_pausePlay = "pasuePlay";
    private string[] str_pausePlayNames = { "pause", "play" };

    private float minMass = 1f;
    private float maxMass = 10f;
    private float defaultMass = 5f;
    private float currentMass;

    private float minHeight = 10f;
    private float maxHeight = 100f;
    private float defaultHeight = 50f;
    private float currentHeight;
    /// <summary>
    /// Converts the height fraction to the stone's y: slider 50 gives 0.5 × 8 = 4, and
    /// GetPotentialEnergy divides y by it to get the fraction back.
    /// </summary>
    private float heightMultiplier = 8;

    private bool didStoneTouchGround;
    private bool isStoneDropped;

    private bool isResetButtonShown;

    private bool shouldCheckForVelocity;

    /// <summary>
    /// Fixed at 10 and used only for the displayed energies and formula, not read from
    /// Physics.gravity.
    /// </summary>
    private float g = 10f;

    /// <summary>
    /// Energies are whole numbers: potential energy is rounded before the cast, and kinetic energy
    /// is a difference of these ints.
    /// </summary>
    private int currentPotentialEnergy;
    private int currentKineticEnergy;
    private int initialPotenialEnergy;
    private int finalKineticEnergy;
    private int totalEnergy;

    private string str_potentialEnergy;
    private string str_kineticEnergy;
    private string str_totalEnergy;

    private bool isPaused;

    // Start is called before the first frame update
    void Start()
    {
        // SetInitialParameters reads parameterData set by CreateUI and the rigidbody and clamp
        // children set by GetReferences, so these calls must keep this order.
        GetReferences();

        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    /// <summary>
    /// Connecting with components in the scene and setting up references.
    /// </summary>
    private void GetReferences()
    {
        rb_stone = tr_stonePivot.GetComponent<Rigidbody>();

        // Kept in local space; SetPositionOfStone copies its x and z each time the height changes.
        vec_intialPositionOfStone = tr_stonePivot.localPosition;

        qt_intialRotationOfStone = tr_stonePivot.localRotation;

        tr_rightClamp = tr_clamp.GetChild(0);

        tr_leftClmap = tr_clamp.GetChild(1);
    }

    /// <summary>
    /// Creating the parameteter and button for the user input.
    /// </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);

        UIManager.AddSlider(str_simulation, str_mass, str_massUnit, minMass, maxMass, defaultMass);
        UIManager.AddSlider(str_simulation, str_height, str_heightUnit, minHeight, maxHeight, defaultHeight);

        // The drop and pause/play buttons share one offset on the stone; only one is shown at a
        // time, as OnDrop, OnStoneTouchGround and Reset swap them.
        UIManager.AddWorldSpaceButton(str_simulation, str_slowModrop, tr_stonePivot, new Vector3(3f, 0f, 0f));

        UIManager.AddWorldSpaceButton(str_simulation, str_pausePlay, tr_stonePivot, new Vector3(3f, 0f, 0f), null, str_pausePlayNames);

        UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_resetButtonTarget, new Vector3(0f, 0f, 0f));

        parameterData = UIManager.GetParameterData();
    }

    /// <summary>
    /// Setting references and parameters.
    /// </summary>
    private void SetInitialParameters()
    {
        HideButton(str_pausePlay);
        HideButton(str_reset);

        // Applies the slider defaults: mass sets scale and clamp, then height moves the stone and
        // places the clamp again against the new stone height.
        OnMassChange();
        OnHeightChange();

        OnLoadLanguage();

        go_hitGroundMessage.SetActive(false);
    }

    void SubscribeEvents()
    {
        LanguageManager.OnLoadLanguage += OnLoadLanguage;

        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        LanguageManager.OnLoadLanguage -= OnLoadLanguage;

        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnLoadLanguage()
    {
        str_potentialEnergy = LanguageManager.GetWord("potentialEnergy");
        str_kineticEnergy = LanguageManager.GetWord("kineticEnergy");
        str_totalEnergy = LanguageManager.GetWord("totalEnergy");
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_mass)
            OnMassChange();
        else if (_parameter == str_height)
            OnHeightChange();
        else if (_parameter == str_slowModrop)
            OnDrop();
        else if (_parameter == str_pausePlay)
            OnPausePlay();
        else if (_parameter == str_reset)
            OnReset();
    }

    void OnMassChange()
    {
        currentMass = parameterData.slider[str_mass].value;

        // SetScaleOfClampHooks reads the scale SetMassOfStone just wrote, and SetPositionOfClamp
        // needs the new currentMass, so this order matters.
        SetMassOfStone();
        SetScaleOfClampHooks();
        SetPositionOfClamp();
    }

    void SetMassOfStone()
    {
        // Mass fraction is (m − 1) / 9: the default 5 gives 0.444, so the scale lies 44% of the
        // way from scaleForMinMass to scaleForMaxMass.
        float _scale = Mathf.Lerp(scaleForMinMass, scaleForMaxMass, (currentMass - minMass) / (maxMass - minMass));
        tr_stonePivot.localScale = new Vector3(_scale, _scale, _scale);

        rb_stone.mass = currentMass;
    }

    void SetScaleOfClampHooks()
    {
        float _newHeight = tr_stonePivot.localScale.y;
        Vector3 _scale = new Vector3(1f, _newHeight, _newHeight);

        tr_rightClamp.localScale = _scale;
        tr_leftClmap.localScale = _scale;
    }

    void OnHeightChange()
    {
        currentHeight = parameterData.slider[str_height].value;
        // Slider range 10 to 100 becomes 0.1 to 1.0, the fraction used by SetPositionOfStone and
        // the potential energy formula.
        currentHeight /= 100f;

        SetPositionOfStone();
        SetPositionOfClamp();
    }

    void SetPositionOfStone()
    {
        Vector3 _newPosition = vec_intialPositionOfStone;
        _newPosition.y = currentHeight * heightMultiplier;

        tr_stonePivot.position = _newPosition;
    }

    void SetPositionOfClamp()
    {
        Vector3 _newPosition = tr_clamp.localPosition;
        float _offsetHeight = Mathf.Lerp(clampOffsetforMinMass, clampOffsetForMaxMass, (currentMass - minMass) / (maxMass - minMass));
        // The clamp's local y is taken from the stone's world y plus the mass-dependent offset.
        _newPosition.y = tr_stonePivot.position.y + _offsetHeight;
        tr_clamp.localPosition = _newPosition;
    }

    void OnDrop()
    {
        HideButton(str_slowModrop);

        DisableUI();

        // Locks in the potential energy computed in the last Update; from now on it is the
        // displayed total and the source of kinetic energy.
        initialPotenialEnergy = currentPotentialEnergy;

        // High drag slows the fall; OnStoneTouchGround and Reset set it back to 0.
        rb_stone.drag = 20f;

        isStoneDropped = true;
        rb_stone.isKinematic = false;

        ShowButton(str_pausePlay);

        Invoke("TipDealy", 2f);
    }

    void TipDealy()
    {
        UIManager.ShowTip(1);
    }

    void DisableUI()
    {
        parameterData.slider[str_mass].interactable = false;
        parameterData.slider[str_height].interactable = false;
    }

    void OnPausePlay()
    {
        isPaused = !isPaused;

        // A kinematic rigidbody is not moved by physics, so pausing freezes the stone in place and
        // playing hands it back to the simulation.
        rb_stone.isKinematic = isPaused;
    }

    void OnReset()
    {
        HideButton(str_reset);

        Reset();
    }

    void Reset()
    {
        isStoneDropped = false;

        didStoneTouchGround = false;

        isResetButtonShown = false;

        rb_stone.drag = 0f;

        ResetStone();

        ResetUI();

        ShowButton(str_slowModrop);
    }

    void ResetStone()
    {
        // Made kinematic before moving so physics stops acting on it; OnHeightChange rereads the
        // height slider, locked during the run, and places stone and clamp again.
        rb_stone.isKinematic = true;
        tr_stonePivot.localRotation = qt_intialRotationOfStone;
        OnHeightChange();
    }

    void ResetUI()
    {
        parameterData.slider[str_mass].interactable = true;
        parameterData.slider[str_height].interactable = true;

        go_hitGroundMessage.SetActive(false);
    }

    void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }
    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    void Update()
    {
        // After landing the readout is pinned: PE 0 and KE equal to the energy captured at the
        // drop.
        if (didStoneTouchGround)
        {
            currentPotentialEnergy = 0;

            currentKineticEnergy = initialPotenialEnergy;
        }
        else
        {
            CalculateEnergies();
        }

        // Before the drop the total follows the current PE as sliders change; after it, the total
        // stays at the value captured in OnDrop.
        if (isStoneDropped)
        {
            totalEnergy = initialPotenialEnergy;
        }
        else
        {
            totalEnergy = currentPotentialEnergy;
        }

        ShowEnergies();
    }

    void CalculateEnergies()
    {
        currentPotentialEnergy = GetPotentialEnergy();
        // GetKineticEnergy uses totalEnergy from the previous frame, which after a drop already
        // equals initialPotenialEnergy.
        currentKineticEnergy = GetKineticEnergy();
    }

    int GetPotentialEnergy()
    {
        // Height comes from the rigidbody's y, floored at 0, and overwrites currentHeight so the
        // formula follows the fall. Example: mass 5 at slider 50 gives y 4, height 0.5, PE 5 × 10
        // × 0.5 = 25.
        currentHeight = rb_stone.position.y / heightMultiplier;

        if (currentHeight < 0f)
            currentHeight = 0f;

        float _potentialEnergy = currentMass * g * currentHeight;
        _potentialEnergy = Mathf.Round(_potentialEnergy);

        return (int)Mathf.Abs(_potentialEnergy);
    }

    int GetKineticEnergy()
    {
        // If stone is dropped, kinetic energy is
        // total energy - potential energy.
        if (isStoneDropped)
        {
            // E.g. total 25 and current PE 10 give KE 15.
            return totalEnergy - currentPotentialEnergy;
        }

        return 0;
    }

    void ShowEnergies()
    {
        // PE = mass x gravity x height.
        string _potentialEnergyFormula = string.Format("{0} x {1} x {2}", currentMass, g, currentHeight.ToString("0.00"));
        tmProUGUI_potentialEnergyFormula.text = _potentialEnergyFormula;
        
        // KE = 0.5 x mass x velocity^2,
        // velocity = sqrt(2 * KE / mass)
        float _velocity = Mathf.Sqrt((currentKineticEnergy * 2) / currentMass);
        // Velocity is recovered from KE for display: KE 25 with mass 5 gives sqrt(50 / 5) ≈ 3.16;
        // mass is at least 1, so the divisor is never zero.
        string _kineticEnergyFormula = string.Format("0.5 x {0} x {1}<sup>2</sup>", currentMass, _velocity.ToString("0.00"));
        tmProUGUI_kineticEnergyFormula.text = _kineticEnergyFormula;

        tmProUGUI_potentialEnergy.text = currentPotentialEnergy.ToString();
        tmProUGUI_kineticEnergy.text = currentKineticEnergy.ToString();
        tmproUGUI_totalEnergy.text = totalEnergy.ToString();
    }

    /// <summary>
    /// Calls when stone hits the ground.
    /// </summary>
    public void OnStoneTouchGround()
    {
        // Called by GARNOVO091102_Stone on collision; drag returns to 0 and the flag switches
        // Update to the landed readout.
        rb_stone.drag = 0f;

        didStoneTouchGround = true;

        go_hitGroundMessage.SetActive(true);
        HideButton(str_pausePlay);
        ShowButton(str_reset);
    }
}
