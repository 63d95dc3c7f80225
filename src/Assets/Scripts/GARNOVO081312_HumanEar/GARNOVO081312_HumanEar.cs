/*
 * Runs a two-tab ear scene: tab 1 shows the ear's position and tab 2 its anatomy, along with a
 * world-space hear button. Pressing the button runs Hear, which locks the button, plays the
 * hearing animation from the start, shows a tip and unlocks the button again. A tab change stops
 * Hear, unlocks the button, kills every tween, moves the camera, freezes and rewinds the
 * animation, and sets the model's fade and the camera orbit limits for that tab.
 */
using System.Collections;
using DG.Tweening;
using PelmeLix;
using UnityEngine;

public class GARNOVO081312_HumanEar : MonoBehaviour
{
    ParameterData parameter;
    public Transform tr_camLocations;
    public Animator anim_hear;
    public MeshRenderer mr_human;

    int currentTab = 1;
    string str_tabPosition = "position";
    string str_tabAnatomy = "anatomy";
    string str_hear = "hear";

    #region unity_functions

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

    #region custom_functions

    #region initialize_functions
    
    private void CreateUI()
    {
        /* Adding tabs */
        UIManager.AddTab(str_tabPosition);
        UIManager.AddTab(str_tabAnatomy);

        /* Adding buttons */
        UIManager.AddWorldSpaceButton(str_tabAnatomy, str_hear, Vector3.up*150);

        /* Get parameter data */
        parameter = UIManager.GetParameterData();
    }
    private void SetInitialParameters()
    {
        // The animation stays frozen until Hear gives it a speed.
        anim_hear.speed = 0f;
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    #endregion

    #region event_functions

    private void OnParameterChange(string _parameter)
    {
        if(_parameter == str_hear)
        {
            StopCoroutine(Hear());
            StartCoroutine(Hear());
        }
    }
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        StopAllCoroutines();

        currentTab = _currentTab;
        // Hear may have been stopped while the button was disabled, so it is enabled again here.
        parameter.worldSpaceButton[str_hear].Enable();
        DOTween.KillAll();
        // The children of tr_camLocations are in tab order, and child currentTab - 1 belongs to
        // the current tab.
        CameraManager.ChangeCameraLocation(tr_camLocations.GetChild(currentTab - 1), 2, true, true);
        anim_hear.speed = 0f;
        anim_hear.Play(0, 0, 0f);

        /* Human model transparency */
        if(currentTab == 2) mr_human.material.DOFade(0, 0.5f).Play();
        else mr_human.material.DOFade(0.15f, 0.5f).Play();

        /* Orbit calculation */ 
        if(currentTab == 2) CameraManager.orbitAngle = new CameraManager.Vec2_Range(0, 50, 0, 40);
        else CameraManager.orbitAngle = new CameraManager.Vec2_Range(0, 90, 0, 90);
    }

    IEnumerator Hear()
    {
        // The button stays disabled for the whole 6.5-second run.
        parameter.worldSpaceButton[str_hear].Disable();
        anim_hear.Play(0, 0, 0f);
        anim_hear.speed = 0.65f;
        yield return new WaitForSeconds(2.5f);

        // The tip appears 2.5 seconds into the animation, and the button returns 4 seconds after
        // that.
        UIManager.ShowTip(1);

        yield return new WaitForSeconds(4);
        parameter.worldSpaceButton[str_hear].Enable();
    }

    #endregion

    #endregion
}
