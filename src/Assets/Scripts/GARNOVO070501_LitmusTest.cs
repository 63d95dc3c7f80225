/*
 * Runs a one-tab litmus test. The test button disables itself, plays the paper animation and
 * schedules timed steps by method name: the red strip turns opaque at 1.5 s, the blue strip and
 * the tip follow at 3.5 s, and reset is enabled at 5 s. Reset reloads the active scene instead of
 * restoring state by hand.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PelmeLix;

/// <summary>
/// 石蕊试纸检测酸碱性
/// </summary>
public class GARNOVO070501_LitmusTest : MonoBehaviour
{
    ParameterData parameter;

    // 石蕊试纸中各组成部分的动画
    public Animation anim_litmusPaper;

    // 最终得到的红石蕊试纸和蓝石蕊试纸
    // 0：红石蕊试纸，1：蓝石蕊试纸
    public MeshRenderer[] mr_Litmuses;

    string str_test = "test";
    string str_reset = "reset";

    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    // 创建UI
    void CreateUI()
    {
        UIManager.AddTab("simulation");
        UIManager.AddWorldSpaceButton("simulation", str_test, new Vector3(100, 100, 0));
        UIManager.AddWorldSpaceButton("simulation", str_reset, new Vector3(100, 100, 0));

        parameter = UIManager.GetParameterData();
    }

    // 设置初始参数
    void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_reset].Disable();
    }

    // 订阅UIManager事件
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    // 解除所有UIManager事件的订阅
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    // 参数改变时
    // 参数：_parameter：被点击按钮的名称
    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_test)
        {
            parameter.worldSpaceButton[str_test].Disable();

            anim_litmusPaper.Play();
            // Invoke finds these methods by their name strings, so renaming any of them silently
            // drops that step.
            Invoke("ChangeRedLitmus", 1.5f);
            Invoke("ChangeBlueLitmus", 3.5f);
            Invoke("ShowTip", 3.5f);
            Invoke("InvokeReset", 5);
        }

        else if (_parameter == str_reset)
        {
            Reset();
        }
    }
    
    // 变为红色的石蕊试纸
    void ChangeRedLitmus()
    {
        // Only the alpha of the second material slot is set to 1; its RGB is kept.
        // Renderer.materials returns this renderer's own instances, so the shared material asset
        // is untouched.
        mr_Litmuses[0].materials[1].color = new Color(mr_Litmuses[0].materials[1].color.r, mr_Litmuses[0].materials[1].color.g, mr_Litmuses[0].materials[1].color.b, 1);
    }

    // 变为蓝色的石蕊试纸
    void ChangeBlueLitmus()
    {
        mr_Litmuses[1].materials[1].color = new Color(mr_Litmuses[1].materials[1].color.r, mr_Litmuses[1].materials[1].color.g, mr_Litmuses[1].materials[1].color.b, 1);
    }

    // 显示提示面板
    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    // 显示重做按钮
    void InvokeReset()
    {
        parameter.worldSpaceButton[str_reset].Enable();
    }

    // 重做
    void Reset()
    {
        // Reloading rebuilds every scene object, including this component, whose OnDestroy removes
        // its handler from the static event.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
