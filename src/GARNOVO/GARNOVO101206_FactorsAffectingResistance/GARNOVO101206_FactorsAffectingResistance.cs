/*
 * Shows how a wire's length, thickness and material change its resistance, using one of four wires
 * in a 4.5 V circuit. The current is voltage over resistance while the plug key is in, and zero
 * otherwise. UI set-up, event subscription and the plug key button flow match the sibling
 * experiment. OnParameterChange recomputes current, nichrome coil glow, ammeter text and wire flow
 * speed for every parameter change. PlugKeyCallBack re-enables the button and shows the wire flow
 * and tip once the key animation completes.
 */
using UnityEngine;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO101206_FactorsAffectingResistance : MonoBehaviour
{
	private bool											isPlugKeyOn;

	private string											str_keyTab1, str_keyPlugKey, str_keyChooseResistors;

	private float											currentInCircuit, bulbIntensity, wireCurrentSpeed;

	/// <summary>
	/// Set only in EnableSelectedResistor. It selects both the resistance and which coil glow
	/// SetNichromwCoilGlows drives.
	/// </summary>
	private int												idResistorSelected;

	public Transform										tr_plugKey;
	public Sprite[]											spr_plugKey;
	public GameObject										go_nichromeResistor_L_D, go_nichromeResistor_2L_D, go_nichromeResistor_L_2D, go_copperResistor_L_D;
	private GlowFromMKMaterial								scr_nichromeCoilLDGlow, scr_nichromeCoil2LDGlow, scr_nichromeCoilL2DGlow;

	private List<string>									str_keyResistors;
	private DigitalMeter									scr_ammeterReading;
	private PlugKey											scr_plugKeyUpDown;
	private ParameterData									parameterData;
	public Material											mat_wireCurrentFlow;

	private float											resistance, supplyVoltageValue;

	public GARNOVO101206_FactorsAffectingResistance()
	{
		str_keyTab1										= "tab1";
		str_keyPlugKey									= "plugKey";
		str_keyChooseResistors							= "ChooseOption";

		// List order gives the indices used by the switch and the glow chain: 0 (L,D), 1 (2L,D), 2
		// (L,2D), 3 copper.
		str_keyResistors								= new List<string>();
		str_keyResistors.Add("NichromeWire(L,D)");
		str_keyResistors.Add("NichromeWire(2L,D)");
		str_keyResistors.Add("NichromeWire(L,2D)");
		str_keyResistors.Add("CopperWire(L,D)");
	}

	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void CreateUI()
	{
		UIManager.AddTab(str_keyTab1);

		UIManager.AddToggleGroup(str_keyTab1, str_keyChooseResistors, str_keyResistors);

		UIManager.AddWorldSpaceButton(str_keyTab1, str_keyPlugKey, tr_plugKey, new Vector3(0.0f, 1.0f, 0.0f), spr_plugKey);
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
		scr_nichromeCoilLDGlow							= go_nichromeResistor_L_D.transform.Find("Coil_1L").GetComponent<GlowFromMKMaterial>();
		scr_nichromeCoil2LDGlow							= go_nichromeResistor_2L_D.transform.Find("Coil_2L").GetComponent<GlowFromMKMaterial>();
		scr_nichromeCoilL2DGlow							= go_nichromeResistor_L_2D.transform.Find("Coil_2D").GetComponent<GlowFromMKMaterial>();

		isPlugKeyOn										= false;
		supplyVoltageValue								= 4.5f;
		idResistorSelected								= 0;
		// The key is out, so the meter shows 0; no coil glow or flow speed is set until the first
		// parameter change.
		EnableSelectedResistor(0);
		FindCircuitCurrent();
		SetAmmeterReading();
		HideWireCurrent();
	}

	private void OnParameterChange(string _parameterName)
	{
		if(_parameterName == str_keyPlugKey)
		{
			// The flag flips before any recompute runs below, so a single press both toggles the
			// key and refreshes the readings.
			isPlugKeyOn									= !isPlugKeyOn;
			OnPlugKeyToggle();
		}

		if(_parameterName == str_keyChooseResistors)
		{
			EnableSelectedResistor(parameterData.toggleGroup[str_keyChooseResistors].selected);
			if(isPlugKeyOn)
				UIManager.ShowTip(idResistorSelected + 1);
		}

		// Runs for every parameter name, including the plug key. Because isPlugKeyOn has already
		// flipped, a press updates the meter to V / R at once, while the wire flow and tip wait
		// for PlugKeyCallBack.
		FindCircuitCurrent();
		SetNichromwCoilGlows();
		SetAmmeterReading();
		SetWirecurrentflowSpeedDirection();
	}

	private void SetNichromwCoilGlows()
	{
		// Copper (index 3) has no glow component, so no glow is updated for it.
		if(idResistorSelected == 0)
			scr_nichromeCoilLDGlow.GlowTheObject(currentInCircuit, 50.0f, 2.0f);
		else if(idResistorSelected == 1)
			scr_nichromeCoil2LDGlow.GlowTheObject(currentInCircuit, 50.0f, 2.0f);
		else if(idResistorSelected == 2)
			scr_nichromeCoilL2DGlow.GlowTheObject(currentInCircuit, 50.0f, 2.0f);
	}

	private void OnPlugKeyToggle()
	{
		// The button stays disabled until PlugKeyCallBack re-enables it, which blocks another
		// toggle during the key animation.
		parameterData.worldSpaceButton[str_keyPlugKey].Disable();
		if(isPlugKeyOn == true)
		{
			scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
			SetWirecurrentflowSpeedDirection();
		}
		else
		{
			scr_plugKeyUpDown.RemoveKey(PlugKeyCallBack);
			HideWireCurrent();
			// Zeroed here, then set to 0 again by FindCircuitCurrent in OnParameterChange, since
			// the flag is already false.
			currentInCircuit							= 0.0f;
		}
	}

	private void PlugKeyCallBack()
	{
		parameterData.worldSpaceButton[str_keyPlugKey].Enable();
		// Re-reads the toggle selection and recomputes current, glow, meter and flow speed before
		// the flow is made visible.
		OnParameterChange(str_keyChooseResistors);
		if(isPlugKeyOn == true)
		{
			ShowWireCurrent();
			UIManager.ShowTip(idResistorSelected + 1);
		}
	}

	private void EnableSelectedResistor(int selectedObjectId)
	{
		DisableAll();
		idResistorSelected								= selectedObjectId;
		switch(idResistorSelected)
		{
			case 0:
			{
				EnableNichrome_L_D();
				break;
			}
			case 1:
			{
				EnableNichrome_2L_D();
				break;
			}
			case 2:
			{
				EnableNichrome_L_2D();
				break;
			}
			case 3:
			{
				EnableCopper_L_D();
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
		go_nichromeResistor_L_D.SetActive(false);
		go_nichromeResistor_2L_D.SetActive(false);
		go_nichromeResistor_L_2D.SetActive(false);
		go_copperResistor_L_D.SetActive(false);
	}

	private void EnableNichrome_L_D()
	{
		go_nichromeResistor_L_D.SetActive(true);
		// Baseline wire: 4.5 / 250 = 0.018 A.
		resistance									= 250.0f;
	}

	private void EnableNichrome_2L_D()
	{
		go_nichromeResistor_2L_D.SetActive(true);
		// Twice the length doubles R: 4.5 / 500 = 0.009 A. This lowest current equals the lower
		// constant 0.009 in SetWirecurrentflowSpeedDirection.
		resistance									= 500f;
	}

	private void EnableNichrome_L_2D()
	{
		go_nichromeResistor_L_2D.SetActive(true);
		// Twice the diameter quarters R here in proportion to L / D²: 4.5 / 125 = 0.036 A.
		resistance									= 125f;
	}

	private void EnableCopper_L_D()
	{
		go_copperResistor_L_D.SetActive(true);
		// Copper of the same size: 4.5 / 50 = 0.09 A, equal to the upper constant 0.090.
		resistance									= 50.0f;
	}

	private void SetAmmeterReading()
	{
		scr_ammeterReading.text						= currentInCircuit.ToString();
	}

	private void SetWirecurrentflowSpeedDirection()
	{
		// The signed current is passed, so an open circuit sends 0, below the lower constant.
		wireCurrentSpeed							= Utilities.GetLinearValue
														(0.009f,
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
		// Ohm's law I = V / R; every case in EnableSelectedResistor sets a non-zero resistance
		// before this runs.
		if(isPlugKeyOn == true)
			currentInCircuit							= supplyVoltageValue / resistance;
		else
			currentInCircuit							= 0.0f;
	}
}
