/*
 * Runs a two-tab hardness demonstration in which a knife is moved onto a selected metal or
 * non-metal sample. Start builds the tabs, toggle groups and knife-anchored buttons through
 * UIManager, records the knife's starting pose, and subscribes to UIManager's tab and parameter
 * events. OnParameterChange matches the parameter names it receives against the strings used to
 * create the controls, then routes them to the selection, cut or next-substance handlers. A cut
 * handler locks its controls, runs a timed coroutine that tweens the knife and plays effects, then
 * shows a tip and unlocks them. Both tabs share currentSubstance and the stored knife pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;
using UnityEngine.UI;

public class GARNOVO100302_PhysicalPropertyHardness : MonoBehaviour
{
	[SerializeField]
	private Transform[] tr_metals;

	[SerializeField]
	private Transform[] tr_nonMetals;

	[SerializeField]
	private Transform tr_knife;

	private Vector3 vec3_initialKnifePos;

	private Vector3 vec3_initialKnifeRotate;

	private int currentTab;

	private int currentSubstance;

	/// <summary>
	/// COAL and SULPHUR reuse the values 0 and 1 that IRON and COPPER have; each set indexes its
	/// own array, tr_nonMetals or tr_metals.
	/// </summary>
	private const int IRON = 0, COPPER = 1, ALUMINIUM = 2, GOLD = 3, COAL = 0, SULPHUR = 1;

	/// <summary>
	/// These strings are both the labels given to UIManager and the keys later used to look up
	/// controls in ParameterData, so each name must stay identical in both roles.
	/// </summary>
	private string[] str_tabNames = { "tab1Name", "tab2Name"};
	
	private string str_metalToggleGroup = "toggleGroup1Name";

    private string str_nonMetalToggleGroup = "toggleGroup2Name";

    private List<string> str_metalNames = new List<string>() {"iron", "copper", "aluminium", "gold" };

    private List<string> str_nonMetalNames = new List<string>() {"coal", "sulphur" };

    /// <summary>
    /// The non-metal cut button's name has a trailing space, which is the only thing separating it
    /// from the metal one; OnParameterChange tells the two buttons apart by this string alone.
    /// </summary>
    private string str_cutMetalButton = "Cut", str_cutNonMetalButton = "Cut ";

    private string str_nextNonMetal = "Next Non-Metal", str_nextMetal = "Next Metal";

    private ParameterData parameters;

    private void Start() 
    {
        // CreateUI runs first so parameters is set before SubscribeEvents lets any handler use it.
        // SetInitialParameters captures the knife pose before any coroutine moves it.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Create UI on run-time
    /// </summary>
    private void CreateUI()
	{
		UIManager.AddTab (str_tabNames [0]);

		UIManager.AddToggleGroup(str_tabNames[0], str_metalToggleGroup, str_metalNames);

		// Every world-space button in both tabs is anchored to the knife at the same 0.35 offset
		// above it.
		UIManager.AddWorldSpaceButton (str_tabNames [0], str_cutMetalButton, tr_knife, new Vector3(0,0.35f,0));

        UIManager.AddWorldSpaceButton (str_tabNames [0], str_nextMetal, tr_knife, new Vector3(0,0.35f,0));


		UIManager.AddTab (str_tabNames [1]);

		UIManager.AddToggleGroup(str_tabNames[1], str_nonMetalToggleGroup, str_nonMetalNames);

		UIManager.AddWorldSpaceButton (str_tabNames [1], str_cutNonMetalButton, tr_knife, new Vector3(0,0.35f,0));

        UIManager.AddWorldSpaceButton(str_tabNames[1], str_nextNonMetal, tr_knife, new Vector3(0, 0.35f, 0));

        // parameters is fetched only after every control is added, so the name lookups below and
        // in the handlers can find them.
        parameters = UIManager.GetParameterData();

		// The Next buttons start disabled and are enabled only at the end of a cut coroutine.
		parameters.worldSpaceButton [str_nextMetal].Disable();
		parameters.worldSpaceButton [str_nextNonMetal].Disable ();
	}

	/// <summary>
	/// Set the initial parameters
	/// </summary>
	private void SetInitialParameters()
	{
		vec3_initialKnifePos = tr_knife.position;

		vec3_initialKnifeRotate = tr_knife.eulerAngles;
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
		// Stopping coroutines first halts any cut animation that is still running, so it cannot
		// later re-enable controls in the tab being left. The knife is reset by the SelectMetal or
		// SelectNonMetal call that follows.
		StopAllCoroutines ();

		currentTab = _currentTab;
				
		StartCoroutine (TabChangeCoroutine ());
	}

    private IEnumerator TabChangeCoroutine()
    {
        // Tab value 1 is the metal tab and 2 the non-metal tab; any other value does nothing. The
        // 0.5 s wait lets the camera move start before the sample set is swapped, and each tab
        // then restarts at index 0.
        switch(currentTab)
		{
		case 1:
			
			CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
			yield return new WaitForSeconds (0.5f);
			tr_nonMetals [COAL].parent.gameObject.SetActive (false);
			tr_metals [IRON].parent.gameObject.SetActive (true);
            parameters.toggleGroup[str_metalToggleGroup].selected = 0;
			SelectMetal (0);

			yield break;

		case 2:
			
			CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
			yield return new WaitForSeconds (0.5f);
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
		// Routing uses exact string equality with the control names from CreateUI; unmatched names
		// are ignored.
		if (_parameter == str_metalToggleGroup)
			SelectMetal(parameters.toggleGroup[_parameter].selected);
		else if (_parameter == str_nonMetalToggleGroup)
			SelectNonMetal(parameters.toggleGroup[_parameter].selected);
		else if (_parameter == str_cutMetalButton)
			CutMetal();
		else if (_parameter == str_cutNonMetalButton)
			CutNonMetal();
		else if (_parameter == str_nextMetal)
			ShowNextSubstance(true);
		else if (_parameter == str_nextNonMetal)
			ShowNextSubstance(false);
	}

	/// <summary>
	/// Shows the next metal or non-metal
	/// </summary>
	/// <param name="_isMetal">If set to <c>true</c> metal.</param>
	private void ShowNextSubstance(bool _isMetal)
	{
		// Advances currentSubstance with wrap-around: with four metals, 3 becomes 0. It only
		// writes the toggle group's selected index and does not call SelectMetal or SelectNonMetal
		// itself.
		if(_isMetal)
		{
			if (currentSubstance < tr_metals.Length-1)
				currentSubstance++;
			else currentSubstance = 0;

			parameters.toggleGroup[str_metalToggleGroup].selected = currentSubstance;
        }
        else
        {
            if (currentSubstance < tr_nonMetals.Length - 1)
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
		// currentSubstance is set before ResetToInitialState. The reset re-enables both cut
		// buttons and both toggle groups and snaps the knife back to its recorded pose.
		parameters.worldSpaceButton [str_nextMetal].Disable();

		parameters.worldSpaceButton [str_cutMetalButton].Enable();

		currentSubstance = _index;

		ResetToInitialState ();

		// All samples are hidden, then only the chosen one is shown; an index outside tr_metals
		// throws.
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
		parameters.worldSpaceButton [str_nextNonMetal].Disable();

		parameters.worldSpaceButton [str_cutNonMetalButton].Enable();

		currentSubstance = _index;

		ResetToInitialState ();

		for (int i = 0;i < tr_nonMetals.Length; i++)
			tr_nonMetals [i].gameObject.SetActive (false);

		tr_nonMetals [_index].gameObject.SetActive (true);
	}

	/// <summary>
	/// Metals the cut.
	/// </summary>
	private void CutMetal()
	{
        // The cut button and the toggle group stay locked until the coroutine ends, so a second
        // cut or a selection change cannot start mid-animation.
        parameters.worldSpaceButton [str_cutMetalButton].Disable();

		parameters.toggleGroup [str_metalToggleGroup].interactable = false;
        
        StartCoroutine (CutMetalCoroutine (currentSubstance));
	}
	
	private IEnumerator CutMetalCoroutine(int _index)
	{
		// The knife hovers 0.4 above the sample, at x and z of 0. For a sample at y = 1.0 it
		// hovers at y = 1.4.
		Vector3 _knifeTargetPos = new Vector3(0, tr_metals [_index].position.y + 0.4f, 0);

		Utilities.MoveTowards (tr_knife, _knifeTargetPos, 0.5f, Ease.In);
		Utilities.Rotate (tr_knife, Vector3.zero, 0.5f);

		yield return new WaitForSeconds (0.5f);

		// Tilting to -15 degrees on x winds the knife up before the fast 0.06 s strike.
		Utilities.Rotate (tr_knife, new Vector3(-15, 0, 0), 0.4f);

		yield return new WaitForSeconds (0.4f);

		// For iron at y = 1.0, the strike point is y = 1.15, at the sample's own x and z.
		Vector3 _targetHitPos = GetMetalHitTargetPosition (_index);
		
		Utilities.MoveTowards (tr_knife, _targetHitPos, 0.06f, Ease.In);
		Utilities.Rotate (tr_knife, new Vector3(0, 0, 0), 0.06f);

		yield return new WaitForSeconds (0.06f);

        // Each metal needs a child named EmberParitcle with a ParticleSystem, or this line throws.
        tr_metals [_index].Find ("EmberParitcle").GetComponent<ParticleSystem> ().Play ();
		
		Utilities.MoveTowards (tr_knife, _knifeTargetPos, 0.25f, Ease.Out);
		Utilities.Rotate (tr_knife, new Vector3(0, 0, 0), 0.25f);
		
		// This wait is 0.05 s longer than the 0.25 s rise tween, so the rise finishes before the
		// knife heads home.
		yield return new WaitForSeconds (0.3f);
		
		Utilities.MoveTowards (tr_knife, vec3_initialKnifePos, 0.5f, Ease.In);
		Utilities.Rotate (tr_knife, vec3_initialKnifeRotate, 0.5f);
		
		// After the 0.5 s return, tip number index + 1 is shown (iron 1, gold 4). Then the Next
		// button and the toggle group are unlocked.
		yield return new WaitForSeconds (0.5f);
		
		// tip
		UIManager.ShowTip (_index + 1);
		
		// allow retry
		parameters.worldSpaceButton [str_nextMetal].Enable ();
		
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

        // Iron and any index without its own case strike 0.15 above the sample; copper and
        // aluminium strike 0.1 above it.
        switch (_index)
        {
            case IRON:
            {
                pos.y += 0.15f;
                break;
            }

            case COPPER:
            {
                pos.y += 0.1f;
                break;
            }

            case ALUMINIUM:
            {
                pos.y += 0.1f;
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
	/// Cuts the non metal.
	/// </summary>
	private void CutNonMetal()
	{
        parameters.worldSpaceButton [str_cutNonMetalButton].Disable();

		parameters.toggleGroup [str_nonMetalToggleGroup].interactable = false;

		StartCoroutine(CutNonMetalCoroutine(currentSubstance));
	}
	
	private IEnumerator CutNonMetalCoroutine(int _index)
	{
		// Unlike the metal cut, the knife goes to a fixed point at y = 0.4 that does not depend on
		// the sample's height.
		Vector3 _targetPos = new Vector3(0, 0.4f, 0);

		Utilities.MoveTowards (tr_knife, _targetPos, 0.5f, Ease.In);
		Utilities.Rotate (tr_knife, Vector3.zero, 0.5f);
		
		yield return new WaitForSeconds (0.5f);
		
		// The knife clip and the sample clip start together, and the 1.5 s wait covers both before
		// the knife is tweened home.
		PlayKnifeAnimation (_index);

		PlayNonMetalAnimation (_index);
		
		yield return new WaitForSeconds (1.5f);
		
		Utilities.MoveTowards (tr_knife, vec3_initialKnifePos, 0.5f, Ease.In);
		Utilities.Rotate (tr_knife, vec3_initialKnifeRotate, 0.5f);

		yield return new WaitForSeconds (0.5f);

		// tip
		UIManager.ShowTip (_index + 1);

		// allow retry
		parameters.worldSpaceButton [str_nextNonMetal].Enable ();

		parameters.toggleGroup [str_nonMetalToggleGroup].interactable = true;
	}

	private void PlayKnifeAnimation(int _index)
	{
		// Index COAL selects the coal clip; every other index selects the sulphur clip.
		string animationName = _index == COAL ? "GARNOVO100302_KnifeCutAndSeperateCoal" : "GARNOVO100302_KnifeCutAndSeperateSulphur";
		tr_knife.GetComponent <Animation>().Play (animationName);
	}

	private void PlayNonMetalAnimation(int _index)
	{
		// The same clip name is played on whichever non-metal is given.
		string animationName = "GARNOVO100302_SulphurInTwo";
         
        tr_nonMetals[_index].GetComponent<Animation>().Play(animationName);
	}
	
	private void ResetToInitialState()
	{
		// Resets both tabs at once. The non-metals play their reset clip, any knife clip stops,
		// and the knife snaps to the pose from SetInitialParameters. Both cut buttons and both
		// toggle groups are then unlocked.
		parameters.worldSpaceButton [str_nextNonMetal].Disable ();

		tr_nonMetals [COAL].GetComponent<Animation> ().Play ("GARNOVO100302_ResetNonMetals");

		tr_nonMetals [SULPHUR].GetComponent<Animation> ().Play ("GARNOVO100302_ResetNonMetals");

		tr_knife.GetComponent<Animation> ().Stop ();

		tr_knife.position = vec3_initialKnifePos;

		tr_knife.eulerAngles = vec3_initialKnifeRotate;

		parameters.worldSpaceButton [str_cutMetalButton].Enable ();
		parameters.toggleGroup [str_metalToggleGroup].interactable = true;

		parameters.worldSpaceButton [str_cutNonMetalButton].Enable ();
		parameters.toggleGroup [str_nonMetalToggleGroup].interactable = true;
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
		// Removing the handlers from UIManager's events keeps them from being invoked on this
		// destroyed component.
		UnsubscribeEvents();
	}
}
