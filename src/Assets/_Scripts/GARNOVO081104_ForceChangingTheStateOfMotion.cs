/*
 * Builds a one-tab simulation where a ball is launched with a chosen force toward a ruler that can
 * be turned. Push disables itself and the force slider, sets the ball's velocity, frees its
 * constraints after a second and enables reset two seconds later; reset puts the ball back and
 * re-enables push. The ruler angle slider rotates the ruler with a short tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PelmeLix;

public class GARNOVO081104_ForceChangingTheStateOfMotion : MonoBehaviour
{
    ParameterData parameter;

    string str_tabSim = "simulation";

    string str_push = "push";
    string str_reset = "reset";
    string str_force = "force";// slider for force

    //slider values
    List<string> str_forceSliderText = new List<string>() { "low", "medium", "high" };

    string str_scaleAngle = "angleOfScale";//slider for rotation of scale

    public Rigidbody rb_ball;//ball to push
    public Transform tr_ruler;//ruler to rotate
    public Transform tr_ballSpawn;//initial location of ball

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
        UIManager.AddTab(str_tabSim);
        UIManager.AddWorldSpaceButton(str_tabSim, str_push, rb_ball.transform, -Vector3.up);
        UIManager.AddWorldSpaceButton(str_tabSim, str_reset, tr_ruler, -Vector3.up);

        // Ruler angle from -70° to 70°, starting at 0.
        UIManager.AddSlider(str_tabSim, str_scaleAngle, "°", -70f, 70f, 0f, 0);
        // Force levels 1 to 3, starting at 2, labeled low, medium and high.
        UIManager.AddSlider(str_tabSim, str_force, string.Empty, 1f, 3f, 2f, 1,null,str_forceSliderText);

        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_reset].Disable();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_push)
        {
            StartCoroutine(Push());
        }
        else if (_parameter == str_scaleAngle)
        {
            RulerRotate();
        }
        else if (_parameter == str_reset)
        {
            OnReset();
        }
    }

    //apply force to the attach body of the ball for specific amount od time
    //change the constraints to remove the force
    IEnumerator Push()
    {
        parameter.worldSpaceButton[str_push].Disable();

        parameter.slider[str_force].interactable = false;

        // Speed is the force value times 3 along the ball's forward axis, e.g. high (3) gives 9
        // units/s.
        rb_ball.velocity = rb_ball.transform.forward * parameter.slider[str_force].value*3f;
        yield return new WaitForSeconds(1f);

        // Until this point the constraints set by OnReset hold the ball at its height; clearing
        // them lets it move freely.
        rb_ball.constraints = RigidbodyConstraints.None;
        UIManager.ShowTip(1);
        yield return new WaitForSeconds(2f);

        parameter.worldSpaceButton[str_reset].Enable();
    }

    //rotate the ruler according the slider
    void RulerRotate()
    {
        // Kills every active DOTween tween, not only the ruler's, so a new slider move replaces an
        // unfinished rotation.
        DOTween.KillAll();
        tr_ruler.DORotate(new Vector3(0, parameter.slider[str_scaleAngle].value), 0.5f).Play();
    }

    //reset the environment accordingly
    void OnReset()
    {
        parameter.worldSpaceButton[str_reset].Disable();

        // Freezes vertical position again so the next push starts with the ball held level.
        rb_ball.constraints = RigidbodyConstraints.FreezePositionY;
        // Both velocities are cleared before moving the ball so it does not keep its motion after
        // reset.
        rb_ball.velocity = rb_ball.angularVelocity = Vector3.zero;

        rb_ball.transform.position = tr_ballSpawn.position;
        rb_ball.transform.eulerAngles = Vector3.zero;

        parameter.worldSpaceButton[str_push].Enable();

        parameter.slider[str_force].interactable = true;
    }
}
