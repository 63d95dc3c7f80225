/*
 * Runs a friction trial in which a battery setup on a chosen surface is pushed and its stopping
 * point is marked. Picking a surface shows that surface's object. The push button gives the
 * rigidbody a unit impulse along x, with that surface's friction coefficient as its linear drag.
 * Update watches the moving body until it slows down, then freezes it, plants a flag labelled with
 * the mass and shows a surface tip. The push and place-back buttons take turns, and the surface
 * choice is locked while the battery moves.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PelmeLix;

public class GARNOVO081201_FrictionFactors : MonoBehaviour
{
    [Header ("Battery")]
    [SerializeField] Transform tr_batterySetup;

    [Header ("Surfaces")]
    [SerializeField] GameObject[] go_surfaces;

    [Header ("Flags")]
    [SerializeField] Transform[] tr_flags;

    [HideInInspector] public bool isPlaceBack;
    [HideInInspector]public bool isBatteryPushed;
    [HideInInspector] public bool isSurfaceChangeLock;

    [Space(20)]
    [SerializeField] public float initialMass = 20f;

    ParameterData parameterData;

    string str_simulation = "simulation";
    string str_mass = "mass";
    string str_gram = "gram";
    string str_push = "push";
    string str_placeBack = "placeBack";
    string str_surface = "surface";
    string str_wood = "wood";
    string str_metal = "metal";
    string str_cloth = "cloth";

    List<string> ls_trials = new List<string>();

    Rigidbody rb_battery;

    Vector3 vec_initialPositionOfBatterySetup;
    Quaternion qt_initialRotationOfBatterySetup;

    float initialPositionOfFlag = 0.6f;
    float minPositionOfFlag = 0.45f;
    float maxositionOfFlag = 2.75f;
    float gapBetweenFlags = 0.1f;

    int numberFlagsPlaced = 0;

    float minMass = 15f;
    float maxMass = 30f;
    float defaultMass = 20f;

    short currentSurface = 0;

    float currentMass;

    bool isDestinationReached = false;

    float[] coeffOfFrictions =
        new float[]
        {
            0.7f,       //Wood
            0.4f,       //Metal
            1.5f        //Cloth
        };

    // Called by Unity in the very first frame (only if enabled)
    void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    // Get references of commponents
    void GetReferences()
    {
        rb_battery = tr_batterySetup.GetComponent<Rigidbody>();

        // The pose is saved here, before any push, because ResetBattery restores exactly this
        // position and rotation.
        vec_initialPositionOfBatterySetup = tr_batterySetup.position;
        qt_initialRotationOfBatterySetup = tr_batterySetup.rotation;
    }

    // Create ui panel
    void CreateUI()
    {
        UIManager.AddTab(str_simulation);

        UIManager.AddToggleGroup(str_simulation, str_surface, new List<string>{ str_wood, str_metal, str_cloth });

        UIManager.AddWorldSpaceButton(str_simulation, str_push, tr_batterySetup, new Vector3(1f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_placeBack, tr_batterySetup, new Vector3(1f, 1f, 0f));

        parameterData = UIManager.GetParameterData();
    }

    // Set initial parameters (like value, isInteractive, isActive)
    void SetInitialParameters()
    {
        // At the default mass of 20 the scale works out to 1.5, as traced in ChangeBatteryScale.
        currentMass = defaultMass;

        HideButton(str_placeBack);

        // Only surface 0 stays visible, which matches the starting value of currentSurface.
        DisableSurfacesExceptFirst();
        OnMassChange();
    }

    void DisableSurfacesExceptFirst()
    {
        for (int i = 1, count = go_surfaces.Length ;i < count ;i++)
            go_surfaces[i].SetActive(false);
    }

    void SubscribeEvents()
    {
        //Called when some paramater is changed in ui
        UIManager.OnParametersChange += OnParameterChange;
    }

    // Called by Unity only if gameObject is destroyed
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        //Called when some paramater is changed in ui
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        // The push and placeBack keys arrive from the world-space buttons, and the surface key
        // arrives from the toggle group.
        if (_parameter == str_surface)
            OnSurfaceChange();
        else if(_parameter == str_push)
            OnPushBattery();
        else if (_parameter == str_placeBack)
            OnPlaceBackBattery();
    }

    public void OnMassChange()
    {
        ChangeBatteryScale();
    }

    void ChangeBatteryScale()
    {
        // Maps mass in the range 15 to 30 onto a scale of 1 to 2.5. For example, 20 gives
        // (20-15)/15 = 1/3, which gives a scale of 1.5.
        float _scale = Mathf.Lerp(1, 2.5f, (currentMass - minMass) / (maxMass - minMass));
        tr_batterySetup.localScale = new Vector3(_scale, _scale, _scale);
    }

    public void OnSurfaceChange()
    {
        // The toggle order (wood, metal, cloth) must match the order of go_surfaces and
        // coeffOfFrictions, because the selected index is used for all three.
        go_surfaces[currentSurface].SetActive(false);
        currentSurface = (short)parameterData.toggleGroup[str_surface].selected;
        go_surfaces[currentSurface].SetActive(true);
    }

    public void OnPushBattery()
    {
        HideButton(str_push);
        // Locking the surface choice keeps the drag and the shown surface from changing while the
        // battery is still moving.
        DisableUI();

        isBatteryPushed = true;

        PushBattery();
    }

    void PushBattery()
    {
        rb_battery.drag = GetDragOfBatteryRigidBody();
        // The body has to be non-kinematic before AddForce, or the impulse would have no effect.
        rb_battery.isKinematic = false;

        //Pushing Force
        float force = 1;
        // An impulse of 1 changes the velocity by 1 divided by the rigidbody's mass. Higher drag
        // (cloth at 1.5, against metal at 0.4) makes the battery stop sooner.
        rb_battery.AddForce(new Vector3(1f, 0f, 0f) * force, ForceMode.Impulse);
    }

    float GetDragOfBatteryRigidBody()
    {
        return coeffOfFrictions[currentSurface];
    }

    public void OnPlaceBackBattery()
    {
        HideButton(str_placeBack);
        ResetBattery();
        EnableUI();

        ShowButton(str_push);
        isBatteryPushed = false;
    }

    void ResetBattery()
    {
        tr_batterySetup.position = vec_initialPositionOfBatterySetup;
        tr_batterySetup.rotation = qt_initialRotationOfBatterySetup;
        rb_battery.isKinematic = true;
    }

    void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    void EnableUI()
    {
        parameterData.toggleGroup[str_surface].interactable = true;
    }

    void DisableUI()
    {
        parameterData.toggleGroup[str_surface].interactable = false;
    }

    void Update()
    {
        if (!isBatteryPushed)
            return;

        // The outer check skips frames where the velocity is still exactly zero, such as before
        // the physics step has applied the impulse. Without it, the stop would be reported at
        // once.
        if (rb_battery.velocity.magnitude > 0f)
            if (rb_battery.velocity.magnitude < 0.05f)
            {
                // The flag is cleared first, so the stop is handled only once for each push.
                isBatteryPushed = false;
                OnDestinationReach();
            }
    }

    public void OnDestinationReach()
    {
        rb_battery.isKinematic = true;
        MileStone(tr_batterySetup.GetChild(0).position.x);
        // Tip numbers 1 to 3 match wood, metal and cloth.
        UIManager.ShowTip(currentSurface + 1);
        ShowButton(str_placeBack);
    }

    void MileStone(float _place)
    {
        // If mass and trial conducted earlier
        if (CheckWhetherTrialExists(currentSurface, (int)currentMass))
            return;

        // Clone a milestone at reached position
        GameObject _instance = Instantiate (tr_flags[currentSurface].gameObject, tr_flags[currentSurface].localPosition, tr_flags[currentSurface].localRotation, tr_flags[currentSurface].parent);
        _instance.SetActive (true);

        // Remember, new milestone must move away from others.
        if (initialPositionOfFlag - numberFlagsPlaced * gapBetweenFlags < minPositionOfFlag)
        {
            numberFlagsPlaced = 0;
            initialPositionOfFlag = maxositionOfFlag;
        }

        // The post-increment uses the current count for this flag and then moves the count on for
        // the next one.
        _instance.transform.localPosition = new Vector3(_place, _instance.transform.localPosition.y, initialPositionOfFlag - (numberFlagsPlaced++ * gapBetweenFlags));       
        
        // Label milestone with mass value
        TextMeshPro _txt = _instance.transform.GetChild(2).GetChild(0).GetComponent<TextMeshPro>();
        _txt.text = currentMass.ToString("F0");
    }

    // Check if particular trial is conducted earlier or new
    bool CheckWhetherTrialExists(int _surfaceId, int _mass)
    {
        int _count = ls_trials.Count;
        // The key joins the surface and the mass. For example, surface 0 with mass 20 gives "020".
        string _result = _surfaceId.ToString() + _mass.ToString();

        for (int i = 0 ;i < _count ;i++)
            if (ls_trials[i] == _result)
                return true;

        // Adding the key here means any later call with the same surface and mass returns true.
        ls_trials.Add(_result);
        return false;
    }
}
