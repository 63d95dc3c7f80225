using UnityEngine;
using DG.Tweening;
using PelmeLix;
using System;
using System.Collections.Generic;

/// <summary>
/// Moves the camera to the meter on tab 3. Shows the proceed button once both the LED and the
/// refrigerator have been toggled at least once, in either direction.
/// </summary>
public class GARNOVO101313_Meter : MonoBehaviour
{
    #region PRIVATE VARAIBLES

    [SerializeField]
    Transform tr_cameraTarget;

    [SerializeField]
    Transform tr_cameraLocation;

    byte checkpointReached;
    byte numberOfCheckpoints;
    List<byte> checkpointIds;

    /// <summary>
    /// Defaults to 0 and must stay different from switchRefrigeratorId. If the two ids match, both
    /// toggles count as one checkpoint and the count of two is never reached.
    /// </summary>
    byte switchLedId;
    byte switchRefrigeratorId = 1;

    #endregion PRIVATE VARAIBLES

    #region UNITY CALLBCAKS

    // Start is called before the first frame update
    void Start()
    {
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        Unsubscribevents();
    }

    #endregion UNITY CALLBCAKS

    #region PRIVATE FUNCTIONS

    void SetInitialParameters()
    {
        checkpointReached = 0;
        numberOfCheckpoints = 2;
        checkpointIds = new List<byte>();
    }

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetMeter += Reset;
        GARNOVO101313_DomesticElectricCircuits.OnLedToggleInMeter += OnSwitchLedTo;
        GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInMeter += OnSwitchRefrigeratorTo;
    }

    void Unsubscribevents()
    {
        UIManager.OnTabChange -= OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetMeter -= Reset;
        GARNOVO101313_DomesticElectricCircuits.OnLedToggleInMeter -= OnSwitchLedTo;
        GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInMeter -= OnSwitchRefrigeratorTo;
    }

    /// <summary>
    /// This finction subcribies to UIManager static class through its Event Handler name
    /// This event is dispatched when the tabs on the main panel are changed
    /// This function ensures that the object script's actions are triggered at the right ocassion
    /// </summary>
    /// <param name="_prevTab">Index of the previous tab</param>
    /// <param name="_currentTab">Index of the current tab</param>
    void OnTabChange(int _prevTab, int _currentTab)
    {
        if (_currentTab == 3)
        {
            SetupMeter();
        }
    }

    /// <summary>
    /// This function calls the necessary functions to be done when the opposite tab is opened
    /// </summary>
    void SetupMeter()
    {
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1f, false, true);
    }

    /// <summary>
    /// This function is invoked when the meter is reset
    /// </summary>
    void Reset()
    {
    }

    /// <summary>
    /// _isOn is ignored, so switching on or off both count as the LED checkpoint.
    /// </summary>
    void OnSwitchLedTo(bool _isOn)
    {
        CheckpointReached(switchLedId);
    }

    void OnSwitchRefrigeratorTo(bool _isOn)
    {
        CheckpointReached(switchRefrigeratorId);
    }

    /// <summary>
    /// Repeated ids return early, so toggling one switch many times counts once. The button is
    /// shown exactly when the count of distinct ids reaches numberOfCheckpoints.
    /// </summary>
    void CheckpointReached(byte _id)
    {
        int _np = checkpointIds.Count;

        for (int i = 0; i < _np; i++)
        {
            if (checkpointIds[i] == _id)
            {
                return;
            }
        }

        checkpointIds.Add(_id);

        checkpointReached++;

        if (checkpointReached == numberOfCheckpoints)
        {
            UIManager.ShowProceedButton(true);
        }
    }

    #endregion PRIVATE FUNCTIONS
}
