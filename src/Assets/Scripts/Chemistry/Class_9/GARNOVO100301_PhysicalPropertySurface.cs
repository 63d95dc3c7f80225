/*
 * Runs a two-tab scene where the user picks a metal or a non-metal, presses a world-space button
 * and watches a sandpaper object rise, move onto the sample, rub it and return, after which a tip
 * appears and a "next" button cycles to the following sample. Start builds the tabs and buttons,
 * caches each sample's first child and start position, and then subscribes to UI events.
 * OnParameterChange turns each button or toggle key into a call to ShowSet, the polish coroutines
 * or ShowNextSubstance. All motion goes through MoveTowards, which only starts an eased lerp, so
 * the coroutines pace each step with WaitForSeconds of the same length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO100301_PhysicalPropertySurface : MonoBehaviour
{
	#region PRIVATE_VARIABLES
	[SerializeField] private Transform tr_sandPaper = null;
	[SerializeField] private Transform[] tr_metalSet = null;
	[SerializeField] private Transform[] tr_nonMetalSet = null;
	/// <summary>
	/// First child of each set entry, filled in SetInitialParameters; the metal entries' own first
	/// child carries the two-material renderer used for the polish fade.
	/// </summary>
	private Transform[] tr_metals = null;
	private Transform[] tr_nonMetals = null;
	private Vector3[] vec3_initialMetalPos = null;
	private Vector3[] vec3_initialNonMetalPos = null;
	private Vector3 vec3_forwardPosition = default(Vector3);
	private Vector3 vec3_initialSandPaperPos = default(Vector3);
	private float liftAmount = 0.25f;
	private int currentTab;
	/// <summary>
	/// Index shared by both tabs: ShowSet writes it and ShowNextSubstance advances it, whichever
	/// set is showing.
	/// </summary>
	private int currentSubstance;
	
	private string str_polishMetal = "polish";
	/// <summary>
	/// The trailing space keeps this key distinct from str_polishMetal, since both buttons are
	/// looked up by string in the same parameters.worldSpaceButton table.
	/// </summary>
	private string str_polishNonMetal = "polish ";
	private string str_metalSelect = "selectMetal : ";
	private string str_nonMetalSelect = "selectNonMetal : ";
	private string[] str_tabNames = { "metals", "nonMetals" };
	private List<string> str_metalNames = new List<string>(new string[] {"iron", "copper", "aluminium", "gold" });
	private List<string> str_nonMetalNames = new List<string>(new string[] { "coal", "sulphur" });
	private string str_nextMetal = "nextMetal";
	private string str_nextNonMetal = "nextNonMetal";
	
	private ParameterData parameters = null;
	
	private int selectedMetal;
	private int selecteNonMetal;
	#endregion

	#region MONOBEHAVIOUR_METHODS
	private void Start()
	{
		// CreateUI fills parameters, which the event handlers rely on, so it runs before the
		// handlers are subscribed.
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}
	#endregion
	
	#region UI_FUNCTIONALITIES
	private void CreateUI()
	{
		UIManager.AddTab(str_tabNames[0]);
		UIManager.AddToggleGroup(str_tabNames[0], str_metalSelect, str_metalNames);
		UIManager.AddWorldSpaceButton(str_tabNames[0], str_polishMetal, tr_sandPaper, new Vector3(0f, 0.5f, 0f));
		UIManager.AddWorldSpaceButton(str_tabNames[0], str_nextMetal, tr_sandPaper, new Vector3(0f, 0.5f, 0f));
		
		UIManager.AddTab(str_tabNames[1]);
		UIManager.AddToggleGroup(str_tabNames[1], str_nonMetalSelect, str_nonMetalNames);
		UIManager.AddWorldSpaceButton(str_tabNames[1], str_polishNonMetal, tr_sandPaper, new Vector3(0f, 0.5f, 0f));
		UIManager.AddWorldSpaceButton(str_tabNames[1], str_nextNonMetal, tr_sandPaper, new Vector3(0f, 0.5f, 0f));
		
		// Parameter data can only be read once every tab, toggle group and button above has been
		// added.
		parameters = UIManager.GetParameterData();
		
		parameters.worldSpaceButton[str_nextMetal].Disable();
		parameters.worldSpaceButton[str_nextNonMetal].Disable();
	}
	#endregion
	
	#region INITIALIZATION_FUNCTIONALITIES
	private void SetInitialParameters()
	{
		// Only BringForward reads this; its x and z become the destination, while y is taken from
		// the moving object.
		vec3_forwardPosition = new Vector3(0f, 0.0368f, -0.519f);
		vec3_initialSandPaperPos = tr_sandPaper.position;
		tr_metals = new Transform[tr_metalSet.Length];
		tr_nonMetals = new Transform[tr_nonMetalSet.Length];
		vec3_initialMetalPos = new Vector3[tr_metalSet.Length];
		vec3_initialNonMetalPos = new Vector3[tr_nonMetalSet.Length];
		
		for (int i = 0; i < tr_metalSet.Length; i++)
		{
			vec3_initialMetalPos[i] = tr_metalSet[i].position;
			// Samples are driven through their first child, while the set entry itself is what
			// ShowSet turns on and off.
			tr_metals[i] = tr_metalSet[i].GetChild(0);
		}
		
		for (int i = 0; i < tr_nonMetalSet.Length; i++)
		{
			vec3_initialNonMetalPos[i] = tr_nonMetalSet[i].position;
			tr_nonMetals[i] = tr_nonMetalSet[i].GetChild(0);
		}
		
		HideAllPolishedMaterials();
	}
	
	private void HideAllPolishedMaterials()
	{
		for( int i = 0; i < tr_metals.Length; i++)
		{
			HidePolishedMaterial(i);
		}
	}
	
	private void HidePolishedMaterial(int _index)
	{
		// Sets the alpha of materials[1] to 0 and switches materials[0] to opaque, undoing the
		// fade that PolishMetalCoroutine applies.
		Color tempColor = tr_metals[_index].GetChild(0).GetComponent<MeshRenderer>().materials[1].color;
		tr_metals[_index].GetChild(0).GetComponent<MeshRenderer>().materials[1].color = new Color(tempColor.r, tempColor.g, tempColor.b, 0f);
		Utilities.ChangeRenderMode(tr_metals[_index].GetChild(0).GetComponent<MeshRenderer>().materials[0], BlendMode.Opaque);
	}

	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}
	#endregion

	#region RESET_FUNCTIONALITIES
	private void ResetAll()
	{
		// Stopping coroutines halts any half-done lerp, so the sandpaper and its child are put
		// back to their start values explicitly.
		StopAllCoroutines();
		tr_sandPaper.GetComponent<Animation>().Stop();
		tr_sandPaper.position = vec3_initialSandPaperPos;
		tr_sandPaper.GetChild(0).localPosition = Vector3.zero;
		HideAllPolishedMaterials();
		
		parameters.toggleGroup[str_metalSelect].interactable = true;
		parameters.toggleGroup[str_nonMetalSelect].interactable = true;
		
		parameters.worldSpaceButton[str_nextMetal].Disable();
		parameters.worldSpaceButton[str_nextNonMetal].Disable();
		
		parameters.worldSpaceButton[str_polishMetal].Enable();
		parameters.worldSpaceButton[str_polishNonMetal].Enable();
	}
	#endregion
	
	#region HELPER_FUNCTIONS
	private void OnTabChange(int _prevTab, int _currentTab)
	{
		// The check runs against the stored tab, not _prevTab, so a repeated event for the same
		// tab does not reset the scene.
		if (currentTab == _currentTab)
			return;

		currentTab = _currentTab;
		
		ResetAll();
		
		StartCoroutine(TabChangeCoroutine(_currentTab));
	}
	
	private IEnumerator TabChangeCoroutine(int _currentTab) 
	{
		if (_currentTab == 1)
		{
			// The parent of the first entry is toggled, so every entry of a set is expected to sit
			// under that one parent; tab 1 shows metals and tab 2 shows non-metals.
			tr_nonMetalSet[0].parent.gameObject.SetActive(false);
			tr_metalSet[0].parent.gameObject.SetActive(true);
			CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
			yield return new WaitForSeconds(1f);
		}
		else if (_currentTab == 2)
		{
			tr_metalSet[0].parent.gameObject.SetActive(false);
			tr_nonMetalSet[0].parent.gameObject.SetActive(true);
			CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
			yield return new WaitForSeconds(1f);
		}
	}
	
	private void OnParameterChange(string _parameter)
	{
		if (_parameter == str_metalSelect)
		{
			ShowSet(true, parameters.toggleGroup[str_metalSelect].selected);
		}
		else if (_parameter == str_nonMetalSelect)
		{
			ShowSet(false, parameters.toggleGroup[str_nonMetalSelect].selected);
		}
		else if (_parameter == str_polishMetal)
		{
			// The toggle selection is captured at press time, because the coroutine reads
			// selectedMetal during its whole run.
			selectedMetal = parameters.toggleGroup[str_metalSelect].selected;
			PolishMetal();
			parameters.worldSpaceButton[str_polishMetal].Disable();
		}
		else if (_parameter == str_polishNonMetal)
		{
			selecteNonMetal = parameters.toggleGroup[str_nonMetalSelect].selected;
			PolishNonMetal();
			parameters.worldSpaceButton[str_polishNonMetal].Disable();
		}
		else if (_parameter == str_nextMetal)
		{
			ShowNextSubstance(true);
		}
		else if (_parameter == str_nextNonMetal)
		{
			ShowNextSubstance(false);
		}
	}
	
	private void ShowNextSubstance(bool _isMetal)
	{
		if (_isMetal)
		{
			// Wraps around: with four metals, index 3 goes to 0, otherwise it adds 1.
			if (currentSubstance < tr_metals.Length - 1)
			{
				currentSubstance++;
			}
			else
			{
				currentSubstance = 0;
			}
			
			parameters.toggleGroup[str_metalSelect].selected = currentSubstance;
		}
		else
		{
			if (currentSubstance < tr_nonMetals.Length - 1)
			{
				currentSubstance++;
			}
			else
			{
				currentSubstance = 0;
			}
			
			parameters.toggleGroup[str_nonMetalSelect].selected = currentSubstance;
		}
	}
	
	private void ShowSet(bool _isMetal, int _index)
	{
		// Hides every entry of the chosen set, then shows only _index; on the metal side the
		// polish fade is also cleared for that sample.
		currentSubstance = _index;
		
		if (_isMetal)
		{
			parameters.worldSpaceButton[str_nextMetal].Disable();
			
			for (int i = 0; i < tr_metalSet.Length; i++)
			{
				tr_metalSet[i].gameObject.SetActive(false);
			}
			
			tr_metalSet[_index].gameObject.SetActive(true);
			HidePolishedMaterial(_index);
			
			parameters.worldSpaceButton[str_polishMetal].Enable();
		}
		else
		{
			parameters.worldSpaceButton[str_nextNonMetal].Disable();
			
			for (int i = 0; i < tr_nonMetalSet.Length; i++)
			{
				tr_nonMetalSet[i].gameObject.SetActive(false);
			}
			
			tr_nonMetalSet[_index].gameObject.SetActive(true);
			
			parameters.worldSpaceButton[str_polishNonMetal].Enable();
		}
	}
	#endregion
	
	#region TASK_FUNCTIONALITIES
	private void PolishMetal()
	{
		// The selector stays locked until the coroutine re-enables it, so the selected index
		// cannot change mid-animation.
		parameters.toggleGroup[str_metalSelect].interactable = false;
		StartCoroutine(PolishMetalCoroutine());
	}
	
	private IEnumerator PolishMetalCoroutine()
	{
		// The sandpaper first hovers 0.4 above the sample over 0.6 s, then drops to a per-sample
		// height; the hover point is stored as _initialPosition so it returns the same way.
		Vector3 _targetPosition = tr_metals[selectedMetal].position;
		_targetPosition.y += 0.4f;
		MoveTowards(tr_sandPaper, _targetPosition, 0.6f, Ease.In);
		
		yield return new WaitForSeconds(0.6f);
		
		Vector3 _initialPosition = tr_sandPaper.position;
		
		_targetPosition = tr_metals[selectedMetal].position;
		_targetPosition.y += GetSandPaperOffset(selectedMetal, true);
		MoveTowards(tr_sandPaper, _targetPosition, 0.5f, Ease.In);
		
		yield return new WaitForSeconds(0.5f);
		
		tr_sandPaper.GetComponent<Animation>().Play("GARNOVO100301_SandPaperRubFlatSurface");
		
		// Over the same 5.25 s as the rub, materials[1] fades to alpha 1 and materials[0] to alpha
		// 0; only index 0 passes true as the last argument.
		if (selectedMetal == 0)
		{
			Utilities.ChangeMaterialAlpha(tr_metals[selectedMetal].GetChild(0).GetComponent<MeshRenderer>().materials[1], 1f, 5.25f, true);
			Utilities.ChangeMaterialAlpha(tr_metals[selectedMetal].GetChild(0).GetComponent<MeshRenderer>().materials[0], 0f, 5.25f, true);
		}
		else
		{
			Utilities.ChangeMaterialAlpha(tr_metals[selectedMetal].GetChild(0).GetComponent<MeshRenderer>().materials[1], 1f, 5.25f, false);
			Utilities.ChangeMaterialAlpha(tr_metals[selectedMetal].GetChild(0).GetComponent<MeshRenderer>().materials[0], 0f, 5.25f, false);
		}
		
		yield return new WaitForSeconds(5.25f);
		
		MoveTowards(tr_sandPaper, _initialPosition, 0.5f, Ease.In);
		yield return new WaitForSeconds(0.5f);
		
		MoveTowards(tr_sandPaper, vec3_initialSandPaperPos, 0.5f, Ease.In);
		// Tips are numbered from 1, so metal index 0 shows tip 1. In total 0.6 + 0.5 + 5.25 + 0.5
		// + 0.5 = 7.35 s pass before "next" is enabled.
		UIManager.ShowTip(selectedMetal + 1);
		
		yield return new WaitForSeconds(0.5f);
		
		parameters.worldSpaceButton[str_nextMetal].Enable();
		parameters.toggleGroup[str_metalSelect].interactable = true;
	}
	
	private void PolishNonMetal()
	{
		parameters.toggleGroup[str_nonMetalSelect].interactable = false;
		StartCoroutine(PolishNonMetalCoroutine(selecteNonMetal));
	}
	
	private IEnumerator PolishNonMetalCoroutine(int _index)
	{
		// The lift takes 0.5 s but the wait is 1 s, and the lift rises 0.4 above the sandpaper's
		// own position, not above the sample.
		StartCoroutine(LiftSandPaper(0.5f));
		yield return new WaitForSeconds(1f);
		
		Vector3 _initialPosition = tr_sandPaper.position;
		
		Vector3 _targetPosition = tr_nonMetals[_index].position;
		_targetPosition.y += GetSandPaperOffset(_index, false);
		MoveTowards(tr_sandPaper, _targetPosition, 0.5f, Ease.In);
		
		yield return new WaitForSeconds(0.5f);
		
		tr_sandPaper.GetComponent<Animation>().Play("GARNOVO100301_SandPaperRubFlatSurface");
		
		yield return new WaitForSeconds(5.25f);
		
		MoveTowards(tr_sandPaper, _initialPosition, 0.5f, Ease.In);
		yield return new WaitForSeconds(0.5f);
		
		MoveTowards(tr_sandPaper, vec3_initialSandPaperPos, 0.5f, Ease.In);
		// Tip numbers start from 1 here too; a wait of 1.6 s follows before the "next" button and
		// the selector are released.
		UIManager.ShowTip(_index + 1);
		
		yield return new WaitForSeconds(1.6f);
		
		parameters.worldSpaceButton[str_nextNonMetal].Enable();
		parameters.toggleGroup[str_nonMetalSelect].interactable = true;
	}
	#endregion
	
	#region ANIMATION_FUNCTIONS
	/// <summary>
	/// Gives the height added to a sample's position for the rubbing pose. Metals map indices 0–2
	/// to set values and any higher index to 0.1; non-metals map 0 and 1, and any higher index gets
	/// 0.03.
	/// </summary>
	private float GetSandPaperOffset(int _index, bool _isMetal)
	{
		if (_isMetal)
		{
			if( _index == 0)
				return 0.06f;
			else if( _index == 1)
				return 0.015f;
			else if( _index == 2)
				return 0.03f;
			else 
				return 0.1f;
		}
		else
		{
			if( _index == 0)
				return 0.12f;
			else if( _index == 1)
				return 0.1f;
			else
				return 0.03f;
		}
	}
	
	private IEnumerator LiftSandPaper(float _time)
	{
		Vector3 _targetPosition = tr_sandPaper.position;
		_targetPosition.y += 0.4f;
		MoveTowards(tr_sandPaper, _targetPosition, _time, Ease.In);
		yield return new WaitForSeconds(_time);
	}

	/// <summary>
	/// Moves up by liftAmount, across to the x and z of vec3_forwardPosition, then down again,
	/// spending a quarter, a half and a quarter of _time on the three steps.
	/// </summary>
	private IEnumerator BringForward(Transform _transform, float _time)
	{
		Vector3 _targetPos = _transform.position;
		_targetPos.y = _targetPos.y + liftAmount;
		MoveTowards(_transform, _targetPos, _time * 0.25f, Ease.In);
		yield return new WaitForSeconds(_time * 0.25f);

		_targetPos.x = vec3_forwardPosition.x;
		_targetPos.z = vec3_forwardPosition.z;
		MoveTowards(_transform, _targetPos, _time * 0.5f, Ease.In);
		yield return new WaitForSeconds(_time * 0.5f);

		_targetPos.y = _targetPos.y - liftAmount;
		MoveTowards(_transform, _targetPos, _time * 0.25f, Ease.In);
		yield return new WaitForSeconds(_time * 0.25f);
	}
	
	/// <summary>
	/// Same three-step lift, slide and drop as BringForward, but the slide ends at _position's x
	/// and z, and the final y is the y the object had when it started.
	/// </summary>
	private IEnumerator MoveBack(Transform _transform, Vector3 _position, float _time)
	{
		Vector3 _targetPos = _transform.position;
		_targetPos.y = _targetPos.y + liftAmount;
		MoveTowards(_transform, _targetPos, _time * 0.25f, Ease.In);
		yield return new WaitForSeconds(_time * 0.25f);
		
		_targetPos.x = _position.x;
		_targetPos.z = _position.z;
		MoveTowards(_transform, _targetPos, _time * 0.5f, Ease.In);
		yield return new WaitForSeconds(_time * 0.5f);
		
		_targetPos.y = _targetPos.y - liftAmount;
		MoveTowards(_transform, _targetPos, _time * 0.25f, Ease.In);
		yield return new WaitForSeconds(_time * 0.25f);
	}
	
	/// <summary>
	/// Returns at once: the lerp runs as its own coroutine, so callers must wait _time themselves
	/// before chaining the next move.
	/// </summary>
	private void MoveTowards(Transform _transform, Vector3 _targetPos, float _time, Ease _ease = Ease.Linear)
	{
		StartCoroutine(LerpPositionCoroutine(_transform, _targetPos, _time, _ease));
	}
	
	private IEnumerator LerpPositionCoroutine(Transform _transform, Vector3 _final, float _time, Ease _ease)
	{
		Vector3 _startPos = _transform.position;
		float _t = 0f;
		
		while (_t < 1f)
		{
			float _easeT;
			if (_ease == Ease.In)
			{
				// Ease.In starts slow: at _t = 0.5 this gives 1 − cos(π/4) ≈ 0.293, whereas
				// Ease.Out gives sin(π/4) ≈ 0.707.
				_easeT = 1f - Mathf.Cos(_t * Mathf.PI * 0.5f);
			}
			else if (_ease == Ease.Out)
			{
				_easeT = Mathf.Sin(_t * Mathf.PI * 0.5f);
			}
			else
			{
				_easeT = _t;
			}
			
			_transform.position = Vector3.Lerp(_startPos, _final, _easeT);
			// Progress grows by the frame time divided by the duration; a _time of 0 makes this
			// infinite, so the loop ends after one frame.
			_t += Time.deltaTime / _time;
			yield return null;
		}
		
		// _t usually overshoots 1, so the last frame inside the loop stops short of the target;
		// this line snaps the transform exactly onto _final.
		_transform.position = _final;
	}
	#endregion
	
	#region UNSUBSCRIBE_EVENTS
	private void OnDestroy()
	{
		UnsubscribeEvents();
	}
	
	private void UnsubscribeEvents()
	{
		// The events are reached through the type name, so they outlive this component; removing
		// the handlers stops them from being called on a destroyed object.
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
	}
	#endregion
}
