using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;


/*
==========================
    This script file is used for creating following simulation.
    - Simulation_4.1_CovalentBonds
==========================
*/

public class GARNOVO100401_CovalentBonds : MonoBehaviour {

    // The serializable structure "GameObjectList" is used to add list of game Objects inside a list.
    [Serializable]
    public struct GameObjectList {
        /// <summary>
        /// Index 0 is the ball-and-stick model and index 1 the electron-dot model, in the same
        /// order as each toggle group's labels. SwitchStructure uses 1 - structureId, so each list
        /// needs exactly these two entries.
        /// </summary>
        public List<GameObject> go;
    }

    // Objects
    [SerializeField] private Transform tr_cameraTarget = default;
    /// <summary>
    /// Indexed by bondId, so entry 0 belongs to the first tab, entry 1 to the second, and so on.
    /// </summary>
    [SerializeField] private Transform[] tr_cameraLocations = default;

    //Structures
    [Header("Bonds")]
    [Space(20)]
    [SerializeField] private List<GameObjectList> go_bonds = default;


    // Strings
    private string str_hydrogen = "hydrogen";
    private string str_singleBondStructure = "hydrogenStructure";
    private List<string> ls_hydrogenStructures = new List<string> { "ballStickHydrogen", "electronDotHydrogen" };

    private string str_oxygen = "oxygen";
    private string str_oxygenStructure = "oxygenStructure";
    private List<string> ls_oxygenStructures = new List<string> { "ballStickOxygen", "electronDotOxygen" };

    private string str_nitrogen = "nitrogen";
    private string str_nitrogenStructure = "nitrogenStructure";
    private List<string> ls_nitrogenStructures = new List<string> { "ballStickNitrogen", "electronDotNitrogen" };

    private string str_methane = "methane";
    private string str_methaneStructure = "methaneStructure";
    private List<string> ls_methaneStructures = new List<string> { "ballStickMethane", "electronDotMethane" };

    // Variables and Parameter data structure reference.
    private ParameterData parameterData;
    /// <summary>
    /// structureId is kept across tab changes. ShowBond uses it only to reach the shared parent, so
    /// either child leads to the same container.
    /// </summary>
    private short bondId, previousBondId, structureId;
    private int lengthOfBonds;

    // Use this for initialization
    void Start() {

        // Create UI method is called.
        CreateUI();

        // Set the initial parameters here.
        SetInitialParameters();

        // Subscribe to events.
        SubscribeEvents();
    }

    // Unsubscribe to events on object Destory.
    private void OnDestroy() {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Creates UI elements such as tabs, buttons, toggles, sliders.
    /// </summary>
    private void CreateUI() {
        // "UIManager.AddTab" adds a title in the top center of the Screen.
        // One string input is required. (Enter blank string if you don't want to add the title) "Simulation 9.6.8.8.1"
        // It returns tab Id that is incremental. First Tab's Id is 1. Second is 2 and so on.
        UIManager.AddTab(str_hydrogen);
        UIManager.AddToggleGroup(str_hydrogen, str_singleBondStructure, ls_hydrogenStructures);

        UIManager.AddTab(str_oxygen);
        UIManager.AddToggleGroup(str_oxygen, str_oxygenStructure, ls_oxygenStructures);

        UIManager.AddTab(str_nitrogen);
        UIManager.AddToggleGroup(str_nitrogen, str_nitrogenStructure, ls_nitrogenStructures);

        UIManager.AddTab(str_methane);
        UIManager.AddToggleGroup(str_methane, str_methaneStructure, ls_methaneStructures);

        // Get the parameter data structure having value of all slider, toggle, button, etc.
        parameterData = UIManager.GetParameterData();
    }

    /// <summary>
    /// Sets the initial parameters.
    /// </summary>
    private void SetInitialParameters() {
        lengthOfBonds = go_bonds.Count;

        Invoke("ShowTip", 2);
    }

    private void ShowTip() {
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// Subscribes handlers to all the event.
    /// </summary>
    private void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// Unsubscribes handlers from events.
    /// </summary>
    private void UnsubscribeEvents() {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Tabs the change.
    /// </summary>
    /// <param name="_prevTab">The value of the previous Tab.</param>
    /// <param name="_currentTab">The value of the current Tab.</param>
    private void OnTabChange(int _prevTab, int _currentTab) {
        // Tab 5 leaves the current bond, camera and pending invokes untouched.
        if (_currentTab == 5) return;

        // Cancels every pending Invoke on this script, including ShowTip, ShowBond and
        // SwitchStructure, so a quick second tab change cannot fire a stale one.
        CancelInvoke();

        previousBondId = bondId;
        // Tab ids start at 1, so tab 1 maps to index 0 in go_bonds and tr_cameraLocations.
        bondId = (short)(_currentTab - 1);
        SwitchTab();
    }

    /// <summary>
    /// Switchs the tab.
    /// </summary>
    private void SwitchTab() {
        ChangeCameraWindow();
        // The 0.1 s delay lets the camera move start before the models are swapped.
        Invoke("ShowBond", 0.1f);
    }

    /// <summary>
    /// Changes the camera window.
    /// </summary>
    private void ChangeCameraWindow() {
        CameraManager.ChangeCameraWindow(tr_cameraLocations[bondId], tr_cameraTarget, 1f, true);
    }

    /// <summary>
    /// Shows the bond structures on tab change.
    /// </summary>
    private void ShowBond() {
        // Deactivate before activate. When previousBondId equals bondId, the bond still ends up
        // active.
        go_bonds[previousBondId].go[structureId].transform.parent.gameObject.SetActive(false);
        go_bonds[bondId].go[structureId].transform.parent.gameObject.SetActive(true);

        Invoke("ShowTip", 2);
    }

    /// <summary>
    /// Parameters the change.
    /// </summary>
    /// <param name="_parameter">Parameter.</param>
    private void OnParameterChange(string _parameter) {
        if (_parameter == str_singleBondStructure) {
            // The selected index is 0 or 1 and is used directly as the list index.
            ShowStructure((short)parameterData.toggleGroup[str_singleBondStructure].selected);
        } else if (_parameter == str_oxygenStructure) {
            ShowStructure((short)parameterData.toggleGroup[str_oxygenStructure].selected);
        } else if (_parameter == str_nitrogenStructure) {
            ShowStructure((short)parameterData.toggleGroup[str_nitrogenStructure].selected);
        } else if (_parameter == str_methaneStructure) {
            ShowStructure((short)parameterData.toggleGroup[str_methaneStructure].selected);
        }
    }

    /// <summary>
    /// Shows the structure.
    /// </summary>
    /// <param name="_structureId">Selection's 0 model structure with balls.</param>
    private void ShowStructure(short _structureId) {
        structureId = _structureId;

        ChangeCameraWindow();
        // Delayed like ShowBond, so a tab change within 0.1 s cancels this switch.
        Invoke("SwitchStructure", 0.1f);
    }

    /// <summary>
    /// Switchs the structure.
    /// </summary>
    private void SwitchStructure() { 
        go_bonds[bondId].go[1 - structureId].SetActive(false);
        go_bonds[bondId].go[structureId].SetActive(true);
    }
}
