/*
 * Shows three atom-model tabs. Tab 1 shows the first object group and turns its charges to face
 * the camera. Tabs 2 and 3 share the second group and differ in the orbit visuals, the electron
 * radius and whether the K-orbit object shows. Update spins the orbit pivots and turns the charge
 * signs toward the camera. A tip is shown one second after start and after each tab change.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO090402_ModelsofAnAtom : MonoBehaviour
{
    private ParameterData parameter;

    public GameObject[] go_tab;

    public Transform[] tr_tab1Charges;
    public Transform tr_orbitPivot;
    public Transform tr_orbitPivotK;
    public Transform tr_electron;
    public Transform tr_plus;
    public Transform tr_minus;
    public Transform tr_minusK;
    public GameObject go_orbitPlane;
    public GameObject go_orbit;

    /// <summary>
    /// Uses the same 1-based numbering as the tab index passed to OnTabChange. Starting at 1 gives
    /// tab 1's behaviour in Update.
    /// </summary>
    int currentTab = 1;
    string[] str_tabs = { "thomsonModel", "rutherfordModel", "bohrModel" };

    void Start()
    {
        CreateUI();
        SubscribeEvents();
        // Invoke finds the method by name, so this string must match ShowTip.
        Invoke("ShowTip", 1);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        for(int i = 0; i < 3; i++)
            UIManager.AddTab(str_tabs[i]);

        parameter = UIManager.GetParameterData();
    }

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Cancels a pending tip, so fast tab switching leaves only the tip scheduled at the end of
        // this call.
        CancelInvoke();
        CameraManager.ResetCamera();
        currentTab = _currentTab;

        switch (currentTab)
        {
            case 1:
                {
                    go_tab[0].SetActive(true);
                    go_tab[1].SetActive(false);
                    break;
                }
            case 2:
                {
                    go_tab[1].SetActive(true);
                    go_tab[0].SetActive(false);
                    go_orbit.SetActive(false);
                    go_orbitPlane.SetActive(true);
                    // Tab 2 places the pivot's first child 0.8 units out, while tab 3 uses 0.85.
                    tr_orbitPivot.GetChild(0).localPosition = 0.8f * Vector3.right;
                    tr_minusK.parent.gameObject.SetActive(false);
                    break;
                }

            case 3:
                {
                    go_tab[1].SetActive(true);
                    go_tab[0].SetActive(false);
                    go_orbit.SetActive(true);
                    go_orbitPlane.SetActive(false);
                    tr_orbitPivot.GetChild(0).localPosition  = 0.85f * Vector3.right;
                    tr_minusK.parent.gameObject.SetActive(true);
                    break;
                }
        }
        Invoke("ShowTip", 1);
    }

    void Update()
    {
        if(currentTab > 1)
        {
            // At -60°/s and -40°/s the two pivots take 6 s and 9 s per turn.
            tr_orbitPivot.Rotate(Vector3.forward, -60 * Time.deltaTime);
            tr_orbitPivotK.Rotate(Vector3.forward, -40 * Time.deltaTime);
            // Facing along the negated camera forward, with the camera's up, turns each sign flat
            // toward the viewer.
            tr_plus.rotation = Quaternion.LookRotation(-Camera.main.transform.forward, Camera.main.transform.up);
            tr_minus.rotation = Quaternion.LookRotation(-Camera.main.transform.forward, Camera.main.transform.up);
            tr_minusK.rotation = Quaternion.LookRotation(-Camera.main.transform.forward, Camera.main.transform.up);        
        }

        else
        {
            foreach(Transform t in tr_tab1Charges)
                t.rotation = Quaternion.LookRotation(-Camera.main.transform.forward, Camera.main.transform.up); 
        }
        
    }
}
