/*
 * Simulates a 4.5 V circuit with one selectable load: an incandescent bulb, a torch bulb, an LED
 * or a nichrome coil. The current is worked out as supply voltage divided by the load's resistance
 * while the plug key is in, and as zero otherwise. Start builds a UI tab with a toggle group and a
 * world-space plug key button, then subscribes OnParameterChange to UIManager. Each plug key press
 * disables the button and starts the key animation. PlugKeyCallBack re-enables the button and
 * refreshes the ammeter, bulb flares, coil glow, wire flow material and tip from the shared
 * currentInCircuit field.
 */
using UnityEngine;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO101205_ElectricalResistance : MonoBehaviour
{
	/// <summary>
	/// Flipped on each plug key press before the key animation starts; FindCircuitCurrent reads it
	/// to choose between V / R and zero.
	/// </summary>
	private bool											isPlugKeyOn;

	private string											str_keyTab1, str_keyPlugKey, str_keyChooseResistors;

	/// <summary>
	/// currentInCircuit drives the ammeter text, bulb intensity, wire flow speed and coil glow, so
	/// it must be recomputed after resistance or isPlugKeyOn changes.
	/// </summary>
	private float											currentInCircuit, bulbIntensity, wireCurrentSpeed;

	public Transform										tr_plugKey;
	public Sprite[]											spr_plugKey;
	public GameObject										go_incandescentBulb, go_torchBulb, go_ledBulb, go_resistorCoil;
	private GlowFromMKMaterial								scr_nichromeCoilGlow;
	public GameObject										go_incandiscentBulbFlare, go_torchBulbFlare, go_LEDFlare;
	private BulbIntensityControl							scr_incandiscentBulbIntensity, scr_torchBulbIntensity, scr_LEDBulbIntensity;

	private List<string>									str_keyResistors;
	private DigitalMeter										scr_ammeterReading;
	private PlugKey											scr_plugKeyUpDown;
	private ParameterData									parameterData;
	public Material											mat_wireCurrentFlow;

	private float											resistance, supplyVoltageValue;
	/// <summary>
	/// Index into str_keyResistors and the EnableSelectedResistor switch. It stays 0 until the
	/// toggle group reports a choice, so the scene starts on the incandescent bulb.
	/// </summary>
	private int												selectedResistor;

	public GARNOVO101205_ElectricalResistance()
	{
		str_keyTab1										= "electricalResistance";
		str_keyPlugKey									= "plugKey";
		str_keyChooseResistors							= "ChooseOption";

		// The order of these entries fixes the toggle indices: 0 incandescent, 1 torch, 2 LED, 3
		// nichrome. These match the switch cases and the selectedResistor == 3 check.
		str_keyResistors								= new List<string>();
		str_keyResistors.Add("IncandescentBulb");
		str_keyResistors.Add("TorchBulb");
		str_keyResistors.Add("LED");
		str_keyResistors.Add("NichromeWire");
	}

	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void OnDestroy()
	{
		// Removes the handler added in Start so UIManager's event no longer calls into this
		// destroyed component.
		UnsubscribeEvents();
	}

	private void CreateUI()
	{
		UIManager.AddTab(str_keyTab1);

		UIManager.AddToggleGroup(str_keyTab1, str_keyChooseResistors, str_keyResistors);

		UIManager.AddWorldSpaceButton(str_keyTab1, str_keyPlugKey, tr_plugKey, new Vector3(-0.2f, 0.5f, 0.0f), spr_plugKey);
		parameterData									= UIManager.GetParameterData();
	}

	private void SubscribeEvents()
	{
		UIManager.OnParametersChange					+= OnParameterChange;
	}

	private void UnsubscribeEvents()
	{
		UIManager.OnParametersChange					-= OnParameterChange;
	}

	private void SetInitialParameters()
	{
		scr_ammeterReading								= transform.Find("SceneSetup/DigitalMilliAmmeter").GetComponent<DigitalMeter>();
		scr_plugKeyUpDown								= transform.Find("SceneSetup/PlugKey").GetComponent<PlugKey>();
		scr_nichromeCoilGlow							= go_resistorCoil.transform.Find("RC_Coil").GetComponent<GlowFromMKMaterial>();
		scr_incandiscentBulbIntensity					= go_incandiscentBulbFlare.GetComponent<BulbIntensityControl>();
		scr_torchBulbIntensity							= go_torchBulbFlare.GetComponent<BulbIntensityControl>();
		scr_LEDBulbIntensity							= go_LEDFlare.GetComponent<BulbIntensityControl>();

		isPlugKeyOn										= false;
		supplyVoltageValue								= 4.5f;

		// The key is out here, so the current is 0, the meter reads 0 and the bulbs stay dark.
		EnableSelectedResistor();
		FindCircuitCurrent();
		SetAmmeterReading();
		ChangeBulbIntensity();
		HideWireCurrent();
	}

	private void OnParameterChange(string _parameterName)
	{
		if(_parameterName == str_keyPlugKey)
		{
			isPlugKeyOn									= !isPlugKeyOn;
			OnPlugKeyToggle();
		}

		if(_parameterName == str_keyChooseResistors)
		{
			selectedResistor							= parameterData.toggleGroup[str_keyChooseResistors].selected;
			EnableSelectedResistor();
			FindCircuitCurrent();
			ChangeBulbIntensity();
			SetAmmeterReading();
			SetWirecurrentflowSpeedDirection();
			// Tips are numbered one above the option index, e.g. LED (2) shows tip 3. They are
			// shown only while the circuit is closed.
			if(isPlugKeyOn)
				UIManager.ShowTip(selectedResistor + 1);
		}
	}

	private void OnPlugKeyToggle()
	{
		// The button stays disabled until PlugKeyCallBack re-enables it, so the flag cannot flip
		// again while the key is moving.
		parameterData.worldSpaceButton[str_keyPlugKey].Disable();

		if(isPlugKeyOn == true)
		{
			scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
			SetWirecurrentflowSpeedDirection();
		}
		else
		{
			scr_plugKeyUpDown.RemoveKey(PlugKeyCallBack);
			// Opening the circuit resets everything at once: current becomes 0, the bulbs go dark,
			// the meter reads 0 and the coil glow is driven with 0.
			FindCircuitCurrent();
			ChangeBulbIntensity();
			SetAmmeterReading();
			SetWirecurrentflowSpeedDirection();
			HideWireCurrent();
			scr_nichromeCoilGlow.GlowTheObject(currentInCircuit, 20.0f, 2.0f);	
		}
	}

	private void PlugKeyCallBack()
	{
		parameterData.worldSpaceButton[str_keyPlugKey].Enable();
		// Re-reads the toggle group selection and refreshes the visuals; with the key placed, this
		// already yields V / R.
		OnParameterChange(str_keyChooseResistors);
		if(isPlugKeyOn == true)
		{
			FindCircuitCurrent();
			ChangeBulbIntensity();
			SetAmmeterReading();
			SetWirecurrentflowSpeedDirection();
			ShowWireCurrent();
			scr_nichromeCoilGlow.GlowTheObject(currentInCircuit, 20.0f, 2.0f);
			UIManager.ShowTip(selectedResistor + 1);
		}
	}

	private void EnableSelectedResistor()
	{
		DisableAll();

		switch(selectedResistor)
		{
			case 0:
			{
				EnableIncandescentBulbAndSetCurrent();
				break;
			}
			case 1:
			{
				EnableTorchBulbAndSetCurrent();
				break;
			}
			case 2:
			{
				EnableLedBulbAndSetCurrent();
				break;
			}
			case 3:
			{
				EnableNichromeCoilAndHolderAndSetCurrent();
				break;
			}
			default:
			{
				print("Incorrect selection ID");
				break;
			}
		}
	}

	private void DisableAll()
	{
		go_incandescentBulb.SetActive(false);
		go_torchBulb.SetActive(false);
		go_ledBulb.SetActive(false);
		go_resistorCoil.SetActive(false);
	}

	private void EnableIncandescentBulbAndSetCurrent()
	{
		go_incandescentBulb.SetActive(true);
		// Example: 4.5 / 150 gives 0.03 A with the key in.
		resistance									= 150.0f;
	}

	private void EnableTorchBulbAndSetCurrent()
	{
		go_torchBulb.SetActive(true);
		resistance									= 100.0f;
	}

	private void EnableLedBulbAndSetCurrent()
	{
		go_ledBulb.SetActive(true);
		resistance									= 50.0f;
	}

	private void EnableNichromeCoilAndHolderAndSetCurrent()
	{
		go_resistorCoil.SetActive(true);
		resistance									= 250.0f;
		// Recomputed here because resistance has just changed, so the glow gets 4.5 / 250 = 0.018
		// A when the circuit is closed, or 0 when it is open.
		FindCircuitCurrent();
		scr_nichromeCoilGlow.GlowTheObject(currentInCircuit, 20.0f, 2.0f);
	}

	private void SetAmmeterReading()
	{
		scr_ammeterReading.text						= currentInCircuit.ToString();
	}

	private void ChangeBulbIntensity()
	{
		// The absolute value is passed on. The upper constant 0.090 equals the LED current 4.5 /
		// 50.
		float _currentAbs								= Mathf.Abs(currentInCircuit);

		// An open circuit and the nichrome coil (index 3) both give intensity 0. All three flare
		// controls are set every time, including those of hidden bulbs.
		if(_currentAbs == 0.0f)
			bulbIntensity								= 0.0f;
		else if(selectedResistor == 3)
			bulbIntensity								= 0.0f;
		else
			bulbIntensity								= Utilities.GetLinearValue
															(0.012f,
															0.090f,
															2.0f,
															3.0f,
															_currentAbs);

		scr_incandiscentBulbIntensity.SetBulbIntensity(bulbIntensity);
		scr_torchBulbIntensity.SetBulbIntensity(bulbIntensity);
		scr_LEDBulbIntensity.SetBulbIntensity(bulbIntensity);
	}

	private void SetWirecurrentflowSpeedDirection()
	{
		// Unlike the bulb intensity, the signed current is passed here, even when it is 0 with the
		// circuit open.
		wireCurrentSpeed								= Utilities.GetLinearValue
															(0.012f,
															0.090f,
															2.0f,
															4.0f,
															currentInCircuit);
		mat_wireCurrentFlow.SetFloat("_MasterSpeed", wireCurrentSpeed);
	}

	private void ShowWireCurrent()
	{
		mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1.0f);
	}

	private void HideWireCurrent()
	{
		mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0.0f);
	}

	private void FindCircuitCurrent()
	{
		// Ohm's law I = V / R, e.g. torch bulb 4.5 / 100 = 0.045 A. Each of the four cases sets a
		// non-zero resistance, so the division is finite.
		if(isPlugKeyOn == true)
			currentInCircuit							= supplyVoltageValue / resistance;
		else
			currentInCircuit							= 0.0f;
	}
}
