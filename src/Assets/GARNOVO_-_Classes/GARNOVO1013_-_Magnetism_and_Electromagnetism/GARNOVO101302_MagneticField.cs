/*
 * Lets the user choose a field strength on a slider that resizes the magnet and the iron-dust
 * pattern, then sprinkle filings from a bottle, either with the world-space button or by clicking
 * the bottle while its label shows. A coroutine moves and tips the bottle, runs a particle system
 * and fades in the scattered and then the formed dust. It then moves the camera to a top view and
 * unlocks the field-line toggle and the reset button. The slider stays locked from the pour until
 * Reset, so the dust pattern keeps the scale it had when the pour started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;

/// <summary>
/// Controls the slider which scales the magnet and its field.
/// The user sprinkles iron filings around the magnet, which settle along the magnetic field pattern.
/// </summary>
public class GARNOVO101302_MagneticField : MonoBehaviour
{
    public Transform tr_magnet, tr_magneticField, tr_bottleIron, tr_ironParticle, tr_Lines;
    public Sprite[] spr_sprinkle;

    /// <summary>
    /// Found under the field object in SetInitialParameters; the formed dust's parent is the object
    /// the slider rescales.
    /// </summary>
    Transform tr_IronDustFormed, tr_IronDustScattered;

    Vector3 initialBottlePosition;

    /// <summary>
    /// True from starting to stopping the particle system, so Update keeps the emitter at the
    /// bottle's spout while the bottle moves and animates.
    /// </summary>
    bool pouringDust;

    GameObject go_panel;

    ParameterData parameters;

    string tab = "barMagnet", sliderName = "slider1", toggleName = "toggle1";
    string str_sprinkleButton = "sprinkle", str_resetButton = "reset";

    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeToEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(tab);

        // The slider bounds .01 and .05 are repeated in every GetLinearValue call below, so
        // changing them here means changing those calls too.
        UIManager.AddSlider(tab, sliderName, "T", .01f, .05f, .01f, decimalPlace: 3);
        UIManager.AddToggle(tab, toggleName, false);
        UIManager.AddWorldSpaceButton(tab, str_sprinkleButton, tr_bottleIron, new Vector3(0, 1.25f, 0), spr_sprinkle);
        UIManager.AddWorldSpaceButton(tab, str_resetButton, tr_bottleIron, new Vector3(-1, 1.25f, 0));

        parameters = UIManager.GetParameterData();

        // The reset button stays disabled until a pour has finished.
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    void SetInitialParameters()
    {
        tr_IronDustFormed = tr_magneticField.Find("IronDustFormed/Dust");
        tr_IronDustScattered = tr_magneticField.Find("IronDustScattered/Dust");

        parameters.toggle[toggleName].interactable = false;

        // Captured once at start, before any pour moves the bottle.
        initialBottlePosition = tr_bottleIron.position;
    }

    void SubscribeToEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        InputManager.OnPrimaryInputDown += OnPointerDown;
    }

    void OnDestroy()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        InputManager.OnPrimaryInputDown -= OnPointerDown;
    }

    void Update()
    {
        // The three GetChild(0) steps depend on the bottle's child hierarchy; reordering those
        // children moves the particle source.
        if (pouringDust)
            tr_ironParticle.position = tr_bottleIron.GetChild(0).GetChild(0).GetChild(0).position;
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        StopAllCoroutines();
        tr_bottleIron.GetComponent<Animation>().Play("GARNOVO101302_ResetBottle");
        tr_bottleIron.position = initialBottlePosition;
        Reset();
    }

    void OnParameterChange(string _parameterNameKey)
    {
        // These are separate ifs, but the four keys differ, so each change runs at most one
        // branch.
        if (_parameterNameKey == sliderName)
            ScaleMagnetAndField(parameters.slider[_parameterNameKey].value);

        if (_parameterNameKey == toggleName)
            ToggleShowLines(parameters.toggle[_parameterNameKey].isOn);

        if (_parameterNameKey == str_sprinkleButton)
            PerformTask();

        if (_parameterNameKey == str_resetButton)
            Reset();
    }

    void ScaleMagnetAndField(float _value)
    {
        // The slider bounds .01 and .05 are paired with 1.3 and 1.85 for the magnet's x and y; its
        // z is fixed at 1.5.
        float scaleMagnet = Utilities.GetLinearValue(.01f, .05f, 1.3f, 1.85f, _value);

        tr_magnet.localScale = new Vector3(scaleMagnet, scaleMagnet, 1.5f);

        // Only the formed dust's parent is scaled, on x and z; y stays at 1.
        tr_IronDustFormed.parent.localScale = new Vector3(Utilities.GetLinearValue(.01f, .05f, .85f, 1.208f, _value), 1f,
            Utilities.GetLinearValue(.01f, .05f, 1.56f, 2.21f, _value));
    }

    #region POUR IRON DUST
    void OnPointerDown(PointerData _ptrData)
    {
        // A click counts only while the bottle's label is active; PerformTask hides it and Reset
        // shows it again, so clicking during a pour cannot start a second coroutine.
        if (_ptrData.pressingObject != null && _ptrData.pressingObject.name == "BottleIron"
            && tr_bottleIron.Find("IronFilingLabel").gameObject.activeSelf)
            PerformTask();
    }

    void PerformTask()
    {
        parameters.worldSpaceButton[str_sprinkleButton].Disable();
        StartCoroutine(PourIronDust());
        parameters.slider[sliderName].interactable = false;
        tr_bottleIron.Find("IronFilingLabel").gameObject.SetActive(false);
    }

    IEnumerator PourIronDust()
    {
        tr_bottleIron.Find("Shadow").gameObject.SetActive(false);
        // Kept locally so the bottle returns to wherever it stood when the pour began.
        Vector3 _initialPosition = tr_bottleIron.position;
        tr_bottleIron.MoveTowards(new Vector3(2.1f, .87f, 0), .5f);
        yield return new WaitForSeconds(.5f);
        tr_bottleIron.GetComponent<Animation>().Play("GARNOVO101302_BottlePourMagnet");
        yield return new WaitForSeconds(.5f);

        tr_ironParticle.position = tr_bottleIron.GetChild(0).GetChild(0).GetChild(0).position;
        tr_ironParticle.GetComponent<ParticleSystem>().Play();
        pouringDust = true;
        yield return new WaitForSeconds(.3f);

        // The target alpha is tied to the slider: .01 is paired with .7 and .05 with 0, so a
        // stronger setting leaves a fainter scattered layer.
        tr_IronDustScattered.ChangeMaterialColor(new Color(1, 1, 1, Utilities.GetLinearValue(.01f, .05f, .7f, 0,
            parameters.slider[sliderName].value)), 6.5f);

        yield return new WaitForSeconds(1);

        tr_IronDustFormed.ChangeMaterialColor(new Color(1, 1, 1, 1), 7f);

        yield return new WaitForSeconds(6.5f);
        tr_magneticField.Find("IronFilingLabel").gameObject.SetActive(true);
        tr_ironParticle.GetComponent<ParticleSystem>().Stop();
        pouringDust = false;

        yield return new WaitForSeconds(.5f);
        tr_bottleIron.MoveTowards(_initialPosition, .5f);

        yield return new WaitForSeconds(.5f);
        tr_bottleIron.Find("Shadow").gameObject.SetActive(true);

        CameraManager.MoveCameraTo(Views.Top);
        CameraManager.ZoomCameraTo(5);

        // Alpha 200 of 255 slightly dims the formed dust once the camera is over it.
        tr_IronDustFormed.ChangeMaterialColor(new Color32(255, 255, 255, 200), 1.5f);
        yield return new WaitForSeconds(1.5f);
        parameters.worldSpaceButton[str_resetButton].Enable();
        parameters.toggle[toggleName].interactable = true;

        UIManager.ShowTip(1);
        // Invoked by name, so renaming ShowTip2 breaks the call without a compile error; Reset's
        // CancelInvoke drops a pending tip.
        Invoke("ShowTip2", 1);
    }

    void ShowTip2()
    {
        UIManager.ShowTip(2);
    }
#endregion

    void Reset()
    {
        CancelInvoke();
        // A zero-alpha colour hides both dust meshes until the next pour fades them in again.
        tr_IronDustScattered.GetComponent<MeshRenderer>().material.color = new Color(0, 0, 0, 0);
        tr_IronDustFormed.GetComponent<MeshRenderer>().material.color = new Color(0, 0, 0, 0);
        tr_Lines.gameObject.SetActive(false);

        parameters.worldSpaceButton[str_resetButton].Disable();
        parameters.worldSpaceButton[str_sprinkleButton].Enable();
        parameters.toggle[toggleName].interactable = false;
        // Switching the toggle off here matches the lines hidden just above.
        parameters.toggle[toggleName].isOn = false;
        parameters.slider[sliderName].interactable = true;

        tr_bottleIron.Find("IronFilingLabel").gameObject.SetActive(true);
        tr_magneticField.Find("IronFilingLabel").gameObject.SetActive(false);

        CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), .5f);
    }

    void ToggleShowLines(bool _isOn)
        {
        if (!_isOn)
            tr_Lines.gameObject.SetActive(false);
        else tr_Lines.gameObject.SetActive(true);
        }
    }
