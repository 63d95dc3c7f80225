/*
 * Drives a scene where one slider sets an applied force that both spring balances receive and that
 * sets the size and position of a weight. Start must run GetReferences before
 * SetRangeForMovingObjects, because the ranges are built from the child transforms it caches. The
 * force value is shared state. OnParameterChange writes it. OnAppliedForceChange applies it to the
 * balances and the weight scale at once. Update eases the pan and both balances toward positions
 * interpolated from it, every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;

public class GARNOVO090904_NewtonsThirdLawOfMotion : MonoBehaviour {

	[Header("Springs")]
	[SerializeField] Transform tr_springBalanceA;
	[SerializeField] Transform tr_springBalanceB;
	
	[Header("Weight setup")]
	[SerializeField] Transform tr_weightSetup;

	//* private variables
	private ParameterData parameterData;

	private SpringBalance sb_A;
	private Vector3 vec_sbAPositionFor0N;
	private Vector3 vec_sbAPositionFor10N;
	
	private Coroutine sbAMoveCoutine;

	private Transform tr_sbBHanger;
	private SpringBalance sb_B;
	private Vector3 vec_sbBHangerPositionFor0N;
	private Vector3 vec_sbBHangerPositionFor10N;

	private Coroutine sbBHangerMoveCoroutine;

	private Transform tr_panWithWeight;
	private Transform tr_weight;
	private Vector3 vec_weightPositionFor0N;
	private Vector3 vec_weightPositionFor10N;

	private Vector3 vec_weightScaleFor0N;
	private Vector3 vec_weightScaleFor10N;

	private Coroutine weightMovecoroutine;

	/** UI **/
	private string str_simulation = "simulation";

	private string str_appliedForce = "appliedForce";
	private string str_unit = "n";

	private float force = 5f;
	private float minMass = 1f;
	private float maxMass = 10f;

	private bool isTipShown;
	
	/** UI END **/


	private void Start () {
		// References come first, because SetRangeForMovingObjects reads the local positions of the
		// transforms cached here.
		GetReferences();	
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void GetReferences(){
		sb_A = tr_springBalanceA.GetComponent<SpringBalance>();
		
		// Balance B's hanger is taken as its second child, so the scene hierarchy order must keep
		// it there.
		tr_sbBHanger = tr_springBalanceB.GetChild(1);
		sb_B = tr_springBalanceB.GetComponent<SpringBalance>();
		
		tr_panWithWeight = tr_weightSetup.GetChild(0);
		tr_weight = tr_panWithWeight.GetChild(1);
	}

	/// <summary>
	/// OnParametersChange is reached through the UIManager class, so without this the event would
	/// still call into this destroyed object.
	/// </summary>
	private void OnDestroy(){
		UnsubscribeEvents();
	}

	private void CreateUI(){
		UIManager.AddTab(str_simulation);
		// The slider runs from minMass to maxMass (1 to 10) and starts at force (5). The last
		// argument is passed through to UIManager.
		UIManager.AddSlider(str_simulation, str_appliedForce, str_unit,minMass,maxMass,force, 2);
		parameterData = UIManager.GetParameterData();
	}

	private void SetInitialParameters(){
		SetRangeForMovingObjects();
		OnAppliedForceChange();
	}


	private void SetRangeForMovingObjects(){
		Vector3 initialPos =  tr_springBalanceA.localPosition;
		// Only y differs between the two endpoints. x and z keep the balance's startup position.
		// At the default force 5, t = (5-1)/9 ≈ 0.444, so balance A heads to y ≈ -0.579 -
		// 0.444*0.65 ≈ -0.868.
		vec_sbAPositionFor0N = new Vector3(initialPos.x, -0.579f, initialPos.z);
		vec_sbAPositionFor10N = new Vector3(initialPos.x, -1.229f, initialPos.z);


		initialPos = tr_sbBHanger.localPosition;
		vec_sbBHangerPositionFor0N = new Vector3(initialPos.x, 0.579f,initialPos.z);
		vec_sbBHangerPositionFor10N = new Vector3(initialPos.x, 1.229f, initialPos.z);

		initialPos = tr_panWithWeight.localPosition;
		vec_weightPositionFor0N = new Vector3(initialPos.x, 0.95f,initialPos.z);
		vec_weightPositionFor10N = new Vector3(initialPos.x, -0.3f,initialPos.z);
		
		// Weight height grows from 0.5 to 5. The default force 5 gives 0.5 + 0.444*4.5 = 2.5.
		vec_weightScaleFor0N = new Vector3(tr_weight.localScale.x, 0.5f, tr_weight.localScale.z);
		vec_weightScaleFor10N = new Vector3(tr_weight.localScale.x, 5f,tr_weight.localScale.z);
	}
	
	private void SubscribeEvents(){
		UIManager.OnParametersChange += OnParameterChange;
	}

	private void UnsubscribeEvents(){
		UIManager.OnParametersChange -= OnParameterChange;
	}

	private void OnParameterChange(string _parameter){
		if(_parameter == str_appliedForce){
			force = parameterData.slider[_parameter].value;
			OnAppliedForceChange();
			ShowTip();
		}	
	}

	private void OnAppliedForceChange(){
		sb_A.SetWeight(force);
		sb_B.SetWeight(force);

		// Force is mapped to t = (force-1)/9, so 1 gives the "0N" end and 10 the "10N" end. Scale
		// changes at once, while positions are eased in Update.
		tr_weight.localScale = Vector3.Lerp(vec_weightScaleFor0N, vec_weightScaleFor10N, (force-minMass)/(maxMass-minMass));
	}

	private void ShowTip(){
		// The tip appears only on the first slider change, since startup calls
		// OnAppliedForceChange directly and skips this.
		if(!isTipShown){
			isTipShown = true;
			UIManager.ShowTip(1);
		}
	}

	private void Update(){
		float t = (force-minMass)/(maxMass-minMass);
		
		Vector3 _targetLocalPos = Vector3.Lerp(vec_weightPositionFor0N, vec_weightPositionFor10N, t);
		// Each frame covers a Time.deltaTime*5 share of the remaining gap, so motion slows as it
		// nears the target rather than jumping.
		tr_panWithWeight.localPosition = Vector3.Lerp(tr_panWithWeight.localPosition, _targetLocalPos, Time.deltaTime * 5f);

		_targetLocalPos = Vector3.Lerp(vec_sbAPositionFor0N, vec_sbAPositionFor10N, t);
		tr_springBalanceA.localPosition = Vector3.Lerp(tr_springBalanceA.localPosition, _targetLocalPos, Time.deltaTime * 5f);

		_targetLocalPos = Vector3.Lerp(vec_sbBHangerPositionFor0N, vec_sbBHangerPositionFor10N, t);
		tr_sbBHanger.localPosition = Vector3.Lerp(tr_sbBHanger.localPosition, _targetLocalPos, Time.deltaTime * 5f);
	}
}
