/*
 * Animates a demonstration in which iron filings are poured around a conductor, and closing a plug
 * key shows current flowing and a field pattern forming in the filings. Start builds one tab with
 * two locked toggles and three world-space buttons, and routes every UI change through
 * OnParameterChange. The sprinkle button runs PourIronDust, which fades in the first filings layer
 * and then unlocks the key button and the battery toggle. The key button runs PlaceKeyCoroutine,
 * which starts current flow and ChangeMagneticField, and that coroutine finally unlocks the
 * field-lines toggle and Reset. Reversing the battery re-derives both the shader flow direction
 * and the field-line mirroring from the shared isBatteryRotate flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PelmeLix;

public class GARNOVO101307_CircConducMagntField : MonoBehaviour {

	/// <summary>
	/// Child 0 is the layer faded in while pouring, and children 1 to 3 fade in once the key is
	/// placed; Reset clears all four by index, so this needs at least four children.
	/// </summary>
	public Transform tr_ironFilingsMagneticField;
	public Transform tr_bottleIron;
	public Transform tr_ironParticle;
	public Transform tr_fieldLines;
	public GameObject go_bottleShadow;

	public PlugKey scr_plugKey;
	public Cell scr_battery;

	public Material mat_wireCurrentFlow;
	public Material mat_wireCurrentFlowThroughConductor;

	public Sprite[] spr_sprinkle;
	public Sprite[] spr_keyInOut;

	/// <summary>
	/// Recorded at the end of Start so OnTabChange can snap the bottle back after its reset
	/// animation.
	/// </summary>
	private Vector3 initialBottlePosition;

	private float keyLiftAmount = 0.5f;
	private bool isPouringDust;
	private float prevVoltage;
	private bool isBatteryRotate;
	/// <summary>
	/// Holds the ChangeMagneticField enumerator started in PlaceKeyCoroutine.
	/// </summary>
	private IEnumerator changeFieldCoroutine;

	private Slider slider_voltage;

	private ParameterData parameters;

	/// <summary>
	/// These strings are both the UI registration keys and the values matched in OnParameterChange,
	/// so each must stay identical in both places.
	/// </summary>
	private string str_tab = "tab1";
	private string str_toggle1 = "toggle1";
	private string str_toggle2 = "toggle2";
	private string str_buttonSprinkle	= "PourDust";
	private string str_buttonKey = "PlaceRemoveKey";
	private string str_buttonReset = "Reset";

	void Start ()
	{
		UIManager.AddTab (str_tab);
		UIManager.AddToggle (str_tab, str_toggle1, false);
		UIManager.AddToggle (str_tab, str_toggle2, false);
		UIManager.AddWorldSpaceButton (str_tab, str_buttonSprinkle, tr_bottleIron, new Vector3 (0, 1, 0), spr_sprinkle);
		UIManager.AddWorldSpaceButton (str_tab, str_buttonKey, scr_plugKey.transform.Find ("Key"), new Vector3 (0, 0.5f, 0), spr_keyInOut);
		UIManager.AddWorldSpaceButton (str_tab, str_buttonReset, tr_bottleIron, new Vector3 (0, 0.8f, 0));

		parameters = UIManager.GetParameterData ();
		UIManager.OnParametersChange += OnParameterChange;

		// Both toggles stay locked at first: toggle1 opens after pouring, and toggle2 opens after
		// the field has formed.
		parameters.toggle [str_toggle1].interactable = false;
		parameters.toggle [str_toggle2].interactable = false;

		// isBatteryRotate is still false here, so the wire material gets speed -2.5 and the
		// conductor material gets +2.5.
		SetCurrentDirection ();
		SetLinesDirection ();
		HideCurrent ();

		parameters.worldSpaceButton[str_buttonKey].Disable();
		parameters.worldSpaceButton[str_buttonReset].Disable();

		initialBottlePosition = tr_bottleIron.position;
	}

	void Update () 
	{
		if (isPouringDust) {
			// The pour animation moves the bottle, so each frame the particle emitter is moved to
			// the bottle's first grandchild, which acts as the spout.
			tr_ironParticle.position = tr_bottleIron.GetChild (0).GetChild (0).position;
		}
	}

	void OnDestroy ()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

	private void OnTabChange(int _prevTab, int _currentTab)
	{
		// Stops any running pour, key or rotation sequence, so none of their later steps can
		// re-enable buttons after the reset below.
		StopAllCoroutines ();

		tr_bottleIron.GetComponent<Animation> ().Play ("GARNOVO101307_ResetBottle");
		tr_bottleIron.position = initialBottlePosition;

		Reset();
	}

	void PerformTask ()
	{
		// Disabling the sprinkle button first stops a second pour from starting while one is
		// running.
		parameters.worldSpaceButton [str_buttonSprinkle].Disable ();
		tr_bottleIron.Find ("IronFilingLabel").gameObject.SetActive (false);
		StartCoroutine (PourIronDust ());
		go_bottleShadow.SetActive (false);
	}

	void OnParameterChange (string _parameterName)
	{
		// toggle1 starts a battery rotation on every change, whatever its isOn value is.
		if (_parameterName == str_toggle1) {
			RotateBattery ();
		} else if (_parameterName == str_toggle2) {
			ShowLines (parameters.toggle [_parameterName].isOn);
		} else if (_parameterName == str_buttonSprinkle) {
			PerformTask ();
		} else if (_parameterName == str_buttonKey) {
			PlaceKey ();
		} else if (_parameterName == str_buttonReset) {
			Reset ();
		}
	}

	private IEnumerator ChangeMagneticField(bool _form = true)
	{
		// The loop fades children 1, 2 and 3 to opaque white, while child 0 is taken down to half
		// alpha so the new pattern stands out.
		for (int i = 1; i < 4; i++) {
			Utilities.ChangeMaterialColor (tr_ironFilingsMagneticField.GetChild (i), Color.white, 2);
		}

		Utilities.ChangeMaterialColor (tr_ironFilingsMagneticField.GetChild (0), new Color (1, 1, 1, 0.5f), 1.5f);

		// The 2-second wait lets the fades run before the tip appears and Reset becomes available.
		yield return new WaitForSeconds (2);

		UIManager.ShowTip (1);

		parameters.worldSpaceButton[str_buttonReset].Enable();
		parameters.toggle[str_toggle2].interactable = true;
	}

	private Color32 GetMageticField (float _pointOfTime, bool _formedImage = true)
	{
		// For example, with _formedImage true and t = 0.4, the lerp factor is 0.5 and alpha is
		// about 127; from t = 0.8 upward the factor reaches 1 and the colour is fully opaque.
		_pointOfTime = Mathf.Clamp (_pointOfTime, 0, 1);

		Color32 _startColor = Color.white;
		Color32 _endColor = new Color32 (255, 255, 255, 0);

		if (!_formedImage)
			return Color32.Lerp (_startColor, _endColor, _pointOfTime);

		return Color32.Lerp (_endColor, _startColor, _pointOfTime * 1.25f);
	}

	private IEnumerator PourIronDust ()
	{
		// The local start position is where the bottle returns once the pour ends.
		Vector3 _initialPosition = tr_bottleIron.position;

		Utilities.MoveTowards (tr_bottleIron, new Vector3 (1.05f, 1.39f, 0.625f), 0.5f, Ease.Linear);
		yield return new WaitForSeconds (0.5f);

		tr_bottleIron.GetComponent<Animation> ().Play ("GARNOVO101307_BottlePour8");
		yield return new WaitForSeconds (0.5f);

		// The emitter is placed at the spout before Play, so the first particles do not appear at
		// a stale position.
		tr_ironParticle.position = tr_bottleIron.GetChild (0).GetChild (0).position;

		tr_ironParticle.GetComponent<ParticleSystem> ().Play ();
		isPouringDust = true;

		// The filings fade in over roughly the same 7.9-second span during which particles are
		// emitted.
		Utilities.ChangeMaterialColor (tr_ironFilingsMagneticField.GetChild (0), Color.white, 7.6f);

		yield return new WaitForSeconds (7.9f);

		tr_ironParticle.GetComponent<ParticleSystem> ().Stop ();
		isPouringDust = false;

		tr_ironFilingsMagneticField.Find ("IronFilingLabel").gameObject.SetActive (true);

		yield return new WaitForSeconds (0.32f);

		Utilities.MoveTowards (tr_bottleIron, _initialPosition, 0.5f, Ease.Linear);

		yield return new WaitForSeconds (0.5f);

		// The key and battery controls open only after the bottle is back, so current cannot be
		// switched on before filings exist.
		parameters.worldSpaceButton[str_buttonKey].Enable();
		parameters.toggle[str_toggle1].interactable = true;

		go_bottleShadow.SetActive (true);
	}

	private void Reset ()
	{
		(tr_ironFilingsMagneticField.GetChild (0).GetComponent<MeshRenderer> ()).material.color = new Color (0, 0, 0, 0);
		(tr_ironFilingsMagneticField.GetChild (1).GetComponent<MeshRenderer> ()).material.color = new Color (0, 0, 0, 0);
		(tr_ironFilingsMagneticField.GetChild (2).GetComponent<MeshRenderer> ()).material.color = new Color (0, 0, 0, 0);
		(tr_ironFilingsMagneticField.GetChild (3).GetComponent<MeshRenderer> ()).material.color = new Color (0, 0, 0, 0);

		parameters.worldSpaceButton[str_buttonReset].Disable();
		parameters.worldSpaceButton[str_buttonSprinkle].Enable();
		parameters.worldSpaceButton[str_buttonKey].Disable();

		scr_plugKey.ResetKey ();
		tr_fieldLines.gameObject.SetActive (false);
		parameters.toggle [str_toggle1].interactable = false;
		parameters.toggle [str_toggle2].interactable = false;
		// The lines toggle is forced off, and the field lines object is hidden just above, so the
		// two stay in agreement.
		parameters.toggle [str_toggle2].isOn = false;

		tr_bottleIron.Find ("IronFilingLabel").gameObject.SetActive (true);
		tr_ironFilingsMagneticField.Find ("IronFilingLabel").gameObject.SetActive (false);

		CameraManager.ChangeCameraTarget (transform.Find ("CameraSetup/CameraLocation"), transform.Find ("CameraSetup/CameraTarget"), 0.5f, false, true);

		HideCurrent ();
	}

	private void PlaceKey ()
	{
		// The key button is not re-enabled in this sequence; the key stays placed until Reset or a
		// tab change.
		parameters.worldSpaceButton [str_buttonKey].Disable ();
		StartCoroutine (PlaceKeyCoroutine ());
	}

	private IEnumerator PlaceKeyCoroutine ()
	{
		scr_plugKey.PlaceKey ();
		// The 0.3-second pause lets the key go in before the camera moves to the top view.
		yield return new WaitForSeconds (0.3f);

		CameraManager.MoveCameraTo (Views.Top);
		CameraManager.ZoomCameraTo (2f);

		changeFieldCoroutine = ChangeMagneticField (true);
		StartCoroutine (changeFieldCoroutine);

		// The battery toggle is locked once current flows, so its direction cannot change
		// mid-demonstration.
		parameters.toggle[str_toggle1].interactable = false;
		ShowCurrent ();
	}

	private void RotateBattery ()
	{
		parameters.toggle[str_toggle1].interactable = false;
		StartCoroutine (RotateBatteryCoroutine ());
	}

	private IEnumerator RotateBatteryCoroutine ()
	{
		parameters.worldSpaceButton[str_buttonKey].Disable();

		// Stores whatever RotateBattery returns; after the 1.6-second wait, both direction setters
		// read this flag.
		isBatteryRotate = scr_battery.RotateBattery ();

		yield return new WaitForSeconds (1.6f);

		SetCurrentDirection ();
		SetLinesDirection ();

		parameters.worldSpaceButton[str_buttonKey].Enable();
		parameters.toggle[str_toggle1].interactable = true;
	}

	private void ShowLines (bool _isOn)
	{
		tr_fieldLines.gameObject.SetActive (_isOn);
	}

	private void SetCurrentDirection ()
	{
		// The two materials always get opposite signs; for example, with the flag true the wire
		// gets 2.5 and the conductor gets -2.5.
		float _currentDirection = isBatteryRotate ? 2.5f : -2.5f;
		mat_wireCurrentFlow.SetFloat ("_MasterSpeed", _currentDirection);
		mat_wireCurrentFlowThroughConductor.SetFloat ("_MasterSpeed", -_currentDirection);
	}

	private void ShowCurrent ()
	{
		// This changes only the flowing flag on the two material assets; it changes direction
		// nothing. Every renderer sharing these materials is affected.
		mat_wireCurrentFlow.SetFloat ("_IsCurrentFlowing", 1);
		mat_wireCurrentFlowThroughConductor.SetFloat ("_IsCurrentFlowing", 1);
	}

	private void HideCurrent ()
	{
		mat_wireCurrentFlow.SetFloat ("_IsCurrentFlowing", 0);
		mat_wireCurrentFlowThroughConductor.SetFloat ("_IsCurrentFlowing", 0);
	}

	private void SetLinesDirection ()
	{
		// For example, with the flag true (direction -1), child 0 gets x -0.15, child 1 gets x
		// 0.15 and child 2 gets y -0.35, which mirrors every line pattern.
		float _direction = isBatteryRotate ? -1 : 1;
		tr_fieldLines.GetChild (0).localScale = new Vector3 (0.15f * _direction, 0.15f, 1);
		tr_fieldLines.GetChild (1).localScale = new Vector3 (-0.15f * _direction, 0.15f, 1);
		tr_fieldLines.GetChild (2).localScale = new Vector3 (0.35f, 0.35f * _direction, 1);
	}
}
