/*
 * Runs an iron-filings experiment for a straight conductor: the user sprinkles filings and closes
 * the key, and the filing pattern, circular field lines and compass respond to the current. Start
 * builds the UI, resets state and then subscribes, and OnParameterChange sends each control to its
 * handler. Buttons unlock in sequence. Sprinkling enables the key and the polarity toggle, and
 * closing the key starts ChangeMagneticField, which then enables the field-lines toggle and the
 * compass and reset buttons. Resistance is shared between the GUI slider and the rheostat object;
 * once the key is in, both are locked and the current is fixed at 6 divided by that resistance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using TMPro;
using UnityEngine.UI;

public class GARNOVO101305_MagneticFieldStraightConductor : MonoBehaviour
{
  public Transform tr_magneticField;
  Transform tr_ironFilingsDeform;
  Transform tr_ironFilingsForm;
  public Transform tr_bottleIron;
  public Transform tr_ironParticle;
  public Transform tr_circularMagneticFieldLines;
  public Transform tr_compass;
  public GameObject go_bottleShadow;
  public Rheostat scr_rheostat;
  public PlugKey scr_key;
  public Cell scr_battery;
  public DigitalMeter scr_ammeter;
  public Material mat_wireCurrentFlow;
  public Material mat_wireCurrentFlowThroughConductor;
  public Sprite[] spr_sprinkle;
  public Sprite[] spr_placeKey;

  Vector3 initialBottlePosition;
  /// <summary>
  /// While true, Update keeps the particle emitter on the bottle's spout child every frame.
  /// </summary>
  bool isPouringDust = false;
  bool isBatteryRotate;
  /// <summary>
  /// Signed current shown on the ammeter; it is negative when the battery is rotated and stays 0
  /// until the key is placed.
  /// </summary>
  public float currentInCircuit = 0;
  /// <summary>
  /// Resistance on the slider's 10–100 scale; 50 is the start value.
  /// </summary>
  public float rheostatResistance;

  IEnumerator changeFieldCoroutine;
  string str_tab = "tab1";
  string str_keyRheostatResistance = "slider1";
  string str_keyReversePolarity = "toggle1";
  string str_keyShowMagneticField = "toggle2";
  string str_sprinkleButton = "sprinkle";
  string str_placeKey = "placeKey";
  string str_placeCompass = "Compass";
  string str_reset = "reset";

  List<string> resistanceDisplayTexts = new List<string>
    {
        "low",
        "medium",
        "high",
    };

  ParameterData parameter;

  #region UNITY API
  void Start()
  {
    CreateUI();
    SetInitialParameters();
    SubscribeEvents();
  }

  private void OnDestroy()
  {
    UnsubscribeEvents();
  }
  #endregion
  #region APP INITIAL METHODS
  void CreateUI()
  {
    UIManager.AddTab(str_tab);
    UIManager.AddSlider(str_tab, str_keyRheostatResistance, "Ω", 10, 100, 50, 0);
    UIManager.AddToggle(str_tab, str_keyReversePolarity, false);
    UIManager.AddToggle(str_tab, str_keyShowMagneticField, false);
    UIManager.AddWorldSpaceButton(str_tab, str_sprinkleButton, tr_bottleIron, new Vector3(0f, 1f, 0f), spr_sprinkle);
    UIManager.AddWorldSpaceButton(str_tab, str_placeKey, scr_key.transform.Find("Key"), new Vector3(0f, 0.4f, 0f), spr_placeKey);
    UIManager.AddWorldSpaceButton(str_tab, str_placeCompass, tr_magneticField, new Vector3(-0.5f, 0.5f, 0.5f));
    UIManager.AddWorldSpaceButton(str_tab, str_reset, tr_bottleIron, new Vector3(0f, 1f, 0f));

    parameter = UIManager.GetParameterData();
    // The polarity toggle stays locked until PourIronDust finishes.
    parameter.toggle[str_keyReversePolarity].interactable = false;
  }

  void SetInitialParameters()
  {
    // The reset, key and compass buttons and the field-lines toggle all start locked and unlock in
    // order as the experiment moves forward.
    parameter.worldSpaceButton[str_reset].Disable();
    parameter.worldSpaceButton[str_placeKey].Disable();
    parameter.worldSpaceButton[str_placeCompass].Disable();
    parameter.toggle[str_keyShowMagneticField].interactable = false;

    // Both filings objects are found by child name, and the later fades and scaling depend on
    // these lookups.
    tr_ironFilingsDeform = tr_magneticField.Find("IronFillingDeformed");
    tr_ironFilingsForm = tr_magneticField.Find("IronFillingFormed");

    isPouringDust = false;
    isBatteryRotate = false;
    SetWireCurrentFlowValues();

    initialBottlePosition = tr_bottleIron.position;
    currentInCircuit = 0;
    rheostatResistance = 50;
    HideCurrent();
    tr_compass.gameObject.SetActive(false);
  }

  void SubscribeEvents()
  {
    UIManager.OnParametersChange += OnParameterChange;
    scr_rheostat.OnResistanceChange += OnRheostatChange;
  }

  void UnsubscribeEvents()
  {
    UIManager.OnParametersChange -= OnParameterChange;
    // The null check skips the rheostat unsubscribe when that object is already gone at teardown;
    // Unity's null comparison also reports destroyed objects as null.
    if (scr_rheostat != null)
      scr_rheostat.OnResistanceChange -= OnRheostatChange;
  }

  void Update()
  {
    if (isPouringDust == true)
    {
      // The path is bottle, then first child, then first child, so the particles follow the spout
      // while the pour animation moves the bottle.
      tr_ironParticle.position = tr_bottleIron.GetChild(0).GetChild(0).position;
    }
  }

  void Reset()
  {
    // Reloads the scene instead of undoing each change, which also clears the slider lock.
    Utilities.ReloadScene();
  }
  #endregion
  #region COMPONENT INTERACTION METHODS
  void OnParameterChange(string _paramterNameKey)
  {
    // Any key not matched below, including the polarity toggle, falls through to RotateBattery.
    if (_paramterNameKey == str_keyRheostatResistance)
    {
      OnRheostatChangeFromGUI();
    }
    else if (_paramterNameKey == str_keyShowMagneticField)
    {
      ToggleShowLines(parameter.toggle[str_keyShowMagneticField].isOn);
    }
    else if (_paramterNameKey == str_sprinkleButton)
    {
      PerformTask();
    }
    else if (_paramterNameKey == str_placeKey)
    {
      PlaceKey();
    }
    else if (_paramterNameKey == str_placeCompass)
    {
      PlaceCompass();
    }
    else if (_paramterNameKey == str_reset)
    {
      Reset();
    }
    else RotateBattery();
  }

  /// <summary>
  /// Set when the key is placed, it blocks syncing in both directions so the resistance used for
  /// the current cannot change afterwards. Nothing in this class clears it; the reset button
  /// reloads the scene.
  /// </summary>
  bool islockRheostatSlider;
  void OnRheostatChangeFromGUI()
  {
    if (islockRheostatSlider)
      return;
    rheostatResistance = parameter.slider[str_keyRheostatResistance].value;
    // The slider's 10–100 range and the rheostat's 0–10 range are converted in both directions
    // here and in OnRheostatChange, so changing either control updates the other.
    scr_rheostat.SetResistance(Utilities.GetLinearValue(10, 100, 0, 10, rheostatResistance));
  }

  void OnRheostatChange()
  {
    if (islockRheostatSlider)
      return;
    rheostatResistance = Utilities.GetLinearValue(0, 10, 10, 100, scr_rheostat.GetResistance());
    parameter.slider[str_keyRheostatResistance].value = rheostatResistance;
  }

  void PerformTask()
  {
    parameter.worldSpaceButton[str_sprinkleButton].Disable();
    tr_bottleIron.Find("IronFilingLabel").gameObject.SetActive(false);
    StartCoroutine(PourIronDust());
    go_bottleShadow.SetActive(false);
  }

  IEnumerator ChangeMagneticField()
  {
    // With the battery not rotated the sign is -1, which mirrors the circular lines on x to show
    // the opposite direction.
    float _sign = isBatteryRotate ? 1 : -1;

    // Read like the rheostat conversions, resistance 100 gives 0.3 and resistance 10 gives 0.6, so
    // lower resistance (more current) draws larger lines; the filings scale the same way from 0.5
    // to 1.
    float _scaleCircularFieldLines = Utilities.GetLinearValue(100, 10, 0.3f, 0.6f, rheostatResistance);
    tr_circularMagneticFieldLines.localScale = new Vector3(_sign * _scaleCircularFieldLines, _scaleCircularFieldLines, 1);
    tr_compass.GetComponent<Compass>().isDirectionReversed = isBatteryRotate;

    float _scaleIronFilings = Utilities.GetLinearValue(100, 10, 0.5f, 1f, rheostatResistance);
    tr_ironFilingsForm.localScale = new Vector3(_scaleIronFilings, _scaleIronFilings, _scaleIronFilings);

    StartCoroutine(ChangeMaterialColorProcess(tr_ironFilingsForm.GetChild(0), new Color(1, 1, 1, 1), 2f));
    // Formed filings fade to opaque over 2 s, while the deformed layer fades to partial alpha: 0.5
    // at resistance 100, down to 0.25 at 10.
    StartCoroutine(ChangeMaterialColorProcess(tr_ironFilingsDeform.GetChild(0), new Color(1, 1, 1, Utilities.GetLinearValue(100, 10, 0.5f, 0.25f, rheostatResistance)), 1.5f));
    // The 2 s wait matches the longer fade before the next controls and the tip appear.
    yield return new WaitForSeconds(2);
    parameter.toggle[str_keyShowMagneticField].interactable = true;
    UIManager.ShowTip(1);

    parameter.worldSpaceButton[str_placeCompass].Enable();
    parameter.worldSpaceButton[str_reset].Enable();
  }

  IEnumerator ChangeMaterialColorProcess(Transform _transform, Color32 _targetColor, float _time)
  {
    // Renderer.material gives this renderer its own material instance, so the fade does not change
    // the shared asset.
    Material _matToChange = _transform.GetComponent<MeshRenderer>().material;
    Color32 _startColor = _matToChange.color;
    float _t = 0;
    // _t grows by the share of _time that passed this frame; with _time 2 at 60 frames per second
    // the fade takes about 120 frames. The assignment after the loop snaps to the exact target,
    // because the loop stops just short of 1.
    while (_t < 1)
    {
      _matToChange.color = Color32.Lerp(_startColor, _targetColor, _t);
      _t += Time.deltaTime / _time;
      yield return null;
    }
    _matToChange.color = _targetColor;
  }

  Color32 GetMageticField(float _pointOfTime, bool _formedImage = true)
  {
    // Formed images go from transparent to white and reach full white at 0.8 because of the 1.25
    // factor, since Color32.Lerp clamps its t; unformed images fade the other way over the whole
    // range.
    _pointOfTime = Mathf.Clamp(_pointOfTime, 0, 1);
    Color32 _colorWhite = Color.white;
    Color32 _colorTransparent = new Color32(255, 255, 255, 0);

    if (!_formedImage)
      return Color32.Lerp(_colorWhite, _colorTransparent, _pointOfTime);

    return Color32.Lerp(_colorTransparent, _colorWhite, _pointOfTime * 1.25f);
  }

  IEnumerator PourIronDust()
  {
    Vector3 _initialPosition = tr_bottleIron.position;
    // Moves the bottle to a fixed pouring position over 0.6 s and waits that long before playing
    // the pour animation.
    Utilities.MoveTowards(tr_bottleIron, new Vector3(1.11f, 0.9f, 0.8f), 0.6f, Ease.In);
    yield return new WaitForSeconds(0.6f);

    tr_bottleIron.GetComponent<Animation>().Play("GARNOVO101305_BottlePourIronFiling");
    yield return new WaitForSeconds(0.5f);
    // The emitter is placed before Play so the first particles start at the spout; Update tracks
    // it afterwards while isPouringDust is true.
    tr_ironParticle.position = tr_bottleIron.GetChild(0).GetChild(0).position;
    tr_ironParticle.GetComponent<ParticleSystem>().Play();
    isPouringDust = true;
    // Filings fade in over 6.1 s, the same time the particles run.
    StartCoroutine(ChangeMaterialColorProcess(tr_magneticField.GetChild(0).GetChild(0), new Color(1, 1, 1, 1), 6.1f));
    yield return new WaitForSeconds(6.1f);

    tr_ironParticle.GetComponent<ParticleSystem>().Stop();
    tr_magneticField.Find("IronFilingLabel").gameObject.SetActive(true);
    isPouringDust = false;
    yield return new WaitForSeconds(0.5f);

    Utilities.MoveTowards(tr_bottleIron, _initialPosition, 0.5f, Ease.Linear);
    yield return new WaitForSeconds(0.5f);
    go_bottleShadow.SetActive(true);
    // The key and polarity controls unlock only after the bottle is back in place.
    parameter.worldSpaceButton[str_placeKey].Enable();
    parameter.toggle[str_keyReversePolarity].interactable = true;
  }

  void PlaceKey()
  {
    parameter.toggle[str_keyReversePolarity].interactable = false;
    parameter.worldSpaceButton[str_placeKey].Disable();
    StartCoroutine(PlaceKeyCoroutine());
  }

  void RotateBattery()
  {
    parameter.toggle[str_keyReversePolarity].interactable = false;
    StartCoroutine(RotateBatteryCoroutine());
  }

  IEnumerator RotateBatteryCoroutine()
  {
    // The 0.3 s and 1.3 s waits surround the battery turn, and the flow speed is updated after it
    // completes.
    parameter.worldSpaceButton[str_placeKey].Disable();
    yield return new WaitForSeconds(0.3f);
    isBatteryRotate = scr_battery.RotateBattery();
    yield return new WaitForSeconds(1.3f);
    SetWireCurrentFlowValues();
    parameter.worldSpaceButton[str_placeKey].Enable();
    parameter.toggle[str_keyReversePolarity].interactable = true;
  }

  void ToggleShowLines(bool _isOn)
  {
    if (!_isOn)
    {
      tr_circularMagneticFieldLines.gameObject.SetActive(false);
    }
    else tr_circularMagneticFieldLines.gameObject.SetActive(true);
  }

  IEnumerator PlaceKeyCoroutine()
  {
    islockRheostatSlider = true;
    scr_key.PlaceKey();

    yield return new WaitForSeconds(0.3f);
    // Example: resistance 50 gives 6/50 = 0.12, shown as -0.12 when the battery is rotated; the
    // slider lock set at the start of this coroutine keeps the resistance fixed.
    currentInCircuit = 6f / rheostatResistance;
    if (isBatteryRotate)
      currentInCircuit = -currentInCircuit;

    scr_ammeter.text = currentInCircuit.ToString();

    CameraManager.MoveCameraTo(Views.Top);
    CameraManager.ZoomCameraTo(4f);
    changeFieldCoroutine = ChangeMagneticField();
    StartCoroutine(changeFieldCoroutine);

    // Both resistance inputs are disabled so the ammeter reading stays consistent with the field
    // that is drawn.
    parameter.slider[str_keyRheostatResistance].interactable = false;
    scr_rheostat.DisableInteration();
    SetWireCurrentFlowValues();
    ShowCurrent();
  }

  void PlaceCompass()
  {
    parameter.worldSpaceButton[str_placeCompass].Disable();
    StartCoroutine(PlaceCompassProcess());
  }

  IEnumerator PlaceCompassProcess()
  {
    CameraManager.MoveCameraTo(Views.Top);
    CameraManager.ZoomCameraTo(4f);
    // The compass only becomes visible here; ChangeMagneticField has already set its direction.
    tr_compass.gameObject.SetActive(true);
    yield return new WaitForSeconds(1);
    UIManager.ShowTip(2);
  }

  void SetWireCurrentFlowValues()
  {
    // Current sizes 0.06–0.6 (resistance 100 to 10) map to speeds 2–4, with a mirrored negative
    // range. Example: resistance 10 gives 0.6 and speed 4, so the wires get -4 and the conductor
    // -2.
    float _wireFlowSpeed = Utilities.GetLinearValue(6f / 100f, 6f / 10f, 2, 4, currentInCircuit);
    if (currentInCircuit < 0)
      _wireFlowSpeed = Utilities.GetLinearValue(-6f / 100f, -6f / 10f, -2, -4, currentInCircuit);

    mat_wireCurrentFlow.SetFloat("_MasterSpeed", -_wireFlowSpeed);
    mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", -_wireFlowSpeed / 2);
  }

  void ShowCurrent()
  {
    mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
    mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1);
  }
  void HideCurrent()
  {
    mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
    mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
  }
  #endregion
}
