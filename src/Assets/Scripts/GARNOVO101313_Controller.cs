/*
 * Simulates current flow through a home model, driven by the UI toggle events on
 * GARNOVO101313_DomesticElectricCircuits. Each handler sets one input flag and recomputes the
 * derived main, LED or refrigerator wire flag. It then refreshes the wire shaders, the LED flare,
 * the refrigerator door and the meter disc speed. Those refreshes read only the derived flags, so
 * the flags must be updated first. Start sets every flag true, so the scene begins fully powered,
 * matching the toggles' starting values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using PelmeLix;

public class GARNOVO101313_Controller : MonoBehaviour {
	[Header("LED")]
	[SerializeField]
	LensFlare lf_led;

	[SerializeField]
	MeshRenderer[] mr_ledWires;
    
	[Header("Refrigerator")]
	[SerializeField]
    Transform tr_refrigeratorDoor;

    [SerializeField]
    Animation anim_refrigerator;

    [SerializeField]
    Light light_refirgerator;

    [SerializeField]
    MeshRenderer[] mr_refrigeratorWires;
		
	[Header("Home")]
	[SerializeField]
	MeshRenderer[] mr_mainWires;
    
	[Header("Meter")]
	[SerializeField]
	Animation anim_meter;

	BulbIntensityControl bic_led;

    bool isMainFuseOn;
    bool isMainSwitchOn;
    bool isLedFuseOn;
    bool isRefrigeratorFuseOn;
    bool isLedOn;
    bool isRefrigeratorOn;
    /// <summary>
    /// Derived flags, which each handler recomputes from the fuse, switch and device inputs.
    /// </summary>
    bool isMainWiresOn;
    bool isLedWiresOn;
    bool isRefrigeratorWiresOn;

    string str_meterDiscRotate = "MeterDiscRotate";
    string str_refrigeratorOpen = "RefrigeratorOpen";
    string str_refrigeratorClose = "RefrigeratorClose";

	private void Start() {
		SetinitialParameters ();
		SubscribeEvents ();
	}

	private void OnDestroy() {
        UnsubscribeEvents ();
	}

	void SetinitialParameters() {
		bic_led = lf_led.GetComponent <BulbIntensityControl> ();
		isMainFuseOn = true;
        isMainSwitchOn = true;
		isLedFuseOn = true;
		isRefrigeratorFuseOn = true;
		isLedOn = true;
		isRefrigeratorOn = true;
        isMainWiresOn = true;
        isLedWiresOn = true;
        isRefrigeratorWiresOn = true;

		// Seeds the LED intensity script with the flare's inspector brightness; the meter then
		// starts at the all-on speed of 2.
		bic_led.SetBulbIntensity (lf_led.brightness);
        SetSpeedOfMeterDiscAnimation ();
	}

	void SubscribeEvents() {
        GARNOVO101313_DomesticElectricCircuits.OnOpenFuse += OnOpenFuseToggle;
        GARNOVO101313_DomesticElectricCircuits.OnLedToggleInMeter += OnLedToggle;
        GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInMeter += OnRefrigeratorToggle;
        GARNOVO101313_DomesticElectricCircuits.OnMainSwitchToggleInDistibutionBox += OnMainSwitchToggle;
        GARNOVO101313_DomesticElectricCircuits.On15AFuseToggleInDistibutionBox += OnRefrigeratorFuseToggle;
        GARNOVO101313_DomesticElectricCircuits.On5AFuseToggleInDistibutionBox += OnLedFuseToggle;
        GARNOVO101313_DomesticElectricCircuits.OnLedToggleInDevices += OnLedToggle;
        GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInDevices += OnRefrigeratorToggle;
	}

	void UnsubscribeEvents() {
        GARNOVO101313_DomesticElectricCircuits.OnOpenFuse -= OnOpenFuseToggle;
        GARNOVO101313_DomesticElectricCircuits.OnLedToggleInMeter -= OnLedToggle;
        GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInMeter -= OnRefrigeratorToggle;
        GARNOVO101313_DomesticElectricCircuits.OnMainSwitchToggleInDistibutionBox -= OnMainSwitchToggle;
        GARNOVO101313_DomesticElectricCircuits.On15AFuseToggleInDistibutionBox -= OnRefrigeratorFuseToggle;
        GARNOVO101313_DomesticElectricCircuits.On5AFuseToggleInDistibutionBox -= OnLedFuseToggle;
        GARNOVO101313_DomesticElectricCircuits.OnLedToggleInDevices -= OnLedToggle;
        GARNOVO101313_DomesticElectricCircuits.OnRefrigeratorToggleInDevices -= OnRefrigeratorToggle;
    }

    /// <summary>
    /// The toggle reports the fuse as open, so true here means the main fuse is off. Both branches
    /// are refreshed because the main path feeds them.
    /// </summary>
    void OnOpenFuseToggle(bool _isOn) {
        isMainFuseOn = !_isOn;
        isMainWiresOn = isMainFuseOn && isMainSwitchOn;

        HandleAllComponentsInHome ();
    }

    void OnMainSwitchToggle(bool _isOn) {
        isMainSwitchOn = _isOn;
        isMainWiresOn = isMainFuseOn && isMainSwitchOn;
        // The refresh runs after 0.2 s through Invoke, which looks the method up by this name
        // string, so a rename of HandleAllComponentsInHome must also update the string.
        Invoke ("HandleAllComponentsInHome", 0.2f);
    }

    void OnLedFuseToggle(bool _isOn) {
        isLedFuseOn = _isOn;
        isLedWiresOn = isLedFuseOn && isLedOn;
        HandleAllWires ();
        SwitchLedOnOff ();
        SetSpeedOfMeterDiscAnimation ();
    }

    void OnRefrigeratorFuseToggle(bool _isOn) {
        isRefrigeratorFuseOn = _isOn;
        isRefrigeratorWiresOn = isRefrigeratorFuseOn && isRefrigeratorOn;
        HandleAllWires ();
        SwitchRefrigeratorOnOff ();
        SetSpeedOfMeterDiscAnimation ();
    }

	/// <summary>
	/// Both the meter and the devices LED toggles raise this, and either one sets the same flag, so
	/// the last event wins.
	/// </summary>
	void OnLedToggle(bool _isOn) {
        isLedOn = _isOn;
        isLedWiresOn = isLedOn && isLedFuseOn;
        HandleAllWires ();
        SwitchLedOnOff ();
        SetSpeedOfMeterDiscAnimation ();
	}

    void OnRefrigeratorToggle(bool _isOn) {
        isRefrigeratorOn = _isOn;
        isRefrigeratorWiresOn = isRefrigeratorOn && isRefrigeratorFuseOn;
        HandleAllWires ();
        SwitchRefrigeratorOnOff ();
        SetSpeedOfMeterDiscAnimation ();
    }

	void HandleAllComponentsInHome() {
		HandleAllWires ();
		SwitchLedOnOff ();
		SwitchRefrigeratorOnOff ();
		SetSpeedOfMeterDiscAnimation ();
	}

    /// <summary>
    /// Main wires carry current only while the main path is live and at least one branch is; for
    /// example, main on with both devices off gives 0 there. Branch wires also need the main path.
    /// </summary>
    void HandleAllWires() {
        SetMainWiresTo (isMainWiresOn && (isLedWiresOn || isRefrigeratorWiresOn));
        SetLedWiresTo (isLedWiresOn && isMainWiresOn);
        SetRefrigeratorWiresTo (isRefrigeratorWiresOn && isMainWiresOn);
    }

	void SetMainWiresTo(bool _isOn) {
		int numberOfWires = mr_mainWires.Length;
		for (int i = 0; i < numberOfWires; i++) {
			// Renderer.material gives each wire its own material instance; the shader flag is 1
			// when current flows and 0 otherwise.
			mr_mainWires[i].material.SetFloat("_IsCurrentFlowing", _isOn ? 1 : 0);
		}
    }

	void SetLedWiresTo(bool _isOn) {
		int numberOfWires = mr_ledWires.Length;
		for (int i = 0; i < numberOfWires; i++) {
			mr_ledWires[i].material.SetFloat("_IsCurrentFlowing", _isOn ? 1 : 0);
		}
	}

    void SetRefrigeratorWiresTo(bool _isOn) {
        int numberOfWires = mr_refrigeratorWires.Length;
        for (int i = 0; i < numberOfWires; i++) {
            mr_refrigeratorWires [i].material.SetFloat ("_IsCurrentFlowing", _isOn ? 1 : 0);
        }
    }

	void SwitchLedOnOff() {
		bool shouldGiveEnergyToLed = isMainWiresOn && isLedWiresOn;
		lf_led.enabled = shouldGiveEnergyToLed;
    }

	void SwitchRefrigeratorOnOff() {
		bool shouldGiveEnergyToRefrigerator = isMainWiresOn && isRefrigeratorWiresOn;
		// When powered and the door's local z angle is not 0, the open clip plays. Otherwise the
		// close clip plays unless the angle is exactly 78, so the exact angles the clips end on
		// matter here.
		if(shouldGiveEnergyToRefrigerator && tr_refrigeratorDoor.localEulerAngles.z != 0) {
			anim_refrigerator.Play (str_refrigeratorOpen);
		} else if (tr_refrigeratorDoor.localEulerAngles.z != 78) {
			anim_refrigerator.Play (str_refrigeratorClose);
		}
	}

	void SetSpeedOfMeterDiscAnimation() {
		anim_meter [str_meterDiscRotate].speed = GetSpeedOfMeterDisc ();
	}

	/// <summary>
	/// The first match wins, and every case needs the main path: both devices live gives 2,
	/// refrigerator only gives 1, LED only gives 0.5, and anything else gives 0. For example,
	/// opening the 5A fuse, which drives the LED branch, drops the speed from 2 to 1.
	/// </summary>
	float GetSpeedOfMeterDisc() {
		float speed = 0;
		if (isMainWiresOn && isLedWiresOn && isRefrigeratorWiresOn) {
			speed = 2f;
		} else if (isMainWiresOn && isRefrigeratorWiresOn) {
			speed = 1f;
		} else if (isMainWiresOn && isLedWiresOn) {
			speed = 0.5f;
		}
		return speed;
	}
}
