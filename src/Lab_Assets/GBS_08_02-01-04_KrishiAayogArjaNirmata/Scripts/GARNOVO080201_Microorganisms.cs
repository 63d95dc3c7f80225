/*
 * Builds five organism tabs, each with a toggle group listing that organism's variants, and shows
 * one model for each selection. A tab change keeps active only the showcase parents whose name
 * matches the tab's key, which hides the other groups. A toggle change looks at the showcases
 * under the current tab's parent and activates only the one whose name equals the selected
 * variant. Both handlers then reset the camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using PelmeLix;

public class GARNOVO080201_Microorganisms : MonoBehaviour {
    private ParameterData param;

    // identifiers
    private int currentTab = 1;
    private string[] str_keyOrganisms = new string[] { "bacteria", "algae", "protozoa", "fungi", "virus" },
                     str_selectOrganisms = new string[] { "selectBacteria", "selectAlgae", "selectProtozoa", "selectFungi", "selectVirus" };

    /// <summary>
    /// Row i holds the toggle labels for str_keyOrganisms[i]. Each label must equal the name of a
    /// showcase object under the parent named by that key.
    /// </summary>
    private List<string>[] str_organisms = new List<string>[] {
		new List<string>{ "spiral", "rodShaped" },
        new List<string>{"chlamydomonas", "spirogyra"},
        new List<string>{"amoeba", "paramecium"},
        new List<string>{"breadMould", "penicilium", "aspergilus"},
        new List<string>{"bacteriophage", "influenza"}
    };

    // stores the respective showcases
    public GameObject[] go_showcase;

    #region INITIALISATION
    void Start () {
        CreateUI();
        SubscribeEvents();
    }

    private void OnDestroy() {
        UnsubscribeEvents();
    }

    private void CreateUI() {
        for (int i = 0; i < 5; i++) {
            UIManager.AddTab(str_keyOrganisms[i]);

            UIManager.AddToggleGroup(str_keyOrganisms[i], str_selectOrganisms[i], str_organisms[i]);
        }

        // getting parameter data
        param = UIManager.GetParameterData();
    }

    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion

    #region TAB OPERATIONS
    private void OnParameterChange(string _param) {
        for (int i = 0; i < 5; i++) {
            if (_param == str_selectOrganisms[i]) {
                foreach (GameObject go in go_showcase)
                    if (String.Compare(go.transform.parent.name, str_keyOrganisms[currentTab - 1]) == 0)
                        go.SetActive(String.Compare(go.name, str_organisms[i][param.toggleGroup[str_selectOrganisms[i]].selected]) == 0);

                CameraManager.ResetCamera();

                // Each toggle key matches one entry only, so the search stops here.
                break;
            }
        }
    }

    private void OnTabChange(int _prevTab, int _currentTab) {
        currentTab = _currentTab;

        foreach (GameObject go in go_showcase) {
            go.transform.parent.gameObject.SetActive(String.Compare(go.transform.parent.name, str_keyOrganisms[currentTab - 1]) == 0);
        }

        CameraManager.ResetCamera();
    }
    #endregion
}
