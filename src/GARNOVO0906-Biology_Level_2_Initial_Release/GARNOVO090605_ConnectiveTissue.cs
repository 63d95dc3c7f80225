/*
 * Shows connective tissue models under five tabs, with a toggle group on the fifth tab for picking
 * one blood cell type. Start builds the UI and then looks up child transforms by path. The tab and
 * toggle handlers each hide a whole group, reset the camera to one fixed location and target, and
 * show a single object. Which model is shown lives only in the objects' active states; no field
 * records it.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO090605_ConnectiveTissue : MonoBehaviour
{
    /// <summary>
    /// tabs[4] serves as both the name of the fifth tab and the key of its toggle group, and
    /// OnParameterChange matches on that same key.
    /// </summary>
    private string[] tabs = { "tab1Name", "tab2Name", "tab3Name", "tab4Name", "tab5Name" };
    /// <summary>
    /// List order sets the toggle indices, from 0 for rbc to 6 for basophil. OnParameterChange maps
    /// the indices in this same order.
    /// </summary>
    List<string> str_bloodTissues = new List<string>()
    {
        "rbc", "platelets", "monocyte", "lymphocyte", "neutrophil", "eosinophil", "basophil"
    };
    private Transform tr_adipose, tr_areolar, tr_compactBone, tr_hyaline, tr_bloodCells;
    private Transform tr_rbc, tr_platelets, tr_monocyte, tr_lymphocyte, tr_neutrophil, tr_eosinophil, tr_basophil;
    private Transform tr_cameraLocation, tr_cameraTarget;
    private ParameterData parameters;
    private void Start()
    {
        CreateUI();
        GetReferences();
        SetInitialParameters();
        SubscribeEvents();
    }
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    void CreateUI()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            UIManager.AddTab(tabs[i]);
        }
        UIManager.AddToggleGroup(tabs[4], tabs[4], str_bloodTissues);
        parameters = UIManager.GetParameterData();
    }
    /// <summary>
    /// Paths are relative to this object. Transform.Find returns null for a path that does not
    /// exist, so a renamed child shows up only later as an error at its first SetActive.
    /// </summary>
    void GetReferences()
    {
        tr_adipose = transform.Find("Setup/Adipose_Tissue");
        tr_areolar = transform.Find("Setup/Areolar_Tissue");
        tr_compactBone = transform.Find("Setup/Compact_Bone_Tissue");
        tr_hyaline = transform.Find("Setup/Hyaline_Cartilage_Tissue");
        tr_bloodCells = transform.Find("Setup/Blood_Cells");
        tr_rbc = transform.Find("Setup/Blood_Cells/RBC");
        tr_platelets = transform.Find("Setup/Blood_Cells/Platelets");
        tr_neutrophil = transform.Find("Setup/Blood_Cells/Neutrophils");
        tr_monocyte = transform.Find("Setup/Blood_Cells/Monocytes");
        tr_lymphocyte = transform.Find("Setup/Blood_Cells/Lymphocyte");
        tr_eosinophil = transform.Find("Setup/Blood_Cells/Eosinophils");
        tr_basophil = transform.Find("Setup/Blood_Cells/Basophils");
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");
    }
    void SetInitialParameters()
    {
        Invoke("ShowTip", 1f);
    }
    void ShowTip()
    {
        UIManager.ShowTip(1);
    }
    #region EventSubscription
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
    /// <summary>
    /// Each branch hides all seven cells, resets the camera, and shows the selected cell. A
    /// selection outside 0–6 changes nothing.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        print(_parameter);
        if (_parameter == tabs[4])
        {
            if (parameters.toggleGroup[tabs[4]].selected == 0)
            {
                DisableBloodTissues();
                ResetCamera();
                tr_rbc.gameObject.SetActive(true);
            }
            else if (parameters.toggleGroup[tabs[4]].selected == 1)
            {
                DisableBloodTissues();
                ResetCamera();
                tr_platelets.gameObject.SetActive(true);
            }
            else if (parameters.toggleGroup[tabs[4]].selected == 2)
            {
                DisableBloodTissues();
                ResetCamera();
                tr_monocyte.gameObject.SetActive(true);
            }
            else if (parameters.toggleGroup[tabs[4]].selected == 3)
            {
                DisableBloodTissues();
                ResetCamera();
                tr_lymphocyte.gameObject.SetActive(true);
            }
            else if (parameters.toggleGroup[tabs[4]].selected == 4)
            {
                DisableBloodTissues();
                ResetCamera();
                tr_neutrophil.gameObject.SetActive(true);
            }
            else if (parameters.toggleGroup[tabs[4]].selected == 5)
            {
                DisableBloodTissues();
                ResetCamera();
                tr_eosinophil.gameObject.SetActive(true);
            }
            else if (parameters.toggleGroup[tabs[4]].selected == 6)
            {
                DisableBloodTissues();
                ResetCamera();
                tr_basophil.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Tab 1 shows areolar, 2 adipose, 3 compact bone, 4 hyaline and 5 the blood cell group. Any
    /// other number leaves visibility unchanged, but the tip is still rescheduled.
    /// </summary>
    void OnTabChange(int _prevTab, int _curTab)
    {
        CancelInvoke();
        switch (_curTab)
        {
            case 1:
                DisableMainConnectiveTissues();
                ResetCamera();
                tr_areolar.gameObject.SetActive(true);
                break;
            case 2:
                DisableMainConnectiveTissues();
                ResetCamera();
                tr_adipose.gameObject.SetActive(true);
                break;
            case 3:
                DisableMainConnectiveTissues();
                ResetCamera();
                tr_compactBone.gameObject.SetActive(true);
                break;
            case 4:
                DisableMainConnectiveTissues();
                ResetCamera();
                tr_hyaline.gameObject.SetActive(true);
                break;
            case 5:
                DisableMainConnectiveTissues();
                ResetCamera();
                // Activating the blood cell parent does not change which child cells are active,
                // so the last toggle choice stays in effect.
                tr_bloodCells.gameObject.SetActive(true);
                break;
            default:
                break;
        }
        Invoke("ShowTip", 1);
    }
    /// <summary>
    /// Every switch returns the camera to the same location and target found in GetReferences.
    /// </summary>
    void ResetCamera()
    {
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0, false, true);
    }
    void DisableMainConnectiveTissues()
    {
        tr_hyaline.gameObject.SetActive(false);
        tr_adipose.gameObject.SetActive(false);
        tr_areolar.gameObject.SetActive(false);
        tr_compactBone.gameObject.SetActive(false);
        tr_bloodCells.gameObject.SetActive(false);
    }
    /// <summary>
    /// Hides all seven cells so that callers can then enable exactly one.
    /// </summary>
    void DisableBloodTissues()
    {
        tr_rbc.gameObject.SetActive(false);
        tr_platelets.gameObject.SetActive(false);
        tr_neutrophil.gameObject.SetActive(false);
        tr_monocyte.gameObject.SetActive(false);
        tr_lymphocyte.gameObject.SetActive(false);
        tr_eosinophil.gameObject.SetActive(false);
        tr_basophil.gameObject.SetActive(false);
    }
    #endregion
}
