/*
 * Runs a two-tab malleability demonstration in which a hammer strikes a selected metal or
 * non-metal sample. Start builds the tabs, toggle groups and hammer-anchored buttons through
 * UIManager, stores the hammer's starting pose, and subscribes to tab and parameter events.
 * OnParameterChange routes those events by name to the select, hit or next handlers. A metal hit
 * runs four strikes that each flatten the sample through its localScale; a non-metal hit runs one
 * strike and plays a break clip. ResetToInitialState runs on every selection to restore scales,
 * replay the non-metal reset clip, snap the hammer back and unlock both tabs' controls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO100303_PhysicalPropertyMalleability : MonoBehaviour
{
	[SerializeField] private Transform[] tr_metals;

    [SerializeField] private Transform[] tr_nonMetals;

    [SerializeField] private Transform tr_hammer;

    [SerializeField] private ParticleSystem ps_resetParticle;

    private Vector3 vec3_initialHammerPos;

    private Vector3 vec3_initialHammerRotat;

    private int currentTab;

    private int currentSubstance;

    /// <summary>
    /// COAL and SULPHUR share the values 0 and 1 with IRON and COPPER; each set indexes its own
    /// array.
    /// </summary>
    private const int
        IRON = 0,
        COPPER = 1,
        ALUMINIUM = 2,
        GOLD = 3,
        COAL = 0,
        SULPHUR = 1;

	private string[] str_tabNames = { "tab1Name", "tab2Name" };

	private string str_metalToggleGroup = "toggleGroup1Name";

	private string str_nonMetalToggleGroup = "toggleGroup2Name";

    /// <summary>
    /// Names of the metals.
    /// </summary>
	private List<string> str_metalNames = new List<string>
	{
		"iron",
		"copper",
		"aluminium",
		"gold"
	};
		
    /// <summary>
    /// Names of the non-metals.
    /// </summary>
	private List<string> str_nonMetalNames = new List<string>
	{
		"coal",
		"sulphur"
	};

	/// <summary>
	/// Control names double as lookup keys in ParameterData and as the strings OnParameterChange
	/// compares against, so each must stay unique across both tabs.
	/// </summary>
	private string str_hitMetalButton = "hit";

	private string str_hittNonMetalButton = "hit1";

	/// <summary>
	/// Index 0 is the metal tab's Next button and index 1 the non-metal tab's.
	/// </summary>
	private string[] str_nextSubstance = { "next", "next2" };

    /// <summary>
    /// ICT UI paramenters
    /// </summary>
	private ParameterData parameters;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // CreateUI fills parameters before SubscribeEvents lets handlers run, and the hammer pose
        // is stored before any coroutine moves it.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Create UI on run-time
    /// </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_tabNames[0]);

        UIManager.AddToggleGroup(str_tabNames[0], str_metalToggleGroup, str_metalNames);

        UIManager.AddWorldSpaceButton(str_tabNames[0], str_hitMetalButton, tr_hammer, new Vector3(0, 0.35f, 0));

        UIManager.AddWorldSpaceButton(str_tabNames[0], str_nextSubstance[0], tr_hammer, new Vector3(0, 0.35f, 0));


        UIManager.AddTab(str_tabNames[1]);

        UIManager.AddToggleGroup(str_tabNames[1], str_nonMetalToggleGroup, str_nonMetalNames);

        UIManager.AddWorldSpaceButton(str_tabNames[1], str_hittNonMetalButton, tr_hammer, new Vector3(0, 0.35f, 0));

        UIManager.AddWorldSpaceButton(str_tabNames[1], str_nextSubstance[1], tr_hammer, new Vector3(0, 0.35f, 0));

        // Besides both Next buttons, the non-metal hit button starts disabled; SelectNonMetal
        // enables it when that tab opens.
        parameters = UIManager.GetParameterData();

        parameters.worldSpaceButton[str_hittNonMetalButton].Disable();

        parameters.worldSpaceButton[str_nextSubstance[0]].Disable();

        parameters.worldSpaceButton[str_nextSubstance[1]].Disable();
    }

	/// <summary>
	/// Set the initial parameters
	/// </summary>
	private void SetInitialParameters()
	{
		vec3_initialHammerPos = tr_hammer.position;
        
		vec3_initialHammerRotat = tr_hammer.eulerAngles;
	}

    /// <summary>
	/// Subscribes the events
	/// </summary>
	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;

        UIManager.OnTabChange += OnTabChange;
    }

	/// <summary>
	/// Trigger while changing tab
	/// </summary>
	/// <param name="_prevTab">previous tab.</param>
	/// <param name="_currentTab">current tab.</param>
	private void OnTabChange(int _prevTab, int _currentTab)
	{
        // Halting a running hammer sequence matters because a half-finished metal hit leaves
        // localScale changed. The Select call that follows restores scales through
        // ResetToInitialState.
        StopAllCoroutines ();

		currentTab = _currentTab;

		StartCoroutine (TabChangeCoroutine(currentTab));
	}

    private IEnumerator TabChangeCoroutine(int _currentTab)
    {
        // Tab 1 shows metals and tab 2 non-metals; any other value does nothing. After a 0.5 s
        // wait for the camera move to start, the sets are swapped and index 0 is selected.
        switch(_currentTab)
		{
			case 1:
				
                CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
                yield return new WaitForSeconds(0.5f);
                tr_nonMetals [COAL].parent.gameObject.SetActive (false);
                tr_metals [IRON].parent.gameObject.SetActive (true);
                parameters.toggleGroup[str_metalToggleGroup].selected = 0;
                SelectMetal(0);

				yield break;

			case 2:
				
                CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
                yield return new WaitForSeconds(0.5f);
                tr_metals [IRON].parent.gameObject.SetActive (false);
                tr_nonMetals [COAL].parent.gameObject.SetActive (true);
                parameters.toggleGroup[str_nonMetalToggleGroup].selected = 0;
                SelectNonMetal(0);

				break;
		}
    }

    /// <summary>
    /// Trigger while changing in the parameters
    /// </summary>
    /// <param name="_parameter">Parameter.</param>
    private void OnParameterChange(string _parameter)
	{
		// Routing is by exact string equality; names that match no control are ignored.
		if (_parameter == str_metalToggleGroup)
			SelectMetal(parameters.toggleGroup[_parameter].selected);
		else if (_parameter == str_nonMetalToggleGroup)
			SelectNonMetal(parameters.toggleGroup[_parameter].selected);
		else if (_parameter == str_hitMetalButton)
			HammerMetal();
		else if (_parameter == str_hittNonMetalButton)
			HammerNonMetal();
		else if (_parameter == str_nextSubstance[0])
			ShowNextSubstance(true);
		else if (_parameter == str_nextSubstance[1])
			ShowNextSubstance(false);
	}

	/// <summary>
	/// Shows the next metal or non-metal
	/// </summary>
	/// <param name="_isMetal">If set to <c>true</c> metal.</param>
	private void ShowNextSubstance(bool _isMetal)
	{
		// Advances currentSubstance with wrap-around: with two non-metals, 1 becomes 0. Only the
		// toggle group's selected index is written here; no Select method is called.
		if(_isMetal)
		{
			if (currentSubstance < tr_metals.Length-1)
				currentSubstance++;
			else currentSubstance = 0;

			parameters.toggleGroup[str_metalToggleGroup].selected = currentSubstance;
        }
		else
		{
			if (currentSubstance < tr_nonMetals.Length-1)
				currentSubstance++;
			else currentSubstance = 0;

			parameters.toggleGroup[str_nonMetalToggleGroup].selected = currentSubstance;
        }
	}

	/// <summary>
	/// Selects a metal to cut
	/// </summary>
	/// <param name="_index">Index.</param>
	private void SelectMetal(int _index)
	{
		parameters.worldSpaceButton [str_nextSubstance[0]].Disable();

		parameters.worldSpaceButton [str_hitMetalButton].Enable ();

		// currentSubstance is stored before the reset, which re-enables both hit buttons and
		// toggle groups and restores every sample's scale.
		currentSubstance = _index;

		ResetToInitialState ();

		// Every metal is hidden, then only the chosen one is shown; an out-of-range index throws.
		for(int i = 0;i < tr_metals.Length; i++)
			tr_metals [i].gameObject.SetActive (false);

		tr_metals [_index].gameObject.SetActive (true);
	}

	/// <summary>
	/// Selects a Non-Metal to cut
	/// </summary>
	/// <param name="_index">Index.</param>
	private void SelectNonMetal(int _index)
	{
		parameters.worldSpaceButton [str_nextSubstance[1]].Disable();

		parameters.worldSpaceButton [str_hittNonMetalButton].Enable ();

		currentSubstance = _index;

		ResetToInitialState ();

		for (int i = 0;i < tr_nonMetals.Length; i++)
			tr_nonMetals [i].gameObject.SetActive (false);

		tr_nonMetals [_index].gameObject.SetActive (true);
	}

	/// <summary>
	/// Hammers the metal.
	/// </summary>
	private void HammerMetal()
	{
        // The hit button and the toggle group stay locked until the coroutine ends, so strikes and
        // selection changes cannot overlap.
        parameters.worldSpaceButton[str_hitMetalButton].Disable();

		parameters.toggleGroup [str_metalToggleGroup].interactable = false;

        StartCoroutine(HammerMetalCoroutine(currentSubstance));
    }

    /// <summary>
    /// Hammers the metal coroutine.
    /// </summary>
    /// <returns>The metal coroutine.</returns>
    /// <param name="_index">Index.</param>
    private IEnumerator HammerMetalCoroutine(int _index)
    {
		// The hover point is x = 0, 0.4 above the sample and 0.3 in front of it on z. A sample at
		// (0.5, 1.0, 2.0) gives (0, 1.4, 1.7).
		Vector3 _hammerTargetPos = new Vector3 (0, tr_metals [_index].position.y + 0.4f, tr_metals [_index].position.z-0.3f);
		
		Utilities.MoveTowards (tr_hammer, _hammerTargetPos, 0.5f, Ease.In);
		Utilities.Rotate (tr_hammer, new Vector3(90, -90, 0), 0.5f);
		
		yield return new WaitForSeconds (0.5f);

		Vector3 _targetHitPos = GetMetalHitTargetPosition (_index);

		// Each of four strikes winds up for 0.4 s, drops in 0.05 s, scales the sample and fires
		// its Embers, then rises over 0.25 s inside a 0.3 s wait. That is 0.75 s per strike, 3.0 s
		// for the loop.
		for (int i = 0; i < 4; i++)
		{
			
			Utilities.Rotate (tr_hammer, new Vector3 (60, 0, 90), 0.4f);
			
			yield return new WaitForSeconds (0.4f);
			
			Utilities.MoveTowards (tr_hammer, _targetHitPos, 0.05f, Ease.In);
			Utilities.Rotate (tr_hammer, new Vector3 (90, 0, 90), 0.05f);
			
			yield return new WaitForSeconds (0.05f);

            // ScaleMetal runs once per strike, so its step is added four times per hit.
            ScaleMetal (_index);
			
			// Each metal needs a child named Embers with a ParticleSystem, or this line throws.
			tr_metals [_index].Find ("Embers").GetComponent<ParticleSystem>().Play();

			Utilities.MoveTowards (tr_hammer, _hammerTargetPos, 0.25f, Ease.Out);
			Utilities.Rotate (tr_hammer, new Vector3(80, 0, 90), 0.25f);
			
			yield return new WaitForSeconds (0.3f);
		}

		Utilities.MoveTowards (tr_hammer, vec3_initialHammerPos, 0.5f, Ease.In);
		Utilities.Rotate (tr_hammer, vec3_initialHammerRotat, 0.5f);
		
		// After the hammer returns, tip index + 1 is shown. The Next button and the toggle group
		// are unlocked, but the hit button stays disabled until the next selection resets it.
		yield return new WaitForSeconds (0.5f);

		// tip
		UIManager.ShowTip (_index + 1);

		// allow retry
		parameters.worldSpaceButton [str_nextSubstance[0]].Enable ();

		parameters.toggleGroup [str_metalToggleGroup].interactable = true;
	}

	/// <summary>
	/// Gets the metal hit target position.
	/// </summary>
	/// <returns>The metal hit target position.</returns>
	/// <param name="_index">Index.</param>
	private Vector3 GetMetalHitTargetPosition(int _index)
	{
		Vector3 pos = Vector3.zero;

        pos = tr_metals[_index].position;
        // The strike point is 0.35 in front on z, 0.05 beyond the hover offset, so the hammer
        // moves slightly forward as it drops. For iron at y = 1.0 it drops from 1.4 to 1.25.
        pos.z -= 0.35f;

        // Iron strikes 0.25 above the sample, copper 0.1, and aluminium or any other index 0.2.
        switch (_index)
        {
            case IRON:
            {
                pos.y += 0.25f;
                break;
            }

            case COPPER:
            {
                pos.y += 0.1f;
                break;
            }

            case ALUMINIUM:
            {
                pos.y += 0.2f;
                break;
            }

            default:
            {
                pos.y += 0.2f;
                break;
            }
        }

        return pos;
	}

	/// <summary>
	/// Scales the metal.
	/// </summary>
	/// <param name="_index">Index.</param>
	private void ScaleMetal(int _index)
	{
		Vector3 _scaleFactor = Vector3.zero;

        if (_index == IRON)
        {
			_scaleFactor = new Vector3 (0.05f, -0.05f, 0.05f);
		}
        else
        {
			_scaleFactor = new Vector3 (0.05f, -0.05f, 0.05f);
		}

		// The step grows with the index. Index 2 gives (0.05, -0.05, 0.05) × 1.4 = (0.07, -0.07,
		// 0.07), so four strikes widen x and z by 0.28 and thin y from 1 to 0.72. Gold (index 3)
		// uses 1.6, taking y from its 0.5 reset to 0.18.
		_scaleFactor = _scaleFactor * (1+(_index * 0.2f));

		tr_metals [_index].localScale += _scaleFactor;
	}
	
	/// <summary>
	/// Hammers the non metal.
	/// </summary>
	private void HammerNonMetal()
	{
        parameters.worldSpaceButton [str_hittNonMetalButton].Disable();

		parameters.toggleGroup [str_nonMetalToggleGroup].interactable = false;
		
		StartCoroutine(HammerNonMetalCoroutine(currentSubstance));
	}
	
	private IEnumerator HammerNonMetalCoroutine(int _index)
	{
		Vector3 _hammerTargetPos = new Vector3 (0, tr_metals [_index].position.y + 0.4f, tr_metals [_index].position.z-0.4f);
		
		Utilities.MoveTowards (tr_hammer, _hammerTargetPos, 0.5f, Ease.In);
		Utilities.Rotate (tr_hammer, new Vector3(90, -90, 0), 0.5f);
		
		yield return new WaitForSeconds (0.5f);

		// A single strike follows, with a shallower 50-degree wind-up than the metal loop's 60.
		Vector3 _targetHitPos = GetNonMetalHitTargetPosition (_index);

		Utilities.Rotate (tr_hammer, new Vector3 (50, 0, 90), 0.4f);
		
		yield return new WaitForSeconds (0.4f);

		// The strike point shares the hover point's z offset of 0.4, so the hammer drops straight
		// down by 0.15 (from 0.4 to 0.25 above).
		Utilities.MoveTowards (tr_hammer, _targetHitPos, 0.05f, Ease.In);
		Utilities.Rotate (tr_hammer, new Vector3 (90, 0, 90), 0.05f);

		yield return new WaitForSeconds (0.05f);

		// The non-metal plays its break clip instead of being scaled.
		PlayNonMetalBreakAnimation (_index);

		tr_metals [_index].Find ("Embers").GetComponent<ParticleSystem>().Play();

		Utilities.MoveTowards (tr_hammer, _hammerTargetPos, 0.25f, Ease.Out);
		Utilities.Rotate (tr_hammer, new Vector3(80, 0, 90), 0.25f);
		
		yield return new WaitForSeconds (0.3f);
		
		Utilities.MoveTowards (tr_hammer, vec3_initialHammerPos, 0.5f, Ease.In);
		Utilities.Rotate (tr_hammer, vec3_initialHammerRotat, 0.5f);
		
		// The hammer is tweened back to its stored pose before the tip and the Next button appear.
		// The hit button stays off until a new selection.
		yield return new WaitForSeconds (0.5f);

		// tip
		UIManager.ShowTip (_index + 1);

		// allow retry
		parameters.worldSpaceButton [str_nextSubstance[1]].Enable ();

		parameters.toggleGroup [str_nonMetalToggleGroup].interactable = true;
	}

	/// <summary>
	/// Gets the non metal hit target position.
	/// </summary>
	/// <returns>The non metal hit target position.</returns>
	/// <param name="_index">Index.</param>
	private Vector3 GetNonMetalHitTargetPosition(int _index)
	{
		Vector3 pos = Vector3.zero;

        pos = tr_metals[_index].position;
        pos.z -= 0.4f;

        switch (_index)
        {
            // Coal and sulphur both strike 0.25 above; any other index strikes 0.15 above.
            case COAL:
            {
                pos.y += 0.25f;
                break;
            }

            case SULPHUR:
            {
                pos.y += 0.25f;
                break;
            }

            default:
            {
                pos.y += 0.15f;
                break;
            }
        }

        return pos;
	}
	
	/// <summary>
	/// Plays the non metal break animation.
	/// </summary>
	/// <param name="_index">Index.</param>
	private void PlayNonMetalBreakAnimation(int _index)
	{
		// Coal and sulphur get their own break clips; any other index falls back to the third clip
		// name.
		string animationName = _index == COAL ? 
			"GARNOVO100303_CoalBreak" : 
			_index == SULPHUR ? 
				"GARNOVO100303_SulphurBreak" : 
				"GARNOVO100303_IodineBreak";
        
        tr_nonMetals[_index].GetComponent<Animation>().Play(animationName);
	}
	
	/// <summary>
	/// Resets to initial state.
	/// </summary>
	private void ResetToInitialState()
	{
		// Both tabs are reset together, so the Next buttons and the other tab's controls are also
		// affected.
		parameters.worldSpaceButton [str_nextSubstance[0]].Disable();
		parameters.worldSpaceButton [str_nextSubstance[1]].Disable();

		tr_nonMetals [COAL].GetComponent<Animation> ().Play ("GARNOVO100303_ResetNonMetal");

		tr_nonMetals [SULPHUR].GetComponent<Animation> ().Play ("GARNOVO100303_ResetNonMetal");

		// tr_metals must hold at least four entries: the first three return to unit scale and gold
		// to 0.5, undoing every ScaleMetal step.
		for (int i = 0; i < 3; i++)
			tr_metals [i].localScale = new Vector3 (1, 1, 1);

		tr_metals [GOLD].localScale = new Vector3 (0.5f, 0.5f, 0.5f);

		// The hammer snaps to the pose stored in SetInitialParameters instead of tweening there.
		tr_hammer.position = vec3_initialHammerPos;

		tr_hammer.eulerAngles = vec3_initialHammerRotat;
        
		parameters.worldSpaceButton[str_hitMetalButton].Enable();

		parameters.toggleGroup[str_metalToggleGroup].interactable = true;
		
		parameters.worldSpaceButton[str_hittNonMetalButton].Enable();
		
		parameters.toggleGroup[str_nonMetalToggleGroup].interactable = true;
	}

    /// <summary>
    /// Unsubscribes the events
    /// </summary>
    private void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;

		UIManager.OnTabChange -= OnTabChange;
	}

	/// <summary>
	/// Trigger while on destroy
	/// </summary>
	private void OnDestroy()
	{
		// Detaching from UIManager's events keeps the handlers from being invoked on this
		// destroyed component.
		UnsubscribeEvents();
	}
}
