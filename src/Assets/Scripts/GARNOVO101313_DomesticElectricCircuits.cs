/*
 * Builds the simulation's UI tabs and toggles through UIManager, then turns toggle changes into
 * typed static events that the home, distribution box, devices and earthing scripts subscribe to.
 * CreateUI fetches parameterData only after every tab and toggle exists, and change handling reads
 * it. When the user leaves a tab, its toggles are set back to the values they were created with.
 * The shown listeners subscribe to these static events in Start and unsubscribe in OnDestroy.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using PelmeLix;

public class GARNOVO101313_DomesticElectricCircuits : MonoBehaviour {

    public static event EventManager.eventHandler OnResetHome;
    public static event EventManager.eventHandlerWithOneArg<bool> OnShowCurrentInHome;

    public static event EventManager.eventHandler OnResetFuse;
    public static event EventManager.eventHandlerWithOneArg<bool> OnOpenFuse;
    public static event EventManager.eventHandlerWithOneArg<bool> OnShowCurrentInFuse;

    public static event EventManager.eventHandler OnResetMeter;
	public static event EventManager.eventHandlerWithOneArg<bool> OnLedToggleInMeter;
    public static event EventManager.eventHandlerWithOneArg<bool> OnRefrigeratorToggleInMeter;

    public static event EventManager.eventHandler OnResetDistributionBox;
	public static event EventManager.eventHandlerWithOneArg<bool> OnMainSwitchToggleInDistibutionBox;
	public static event EventManager.eventHandlerWithOneArg<bool> On15AFuseToggleInDistibutionBox;
	public static event EventManager.eventHandlerWithOneArg<bool> On5AFuseToggleInDistibutionBox;

    public static event EventManager.eventHandler OnResetEarthing;
	public static event EventManager.eventHandlerWithOneArg<bool> OnCrosssectionToggleInEarthing;

	public static event EventManager.eventHandler OnResetDevices;
	public static event EventManager.eventHandlerWithOneArg<bool> OnLedToggleInDevices;
	public static event EventManager.eventHandlerWithOneArg<bool> OnRefrigeratorToggleInDevices;

    /// <summary>
    /// UIManager's store of current toggle values, keyed by parameter name; it is read on every
    /// change and written when a tab is reset.
    /// </summary>
    ParameterData parameterData;

    /// <summary>
    /// Keys name both the tabs and the toggles in UIManager, and OnParameterChange compares them by
    /// value. Each key must therefore be unique across all tabs.
    /// </summary>
    string key_home = "home";
	string key_showCurrentInHome = "showCurrentInHome";
    
    string key_mainFuse = "mainFuse";
	string key_openFuse = "openFuse";
    string key_showCurrentInFuse = "showCurrentInFuse";

    string key_meter = "meter";
	string key_ledInMeter = "ledInMeter";
	string key_refrigeratorInMeter = "refrigeratorInMeter";

    string key_distributionBox = "distributionBox";
	string key_mainSwitchInDistributionBox = "mainSwitch";
	string key_15AFuseInDistributionBox = "15AFuse";
	string key_5AFuseInDistributiobBox = "5AFuse";

    string key_earthing = "earthing";
	string key_crosssectionInEarthing = "crosssection";

	string key_devices = "devices";
	string key_ledInDevices = "ledInDevices";
	string key_refrigeratorInDevices = "refrigeratorInDevices";

	private void Start() {
		CreateUI ();
		SubscribeEvents ();
	}

	private void OnDestroy() {
		UnsubscribeEvents ();
	}

	/// <summary>
	/// Tabs are added in a fixed order that ResetTab's case numbers follow: home 1, main fuse 2,
	/// meter 3, distribution box 4, earthing 5, devices 6. The other scripts listen for tabs 4, 5
	/// and 6 by that numbering, so reordering these calls must be matched in ResetTab and in those
	/// scripts.
	/// </summary>
	void CreateUI() {
		CreateDomesticCircuitsTab ();
		CreateMainFuseTab ();
        CreateMeterTab();
		CreateDistributionBox ();
		CreateEarthingTab ();
		CreateDevicesTab ();
		parameterData = UIManager.GetParameterData ();
    }

    void CreateDomesticCircuitsTab() {
        UIManager.AddTab (key_home);
        // The third argument is the toggle's starting value. Home and main fuse start off and
        // every other toggle starts on, which fits the all-powered state the controller begins in.
        UIManager.AddToggle (key_home, key_showCurrentInHome, false);
    }

    void CreateMainFuseTab() {
        UIManager.AddTab (key_mainFuse);
        UIManager.AddToggle (key_mainFuse, key_openFuse, false);
    }

    void CreateMeterTab() {
        UIManager.AddTab (key_meter);
        UIManager.AddToggle (key_meter, key_ledInMeter, true);
        UIManager.AddToggle (key_meter, key_refrigeratorInMeter, true);
    }

    void CreateDistributionBox() {
		UIManager.AddTab (key_distributionBox);
		UIManager.AddToggle (key_distributionBox, key_mainSwitchInDistributionBox, true);
		UIManager.AddToggle (key_distributionBox, key_15AFuseInDistributionBox, true);
		UIManager.AddToggle (key_distributionBox, key_5AFuseInDistributiobBox, true);
    }

    void CreateEarthingTab() {
        UIManager.AddTab (key_earthing);
    }

	void CreateDevicesTab() {
		UIManager.AddTab (key_devices);
		UIManager.AddToggle (key_devices, key_ledInDevices, true);
		UIManager.AddToggle (key_devices, key_refrigeratorInDevices, true);
	}

    void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents() {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Only the tab being left is reset; each scene script's own OnTabChange handles the tab being
    /// entered.
    /// </summary>
    void OnTabChange(int _prevTab, int _currentTab) {
        ResetTab (_prevTab);
    }

    /// <summary>
    /// Finds the changed key in an if-else chain and raises the matching event with that toggle's
    /// current isOn; a key with no branch raises nothing. For example, turning the 5A fuse off
    /// raises On5AFuseToggleInDistibutionBox with false.
    /// </summary>
    void OnParameterChange(string _parameter) {
        if (_parameter == key_showCurrentInHome) {
            EventManager.EventTrigger<bool> (OnShowCurrentInHome, parameterData.toggle [key_showCurrentInHome].isOn);
        } else if (_parameter == key_openFuse) {
            EventManager.EventTrigger<bool> (OnOpenFuse, parameterData.toggle [key_openFuse].isOn);
        }  else if (_parameter == key_ledInMeter) {
            EventManager.EventTrigger<bool> (OnLedToggleInMeter, parameterData.toggle [key_ledInMeter].isOn);
        } else if (_parameter == key_refrigeratorInMeter) {
            EventManager.EventTrigger<bool> (OnRefrigeratorToggleInMeter, parameterData.toggle [key_refrigeratorInMeter].isOn);
        } else if (_parameter == key_mainSwitchInDistributionBox) {
            EventManager.EventTrigger<bool> (OnMainSwitchToggleInDistibutionBox, parameterData.toggle [key_mainSwitchInDistributionBox].isOn);
        } else if (_parameter == key_15AFuseInDistributionBox) {
            EventManager.EventTrigger<bool> (On15AFuseToggleInDistibutionBox, parameterData.toggle [key_15AFuseInDistributionBox].isOn);
        } else if (_parameter == key_5AFuseInDistributiobBox) {
            EventManager.EventTrigger<bool> (On5AFuseToggleInDistibutionBox, parameterData.toggle [key_5AFuseInDistributiobBox].isOn);
        } else if (_parameter == key_ledInDevices) {
			EventManager.EventTrigger<bool> (OnLedToggleInDevices, parameterData.toggle [key_ledInDevices].isOn);
		} else if (_parameter == key_refrigeratorInDevices) {
			EventManager.EventTrigger<bool> (OnRefrigeratorToggleInDevices, parameterData.toggle [key_refrigeratorInDevices].isOn);
		}
    }

    /// <summary>
    /// Writes each toggle of the tab being left back to its creation default. Tab 5 has no toggles,
    /// and ids with no case fall through the switch untouched.
    /// </summary>
    void ResetTab(int _tabId) {
        switch (_tabId) {
            case 1:
                parameterData.toggle[key_showCurrentInHome].isOn = false;
                break;
            case 2:
                parameterData.toggle[key_openFuse].isOn = false;
                break;
            case 3:
                parameterData.toggle[key_ledInMeter].isOn = true;
                parameterData.toggle[key_refrigeratorInMeter].isOn = true;
                break;
            case 4:
				parameterData.toggle[key_mainSwitchInDistributionBox].isOn = true;
				parameterData.toggle[key_15AFuseInDistributionBox].isOn = true;
				parameterData.toggle[key_5AFuseInDistributiobBox].isOn = true;
                break;
            case 5:
                break;
            case 6:
				parameterData.toggle[key_ledInDevices].isOn = true;
				parameterData.toggle[key_refrigeratorInDevices].isOn = true;
                break;
        }
    }
}
