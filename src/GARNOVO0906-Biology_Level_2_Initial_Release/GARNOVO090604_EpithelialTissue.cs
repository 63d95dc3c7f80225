/*
 * Shows one of four epithelial tissue setups at a time and switches between them with tabs. A tip
 * is shown one second after start and after each switch. go_setups must have at least as many
 * entries as str_tabs.
 */
using UnityEngine;

using PelmeLix;

public class GARNOVO090604_EpithelialTissue : MonoBehaviour
{
    #region VARIABLES
    public GameObject[] go_setups;

    private string[] str_tabs = new string[4] { "squamous", "cuboidal", "columnatedCiliated", "stratifiedSquamous" };

    #endregion

    #region UNITY_METHODS

    // Start is called before the first frame update
    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    #endregion

    #region METHODS

    void CreateUI()
    {
        for (int i = 0; i < str_tabs.Length; i++)
        {
            UIManager.AddTab(str_tabs[i]);
        }
    }

    void SetInitialParameters()
    {
        for (int i = 0; i < str_tabs.Length; i++)
        {
            // Only the first setup is left active at start.
            if (i == 0)
            {
                go_setups[i].SetActive(true);
            }
            else
            {
                go_setups[i].SetActive(false);
            }
        }
        Invoke("ShowTip", 1);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    #region EVENT HANDLING

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnTabChange(int _prev, int _current)
    {
        // Cancels a tip still pending from the previous tab before rescheduling it.
        CancelInvoke();
        CameraManager.ResetCamera();
        for (int i = 0; i < str_tabs.Length; i++)
        {
            // Tab numbers are 1-based, so tab 3 shows go_setups[2].
            if (i == _current - 1)
            {
                go_setups[i].SetActive(true);
            }
            else
            {
                go_setups[i].SetActive(false);
            }
        }
        Invoke("ShowTip", 1);
    }
    #endregion


    #endregion

}
