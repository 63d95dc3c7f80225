/*
 * Animates the distribution box's main switch and two fuses from the UI toggles and moves the
 * camera here when tab 4 opens. Each toggle plays its clip and then records a checkpoint. Once all
 * three controls have been toggled at least once, the proceed button is shown. Both fuses use the
 * same open and close clip names, so each fuse's Animation needs clips with those names.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using PelmeLix;

public class GARNOVO101313_DistributionBox : MonoBehaviour {
    [SerializeField]
    Transform tr_cameraTarget;
    [SerializeField]
    Transform tr_cameraLocation;
    
	[SerializeField]
	Animation anim_mainSwitch;

	[SerializeField]
	Animation anim_15AFuse;

	[SerializeField]
	Animation anim_5AFuse;

	byte checkpointReached;
	byte numberOfCheckpoints;
	List<byte> checkpointIds;

	/// <summary>
	/// Ids 0, 1 and 2 belong to the main switch and the two fuses; three distinct values are needed
	/// to reach numberOfCheckpoints of 3.
	/// </summary>
	byte mainSwitchId;
	string str_mainSwitchOn = "MainSwitchOn";
	string str_mainSwitchOff = "MainSwitchOff";

	string str_fuseOpen = "MainFuseOpen";
	string str_fuseClose = "MainFuseClose";

	byte fuse15AId = 1;
	byte fuse5AId = 2;

	private void Start() {
		SetInitialParameters ();
		SubscribeEvents ();
	}

	private void OnDestroy() {
		Unsubscribevents ();
	}

	void SetInitialParameters() {
		checkpointReached = 0;
		numberOfCheckpoints = 3;
		checkpointIds = new List<byte> ();
	}

	void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetDistributionBox += this.Reset;
		GARNOVO101313_DomesticElectricCircuits.OnMainSwitchToggleInDistibutionBox += OnMainSwitchToggle;
		GARNOVO101313_DomesticElectricCircuits.On15AFuseToggleInDistibutionBox += On15AFuseToggle;
		GARNOVO101313_DomesticElectricCircuits.On5AFuseToggleInDistibutionBox += On5AFuseToggle;
	}

	void Unsubscribevents() {
        UIManager.OnTabChange -= OnTabChange;
        GARNOVO101313_DomesticElectricCircuits.OnResetDistributionBox -= this.Reset;
		GARNOVO101313_DomesticElectricCircuits.OnMainSwitchToggleInDistibutionBox -= OnMainSwitchToggle;
		GARNOVO101313_DomesticElectricCircuits.On15AFuseToggleInDistibutionBox -= On15AFuseToggle;
		GARNOVO101313_DomesticElectricCircuits.On5AFuseToggleInDistibutionBox -= On5AFuseToggle;
    }

    private void OnTabChange(int _prevTab, int _currentTab) {
        if (_currentTab == 4) {
			SetupDistributionBox ();
		}
    }

	void Reset() { }

	void SetupDistributionBox() {
		CameraManager.ChangeCameraTarget (tr_cameraLocation, tr_cameraTarget, 1, false, true);
	}

	void OnMainSwitchToggle(bool _isOn) {
		if (_isOn) {
			anim_mainSwitch.Play (str_mainSwitchOn);
		} else {
			anim_mainSwitch.Play (str_mainSwitchOff);
		}
		CheckpointReached (mainSwitchId);
	}

	/// <summary>
	/// A fuse that is on plays the close clip and one that is off plays the open clip, because on
	/// means the fuse is closed.
	/// </summary>
	void On15AFuseToggle(bool _isOn) {
		if (_isOn) {
			anim_15AFuse.Play (str_fuseClose);
		} else {
			anim_15AFuse.Play (str_fuseOpen);
		}
		CheckpointReached (fuse15AId);
	}

	void On5AFuseToggle(bool _isOn) {
		if (_isOn) {
			anim_5AFuse.Play (str_fuseClose);
		} else {
			anim_5AFuse.Play (str_fuseOpen);
		}
		CheckpointReached (fuse5AId);
	}

	/// <summary>
	/// Each id counts once, and a repeat toggle of the same control returns before the counter
	/// moves. The button therefore appears on the first toggle that completes the set of three.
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
