/*
 * Moves the camera to the earthing view when tab 5 opens and shows the proceed button the first
 * time a cross-section toggle event arrives. With only one checkpoint, any single event completes
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using PelmeLix;

public class GARNOVO101313_Earthing : MonoBehaviour {
	[SerializeField]
	Transform tr_cameraTarget;
	[SerializeField]
	Transform tr_cameraLocation;

	byte checkpointReached;
	byte numberOfCheckpoints;
	List<byte> checkpointIds;

	/// <summary>
	/// Left at the default 0; with a single checkpoint, its value only has to stay the same.
	/// </summary>
	byte crosssectionId;

	private void Start() {
		SetInitialParameters ();
		SubscribeEvents ();
	}

	private void OnDestroy() {
		Unsubscribevents ();
	}

	void SetInitialParameters() {
		checkpointReached = 0;
		numberOfCheckpoints = 1;
		checkpointIds = new List<byte> ();
	}

	void SubscribeEvents() {
		UIManager.OnTabChange += OnTabChange;
		GARNOVO101313_DomesticElectricCircuits.OnResetEarthing += this.Reset;
		GARNOVO101313_DomesticElectricCircuits.OnCrosssectionToggleInEarthing += OnCrosssectionToggle;
	}

	void Unsubscribevents() {
		UIManager.OnTabChange -= OnTabChange;
		GARNOVO101313_DomesticElectricCircuits.OnResetEarthing -= this.Reset;
		GARNOVO101313_DomesticElectricCircuits.OnCrosssectionToggleInEarthing -= OnCrosssectionToggle;
	}

	private void OnTabChange(int _prevTab, int _currentTab) {
		if (_currentTab == 5) {
			CameraManager.ChangeCameraTarget (tr_cameraLocation, tr_cameraTarget, 1, false, true);
		}
	}
		
	void Reset() { }

	void OnCrosssectionToggle(bool _isOn) {
		Debug.Log ("CrossSectionToggle");
		CheckpointReached (crosssectionId);
	}

	/// <summary>
	/// Repeat ids return early, so the counter goes from 0 to 1 once and the button is requested
	/// only on that first event.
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
