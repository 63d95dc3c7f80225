/*
 * Shows the right-hand thumb rule on a straight conductor. Closing a plug key shows current flow,
 * a hand model and an ammeter reading, and rotating the battery reverses the current, the hand and
 * the field-line scroll. The toggle and the world-space button feed OnParameterChange, which calls
 * either the battery handler or the key handler. Each action hides the visuals or locks the
 * controls, waits in a coroutine for the animation, then calls HideAll to show or hide every
 * visual together based on iskeyPluggedIn. SetCurrentHandFieldDirection keeps the wire speed, hand
 * rotation and field scroll matched to isBatteryRotate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using TMPro;
using UnityEngine.UI;

public class GARNOVO101306_RightHandRule : MonoBehaviour
{
  public Transform tr_Hand;
  public Cell scr_battery;
  public PlugKey scr_plugKey;
  public DigitalMeter scr_ammeter;
  public Transform tr_wires;
  public Transform tr_magneticField;
  public Transform tr_texts;
  public Material mat_wireCurrentFlow;
  public Material mat_wireCurrentFlowThroughConductor;
  public Sprite[] spr_placeRemoveKey;

  float keyLiftAmount = 0.5f;
  bool isBatteryRotate;
  bool iskeyPluggedIn;
  /// <summary>
  /// Read by HideAll to decide whether field lines appear when current is shown.
  /// </summary>
  bool isMagneticFieldShown;

  IEnumerator changeFieldCoroutine;
  string str_tab = "tab1";

  string str_toggle1Name = "toggle1";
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
    UIManager.AddTab(str_tab);
    UIManager.AddToggle(str_tab, str_toggle1Name, false);
    UIManager.AddWorldSpaceButton(str_tab, str_placeRemoveKey, scr_plugKey.transform.Find("Key")
                                    , new Vector3(0f, 0.6f, 0f), spr_placeRemoveKey);

    parameter = UIManager.GetParameterData();
    // Directions are set before hiding so they are already correct the first time HideAll(false)
    // shows them.
    SetCurrentHandFieldDirection();
    HideCurrent();
    UIManager.OnParametersChange += OnParameterChange;

  }

  void OnParameterChange(string _paramterNameKey)
  {
    if (_paramterNameKey == str_toggle1Name)
    {
      RotateBattery();
    }
    else if (_paramterNameKey == str_placeRemoveKey)
    {
      PlaceRemoveKey();
    }
  }

  // === KEY
  void PlaceRemoveKey()
  {
    // The battery toggle is locked during either key animation; both key coroutines unlock it.
    parameter.toggle[str_toggle1Name].interactable = false;
    if (!iskeyPluggedIn)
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
    iskeyPluggedIn = true;

    parameter.worldSpaceButton[str_placeRemoveKey].Enable();
    HideAll(false);
    parameter.toggle[str_toggle1Name].interactable = true;
  }

  void RemoveKey()
  {
    // Visuals hide at once on removal, before the key animation, because the circuit opens.
    HideAll(true);
    parameter.worldSpaceButton[str_placeRemoveKey].Disable();
    StartCoroutine(RemoveKeyCoroutine());
  }

  IEnumerator RemoveKeyCoroutine()
  {
    scr_plugKey.RemoveKey();

    yield return new WaitForSeconds(0.3f);
    iskeyPluggedIn = false;

    parameter.worldSpaceButton[str_placeRemoveKey].Enable();
    parameter.toggle[str_toggle1Name].interactable = true;
  }
  // ==========

  // === RotateBattery
  void RotateBattery()
  {
    HideAll(true);
    parameter.toggle[str_toggle1Name].interactable = false;
    StartCoroutine(RotateBatteryCoroutine());
  }
  IEnumerator RotateBatteryCoroutine()
  {
    parameter.worldSpaceButton[str_placeRemoveKey].Disable();
    isBatteryRotate = scr_battery.RotateBattery();

    yield return new WaitForSeconds(1.6f);
    SetCurrentHandFieldDirection();
    parameter.worldSpaceButton[str_placeRemoveKey].Enable();
    parameter.toggle[str_toggle1Name].interactable = true;
    // Visuals return only if the key was in; otherwise they stay hidden.
    HideAll(!iskeyPluggedIn);
  }
  // ==========

  void HideAll(bool _hide)
  {
    // Hiding sets the ammeter to 0; showing writes 500 or -500 by battery orientation, with -500
    // when the battery is not rotated.
    if (_hide)
    {
      HideCurrent();
      ShowMagneticField(false);
      tr_Hand.gameObject.SetActive(false);
      tr_texts.gameObject.SetActive(false);
      scr_ammeter.text = "0";
    }
    else
    {
      ShowCurrent();
      // With the field hidden, ShowMagneticField switches the hand pointers and path texts back
      // on, so this branch needs no separate text step.
      ShowMagneticField(isMagneticFieldShown);
      tr_Hand.gameObject.SetActive(true);
      scr_ammeter.text = (isBatteryRotate == false) ? "-500" : "500";
    }
  }

  void SetCurrentHandFieldDirection()
  {
    // The sign follows the hand and field below: an unrotated battery gives -2.5 on the wires and
    // -1.25 on the conductor.
    float _sign = isBatteryRotate ? 2.5f : -2.5f;
    mat_wireCurrentFlow.SetFloat("_MasterSpeed", _sign);
    mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", _sign / 2);
    SetHandDirection();
    SetMagneticFieldDirection();
  }

  void SetHandDirection()
  {
    // Turns the hand 180 degrees about the x axis when the battery is rotated.
    float _zAngle = isBatteryRotate == false ? 0 : 180;
    tr_Hand.rotation = Quaternion.Euler(_zAngle, 0, 0);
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

  void SetMagneticFieldDirection()
  {
    float _magneticFieldFlowSpeed = isBatteryRotate == false ? -2 : 2;

    //setting the flow
    for (int i = 0; i < 7; i++)
    {
      // Goes through the first seven children of tr_magneticField, which must exist or GetChild
      // throws, and sets the scroll speed on each grandchild; .material gives each renderer its
      // own instance.
      for (int j = 0; j < tr_magneticField.GetChild(i).childCount; j++)
      {
        tr_magneticField.GetChild(i).GetChild(j).GetComponent<MeshRenderer>().material.SetFloat("_ScrollYSpeed", _magneticFieldFlowSpeed);
      }
    }
  }

  void ShowMagneticField(bool _show)
  {
    // Field lines on one side, and the hand's child 1 and 2 pointers plus the path texts on the
    // other, are never shown together.
    tr_magneticField.gameObject.SetActive(_show);
    //current +, - pointers
    tr_Hand.GetChild(1).gameObject.SetActive(!_show);
    tr_Hand.GetChild(2).gameObject.SetActive(!_show);
    //current path
    tr_texts.gameObject.SetActive(!_show);
  }

  public void OnDestroy()
  {
    UIManager.OnParametersChange -= OnParameterChange;
  }
}
