/*
 * Walks through a plant's meristem regions across four tabs using camera moves and plant fading. A
 * tab change or a change of the apical stem/root toggle restarts the TabSwap coroutine. TabSwap
 * resets visibility and the camera, waits, targets the chosen meristem, and then fades the plant
 * in or out. currentTab is shared state: OnTabChange sets it, and TabSwap reads it after its
 * waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using PelmeLix;

public class GARNOVO090601_MeristematicTissue : MonoBehaviour
{
    #region Variables
    private ParameterData parameter;

    /// <summary>
    /// One-based tab number as given by OnTabChange. TabSwap uses it directly to index
    /// tr_camLocations and mr_meristems.
    /// </summary>
    private int currentTab = 1;

    private string[] str_tabs = new string[] { "location", "apicalMeristem", "intercalaryMeristem", "lateralMeristem" };
    /// <summary>
    /// Key of the apical toggle group. The same string is used when the group is created and when
    /// it is read.
    /// </summary>
    private string str_apicalType = " ";
    private List<string> str_apicalList = new List<string>() { "stem", "root" };

    public MeshRenderer[] mr_plant = new MeshRenderer[2], mr_meristems = new MeshRenderer[3];
    public Transform[] tr_camLocations;

    #endregion

    #region Unity Methods
    //Start is called before the first frame update
    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }
    #endregion

    #region UI Methods
    void CreateUI()
    {
        //Create Tabs
        for (int i = 0; i < 4; i++)
        {
            UIManager.AddTab(str_tabs[i]);
        }

        UIManager.AddToggleGroup(str_tabs[1], str_apicalType, str_apicalList);

        parameter = UIManager.GetParameterData();
    }
    #endregion

    #region Initial Values
    void SetInitialParameters()
    {
    }
    #endregion

    #region Class Methods
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    /// <summary>
    /// Any parameter change reruns TabSwap for the current tab. StopAllCoroutines ends a swap still
    /// in progress so two swaps never interleave.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        StopAllCoroutines();
        StartCoroutine(TabSwap());
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        CancelInvoke();//Prevent tips from showing
        currentTab = _currentTab;
        StopAllCoroutines();
        StartCoroutine(TabSwap());
    }

    /// <summary>
    /// With _toFade true, the material switches to the given blend mode first so the fade is
    /// visible. With _toFade false, it fades and then returns to Opaque after _time.
    /// </summary>
    IEnumerator FadeMaterial(Material _material, float _alpha = 0, float _time = 1, bool _toFade = true, BlendMode _blendmode = BlendMode.Fade)
    {
        if (_toFade)
        {
            Utilities.ChangeRenderMode(_material, _blendmode);

            _material.DOFade(_alpha, _time).Play();

            yield return new WaitForSeconds(_time);
        }
        else
        {
            _material.DOFade(_alpha, _time).Play();

            yield return new WaitForSeconds(_time);

            Utilities.ChangeRenderMode(_material, BlendMode.Opaque);
        }

    }

    void FadePlant(int _fadeIn   /*0 - fade out, 1 - fade in*/)
    {
        foreach (MeshRenderer _plant in mr_plant)
        {
            // _fadeIn doubles as the target alpha. A value of 1 fades in and ends Opaque; a value
            // of 0 fades out and stays transparent.
            StartCoroutine(FadeMaterial(_plant.material, _fadeIn, 1, _fadeIn == 1 ? false : true, BlendMode.Fade));
        }
    }

    /// <summary>
    /// The plant fades in and the camera resets to meristem 1 first. After 1 s the camera moves to
    /// the tab's target, and after 2 more seconds the final fade is applied.
    /// </summary>
    IEnumerator TabSwap()
    {
        //Reset object enable states
        mr_meristems[0].gameObject.SetActive(true);
        mr_meristems[2].gameObject.SetActive(true);

        FadePlant(1);
        CameraManager.ResetCamera();
        CameraManager.ChangeCameraTarget(tr_camLocations[1], mr_meristems[1].transform, 2);

        yield return new WaitForSeconds(1f);

        //Disable meristems
        if (currentTab == 2)
        {
            // Selection 0 is "stem", the first entry of str_apicalList. It hides meristem 2 and
            // focuses meristem 0; any other selection hides meristem 0 and focuses meristem 2.
            if (parameter.toggleGroup[str_apicalType].selected == 0)
            {
                mr_meristems[2].gameObject.SetActive(false);

                CameraManager.ChangeCameraTarget(tr_camLocations[0], mr_meristems[0].transform, 2);
            }
            else
            {
                mr_meristems[0].gameObject.SetActive(false);

                CameraManager.ChangeCameraTarget(tr_camLocations[2], mr_meristems[2].transform, 2);
            }
        }
        else
        {
            CameraManager.ChangeCameraTarget(tr_camLocations[currentTab], mr_meristems[currentTab].transform, 2);
        }

        yield return new WaitForSeconds(2);

        // Fade In / Out
        if (currentTab == 1 || currentTab == 3 || (currentTab == 2 && parameter.toggleGroup[str_apicalType].selected == 0))
        {
            FadePlant(1);
        }
        else
        {
            FadePlant(0);
        }

        yield return null;

        if (currentTab != 1)
        {
            // No tip appears on tab 1. The tip is scheduled with Invoke so that OnTabChange's
            // CancelInvoke can drop it.
            Invoke("ShowTip", 1f);
        }

    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }
    #endregion
}
