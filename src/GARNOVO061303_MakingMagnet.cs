/*
 * Runs a magnetisation demo. Rubbing a bar magnet over a metal piece turns its dipole markers step
 * by step toward one orientation. The piece is then moved and rotated over a set of pins, which
 * physics forces pull onto it. Start does its steps in a set order: references, then UI (which
 * also fetches parameterData), then initial button states, then the OnParametersChange
 * subscription. Each UI action arrives as a string key in OnParameterChange and is routed from
 * there. The rub, test and reset buttons are shown one after another, so each phase can only begin
 * once the previous one has finished.
 */
using System.Collections;
using UnityEngine;

public class GARNOVO061303_MakingMagnet : MonoBehaviour {

    [SerializeField]
    private Transform tr_barMagnet;
    /// <summary>
    /// GetReferences reads its children by position: child 0 holds the metal piece's BoxCollider,
    /// child 1 the dipole columns and child 3 the dipole label. The whole setup is moved and
    /// rotated during the test.
    /// </summary>
    [SerializeField]
    public Transform tr_metalPieceSetup;
    [SerializeField]
    private GameObject go_metalPieceShadow;
    /// <summary>
    /// Pins stay non-kinematic while they are pulled. OnAllNeedlesAttracted makes them all
    /// kinematic, which also ends each AttractNeedle loop.
    /// </summary>
    [SerializeField]
    private Rigidbody[] rb_pins;

    
    private PelmeLix.ParameterData parameterData;

    private Animator animator_barMagnet;
    private int animatorId_startRubbing, animatorId_endRubbing;

    private Collider col_metalPiece;

    private Transform tr_dipoles;
    private int numberOfColumns;

    private GameObject go_dipoleLabel;

    private int numberOfPins;

    /// <summary>
    /// Set when the test starts and never cleared, because reset reloads the scene. While it is
    /// true, the toggle no longer brings the dipole label back.
    /// </summary>
    private bool isTesting;

    // UI KEYS
    private string str_simulation = "simulation";
    /// <summary>
    /// These keys are shared by CreateUI and OnParameterChange. A control's key must match exactly
    /// for its event to be routed.
    /// </summary>
    private string str_showDipoleAlignment = "showDipoleAlignment";
    private string str_rub = "rub";
    private string str_test = "test";
    private string str_reset = "reset";

    // START, AWAKE & ON DISABLE
    private void Start () {
		GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
	}

	// GET REFERENCES
	private void GetReferences () {
        animator_barMagnet = tr_barMagnet.GetComponent<Animator>();
        animatorId_startRubbing = Animator.StringToHash("StartRubbing");
        animatorId_endRubbing = Animator.StringToHash("EndRubbing"); 

        // ClosestPoint on this collider is the point that every pin is pulled toward.
        col_metalPiece = tr_metalPieceSetup.GetChild(0).GetComponent<BoxCollider>();

        tr_dipoles = tr_metalPieceSetup.GetChild(1);
        // Each column needs at least three dipole children, because AlignDipoles reads indices 0
        // to 2.
        numberOfColumns = tr_dipoles.childCount;

        go_dipoleLabel = tr_metalPieceSetup.GetChild(3).gameObject;

        numberOfPins = rb_pins.Length;
    }


    // CREATE UI
    private void CreateUI () {
        PelmeLix.UIManager.AddTab(str_simulation);

        PelmeLix.UIManager.AddToggle(str_simulation, str_showDipoleAlignment, true);

        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_rub, tr_metalPieceSetup, new Vector3(0f, 0.5f, 0f));
        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_test, tr_metalPieceSetup, new Vector3(0f, 0.5f, 0f));
        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_metalPieceSetup, new Vector3(0f, 0.5f, 0f));

        // Fetched only after all controls are added. ShowButton, HideButton and the toggle handler
        // all use it, so CreateUI must run before SetInitialParameters.
        parameterData = PelmeLix.UIManager.GetParameterData();
    }

    // SET INITIAL PARAMETERS
    private void SetInitialParameters () {
        HideButton(str_test);
        HideButton(str_reset);

        // Applies the toggle's starting value, which is on, to both the dipoles and the label.
        OnShowDipoleAlignmentToggle();
    }

    private void OnShowDipoleAlignmentToggle () {
        tr_dipoles.gameObject.SetActive(parameterData.toggle[str_showDipoleAlignment].isOn);

        // During the test the label stays hidden, whatever the toggle says.
        if (!isTesting) {
            go_dipoleLabel.SetActive(tr_dipoles.gameObject.activeSelf);
        }
    }

    // EVENT SUBSCRIBER METHODS
    private void SubscribeEvents () {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }

    // ON DESTROY
    private void OnDestroy () {
        UnsubscribeEvents();
    }

    // EVENT UNSUBSCRIBER METHODS
    private void UnsubscribeEvents () {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }

    // ON PARAMETER CHANGE
    private void OnParameterChange (string _parameter) {
        if (_parameter == str_showDipoleAlignment) {
            OnShowDipoleAlignmentToggle();
        }

        else if (_parameter == str_rub) {
            OnRub();
        }

        else if (_parameter == str_test) {
            OnTest();
        }

        else if (_parameter == str_reset) {
            OnReset();
        }
    }

    // ON RUB
    private void OnRub () {
        HideButton(str_rub);

        StartCoroutine(RubAnimatorController());
    }

    /// <summary>
    /// Fires the start trigger, waits 1.5 s, then calls AlignDipoles 30 times one second apart
    /// (iterations 1 to 30). Rubbing therefore lasts about 30.5 s before the end trigger fires and
    /// the test button appears.
    /// </summary>
    private IEnumerator RubAnimatorController () {
        int _numberOfTimesToRub = 30;

        animator_barMagnet.SetTrigger(animatorId_startRubbing);

        yield return new WaitForSeconds(1.5f);

        AlignDipoles(1, _numberOfTimesToRub);

        for (int i = 1; i <= (_numberOfTimesToRub - 1); i++) {
            yield return new WaitForSeconds(1f);

            AlignDipoles(i+1, _numberOfTimesToRub);
        }

        animator_barMagnet.SetTrigger(animatorId_endRubbing);

        ShowButton(str_test);
    }

    private void AlignDipoles (int _iteration, int _totolIterations) {
        for (int i = 0; i < numberOfColumns; i++) {
            Transform tr_column = tr_dipoles.GetChild(i);

            for (int a = 0; a < 3; a++) {
                Transform tr_dipole = tr_column.GetChild(a);

                // Each call moves every dipole part of the way from its current angles toward (90,
                // 0, 0). The fraction grows with the iteration: 1/30 × 0.75 = 0.025 on the first
                // call and 0.75 on the last. Because each step starts from the current angle, the
                // steps compound; for example, an x of 0 becomes 2.25 after the first call.
                Vector3 _targetEuler = Vector3.Lerp(
                    tr_dipole.localEulerAngles,
                    new Vector3(90f, 0f, 0f),
                    ((float)_iteration / (float)_totolIterations) * 0.75f
                );

                tr_dipole.localEulerAngles = _targetEuler;
            }
        }
    }

    // ON TEST
    private void OnTest () {
        HideButton(str_test);
        isTesting = true;
        go_dipoleLabel.SetActive(false);

        StartCoroutine(TakeMetalPieceToNeedleAndAttractPins());
    }

    private IEnumerator TakeMetalPieceToNeedleAndAttractPins () {
        go_metalPieceShadow.SetActive(false);

        // MoveTowards is started without waiting, so the move runs during the 0.1 s pause and the
        // 0.5 s rotation that follows.
        Vector3 _finalPositionOfMetalPiece = new Vector3(-0.392f, 0.428f, -0.738f);
        PelmeLix.Utilities.MoveTowards(tr_metalPieceSetup, _finalPositionOfMetalPiece, 0.5f);

        yield return new WaitForSeconds(0.1f);

        Vector3 _finalEulerOfMetalPiece = new Vector3(180f, 21.486f, 0f);
        yield return PelmeLix.Utilities.Rotate(tr_metalPieceSetup, _finalEulerOfMetalPiece, 0.5f);

        // Every pin except the last gets a per-frame pull, started 0.1 s apart. The last pin gets
        // only one stronger push of 50.
        for (int i = 0; i < (numberOfPins - 1); i++) {
            StartCoroutine(AttractNeedle(i));
            yield return new WaitForSeconds(0.1f);
        }

        ApplyForceToPin(numberOfPins - 1, 50f);

        // After 0.3 s the attraction counts as done, whether or not each pin has reached the
        // piece. OnAllNeedlesAttracted then freezes the pins where they are.
        yield return new WaitForSeconds(0.3f);
        OnAllNeedlesAttracted();
    }

    private IEnumerator AttractNeedle (int _indexOfPin) {
        // Runs once per frame until OnAllNeedlesAttracted sets this pin kinematic.
        while (!rb_pins[_indexOfPin].isKinematic) {
            ApplyForceToPin(_indexOfPin);

            yield return null;
        }
    }

    private void ApplyForceToPin (int PinNeedle, float _forceMagnitude = 20f) {
        // The pull points at the nearest point on the metal piece's collider, and no force is
        // added once the pin is within 0.015 units. The force acts at a random point up to 0.05
        // along the pin's local x axis, so it also gives the pin a little spin.
        Vector3 _moveTowards = col_metalPiece.ClosestPoint(rb_pins[PinNeedle].position) - rb_pins[PinNeedle].position;
        float _totalDistanceToCover = _moveTowards.magnitude;

        if (_totalDistanceToCover > 0.015f) {
            rb_pins[PinNeedle].AddForceAtPosition(
                _moveTowards.normalized * _forceMagnitude,
                
                rb_pins[PinNeedle].transform.TransformPoint(Random.Range(-0.05f,0.05f), 0f, 0f)
            );
        }
    }

    private void OnAllNeedlesAttracted () {
        for(int i = 0; i < numberOfPins; i++) {
            rb_pins[i].isKinematic = true;
        }

        PelmeLix.UIManager.ShowTip(1);
        ShowButton(str_reset);
    }

    private void OnReset () {
        // Reloading the scene restores every object, so nothing has to be undone by hand.
        PelmeLix.Utilities.ReloadScene();
    }

    private void ShowButton (string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

	private void HideButton (string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
}
