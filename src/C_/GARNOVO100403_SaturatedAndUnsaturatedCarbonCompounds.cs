/*
 * Builds three tabs, alkanes, alkenes and alkynes, each with a slider for the number of carbons.
 * Each chain is drawn by switching prebuilt carbon, bond and hydrogen objects on or off and by
 * moving the two end bonds and end hydrogens. numberOfCarbons remembers the last count for each
 * tab, so switching tabs restores it. A tab change goes through ChangeCameraWindow, which places a
 * scratch camera transform part way between two cached positions and, 0.1 s later, has SwitchSetup
 * show only the chosen family and rebuild it. A slider change stores the new count, retargets the
 * camera with ChangeCameraTarget and rebuilds the chain at once, with no delay.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO100403_SaturatedAndUnsaturatedCarbonCompounds : MonoBehaviour
{
    #region VARIABLES
    //Transform
    [SerializeField]
    Transform tr_cameraLocation;
    [SerializeField]
    Transform tr_cameraTarget;
    [SerializeField]
    Transform tr_maxCameraLocation;
    /// <summary>
    /// The next field is scratch space: its position is overwritten before every camera call and
    /// passed on as the camera location.
    /// </summary>
    [SerializeField]
    Transform tr_tempCameraLocation;
    /// <summary>
    /// The next field is the camera target used when the carbon count is even; tr_cameraTarget is
    /// used when it is odd.
    /// </summary>
    [SerializeField]
    Transform tr_cameraTargetForEvenAtoms;

    //Alkane Compounds
    [Header("Alkanes")]
    [SerializeField]
    GameObject[] go_basicAlkane;
    [SerializeField]
    GameObject[] go_basicBond;
    [SerializeField]
    GameObject go_alkaneStartBond;
    [SerializeField]
    GameObject go_alkaneEndBond;
    [SerializeField]
    GameObject go_alkaneStartHydrogen;
    [SerializeField]
    GameObject go_alkaneEndHydrogen;

    //Alkene Compounds
    [Header("Alkenes")]
    [SerializeField]
    GameObject[] go_basicAlkene;
    [SerializeField]
    GameObject[] go_doubleBond;
    [SerializeField]
    GameObject go_alkeneStartBond;
    [SerializeField]
    GameObject go_alkeneEndBond;
    [SerializeField]
    GameObject go_alkeneStartHydrogen;
    [SerializeField]
    GameObject go_alkeneEndHydrogen;

    //Alkyne
    [Header("Alkynes")]
    [SerializeField]
    GameObject[] go_basicAlkyne;
    [SerializeField]
    GameObject[] go_trippleBond;
    [SerializeField]
    GameObject go_alkyneStartBond;
    [SerializeField]
    GameObject go_alkyneEndBond;
    [SerializeField]
    GameObject go_alkyneStartHydrogen;
    [SerializeField]
    GameObject go_alkyneEndHydrogen;

    //String
    string str_alkanes = "alkanes";
    string str_numberOfAtomsAlkane = "numberOfAtomsAlkane";

    string str_alkenes = "alkenes";
    string str_numberOfAtomsAlkene = "numberOfAtomsAlkene";

    string str_alkynes = "alkynes";
    string str_numberOfAtomsAlkyne = "numberOfAtomsAlkyne";

    //Parameter Data
    ParameterData parameterData;

    //Misc
    List<string> list_alkaneNames = new List<string>() { "methane", "ethane", "propane", "butane", "pentane", "hexane", "heptane", "octane", "nonane", "decane"};
    /// <summary>
    /// The alkene and alkyne lists have nine names each, one for every value from 2 to 10; the
    /// alkane list has ten, one for every value from 1 to 10.
    /// </summary>
    List<string> list_alkeneNames = new List<string>() { "ethene", "propene", "but2ene", "pent2ene", "hex3ene", "hept3ene", "oct4ene", "non4ene", "dec5ene" };
    List<string> list_alkyneNames = new List<string>() { "ethyne", "propyne", "but2yne", "pent2yne", "hex3yne", "hept3yne", "oct4yne", "non4yne", "dec5yne" };

    Vector3 vec_initCamPos;
    /// <summary>
    /// Cached in SetInitialParameters; every later camera position is a Lerp between vec_initCamPos
    /// and this.
    /// </summary>
    Vector3 vec_maxCamPos;

    /// <summary>
    /// Local x gap between an end carbon and its end bond; the end hydrogen sits twice as far, so 4
    /// units from the carbon.
    /// </summary>
    float bondOffsetInX = 2f;

    /// <summary>
    /// Slot 0 is the alkane count, slot 1 the alkene count and slot 2 the alkyne count, indexed by
    /// currentTab.
    /// </summary>
    int[] numberOfCarbons;

    /// <summary>
    /// 0-based tab index, the UI tab number minus one.
    /// </summary>
    short currentTab;
    #endregion

    #region UNITY_CALLBACK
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
    #endregion

    #region CUSTOM_FUNCTIONS
    void CreateUI()
    {
        UIManager.AddTab(str_alkanes);
        // The alkane slider's numeric arguments use 1 where the other two sliders use 2, matching
        // the starting values 1, 2, 2 in numberOfCarbons.
        UIManager.AddSlider(str_alkanes, str_numberOfAtomsAlkane, string.Empty, 1, 10, 1, 0, null, list_alkaneNames);

        UIManager.AddTab(str_alkenes);
        UIManager.AddSlider(str_alkenes, str_numberOfAtomsAlkene, string.Empty, 2, 10, 2, 0, null, list_alkeneNames);

        UIManager.AddTab(str_alkynes);
        UIManager.AddSlider(str_alkynes, str_numberOfAtomsAlkyne, string.Empty, 2, 10, 2, 0, null, list_alkyneNames);

        // Taken after every control is added; OnParameterChange reads the slider values from it by
        // the same key strings.
        parameterData = UIManager.GetParameterData();
    }
    void SetInitialParameters()
    {
        vec_initCamPos = tr_cameraLocation.position;
        vec_maxCamPos = tr_maxCameraLocation.position;

        // Starting counts for each family, so a first visit to any tab has a valid count to show.
        numberOfCarbons = new int[]
        {
            1,
            2,
            2
        };

        //Alkane
        ShowAlkane(numberOfCarbons[0]);

        Invoke("ShowTip", 2f);
    }
    void ShowTip()
    {
        UIManager.ShowTip(1);
    }
    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }
    void OnTabChange(int _prevTab, int _currentTab)
    {
        //Disable tip tab
        if (_currentTab == 4)
            return;

        // Tab numbers 1 to 3 become 0 to 2, matching the numberOfCarbons slots and the SwitchSetup
        // cases.
        currentTab = (short)(_currentTab - 1);
        ChangeCameraWindow(numberOfCarbons[currentTab]);
    }
    void ChangeCameraWindow(int _sliderVal)
    {
        // The target is picked by parity: 3 carbons gives tr_cameraTarget and 4 gives
        // tr_cameraTargetForEvenAtoms.
        Transform cameraTarget = _sliderVal % 2 == 1 ? tr_cameraTarget : tr_cameraTargetForEvenAtoms;
        // The 10f keeps the division in floating point: 5 carbons gives t = 0.5, halfway, and 10
        // gives the max position.
        tr_tempCameraLocation.position = Vector3.Lerp(vec_initCamPos, vec_maxCamPos, _sliderVal / 10f);

        CameraManager.ChangeCameraWindow(tr_tempCameraLocation, cameraTarget, 0.4f, true);
        // The model swap runs 0.1 s after the camera move is started.
        Invoke("SwitchSetup", 0.1f);
    }
    void SwitchSetup()
    {
        // Each case turns on the parent of its family's first carbon and turns off the other two.
        // This relies on all objects of one family sharing that parent.
        switch (currentTab)
        {
            case 0:
                //Enable Alkane
                go_basicAlkane[0].transform.parent.gameObject.SetActive(true);
                go_basicAlkene[0].transform.parent.gameObject.SetActive(false);
                go_basicAlkyne[0].transform.parent.gameObject.SetActive(false);
                
                ShowAlkane(numberOfCarbons[0]);
                break;
            
            case 1:
                go_basicAlkane[0].transform.parent.gameObject.SetActive(false);
                go_basicAlkene[0].transform.parent.gameObject.SetActive(true);
                go_basicAlkyne[0].transform.parent.gameObject.SetActive(false);

                ShowAlkene(numberOfCarbons[1]);
                break;
            case 2:
                go_basicAlkane[0].transform.parent.gameObject.SetActive(false);
                go_basicAlkene[0].transform.parent.gameObject.SetActive(false);
                go_basicAlkyne[0].transform.parent.gameObject.SetActive(true);

                ShowAlkyne(numberOfCarbons[2]);
                break;
        }

        Invoke("ShowTip", 2f);
    }
    /// <summary>
    /// Dispatches on the parameter key. The float slider value is passed on and truncated to int by
    /// the handler.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        if(_parameter == str_numberOfAtomsAlkane)
        {
            OnAlkaneNumberChange(parameterData.slider[str_numberOfAtomsAlkane].value);
        }else if(_parameter == str_numberOfAtomsAlkene)
        {
            OnAlkeneNumberChange(parameterData.slider[str_numberOfAtomsAlkene].value);
        }else if(_parameter == str_numberOfAtomsAlkyne)
        {
            OnAlkyneNumberChange(parameterData.slider[str_numberOfAtomsAlkyne].value);
        }
    }
    #endregion

    #region ALKANE
    void OnAlkaneNumberChange(float _number)
    {
        numberOfCarbons[0] = (int)_number;
        
        ChangeCameraTarget(numberOfCarbons[0]);
        ShowAlkane(numberOfCarbons[0]);
    }
    /// <summary>
    /// Same parity rule and Lerp as ChangeCameraWindow, but it calls
    /// CameraManager.ChangeCameraTarget and queues no SwitchSetup, because the caller rebuilds the
    /// chain itself.
    /// </summary>
    void ChangeCameraTarget(int _sliderVal)
    {
        Transform cameraTarget = _sliderVal % 2 == 1 ? tr_cameraTarget : tr_cameraTargetForEvenAtoms;

        tr_tempCameraLocation.position = Vector3.Lerp(vec_initCamPos, vec_maxCamPos, _sliderVal / 10f);

        CameraManager.ChangeCameraTarget(tr_tempCameraLocation, cameraTarget, 0.25f, false, true);
    }
    /// <summary>
    /// The first n carbons are shown and the rest hidden, then n-1 linking bonds. go_basicAlkane
    /// needs at least n entries and go_basicBond at least n-1.
    /// </summary>
    void ShowAlkane(int _numberOfCarbons)
    {
        //Enable Required Carbon Atoms
        for (int i = 0; i < _numberOfCarbons; i++)
            go_basicAlkane[i].SetActive(true);
        for (int i = _numberOfCarbons; i < go_basicAlkane.Length; i++)
            go_basicAlkane[i].SetActive(false);

        //Enable Bond Between Carbon Atoms
        for (int i = 0; i < _numberOfCarbons - 1; i++)
            go_basicBond[i].SetActive(true);
        for (int i = _numberOfCarbons - 1; i < go_basicBond.Length; i++)
            go_basicBond[i].SetActive(false);

        //Enabe Start And End Bonds
        int startCarbonId;
        // startCarbonId is the highest even index not above n-1. For n=4, n-1=3 is odd, so it is
        // 2; for n=5 it is 4; for n=1 it is 0.
        if ((_numberOfCarbons - 1) % 2 == 0)
            startCarbonId = _numberOfCarbons - 1;
        else
            startCarbonId = _numberOfCarbons - 1 - 1;

        // endCarbonId is the highest odd index not above n-1, or 0 for a single carbon. For n=4 it
        // is 3; for n=5 it is 3.
        int endCarbonId;
        if (_numberOfCarbons - 1 == 0)
            endCarbonId = 0;
        else
        {
            if ((_numberOfCarbons - 1) % 2 == 1)
                endCarbonId = _numberOfCarbons - 1;
            else
                endCarbonId = _numberOfCarbons - 1 - 1;
        }

        // Only x is taken from the carbon; y and z are set to 0 in the shared local space. For n=4
        // the start bond sits 2 units left of carbon 2 and the end bond 2 units right of carbon 3.
        go_alkaneStartBond.transform.localPosition = new Vector3(go_basicAlkane[startCarbonId].transform.localPosition.x - bondOffsetInX, 0, 0);
        go_alkaneStartBond.SetActive(true);

        go_alkaneEndBond.transform.localPosition = new Vector3(go_basicAlkane[endCarbonId].transform.localPosition.x + bondOffsetInX, 0, 0);
        go_alkaneEndBond.SetActive(true);

        //Enable Start and End Hydrogen
        go_alkaneStartHydrogen.transform.localPosition = new Vector3(go_basicAlkane[startCarbonId].transform.localPosition.x - 2 * bondOffsetInX, 0, 0);
        go_alkaneStartHydrogen.SetActive(true);

        go_alkaneEndHydrogen.transform.localPosition = new Vector3(go_basicAlkane[endCarbonId].transform.localPosition.x + 2 * bondOffsetInX, 0, 0);
        go_alkaneEndHydrogen.SetActive(true);
    }
    #endregion

    #region ALKENE
    public void OnAlkeneNumberChange(float _nummber)
    {
        numberOfCarbons[1] = (int)_nummber;

        ChangeCameraTarget(numberOfCarbons[1]);
        ShowAlkene(numberOfCarbons[1]);
    }
    /// <summary>
    /// Unlike the alkane, n double-bond objects are shown, not n-1, so go_doubleBond needs at least
    /// n entries.
    /// </summary>
    void ShowAlkene(int _numberOfCarbons)
    {
        //Enable Required Carbon Atoms
        for (int i = 0; i < _numberOfCarbons; i++)
            go_basicAlkene[i].SetActive(true);
        for (int i = _numberOfCarbons; i < go_basicAlkene.Length; i++)
            go_basicAlkene[i].SetActive(false);

        //Enable Bond Between Carbon Atoms
        for (int i = 0; i < _numberOfCarbons; i++)
            go_doubleBond[i].SetActive(true);
        for (int i = _numberOfCarbons; i < go_doubleBond.Length; i++)
            go_doubleBond[i].SetActive(false);

        // For chains longer than two, children 1 and 3 of carbon 0 and children 2 and 4 of carbon
        // 1 are hidden; at exactly two they are shown. This depends on the child order inside
        // those carbon objects.
        if (_numberOfCarbons > 2)
        {
            go_basicAlkene[0].transform.GetChild(1).gameObject.SetActive(false);
            go_basicAlkene[0].transform.GetChild(3).gameObject.SetActive(false);

            go_basicAlkene[1].transform.GetChild(2).gameObject.SetActive(false);
            go_basicAlkene[1].transform.GetChild(4).gameObject.SetActive(false);
        }
        else
        {
            go_basicAlkene[0].transform.GetChild(1).gameObject.SetActive(true);
            go_basicAlkene[0].transform.GetChild(3).gameObject.SetActive(true);

            go_basicAlkene[1].transform.GetChild(2).gameObject.SetActive(true);
            go_basicAlkene[1].transform.GetChild(4).gameObject.SetActive(true);
        }

        //Enabe Start And End Bonds
        int startCarbonId;
        // Same start and end index rule as ShowAlkane.
        if ((_numberOfCarbons - 1) % 2 == 0)
            startCarbonId = _numberOfCarbons - 1;
        else
            startCarbonId = _numberOfCarbons - 1 - 1;

        int endCarbonId;
        if (_numberOfCarbons - 1 == 0)
            endCarbonId = 0;
        else
        {
            if ((_numberOfCarbons - 1) % 2 == 1)
                endCarbonId = _numberOfCarbons - 1;
            else
                endCarbonId = _numberOfCarbons - 1 - 1;
        }

        // With two or fewer carbons the end bonds and hydrogens are hidden and the indices above
        // go unused; for n=2 they would be 0 and 1.
        if (_numberOfCarbons <= 2)
        {
            go_alkeneStartBond.SetActive(false);
            go_alkeneEndBond.SetActive(false);
            go_alkeneStartHydrogen.SetActive(false);
            go_alkeneEndHydrogen.SetActive(false);
            return;
        }

        go_alkeneStartBond.transform.localPosition = new Vector3(go_basicAlkene[startCarbonId].transform.localPosition.x - bondOffsetInX, 0, 0);
        go_alkeneStartBond.SetActive(true);
        go_alkeneEndBond.transform.localPosition = new Vector3(go_basicAlkene[endCarbonId].transform.localPosition.x + bondOffsetInX, 0, 0);
        go_alkeneEndBond.SetActive(true);

        //Enable Start and End Hydrogen
        go_alkeneStartHydrogen.transform.localPosition = new Vector3(go_basicAlkene[startCarbonId].transform.localPosition.x - 2 * bondOffsetInX, 0, 0);
        go_alkeneStartHydrogen.SetActive(true);

        go_alkeneEndHydrogen.transform.localPosition = new Vector3(go_basicAlkene[endCarbonId].transform.localPosition.x + 2 * bondOffsetInX, 0, 0);
        go_alkeneEndHydrogen.SetActive(true);
    }
    #endregion

    #region ALKYNE
    void OnAlkyneNumberChange(float _number)
    {
        numberOfCarbons[2] = (int)_number;

        ChangeCameraTarget(numberOfCarbons[2]);
        ShowAlkyne(numberOfCarbons[2]);
    }
    /// <summary>
    /// n+1 triple-bond objects are shown, so for n=10 go_trippleBond needs 11 entries.
    /// </summary>
    void ShowAlkyne(int _numberOfCarbons)
    {
        //Enable Required Carbon Atoms
        for (int i = 0; i < _numberOfCarbons; i++)
            go_basicAlkyne[i].SetActive(true);
        for (int i = _numberOfCarbons; i < go_basicAlkyne.Length; i++)
            go_basicAlkyne[i].SetActive(false);

        //Enable Bond Between Carbon Atoms
        for (int i = 0; i < _numberOfCarbons + 1; i++)
            go_trippleBond[i].SetActive(true);
        for (int i = _numberOfCarbons + 1; i < go_trippleBond.Length; i++)
            go_trippleBond[i].SetActive(false);

        // Same rule as for the alkene, but the child indices are swapped: 2 and 4 on carbon 0, and
        // 1 and 3 on carbon 1.
        if (_numberOfCarbons > 2)
        {
            go_basicAlkyne[0].transform.GetChild(2).gameObject.SetActive(false);
            go_basicAlkyne[0].transform.GetChild(4).gameObject.SetActive(false);

            go_basicAlkyne[1].transform.GetChild(1).gameObject.SetActive(false);
            go_basicAlkyne[1].transform.GetChild(3).gameObject.SetActive(false);
        }
        else
        {
            go_basicAlkyne[0].transform.GetChild(2).gameObject.SetActive(true);
            go_basicAlkyne[0].transform.GetChild(4).gameObject.SetActive(true);

            go_basicAlkyne[1].transform.GetChild(1).gameObject.SetActive(true);
            go_basicAlkyne[1].transform.GetChild(3).gameObject.SetActive(true);
        }


        //Enabe Start And End Bonds
        int startCarbonId;
        if ((_numberOfCarbons - 1) % 2 == 0)
            startCarbonId = _numberOfCarbons - 1;
        else
            startCarbonId = _numberOfCarbons - 1 - 1;

        int endCarbonId;
        if (_numberOfCarbons - 1 == 0)
            endCarbonId = 0;
        else
        {
            if ((_numberOfCarbons - 1) % 2 == 1)
                endCarbonId = _numberOfCarbons - 1;
            else
                endCarbonId = _numberOfCarbons - 1 - 1;
        }

        // Same early exit as ShowAlkene for chains of two or fewer.
        if (_numberOfCarbons <= 2)
        {
            go_alkyneStartBond.SetActive(false);
            go_alkyneEndBond.SetActive(false);
            go_alkyneStartHydrogen.SetActive(false);
            go_alkyneEndHydrogen.SetActive(false);
            return;
        }

        go_alkyneStartBond.transform.localPosition = new Vector3(go_basicAlkyne[startCarbonId].transform.localPosition.x - bondOffsetInX, 0, 0);
        go_alkyneStartBond.SetActive(true);


        go_alkyneEndBond.transform.localPosition = new Vector3(go_basicAlkyne[endCarbonId].transform.localPosition.x + bondOffsetInX, 0, 0);
        go_alkyneEndBond.SetActive(true);

        //Enable Start and End Hydrogen
        go_alkyneStartHydrogen.transform.localPosition = new Vector3(go_basicAlkyne[startCarbonId].transform.localPosition.x - 2 * bondOffsetInX, 0, 0);
        go_alkyneStartHydrogen.SetActive(true);

        go_alkyneEndHydrogen.transform.localPosition = new Vector3(go_basicAlkyne[endCarbonId].transform.localPosition.x + 2 * bondOffsetInX, 0, 0);
        go_alkyneEndHydrogen.SetActive(true);
    }
    #endregion
}
