/*
 * Runs a two-tab convection demo: one tab dissolves salt in the water flask and heats it, and the
 * other lights a candle and shows a temperature canvas. Start gathers child references, registers
 * the tabs and world-space buttons with UIManager, hides the later buttons, and only then
 * subscribes to tab and button events. Each button press starts a timed coroutine that plays
 * particles and ends by enabling the next button, so the tabs advance place, heat, reset or burn,
 * reset. A tab switch stops every coroutine and runs that tab's reset, which restores the saved
 * watch-glass transforms, labels, particles and camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

/// <summary>
/// 热对流
/// </summary>
public class GARNOVO070404_ConvectionOfHeat : MonoBehaviour
{
    // 摄像机
    [Header("Camera")]
    [SerializeField] private Transform tr_cameraTarget;
    [SerializeField] private Transform tr_cameraTargetForTab2;
    [SerializeField] private Transform tr_cameraLocation;
    [SerializeField] private Transform tr_cameraLocationForTab2;
    [SerializeField] private Transform tr_cameraLocationForZoomInTab1;
    [SerializeField] private Transform tr_cameraLocationForZoomInTab2;
    // 表面皿
    [Header("Watch glass")]
    [SerializeField] private Transform tr_watchGlass;
    // 酒精灯
    [Header("Burner")]
    [SerializeField] private ParticleSystem ps_burnerFlame;
    // 锥形瓶
    [Header("Flask")]
    [SerializeField] private Transform tr_flask;
    // 蜡烛
    [Header("Candle")]
    [SerializeField] private ParticleSystem ps_candleFlame;
    // 温度传感器
    [SerializeField] private GameObject go_temperatureCanvas;
    // 主要可互动物体（此应用中为表面皿和锥形瓶）
    [Header("Tab main game objects")]
    [SerializeField] private GameObject[] go_tabs;

    /// <summary>
    /// This is fetched from UIManager only after every tab and button is added. ShowButton and
    /// HideButton look buttons up in it by key, so neither may be called before CreateUI.
    /// </summary>
    private ParameterData parameterData;

    private Transform tr_watchGlassSalt; // 表面皿中的食盐
    private Animation anim_pourSalt; // 往表面皿中撒食盐的动画
    private ParticleSystem ps_salt; // 撒食盐的颗粒
    /// <summary>
    /// These values are saved once in GetReferencesOfWatchGlass, before any animation runs.
    /// ResetTab1 writes them back so that a replay starts from the scene's layout.
    /// </summary>
    private Vector3 vec_initialPositionOfWatchGlass; // 初始时表面皿的位置
    private Vector3 vec_initialPositionOfWatchGlassSalt; // 不撒食盐情况下表面皿中食盐的位置
    private Vector3 vec_initialScaleOfWatchGlassSalt; // 食盐扩散后表面皿中食盐的缩放比例
    private GameObject go_saltLabel; // 显示“食盐”的标签

    private ParticleSystem ps_dispersion1; // 水溶解食盐的颗粒1
    private ParticleSystem ps_dispersion2; // 水溶解食盐的颗粒2
    private ParticleSystem ps_dispersion3; // 锥形瓶内水浴加热产生的水蒸气的颗粒
    private ParticleSystem ps_dispersion4; // 锥形瓶口水蒸气的颗粒
    private GameObject go_waterLabel; // 显示水的标签
    private GameObject go_waterSaltLabel; // 显示食盐溶液的标签

    /// <summary>
    /// This index is zero-based: 0 is the water tab and 1 the air tab. It is UIManager's tab index
    /// minus one, and SwitchTabObjects relies on it being 0 or 1.
    /// </summary>
    private short currentTab; // tab索引
    /// <summary>
    /// These strings are the tab and button keys. CreateUI registers them and OnParameterChange
    /// compares clicks against them, so a changed value takes effect in both places at once.
    /// </summary>
    private string str_water = "water"; // 水溶液
    private string str_place = "place"; // 在表面皿中放入食盐的按钮
    private string str_heat = "heat"; // 加热按钮
    private string str_resetInTab1 = "resetInTab1"; // 重置tab1按钮
    private string str_air = "air"; // 空气
    private string str_burn ="burn"; // 点燃按钮
    private string str_temperature = "temperature"; // 温度传感器
    private string str_resetInTab2 = "resetInTab2"; // 重置tab2按钮
    private string str_pourSalt = "GARNOVO070404_PourSalt"; // 往表面皿中撒食盐的动画

    private float minTemperature = 25; // 最低温度
    private float maxTemperature = 1200; // 最高温度

    private void Start()
    {
        // The order matters. Buttons can be hidden only after CreateUI supplies parameterData, and
        // events are subscribed last so that no handler runs before the references exist.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    // 获取引用
    private void GetReferences()
    {
        GetReferencesOfWatchGlass();
        GetReferencesOfFlask();
    }

    // 获取表面皿组件的引用
    private void GetReferencesOfWatchGlass()
    {
        // The child indexes are fixed: 1 is the salt, 2 the salt particles and 3 the salt label.
        // Reordering the watch glass's children breaks these lookups.
        tr_watchGlassSalt = tr_watchGlass.GetChild(1);
        anim_pourSalt = tr_watchGlass.GetComponent<Animation>();
        ps_salt = tr_watchGlass.GetChild(2).GetComponent<ParticleSystem>();

        vec_initialPositionOfWatchGlass = tr_watchGlass.position;
        vec_initialPositionOfWatchGlassSalt = tr_watchGlassSalt.localPosition;
        vec_initialScaleOfWatchGlassSalt = tr_watchGlassSalt.localScale;
        go_saltLabel = tr_watchGlass.GetChild(3).gameObject;
    }

    // 获取锥形瓶组件的引用
    private void GetReferencesOfFlask()
    {
        // Flask children 2 to 5 must hold particle systems, and children 6 and 7 the labels. Their
        // order in the hierarchy decides which effect each field plays.
        ps_dispersion1 = tr_flask.GetChild(2).GetComponent<ParticleSystem>();
        ps_dispersion2 = tr_flask.GetChild(3).GetComponent<ParticleSystem>();
        ps_dispersion3 = tr_flask.GetChild(4).GetComponent<ParticleSystem>();
        ps_dispersion4 = tr_flask.GetChild(5).GetComponent<ParticleSystem>();
        go_waterLabel = tr_flask.GetChild(6).gameObject;
        go_waterSaltLabel = tr_flask.GetChild(7).gameObject;
    }

    // 创建UI
    private void CreateUI()
    {
        UIManager.AddTab(str_water);
        UIManager.AddWorldSpaceButton(str_water, str_place, tr_watchGlass, new Vector3(0, 1, 0));
        // The heat button and the tab-1 reset button share one anchor and offset. The handlers
        // never enable both at once, because reset is enabled only at the end of Heat, and OnHeat
        // hid the heat button before starting it.
        UIManager.AddWorldSpaceButton(str_water, str_heat, tr_flask, new Vector3(1, 0, 0));
        UIManager.AddWorldSpaceButton(str_water, str_resetInTab1, tr_flask, new Vector3(1, 0, 0));

        UIManager.AddTab(str_air);
        UIManager.AddWorldSpaceButton(str_air, str_burn, ps_candleFlame.transform, new Vector3(-0.75f, 0, 0));
        UIManager.AddWorldSpaceButton(str_air, str_resetInTab2, ps_candleFlame.transform, new Vector3(-0.75f, 0, 0));

        parameterData = UIManager.GetParameterData();
    }

    // 设置初始参数
    private void SetInitialParameters()
    {
        // Only the buttons that come later in each sequence are hidden here. The place button is
        // left as UIManager created it.
        HideButton(str_heat);
        HideButton(str_resetInTab1);

        HideButton(str_burn);
        HideButton(str_resetInTab2);

        go_waterLabel.SetActive(true);
        go_waterSaltLabel.SetActive(false);

        // currentTab still has its default of 0 here, so the water tab's objects start active and
        // the air tab's objects start hidden.
        SwitchTabObjects();
    }

    // 切换可互动物体
    private void SwitchTabObjects()
    {
        // This assumes go_tabs holds exactly two entries. With currentTab 1, index 1 is shown and
        // index 1 − 1 = 0 is hidden.
        go_tabs[currentTab].SetActive(true);
        go_tabs[1 - currentTab].SetActive(false);
    }

    // 订阅UIManager事件
    private void SubscribeEvents()
    {
        // These events are static members of UIManager, so the handlers stay registered until
        // OnDestroy removes them. Without that, UIManager would still call into a destroyed
        // component.
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    // 解除所有UIManager事件的订阅
    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    // tab切换时
    // 参数：_currentTab：切换后tab的索引
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // A tab index of 3 returns at once, leaving coroutines, objects and the camera untouched.
        // Indexes 1 and 2 continue.
        if (_currentTab == 3) return;

        // Stopping coroutines first keeps a running Place, Heat or Burn from re-enabling buttons
        // or particles after the reset below.
        StopAllCoroutines();

        // Example: UIManager index 2 gives currentTab 1, which activates go_tabs[1] and runs
        // ResetTab2.
        currentTab = (short)(_currentTab - 1);
        SwitchTabObjects();

        if(currentTab == 0)
        {
            ResetTab1();
        }
        else
        {
            ResetTab2();
        }
    }

    // 重置tab1
    private void ResetTab1()
    {
        // 隐藏所有与tab1相关的按钮
        // 显示“在表面皿中放入食盐”的按钮
        ShowButton(str_place);
        HideButton(str_heat);
        HideButton(str_resetInTab1);

        // The other tab's buttons are hidden too, so the place button is the only one left
        // enabled.
        HideButton(str_burn);
        HideButton(str_resetInTab2);

        // 停止所有与tab1相关的动画（不包括相机动画）
        ps_burnerFlame.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        // StopEmittingAndClear, with children included, removes particles that are already alive,
        // so no salt or steam lingers after a reset. The plain Stop calls in the coroutines let
        // existing particles finish instead.
        ps_dispersion1.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        ps_dispersion2.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        ps_dispersion3.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        ps_dispersion4.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        anim_pourSalt.Stop();

        // 重置表面皿位置和食盐外观
        tr_watchGlass.position = vec_initialPositionOfWatchGlass;
        // The salt is restored in local space, relative to the glass whose world position is set
        // just above.
        tr_watchGlassSalt.localPosition = vec_initialPositionOfWatchGlassSalt;
        tr_watchGlassSalt.localScale = vec_initialScaleOfWatchGlassSalt;

        // 重置标签显示状态
        go_saltLabel.SetActive(true);
        go_waterLabel.SetActive(true);
        go_waterSaltLabel.SetActive(false);

        // 重置相机位置和朝向
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1, false, true);
    }

    // 重置tab2
    private void ResetTab2()
    {
        // 隐藏所有与tab2相关的按钮
        // 显示“点燃”的按钮
        HideButton(str_place);
        HideButton(str_heat);
        HideButton(str_resetInTab1);

        ShowButton(str_burn);
        HideButton(str_resetInTab2);

        // 停止所有与tab2相关的动画（不包括相机动画）
        ps_candleFlame.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        // 隐藏温度传感器
        go_temperatureCanvas.SetActive(false);

        // 重置相机位置和朝向
        CameraManager.ChangeCameraTarget(tr_cameraLocationForTab2, tr_cameraTargetForTab2, 1, false, true);
    }

    // 参数改变时
    // 参数：_parameter：被点击按钮的名称
    private void OnParameterChange(string _parameter)
    {
        // Any other key falls through every branch and is ignored.
        if (_parameter == str_place)
        {
            OnPlace();
        }
        else if (_parameter == str_heat)
        {
            OnHeat();
        }
        else if (_parameter == str_resetInTab1)
        {
            OnResetTab1();
        }
        else if (_parameter == str_burn)
        {
            OnBurn();
        }
        else if (_parameter == str_resetInTab2)
        {
            OnResetInTab2();
        }
    }

    // 当在表面皿中放入食盐时
    private void OnPlace()
    {
        // Hiding the button before starting the coroutine keeps a second press from starting a
        // parallel Place.
        HideButton(str_place);

        StartCoroutine(Place());
    }

    // 放入食盐
    private IEnumerator Place()
    {
        Utilities.PlayAnimation(anim_pourSalt, str_pourSalt);

        // Timeline from the press: salt particles start at 1.167 s and emit for 0.334 s. The heat
        // button appears about 9.5 s after the press (1.167 + 0.334 + 2 + 3 + 3).
        yield return new WaitForSeconds(1.167f);
        ps_salt.Play();

        yield return new WaitForSeconds(0.334f);
        ps_salt.Stop();

        // The labels switch from water to salt solution only once the salt particles have stopped.
        go_saltLabel.SetActive(false);
        go_waterLabel.SetActive(false);
        go_waterSaltLabel.SetActive(true);

        ps_dispersion1.Play();

        yield return new WaitForSeconds(2);
        ps_dispersion2.Play();

        // dispersion1 stops after playing for 5 s, while dispersion2 keeps playing until Heat
        // stops it.
        yield return new WaitForSeconds(3);
        ps_dispersion1.Stop();

        yield return new WaitForSeconds(3);
        ShowButton(str_heat);
    }

    // 当点击加热按钮时
    private void OnHeat()
    {
        HideButton(str_heat);

        StartCoroutine(Heat());
    }

    // 加热
    private IEnumerator Heat()
    {
        // 摄像机移动方位
        CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomInTab1, tr_cameraTarget, 1, false, false);

        ps_burnerFlame.Play();

        // Timeline from the press: steam inside the flask and tip 1 come at 5 s, steam at the
        // mouth and tip 2 at 15 s, and the reset button at 18 s.
        yield return new WaitForSeconds(5);
        ps_dispersion2.Stop();
        ps_dispersion3.Play();
        UIManager.ShowTip(1);

        yield return new WaitForSeconds(10);
        ps_dispersion4.Play();
        UIManager.ShowTip(2);

        yield return new WaitForSeconds(3);
        // Passing true stops the child systems as well, but unlike the resets it leaves existing
        // particles to finish.
        ps_dispersion3.Stop(true);
        ShowButton(str_resetInTab1);
    }

    // 重置tab1
    private void OnResetTab1()
    {
        // No coroutine needs stopping here, because this button is enabled only as the last step
        // of Heat.
        HideButton(str_resetInTab1);
        ResetTab1();
    }

    // 当点击点燃按钮时
    private void OnBurn()
    {
        HideButton(str_burn);

        StartCoroutine(Burn());
    }

    // 点燃
    private IEnumerator Burn()
    {
        // 摄像机移动方位
        CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomInTab2, tr_cameraTargetForTab2, 1, false, false);

        // The flame and the temperature canvas appear together, and ResetTab2 reverses both.
        ps_candleFlame.Play();
        go_temperatureCanvas.SetActive(true);
        UIManager.ShowTip(1);

        // The reset button is enabled one second after lighting. The candle keeps burning until
        // reset or a tab switch.
        yield return new WaitForSeconds(1);
        ShowButton(str_resetInTab2);
    }

    // 重置tab2
    private void OnResetInTab2()
    {
        // The reset button appears only at the end of Burn, so no coroutine is left running before
        // ResetTab2.
        HideButton(str_resetInTab2);
        ResetTab2();
    }

    // 按钮设置函数^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^

    // 显示按钮
    private void ShowButton(string _buttonKey)
    {
        // The key must be one of those added in CreateUI, since worldSpaceButton is indexed by
        // that string.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    // 隐藏按钮
    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
}
