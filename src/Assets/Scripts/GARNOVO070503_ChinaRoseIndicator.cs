/*
 * Runs a seven-tab indicator test in which each tab is one household solution sharing a single
 * beaker, dropper and test tube. Tab names, test keys, reset keys and both material arrays are
 * parallel and indexed by currentTab, so they need the same length and order. Test pauses and
 * resumes the dropper animation while level calls and repeating invokes move liquid, and a second
 * coroutine blends the tube's shader properties from the tab's initial material to its final one.
 * A tab switch or reset stops coroutines and invokes, then restores buttons, levels, the dropper's
 * position and the tube's initial look.
 */
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 牵牛花指示剂检测溶液酸碱性
/// </summary>
public class GARNOVO070503_ChinaRoseIndicator : MonoBehaviour
{
    // 烧杯
    [Header("Beaker")]
    [SerializeField] private Transform tr_beaker;
    // 滴管
    [Header("Dropper")]
    [SerializeField] private Transform tr_dropper;
    // 试管
    [Header("Test tube")]
    [SerializeField] private Transform tr_testTube;
    // 加入牵牛花指示剂之前，试管内各个案例溶液的设置
    [SerializeField] private Material[] mat_initialTestTubeLiquids;
    // 加入牵牛花指示剂之后，试管内各个案例溶液的设置
    [SerializeField] private Material[] mat_finalTestTubeLiquids;

    private ParameterData parameterData;

    private LiquidVolumeAnimator liquid_beaker; // 烧杯内液体
    /// <summary>
    /// This level is captured in GetReferencesOfBeaker and restored by ResetBeaker, which undoes
    /// the 0.55 level that Test sets.
    /// </summary>
    private float initialLevelOfBeakerLiquid; // 初始时烧杯内液体的体积
    private Animation anim_pourChinaRoseDropper; // 滴管动画
    private LiquidVolumeAnimator liquid_dropper; // 滴管内液体
    private ParticleSystem ps_dropperDrop; // 滴管中滴出液体的动画效果
    // 初始时滴管的位置
    private Vector3 vec_initialPositionOfDropper;
    private LiquidVolumeAnimator liquid_testTube; // 试管内液体
    // 试管中液体的网格渲染部件
    private MeshRenderer mr_liquidTestTube;
    // 初始时试管内液体的体积
    private float initialLevelOfTestTubeLiquid;
    // 材质属性
    private int shaderId_Color;
    private int shaderId_SColor;
    private int shaderId_volumeFade;
    private int shaderId_surfaceFade;
    private int shaderId_emissionScalar;

    /// <summary>
    /// This zero-based index is used in every parallel array. UIManager tab index 3 becomes 2,
    /// which selects sodaWater and its two materials.
    /// </summary>
    private short currentTab; // tab索引
    private string[] str_tabs = { "diluteShampoo", "lemonJuice", "sodaWater", "sodiumHydrogenCarbonateSolution", "vinegar", "sugarSolution", "commonSaltSolution" }; // tab名称
    private string[] str_tests = { "testInTab1", "testInTab2", "testInTab3", "testInTab4", "testInTab5", "testInTab6", "testInTab7" }; // 测试按钮
    private string[] str_resets = { "resetInTab1", "resetInTab2", "resetInTab3", "resetInTab4", "resetInTab5", "resetInTab6", "resetInTab7" }; // 重置按钮
    private string str_pourChinaRose = "GARNOVO070503_PourChinaRose"; // 滴管滴出牵牛花指示剂到试管的动画
    /// <summary>
    /// It is set from str_tabs.Length in CreateUI, and ResetUI and OnTabChange read it, so CreateUI
    /// must run first.
    /// </summary>
    private short numberOfTabs;

    private void Start()
    {
        // References come first because SetInitialParameters needs the tube renderer and the
        // shader IDs. CreateUI then supplies parameterData and numberOfTabs, and events are
        // subscribed last.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    // 获取引用
    private void GetReferences()
    {
        GetReferencesOfBeaker();
        GetReferencesOfDropper();
        GetReferencesOfTestTube();
    }

    // 获取烧杯组件的引用
    private void GetReferencesOfBeaker()
    {
        // Child index 1 of the beaker must carry the LiquidVolumeAnimator.
        liquid_beaker = tr_beaker.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        initialLevelOfBeakerLiquid = liquid_beaker.level;
    }

    // 获取滴管组件的引用
    private void GetReferencesOfDropper()
    {
        anim_pourChinaRoseDropper = tr_dropper.GetComponent<Animation>();
        vec_initialPositionOfDropper = tr_dropper.position;
        // Dropper children 2 and 3 must be the liquid and the drop particles, in that order.
        liquid_dropper = tr_dropper.GetChild(2).GetComponent<LiquidVolumeAnimator>();
        ps_dropperDrop = tr_dropper.GetChild(3).GetComponent<ParticleSystem>();
    }

    // 获取试管组件的引用
    private void GetReferencesOfTestTube()
    {
        liquid_testTube = tr_testTube.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        mr_liquidTestTube = liquid_testTube.GetComponent<MeshRenderer>();
        initialLevelOfTestTubeLiquid = liquid_testTube.level;

        // The IDs are cached once so that the per-frame blend sets properties by integer rather
        // than by name.
        shaderId_Color = Shader.PropertyToID("_Color");
        shaderId_SColor = Shader.PropertyToID("_SColor");
        shaderId_surfaceFade = Shader.PropertyToID("_SurfaceFade");
        shaderId_volumeFade = Shader.PropertyToID("_VolumeFade");
        shaderId_emissionScalar = Shader.PropertyToID("_EmissionScalar");
    }

    // 创建UI
    private void CreateUI()
    {
        numberOfTabs = (short)str_tabs.Length;
        for (int i = 0; i < numberOfTabs; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            // Every tab puts its test and reset buttons at the same spot above the tube, and
            // ResetUI leaves only one of them enabled.
            UIManager.AddWorldSpaceButton(str_tabs[i], str_tests[i], tr_testTube, new Vector3(0, 1, 0));
            UIManager.AddWorldSpaceButton(str_tabs[i], str_resets[i], tr_testTube, new Vector3(0, 1, 0));
        }

        parameterData = UIManager.GetParameterData();
    }

    // 设置初始参数
    private void SetInitialParameters()
    {
        ResetUI();
        // currentTab has its default of 0 here, so the first solution's look is applied at start.
        SetTestTubeLiquidMaterialProperties(mat_initialTestTubeLiquids[currentTab]);
    }

    // 重置UI
    private void ResetUI()
    {
        // Example: all 14 buttons are hidden, then only the current test button is shown, so
        // currentTab 4 leaves testInTab5 visible.
        for(int i = 0; i < numberOfTabs; i++)
        {
            HideButton(str_tests[i]);
            HideButton(str_resets[i]);
        }

        ShowButton(str_tests[currentTab]);
    }

    // 设置试管中液体的渲染材质属性
    private void SetTestTubeLiquidMaterialProperties(Material _mat)
    {
        // Reading .material gives this renderer its own instance, so only the tube changes and the
        // template materials stay intact. Exactly five properties are copied from the template.
        mr_liquidTestTube.material.SetColor(shaderId_Color, _mat.GetColor(shaderId_Color));
        mr_liquidTestTube.material.SetColor(shaderId_SColor, _mat.GetColor(shaderId_SColor));
        mr_liquidTestTube.material.SetFloat(shaderId_surfaceFade, _mat.GetFloat(shaderId_surfaceFade));
        mr_liquidTestTube.material.SetFloat(shaderId_volumeFade, _mat.GetFloat(shaderId_volumeFade));
        mr_liquidTestTube.material.SetFloat(shaderId_emissionScalar, _mat.GetFloat(shaderId_emissionScalar));
    }

    // 订阅UIManager事件
    private void SubscribeEvents()
    {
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
        // Index numberOfTabs + 1, here 8, returns without a reset; indexes 1 to 7 map to
        // currentTab 0 to 6.
        if (_currentTab == numberOfTabs + 1) return;

        currentTab = (short)(_currentTab - 1);
        Reset();
    }

    // 重置
    private void Reset()
    {
        // StopAllCoroutines halts Test and the colour blend, and CancelInvoke stops the repeating
        // level changes. Without both, levels and colours would keep moving after the restore
        // below.
        StopAllCoroutines();
        CancelInvoke();
        ResetUI();
        ResetBeaker();
        ResetDropper();
        ResetTestTube();
    }

    // 重置烧杯
    private void ResetBeaker()
    {
        liquid_beaker.level = initialLevelOfBeakerLiquid;
    }

    // 重置滴管
    private void ResetDropper()
    {
        anim_pourChinaRoseDropper.Stop();
        tr_dropper.position = vec_initialPositionOfDropper;
        // The dropper goes back to level 0, and the next Test fills it from there.
        liquid_dropper.level = 0;
    }

    // 重置试管
    private void ResetTestTube()
    {
        // Both calls read the new currentTab, so a tab switch shows that tab's own solution.
        SetTestTubeLiquidMaterialProperties(mat_initialTestTubeLiquids[currentTab]);
        liquid_testTube.level = initialLevelOfTestTubeLiquid;
    }

    // 参数改变时
    // 参数：_parameter：被点击按钮的名称
    private void OnParameterChange(string _parameter)
    {
        // Only the current tab's keys are matched; buttons of other tabs fall through.
        if (_parameter == str_tests[currentTab])
        {
            OnTest();
        }

        else if(_parameter == str_resets[currentTab])
        {
            OnReset();
        }
    }

    // 进行测试
    private void OnTest()
    {
        HideButton(str_tests[currentTab]);
        StartCoroutine(Test());
    }

    private IEnumerator Test()
    {
        // 滴管加牵牛花指示剂到试管
        Utilities.PlayAnimation(anim_pourChinaRoseDropper, str_pourChinaRose);
        // 吸取牵牛花指示剂
        yield return new WaitForSeconds(1.5f);
        // The animation pauses while liquid is drawn. The beaker level is changed toward 0.55, and
        // the dropper call's result is yielded before the animation resumes.
        Utilities.PauseAnimation(anim_pourChinaRoseDropper, str_pourChinaRose);
        Utilities.ChangeLiquidLevel(liquid_beaker, 0.55f);
        yield return Utilities.ChangeLiquidLevel(liquid_dropper, 0.5f);

        // 滴出牵牛花指示剂并与试管内液体混合
        Utilities.ResumeAnimation(anim_pourChinaRoseDropper, str_pourChinaRose);

        yield return new WaitForSeconds(1.5f);
        Utilities.PauseAnimation(anim_pourChinaRoseDropper, str_pourChinaRose);
        // Drip timeline from here: decrements at 0, 0.5, 1.0, 1.5 and 2.0 s take about 0.5 off the
        // dropper, with one drop each. Increments at 0.2, 0.7, 1.2, 1.7 and 2.2 s add about 0.05
        // to the tube. The cancels at 2.4 and 2.6 s end both.
        InvokeRepeating("DecrementLiquidLevelInDropper", 0, 0.5f);
        InvokeRepeating("IncrementLiquidLevelInTestTube", 0.2f, 0.5f);

        yield return new WaitForSeconds(0.2f);
        // The blend starts with the first increment and runs for 4.6 s, ending near 4.8 s, so it
        // may still be running when the tip and reset appear at 4.6 s.
        StartCoroutine(ChangeTestTubeLiquidMaterialProperties(mat_finalTestTubeLiquids[currentTab], 4.6f));

        yield return new WaitForSeconds(2.2f);
        CancelInvoke("DecrementLiquidLevelInDropper");

        yield return new WaitForSeconds(0.2f);
        CancelInvoke("IncrementLiquidLevelInTestTube");

        Utilities.ResumeAnimation(anim_pourChinaRoseDropper, str_pourChinaRose);
        yield return new WaitForSeconds(2);
        UIManager.ShowTip(1);
        // Pressing reset while the blend is still running stops it through StopAllCoroutines in
        // Reset.
        ShowButton(str_resets[currentTab]);
    }

    // 在滴管中减液体
    private void DecrementLiquidLevelInDropper()
    {
        liquid_dropper.level -= 0.1f;
        ps_dropperDrop.Play();
    }

    // 在试管中加液体
    private void IncrementLiquidLevelInTestTube()
    {
        liquid_testTube.level += 0.01f;
    }

    // 使试管内液体渲染属性发生改变
    // 参数：_finalMaterial：目标渲染材质
    // 参数：_timeToChange：完成渲染属性改变所需要的时间
    private IEnumerator ChangeTestTubeLiquidMaterialProperties(Material _finalMaterial, float _timeToChange)
    {
        // 初始值
        Color _startColor = mr_liquidTestTube.material.GetColor(shaderId_Color);
        // The start values come from the tube's current material, so the blend begins from
        // whatever look is showing.
        Color _startSColor = mr_liquidTestTube.material.GetColor(shaderId_SColor);
        float _startSurfaceFade = mr_liquidTestTube.material.GetFloat(shaderId_surfaceFade);
        float _startVolumeFade = mr_liquidTestTube.material.GetFloat(shaderId_volumeFade);
        float _startEmissionScalar = mr_liquidTestTube.material.GetFloat(shaderId_emissionScalar);

        // 目标值
        Color _endColor = _finalMaterial.GetColor(shaderId_Color);
        Color _endSColor = _finalMaterial.GetColor(shaderId_SColor);
        float _endSurfaceFade = _finalMaterial.GetFloat(shaderId_surfaceFade);
        float _endVolumeFade = _finalMaterial.GetFloat(shaderId_volumeFade);
        float _endEmissionScalar = _finalMaterial.GetFloat(shaderId_emissionScalar);

        // 逐步改变渲染属性
        float _t = 0;
        while (_t < 1)
        {
            // Example: with _timeToChange 4.6 at 60 frames per second, _t grows by about 0.0036
            // per frame and passes 1 after about 276 frames. Lerp clamps _t, so the last pass
            // lands exactly on the end values.
            _t += Time.deltaTime / _timeToChange;
            // 渲染属性中间值
            Color _tempColor = Color.Lerp(_startColor, _endColor, _t);
            Color _tempSColor = Color.Lerp(_startSColor, _endSColor, _t);
            float _tempSurfaceFade = Mathf.Lerp(_startSurfaceFade, _endSurfaceFade, _t);
            float _tempVolumeFade = Mathf.Lerp(_startVolumeFade, _endVolumeFade, _t);
            float _tempEmissionScalar = Mathf.Lerp(_startEmissionScalar, _endEmissionScalar, _t);

            // 设置渲染属性
            mr_liquidTestTube.material.SetColor(shaderId_Color, _tempColor);
            mr_liquidTestTube.material.SetColor(shaderId_SColor, _tempSColor);
            mr_liquidTestTube.material.SetFloat(shaderId_surfaceFade, _tempSurfaceFade);
            mr_liquidTestTube.material.SetFloat(shaderId_volumeFade, _tempVolumeFade);
            mr_liquidTestTube.material.SetFloat(shaderId_emissionScalar, _tempEmissionScalar);

            yield return null;
        }
    }

    // 进行重置
    private void OnReset()
    {
        // The reset button is hidden first; ResetUI inside Reset hides it again and shows the
        // tab's test button.
        HideButton(str_resets[currentTab]);
        Reset();
    }

    // 按钮设置函数^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^

    // 显示按钮
    private void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    // 隐藏按钮
    private void HideButton(string _buttonKey)
    {
        // The key must be one of those added in CreateUI, since worldSpaceButton is indexed by
        // that string.
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
}
