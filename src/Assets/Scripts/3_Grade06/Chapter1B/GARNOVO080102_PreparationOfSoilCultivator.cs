using DG.Tweening;
using PelmeLix;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GARNOVO080102_PreparationOfSoilCultivator : MonoBehaviour
{
    private ParameterData param;
    public GameObject[] go_scenes;
    public GameObject go_tractor;
    public Transform tr_tractorSpawn;
    public GameObject[] go_rearWheels;
    public GameObject[] go_frontWheels;
    public Transform[] tr_frontWheelShafts;
    public Transform tr_chassis;
    public GameObject go_plough;
    public GameObject go_ploughPoint;
    public GameObject[] go_strips;
    public Transform[] tr_stripSets;
    private int currentSet;
    private bool isPloughing;
    private bool isTurning;
    private Tween tw_tractorMove;
    private Tween tw_tractorTurn;
    private Tween tw_ploughLift;
    private Tween tw_chassisVibration;
    public GameObject go_cultivator;
    private Tween tw_cultivator;
    public Transform tr_freeParking;
    private string str_tabWorking = "working";
    private string str_tabPlough = "cultivator";
    private string str_buttonPlough = "plough";
    private string str_buttonReset = "reset";
    private float wheelSpeed = 100f;
    private Tween[] tw_wheelTurn = new Tween[2];
    private Material[] mat_ploughed = new Material[8]; //mat front side, mat back side

    void Start()
    {
        CreateUI();
        // Must run after CreateUI, because param is only assigned there and is used right away.
        SetInitialParameters();
        SubscribeEvents();
        //for background cultivator effect
        tw_cultivator.Restart(loopModify: -1);//to run always

    }

    void OnDestroy()
    {
        UnsubscribeEvents();

    }

    void Update()
    { //to rotate the wheels during tractor moving
        if (isPloughing)
        {
            foreach (var wheel in go_rearWheels)
                wheel.transform.Rotate(Vector3.up * wheelSpeed * Time.deltaTime);
            foreach (var wheel in go_frontWheels)
                wheel.transform.Rotate(Vector3.up * wheelSpeed * Time.deltaTime);
            //position updation for filling material
            if (!isTurning)
                for (int i = currentSet * 4; i < (currentSet + 1) * 4; i++)
                    mat_ploughed[i].SetVector("_CurrentPosition",
                    new Vector4(go_ploughPoint.transform.position.x, -4, -10, 1));
        }
    }

    ///<summary> To create User Interface </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_tabPlough);
        UIManager.AddTab(str_tabWorking);
        UIManager.AddWorldSpaceButton(str_tabWorking, str_buttonPlough, go_strips[0].transform, new Vector3(0f, 15f, 0f));
        UIManager.AddWorldSpaceButton(str_tabWorking, str_buttonReset, go_strips[0].transform, new Vector3(0f, 0f, 0f));
        param = UIManager.GetParameterData();
        //to show informative tip at the beginning with some delay
        Invoke("ShowTipWithDelay", 0.1f);
    }

    ///<summary>To set Initial parameters </summary>
    private void SetInitialParameters()
    {
        param.worldSpaceButton[str_buttonPlough].Enable();
        param.worldSpaceButton[str_buttonReset].Disable();

        //tractor positions
        go_tractor.transform.position = tr_tractorSpawn.position;
        go_tractor.transform.rotation = tr_tractorSpawn.rotation;
        isPloughing = false;
        currentSet = 0;
        //tractor rotation
        tw_tractorTurn = go_tractor.transform.DORotate(new Vector3(-90, 180.00002f, 0f), 2.5f);
        //plough rotation
        tw_ploughLift = go_plough.transform.DOLocalRotate(new Vector3(0, 20f, 0f), 1f);
        //tractor vibration
        tw_chassisVibration = tr_chassis.DOLocalMoveZ(0.5f, 0.1f).SetLoops(-1, LoopType.Yoyo).Play();
        tw_wheelTurn[0] = tr_frontWheelShafts[0].DOLocalRotate(new Vector3(0, 0, -60), 0.5f);
        tw_wheelTurn[1] = tr_frontWheelShafts[1].DOLocalRotate(new Vector3(0, 0, -60), 0.5f);
        //Cultivator rotation
        tw_cultivator = go_cultivator.transform.DOLocalRotate(new Vector3(0, 20f, 0f), 2.5f)
        .SetLoops(-1, LoopType.Incremental);
        //to fill .ploughed area
        for (int i = 0; i < 8; i++)
        {
            mat_ploughed[i] = go_strips[i].transform.GetComponent<Renderer>().material;
            // Integer division gives 0 for strips 0 to 3 and 1 for strips 4 to 7, so the second
            // set fills in the opposite direction, matching the tractor driving back after its
            // turn.
            mat_ploughed[i].SetFloat("_IsInvertFilling", i / 4);
            mat_ploughed[i].SetVector("_CurrentPosition",
            new Vector4(go_strips[i].transform.parent.Find("Start").transform.position.x, -4, -10, 1));
        }
    }

    ///<summary> for delayed display of tip </summary>
    private void ShowTipWithDelay()
    {
        UIManager.ShowTip();
    }
    #region  Events
    ///<summary> To subscribe the events </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    ///<summary> To unsubscribe the events </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion
    #region  Event Triggers
    ///<summary> To handle the parameter change event </summary>
    private void OnParameterChange(string _param)
    {
        if (_param == str_buttonPlough)
        {
            StartCoroutine(OnPlough());
        }
        else if (_param == str_buttonReset)
        {
            OnReset();
        }
    }

    ///<summary> To handle te tab change event </summary>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        OnReset();
        // Toggling swaps the two scenes, assuming exactly one of them is active.
        go_scenes[0].SetActive(!go_scenes[0].activeSelf);
        go_scenes[1].SetActive(!go_scenes[1].activeSelf);
        // Only tab 1 keeps the cultivator spinning. Every other tab pauses it.
        if (_currentTab == 1)
        {
            tw_cultivator.Restart(loopModify: -1);
        }
        else
        {
            tw_cultivator.Pause();
        }
    }
    #endregion
    #region coroutines
    ///<summary> For ploughing simulation </summary>
    private IEnumerator OnPlough()
    {
        //to prevent more than one simulation
        param.worldSpaceButton[str_buttonPlough].Disable();
        //to disable reset during simulation
        param.worldSpaceButton[str_buttonReset].Disable();
        isPloughing = true;
        //to lift plough blade
        tw_ploughLift.Restart(loopModify: -1);
        yield return tw_ploughLift.WaitForCompletion();
        //plough blade moves into the soil
        //tractor moves forward
        tw_tractorMove = go_tractor.transform.DOMoveX(tr_stripSets[currentSet].Find("End").position.x, 10f);
        tw_tractorMove.Restart(loopModify: -1);

        //extra controller settings to display some visual indications on 2D text and plough blade
        go_ploughPoint.transform.GetChild(0).gameObject.SetActive(true);//2dText
        yield return tw_tractorMove.WaitForCompletion();
        //plough blade lets out of the soil
        tw_ploughLift.SmoothRewind();
        go_ploughPoint.transform.GetChild(0).gameObject.SetActive(false);//2dText
        yield return tw_ploughLift.WaitForRewind();
        ///<summary>Tractor runs 2 sets </summary>
        if (currentSet < 1)
        {
            //turning process
            isTurning = true;
            //turn front wheel
            tw_wheelTurn[0].Restart(loopModify: -1);
            tw_wheelTurn[1].Restart(loopModify: -1);
            // Both shafts share the same 0.5 s duration, so waiting on one waits for both.
            yield return tw_wheelTurn[1].WaitForCompletion();
            //start rotating the tractor
            tw_tractorTurn.Restart(loopModify: -1);
            yield return tw_tractorTurn.WaitForCompletion();
            //turn front wheel back
            tw_wheelTurn[0].SmoothRewind();
            tw_wheelTurn[1].SmoothRewind();
            yield return tw_wheelTurn[0].WaitForRewind();
            //stop the turning process
            isTurning = false;
            //clear the parameters to run another set
            isPloughing = false;
            currentSet++;
            //moving the tractor aside
            tw_tractorMove = go_tractor.transform.DOMoveX(tr_freeParking.position.x, 1f).Play();
            yield return tw_tractorMove.WaitForCompletion();
            param.worldSpaceButton[str_buttonPlough].Enable();

        }
        isPloughing = false;
        param.worldSpaceButton[str_buttonReset].Enable();
    }
    #endregion

    ///<summary>To reset to initial positions and timeline </summary>
    private void OnReset()
    {
        // Coroutines stop first so a run waiting on a tween cannot resume and re-enable buttons.
        // Restart then Pause puts every tween at its start and holds it there, including the
        // cultivator.
        StopAllCoroutines();
        DOTween.RestartAll();
        DOTween.PauseAll();
        SetInitialParameters();
    }
}
