/*
 * Drives a circuit scene in which a plug key and a reversible battery control whether current
 * flows and which way a compass needle deflects. Events from one toggle and one world-space button
 * arrive through OnParameterChange, which sends them to the battery handler or the key handler.
 * Each handler locks the controls and starts a coroutine that waits for the key or battery
 * animation. The coroutine then updates the shared state (keyPluggedIn, isBatteryRotate), the
 * compass, and two wire materials whose shader speed and flow flag show the current. Controls are
 * re-enabled at the end of each coroutine, so an action normally finishes before another starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using TMPro;
using UnityEngine.UI;

public class GARNOVO101304_MagneticFieldDirection : MonoBehaviour
{
  public Transform tr_compass;
  public Cell scr_battery;
  public PlugKey scr_plugKey;
  public Transform tr_wires;
  public Material mat_wireCurrentFlow;
  public Material mat_wireCurrentFlowThroughConductor;
  public Sprite[] spr_placeRemoveKey;
  float keyLiftAmount = 0.5f;
  /// <summary>
  /// Orientation returned by Cell.RotateBattery; it sets both the compass reversal and the sign of
  /// the wire flow speed.
  /// </summary>
  bool isBatteryRotate;
  /// <summary>
  /// Set only after the key animation delay, so PlaceRemoveKey chooses place or remove from the
  /// last finished action.
  /// </summary>
  bool keyPluggedIn;

  IEnumerator changeFieldCoroutine;
  string tab = "tab1";

  string toggle1Name = "toggle1";
  string str_placeRemoveKey = "PlaceRemoveKey";
  List<string> resistanceDisplayTexts = new List<string>
    {
        "low",
        "medium",
        "high",
    };

  ParameterData parameter;

  void Start()
  {
    UIManager.AddTab(tab);
    UIManager.AddToggle(tab, toggle1Name, false);
    UIManager.AddWorldSpaceButton(tab, str_placeRemoveKey, scr_plugKey.transform.Find("Key")
                                    , new Vector3(0f, 0.4f, 0f), spr_placeRemoveKey);

    parameter = UIManager.GetParameterData();
    UIManager.OnParametersChange += OnParameterChange;
    // Direction is set before hiding so the first ShowCurrent already runs the right way.
    ChangeCurrentDirection();
    HideCurrent();
  }

  void OnParameterChange(string _paramterNameKey)
  {
    if (_paramterNameKey == toggle1Name)
    {
      RotateBattery();
    }
    else if (_paramterNameKey == str_placeRemoveKey)
    {
      PlaceRemoveKey();
    }
  }

  void Reset()
  {
    // Returns the key button, key, battery toggle, compass and camera to their start state; the
    // camera uses the CameraSetup child transforms under this object.
    parameter.worldSpaceButton[str_placeRemoveKey].Disable();
    scr_plugKey.ResetKey();
    parameter.toggle[toggle1Name].interactable = true;
    tr_compass.gameObject.SetActive(false);

    CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, false, true);
  }

  // === KEY
  void PlaceRemoveKey()
  {
    // Locks the battery toggle during either key animation; both key coroutines unlock it after
    // their 0.3 s wait.
    parameter.toggle[toggle1Name].interactable = false;
    if (!keyPluggedIn)
      PlaceKey();
    else RemoveKey();
  }

  void PlaceKey()
  {
    parameter.worldSpaceButton[str_placeRemoveKey].Disable();
    StartCoroutine(PlaceKeyCoroutine());
  }

  IEnumerator PlaceKeyCoroutine()
  {
    scr_plugKey.PlaceKey();

    yield return new WaitForSeconds(0.3f);
    keyPluggedIn = true;

    parameter.worldSpaceButton[str_placeRemoveKey].Enable();
    // The compass reverses when the battery is not rotated, the same case in which
    // ChangeCurrentDirection gives a negative flow speed.
    tr_compass.GetComponent<Compass>().isDirectionReversed = !isBatteryRotate;
    tr_compass.GetComponent<Compass>().pointToMagneticNorth = false;
    parameter.toggle[toggle1Name].interactable = true;
    ShowCurrent();
  }

  void RemoveKey()
  {
    parameter.worldSpaceButton[str_placeRemoveKey].Disable();
    HideCurrent();
    // The compass goes back to magnetic north before the key animation, because current stops as
    // soon as removal begins.
    tr_compass.GetComponent<Compass>().pointToMagneticNorth = true;
    StartCoroutine(RemoveKeyCoroutine());
  }

  IEnumerator RemoveKeyCoroutine()
  {
    scr_plugKey.RemoveKey();

    yield return new WaitForSeconds(0.3f);
    keyPluggedIn = false;

    parameter.worldSpaceButton[str_placeRemoveKey].Enable();
    parameter.toggle[toggle1Name].interactable = true;
  }
  // ==========

  // === RotateBattery
  void RotateBattery()
  {
    // Current is hidden and the compass points north while the battery turns; the 1.6 s wait
    // covers the turn before direction and display are restored.
    tr_compass.GetComponent<Compass>().pointToMagneticNorth = true;
    HideCurrent();
    parameter.toggle[toggle1Name].interactable = false;
    StartCoroutine(RotateBatteryCoroutine());
  }

  IEnumerator RotateBatteryCoroutine()
  {
    parameter.worldSpaceButton[str_placeRemoveKey].Disable();
    isBatteryRotate = scr_battery.RotateBattery();
    tr_compass.GetComponent<Compass>().isDirectionReversed = !isBatteryRotate;

    yield return new WaitForSeconds(1.6f);
    ChangeCurrentDirection();
    parameter.worldSpaceButton[str_placeRemoveKey].Enable();
    parameter.toggle[toggle1Name].interactable = true;
    // Current reappears only if the key was in when the turn finished; otherwise the circuit stays
    // open.
    if (keyPluggedIn)
    {
      tr_compass.GetComponent<Compass>().pointToMagneticNorth = false;
      ShowCurrent();
    }
  }
  // ==========

  void ChangeCurrentDirection()
  {
    // Example: a rotated battery gives 2.5 on the wires and 1.25 on the conductor, and an
    // unrotated one gives -2.5 and -1.25; the conductor always runs at half the wire speed.
    float sign = isBatteryRotate ? 2.5f : -2.5f;
    mat_wireCurrentFlow.SetFloat("_MasterSpeed", sign);
    mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", sign / 2f);
  }

  void ShowCurrent()
  {
    mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
    mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1f);
  }
  void HideCurrent()
  {
    mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0f);
    mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0f);
  }

  public void OnDestroy()
  {
    UIManager.OnParametersChange -= OnParameterChange;
  }
}
