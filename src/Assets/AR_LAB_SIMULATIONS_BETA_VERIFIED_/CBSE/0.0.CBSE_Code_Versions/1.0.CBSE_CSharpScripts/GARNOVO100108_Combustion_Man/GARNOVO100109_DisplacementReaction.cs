/*
 * Runs a one-pass lab sequence driven by three world-space buttons on one tab. Start moves the
 * test tube to the stand, lowers the nail in, and fades the liquid and nail colours over 15
 * seconds. Compare lifts the nail back out next to the comparison nail, and reset reloads the
 * scene. OnParameterChange routes button names from UIManager.OnParametersChange, and each stage
 * disables its own button and enables the next only after its timed waits, which fixes the start,
 * compare, reset order.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100109_DisplacementReaction : MonoBehaviour
{
    [SerializeField] Transform tr_testTube;
    [SerializeField] Transform tr_nail;
    [SerializeField] Transform tr_nailComparison;

    /// <summary>
    /// Captured in Start before anything moves, so CompareNailCoroutine can place both nails
    /// relative to where they began.
    /// </summary>
    Vector3 vec3_initialNailPos;
    Vector3 vec3_initialNailRotat;
    Vector3 vec3_initialCompareNailPos;

    ParameterData parameters;
    /// <summary>
    /// Each string is both the button name given to UIManager and the value OnParameterChange
    /// compares against, so the two must stay identical.
    /// </summary>
    string str_tab = "tab1Name";
    string str_startButton = "start";
    string str_compareButton = "compare";
    string str_resetButton = "reset";

    void Start()
    {
        // CreateUI must run first because it fills parameters, which every later button lookup
        // reads.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_tab);
        UIManager.AddWorldSpaceButton(str_tab, str_startButton, tr_testTube, new Vector3(0, 2.5f, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_compareButton, tr_testTube, new Vector3(0, 2.5f, 0));
        UIManager.AddWorldSpaceButton(str_tab, str_resetButton, tr_testTube, new Vector3(0, 2.5f, 0));
        // Fetched after the three buttons are added, so the lookups by their names on the next
        // lines find them.
        parameters = UIManager.GetParameterData();
        parameters.worldSpaceButton[str_compareButton].Disable();
        parameters.worldSpaceButton[str_resetButton].Disable();
    }

    void SetInitialParameters()
    {
        vec3_initialNailPos = tr_nail.position;
        vec3_initialNailRotat = tr_nail.eulerAngles;
        vec3_initialCompareNailPos = tr_nailComparison.position;
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        if(_parameter == str_startButton)
        {
            StartSimulation();
        }
        else if(_parameter == str_compareButton)
        {
            Compare();
        }
        else if(_parameter == str_resetButton)
        {
            ResetSimulation();
        }
    }

    void StartSimulation()
    {
        // Disabling before starting the coroutine keeps a second click from launching an
        // overlapping run.
        parameters.worldSpaceButton[str_startButton].Disable();
        StartCoroutine(StartSimulationCoroutine());
    }

    IEnumerator StartSimulationCoroutine()
    {
        tr_testTube.Find("LabelTarget1").gameObject.SetActive(false);
        tr_testTube.GetComponent<Animation>().Play("GARNOVO100109_TestTubeToStand");
        yield return new WaitForSeconds(1.8f);
        // The nail coroutine runs in parallel for 1.5 s; waiting the same 1.5 s starts the
        // stopwatch and colour change as the nail settles.
        StartCoroutine(NailInTestTubeCoroutine(1.5f));
        yield return new WaitForSeconds(1.5f);
        UIManager.ShowStopWatch(0.35f, 15f);
        StartCoroutine(ChangeMaterialColor(15f));
        yield return new WaitForSeconds(15f); 
        // Enabled only after the 15 s wait, which matches the ChangeMaterialColor duration, so
        // compare cannot interrupt the fade.
        parameters.worldSpaceButton[str_compareButton].Enable();
    }

    IEnumerator NailInTestTubeCoroutine(float _time)
    {
        tr_nail.Find("LabelTarget1").gameObject.SetActive(false);
        Vector3 _nailTargetPos = tr_testTube.position;
        _nailTargetPos.y += 2.5f;
        // With _time 1.5 the nail spends 0.975 s reaching 2.5 units above the tube, then 0.525 s
        // dropping 3.19, ending 0.69 below the tube's origin.
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.65f, Ease.In);
        Utilities.Rotate(tr_nail, new Vector3(-90, 0, 0), _time * 0.65f);

        yield return new WaitForSeconds(_time * 0.65f);

        _nailTargetPos.y -= 3.19f;
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.35f, Ease.In);
        Utilities.Rotate(tr_nail, new Vector3(-87, 90, 0), _time * 0.65f);

        yield return new WaitForSeconds(_time * 0.35f);

        tr_nail.Find("LabelTarget2").gameObject.SetActive(true);
    }

    IEnumerator ChangeMaterialColor(float _time)
    {
        // Renderer.material gives this renderer its own material instance, so the fades affect
        // only these objects.
        Material _liquidMaterial = tr_testTube.Find("Liquid").GetComponent<MeshRenderer>().material;
        Material _nailMaterial = tr_nail.GetComponent<MeshRenderer>().material;

        Color32 _nailStartColor = _nailMaterial.color;
        Color _liquidStartColor = _liquidMaterial.GetColor("_Color");

        float _t = 0;
        // _t grows by deltaTime/_time, so the loop lasts about _time seconds; colours are set
        // before the increment, so the last applied values stop just short of the targets.
        while(_t < 1)
        {
            Color _liquidCurrentColor = Color.Lerp(_liquidStartColor, new Color(0.5f, 0.95f, 0.8f), _t);
            _liquidMaterial.SetColor("_Color", _liquidCurrentColor);
            _liquidMaterial.SetColor("_SColor", _liquidCurrentColor);
            float _fade = Mathf.Lerp(0.2f, 0.5f, _t);
            _liquidMaterial.SetFloat("_VolumeFade", _fade);
            _liquidMaterial.SetFloat("_SurfaceFade", _fade);
            _nailMaterial.color = Color32.Lerp(_nailStartColor, new Color32(204, 127, 66, 255), _t);

            _t += Time.deltaTime / _time;
            yield return null;
        }
    }

    void Compare()
    {
        parameters.worldSpaceButton[str_compareButton].Disable();
        StartCoroutine(CompareCoroutine());
        UIManager.HideStopWatch();
    }

    IEnumerator CompareCoroutine()
    {
        // The nail lift runs 1.5 s in parallel; the tube only animates back once the nail is out.
        StartCoroutine(CompareNailCoroutine(1.5f));

        yield return new WaitForSeconds(1.5f);
        tr_testTube.GetComponent<Animation>().Play("GARNOVO100109_TestTubeBackToStart");

        yield return new WaitForSeconds(1.8f);
        UIManager.ShowTip(1);

        tr_testTube.Find("LabelTarget2").gameObject.SetActive(true);
        parameters.worldSpaceButton[str_resetButton].Enable();    
    }

    IEnumerator CompareNailCoroutine(float _time)
    {
        Vector3 _nailTargetPos = tr_testTube.position;
        _nailTargetPos.y += 2.5f;
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.35f, Ease.In);
        Utilities.Rotate(tr_nail, new Vector3(-90, 0, 0), _time * 0.35f);

        yield return new WaitForSeconds(_time * 0.35f);

        // With _time 1.5 the nail rises above the tube in 0.525 s, then heads to 1 unit above its
        // start over 0.975 s.
        _nailTargetPos = vec3_initialNailPos;
        _nailTargetPos.y += 1;
        Utilities.MoveTowards(tr_nail, _nailTargetPos, _time * 0.65f, Ease.In);

        Vector3 _compareNailTargetPos = vec3_initialCompareNailPos;
        _compareNailTargetPos.y += 1;
        // The comparison nail rises 1 unit and tilts to the same -90 angle in 0.525 s, running
        // alongside the nail's return.
        Utilities.MoveTowards(tr_nailComparison, _compareNailTargetPos, _time * 0.35f, Ease.In);
        Utilities.Rotate(tr_nailComparison, new Vector3(-90, 0, 0), _time * 0.35f);
    }

    void ResetSimulation()
    {
        // Reset relies on reloading the scene instead of restoring the stored positions and
        // colours.
        Utilities.ReloadScene();
    }

    private void OnDestroy() 
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
}
