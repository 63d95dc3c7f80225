/*
 * Drives a one-tab seismograph scene: an earthquake button beside the drum plays a shake
 * animation, after which a reset button appears, and reset reloads the whole scene. Start builds
 * the UI before hiding reset, because hiding reads the parameter data that CreateUI fetches.
 */
using PelmeLix;
using UnityEngine;

public class GARNOVO081504_Seismograph : MonoBehaviour
{
    [SerializeField]
    private Transform tr_drum;
    [SerializeField]
    private Animation anim_shake;

    ParameterData parameterData;

    string str_seismograph = "seismograph";
    string str_earthQuake = "earthQuake";

    string str_reset = "reset";

    /// <summary>
    /// Clip name passed to Utilities.GetAnimationLength to time the reset button.
    /// </summary>
    string str_shake = "GARNOVO081504_Shake";

    // Start is called before the first frame update
    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_seismograph);
        UIManager.AddWorldSpaceButton(str_seismograph, str_earthQuake, tr_drum, new Vector3(1, 1, 0));
        UIManager.AddWorldSpaceButton(str_seismograph, str_reset, tr_drum, new Vector3(1, 1, 0));        
        parameterData=UIManager.GetParameterData();
        // Invoke calls by method name, so renaming ShowTip, ShowTip2 or ShowResetButton breaks
        // these delays without a compile error.
        Invoke("ShowTip", 1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void SetInitialParameters()
    {
        HideButton(str_reset);
    }

    #region Subscribe & Unsubscribe.

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }


    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    #endregion


    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_earthQuake)
        {
            OnEarthQuake();
        }
        else
        {
            // Any key other than the earthquake key reloads the scene; reset is the only other
            // button here.
            OnReset();
        }
    }

    void OnEarthQuake()
    {
        HideButton(str_earthQuake);
        anim_shake.Play();
        Invoke("ShowResetButton", Utilities.GetAnimationLength(anim_shake, str_shake));
        // Tip 2 appears 16 s after the press, independent of the clip length.
        Invoke("ShowTip2", 16f);
    }

    void ShowTip2()
    {
        UIManager.ShowTip(2);
    }

    void ShowResetButton()
    {
        ShowButton(str_reset);
    }

    void OnReset()
    {
        // Reloading discards all state, so nothing has to be reset object by object.
        Utilities.ReloadScene();
    }

    void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();

    }
    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();


    }
}
