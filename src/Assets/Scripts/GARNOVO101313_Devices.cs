/*
 * Moves the camera to the devices view when tab 6 opens and counts the distinct device switches
 * the user has toggled. The UI proceed button appears once both the LED and refrigerator switches
 * have been used. The switch state itself is ignored, so any toggle counts.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using PelmeLix;

public class GARNOVO101313_Devices : MonoBehaviour {
	[SerializeField]
	Transform tr_cameraTarget;
	[SerializeField]
	Transform tr_cameraLocation;

	[SerializeField]
	BulbIntensityControl scr_bulbLensFlare;

	byte checkpointReached;
	byte numberOfCheckpoints;
	List<byte> checkpointIds;

	/// <summary>
	/// Checkpoint ids: the LED uses the default 0 and the refrigerator uses 1. They must stay
	/// distinct, or one switch would never add to the count.
	/// </summary>
	byte switchLedId;
	byte switchRefrigeratorId = 1;

	private void Start() {
		SetInitialParameters ();
		SubscribeEvents ();
	}

	private void OnDestroy() {
		Unsubscribevents ();
	}

	void SetInitialParameters() {
		checkpointReached = 0;
		numberOfCheckpoints = 2;
		checkpointIds = new List<byte> ();

		scr_bulbLensFlare.SetBulbIntensity (20);
	}

	void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetDevices += this.Reset;
		GARNOVO101313_DomesticElectricCircuits.OnLedToggleInDevices += OnSwitchLedTo;
		GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInDevices += OnSwitchRefrigeratorTo;
		CameraManager.OnCameraChange += OnCameraChange;
	}

	void Unsubscribevents() {
        UIManager.OnTabChange -= OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetDevices -= this.Reset;
		GARNOVO101313_DomesticElectricCircuits.OnLedToggleInDevices -= OnSwitchLedTo;
		GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInDevices -= OnSwitchRefrigeratorTo;
		CameraManager.OnCameraChange -= OnCameraChange;
    }

    private void OnTabChange(int _prevTab, int _currentTab) {
        if (_currentTab == 6) {
            SetupDevices ();
        }
    }

    void SetupDevices() {
		CameraManager.ChangeCameraTarget (tr_cameraLocation, tr_cameraTarget, 1, false, true);
	}

    void Reset() { }

	void OnSwitchLedTo(bool _isOn) {
		CheckpointReached (switchLedId);
	}

	void OnSwitchRefrigeratorTo(bool _isOn) {
		CheckpointReached (switchRefrigeratorId);
	}
    
    void OnCameraChange() { }

	/// <summary>
	/// Already-seen ids return early, so the counter grows only on a first toggle and reaches
	/// numberOfCheckpoints exactly once. For example, LED, LED, refrigerator gives counts 1, 1, 2
	/// and shows the button on the third event.
	/// </summary>
	void CheckpointReached(byte _id) {
		int checkpointIdsCount = checkpointIds.Count;
		for (int i = 0; i < checkpointIdsCount; i++) {
			if (checkpointIds [i] == _id) {
				return;
			}
		}
		checkpointIds.Add (_id);
		checkpointReached++;
		if (checkpointReached == numberOfCheckpoints) {
			UIManager.ShowProceedButton (true);
		}
	}
}
