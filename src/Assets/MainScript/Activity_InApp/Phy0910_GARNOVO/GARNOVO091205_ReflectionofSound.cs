/*
 * Drives a sound-reflection demo in which the user drags to turn one pipe while a ticking clock
 * and a three-step meter show how closely the two pipe angles match. Each frame, Update handles
 * the drag, clamps the dragged pipe's yaw, and refreshes both angle arrows and labels. A change
 * button uses DOTween to turn the other pipe to a random yaw. TickTock plays one tick per second
 * at a volume set by the same angle mismatch the meter uses.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;
using DG.Tweening;

public class GARNOVO091205_ReflectionofSound : MonoBehaviour
{
    #region PRIVATE_VARIABLES
    private ParameterData parameter;

    /// <summary>
    /// Set when the left button is pressed while the cursor ray hits any collider, and cleared on
    /// release; while it is set, manual camera rotation is off.
    /// </summary>
    private bool isDragging;

    private string str_tabSim = "simulation";
    
    private string str_buttonChange = "change";
    #endregion

    #region PUBLIC_VARIABLES
    public Transform tr_pipeR;
    public Transform tr_pipeI;
    public Transform tr_secondHand;
    public Transform tr_volumeLevel;

    public ArrowController arr_angleR;
    public ArrowController arr_angleI;

    public TextMesh text_angleR;
    public TextMesh text_angleI;
    #endregion

    #region PRIVATE_COMPONENTS
    private AudioSource as_clockTick;

    private Tween tw_pipeIRotation;
    #endregion

    #region PRIVATE_STRUCTS
    private Vector3 vec_prevPositionOfPipeR;
    #endregion

    #region UNITY_CALLBACKS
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

    private void CreateUI()
    {
        UIManager.AddTab(str_tabSim);

        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonChange, tr_pipeI, new Vector3(-3f, 1f, -3f));

        parameter = UIManager.GetParameterData();

        Invoke("TipDealy", 0.5f);
    }
    private void TipDealy()
    {
        UIManager.ShowTip(1);
    }
    private void SetInitialParameters()
    {
        as_clockTick = GetComponent<AudioSource>();
        StartCoroutine(TickTock());
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_buttonChange)
        {
            StartCoroutine(OnChange());
        }
    }

    private void Update()
    {
        Ray ray = CameraManager.mainCamera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            if (Input.GetMouseButtonDown(0))
            {
                isDragging = true;

                Vector3 pos = CameraManager.mainCamera.WorldToScreenPoint(tr_pipeR.position);

                Vector3 mos = Input.mousePosition;
                // Using the pipe's screen depth makes ScreenToWorldPoint return a point level with
                // the pipe, so x differences follow the cursor in world units.
                mos.z = pos.z;

                vec_prevPositionOfPipeR = CameraManager.mainCamera.ScreenToWorldPoint(mos);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            isDragging = false;
        }

        CameraManager.isManualRotationNeeded = !isDragging;

        if (isDragging)
        {
            Vector3 currentPos = CameraManager.mainCamera.WorldToScreenPoint(tr_pipeR.position);

            Vector3 currentMos = Input.mousePosition;
            currentMos.z = currentPos.z;

            currentPos = CameraManager.mainCamera.ScreenToWorldPoint(currentMos);

            // Each world unit of sideways cursor movement turns the pipe 10° the other way; for
            // example, moving 0.5 to the right lowers yaw by 5° before the 20 to 90 clamp.
            float _angle = currentPos.x - vec_prevPositionOfPipeR.x;

            Vector3 _euler = tr_pipeR.eulerAngles;
            _euler -= new Vector3(0f, _angle * 10, 0f);

            _euler.y = Mathf.Clamp(_euler.y, 20, 90);

            tr_pipeR.eulerAngles = _euler;

            vec_prevPositionOfPipeR = currentPos;

            arr_angleR.ScaleToRange(90 - _euler.y, 0f, 85f, 5f, 0f);

            // The shown angle is 90 minus yaw, so after the clamp it runs from 0 to 70°.
            text_angleR.text = (90 - _euler.y).ToString("F0") + "°";
        }

        // Tween targets of 115 to 149 show here as 25 to 59°.
        arr_angleI.ScaleToRange(tr_pipeI.eulerAngles.y - 90, 0f, 85f, 5f, 0f);

        text_angleI.text = (tr_pipeI.eulerAngles.y - 90).ToString("F0") + "°";

        tr_volumeLevel.rotation = Quaternion.LookRotation(CameraManager.tr_mainCamera.forward, CameraManager.tr_mainCamera.transform.up);
        // The mismatch d = |yaw of tr_pipeR − (180 − yaw of tr_pipeI)| picks one child: d = 0
        // clamps to 2.99 and gives child 2, d = 4.25 gives 1.5 and child 1, and d ≥ 8.5 gives
        // child 0.
        for (int i = 0; i < 3; i++)
            tr_volumeLevel.GetChild(i).gameObject.SetActive(i == Mathf.FloorToInt(Mathf.Clamp(3f * (1f - (Mathf.Abs(tr_pipeR.eulerAngles.y - (180 - tr_pipeI.eulerAngles.y)) / 8.5f)), 0f, 2.99f)));
    }

    private IEnumerator TickTock()
    {
        while(true)
        {
            // This is the meter's mismatch without the clamp: d = 0 gives full volume and d = 4.25
            // gives 0.5.
            float _tickVolume = 1f - (Mathf.Abs(tr_pipeR.eulerAngles.y - (180 - tr_pipeI.eulerAngles.y)) / 8.5f);

            as_clockTick.volume = _tickVolume;

            as_clockTick.Play();

            // At 6° per tick, the hand makes one full turn every 60 ticks.
            tr_secondHand.Rotate(tr_secondHand.forward, 6f);

            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator OnChange()
    {
        parameter.worldSpaceButton[str_buttonChange].Disable();

        // Integer Random.Range leaves out its maximum, so the yaw is 115 to 149, and the button
        // stays disabled until the tween completes.
        tw_pipeIRotation = tr_pipeI.DORotate(Vector3.up * Random.Range(115, 150), 0.5f).Play();

        yield return tw_pipeIRotation.WaitForCompletion();

        tw_pipeIRotation.Kill();

        parameter.worldSpaceButton[str_buttonChange].Enable();
    }
    #endregion
    #region PUBLIC_METHODS
    #endregion
    #region PRIVATE_METHODS
    #endregion
}
