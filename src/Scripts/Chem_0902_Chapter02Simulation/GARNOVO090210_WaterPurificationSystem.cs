/*
 * Plays the animation on this object from two world-space buttons. Start plays it, makes restart
 * available after 73 s and shows four tips on a timer, while restart replays the animation from
 * its first frame and then disables itself.
 */
using PelmeLix;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO090210_WaterPurificationSystem : MonoBehaviour
{
    ParameterData parameter;
    string str_start = "start";
    string str_restart = "restart";

    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab("simulation");
        UIManager.AddWorldSpaceButton("simulation", str_start, new Vector3(100f, 100f, 0f));
        UIManager.AddWorldSpaceButton("simulation", str_restart, new Vector3(100f, 100f, 0f));
        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_restart].Disable();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
        // The string form matches the name used to start the coroutine.
        StopCoroutine("ShowTips");
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_start)
        {
            parameter.worldSpaceButton[str_start].Disable();
            // Stop before Play, so a clip that is still running starts over from the beginning.
            transform.GetComponent<Animation>().Stop();
            transform.GetComponent<Animation>().Play();
            // Called by name 73 s later, which is after the last tip at 15 + 15 + 25 + 15 = 70 s.
            Invoke("EnableRestart", 73f);
            StartCoroutine("ShowTips");
        }
        else if(_parameter == str_restart)
        {
            parameter.worldSpaceButton[str_restart].Disable();
            transform.GetComponent<Animation>().Stop();
            transform.GetComponent<Animation>().Play();
        }
    }

    void EnableRestart()
    {
        parameter.worldSpaceButton[str_restart].Enable();
    }

    IEnumerator ShowTips()
    {
        yield return new WaitForSeconds(15.0f);
        UIManager.ShowTip(1);
        yield return new WaitForSeconds(15.0f);
        UIManager.ShowTip(2);
        yield return new WaitForSeconds(25.0f);
        UIManager.ShowTip(3);
        yield return new WaitForSeconds(15.0f);
        UIManager.ShowTip(4);
    }

}
