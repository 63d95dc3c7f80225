/*
 * Runs a two-tab sonority demonstration in which a rod strikes the chosen metal or non-metal and a
 * sound plays. Start builds one tab per group, each with a substance toggle group and hit and next
 * buttons above the rod. It then caches the rod's start position and the audio sources and
 * subscribes to the UI events. Hit runs a timed strike that locks the UI and ends by showing a tip
 * and unlocking next. Tab changes stop every coroutine, swap the visible group and reset the rod.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Ease = PelmeLix.Ease;
using EventManager = PelmeLix.EventManager;
using UIManager = PelmeLix.UIManager;
using Utilities = PelmeLix.Utilities;

public class GARNOVO100307_PhysicalPropertySonority : MonoBehaviour
{
	[SerializeField] Transform[] tr_metals;
	[SerializeField] Transform[] tr_nonMetals;
	[SerializeField] Transform tr_rod;

	/// <summary>
	/// Filled from the Setup child's AudioSource components in their component order. PlayAudio
	/// uses the substance index for metals and slot 3 for every non-metal.
	/// </summary>
	AudioSource[] audioSources;
	Vector3 vec_initialRodPos;
	string[] tabNames, toggleGroupNames;
	List<string> toggleMetals, toggleNonMetals;
	string[] str_hit, str_nextSubstance;
	/// <summary>
	/// currentTab is 1-based (1 is metals, 2 is non-metals), so every per-tab array is read at
	/// currentTab - 1. currentSubstanceIndex is 0-based, shared by both tabs and set back to 0 on
	/// each tab change.
	/// </summary>
	int currentTab, currentSubstanceIndex;
	PelmeLix.ParameterData parameters;

	public GARNOVO100307_PhysicalPropertySonority()
	{
		tabNames = new string[2] { "tab1Name", "tab2Name" };
		toggleGroupNames = new string[2] { "metals", "nonMetals" };
		toggleMetals = new List<string>() { "iron", "copper", "aluminium" };
		toggleNonMetals = new List<string>() { "coal", "sulphur" };
		str_hit = new string[2] { "hitMetal", "hitNonMetal" };
		str_nextSubstance = new string[2] { "nextMetal", "nextNonMetal" };
		currentTab = 1;
	}

	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void CreateUI()
	{
		// Index i ties tab i to its toggle group, its hit and next names, and metals for 0 or
		// non-metals for 1. Both buttons share one anchor, 0.3 units above the rod.
		for (int i = 0; i < 2; i++)
		{
			UIManager.AddTab(tabNames[i]);
			UIManager.AddToggleGroup(tabNames[i], toggleGroupNames[i], i == 0 ? toggleMetals : toggleNonMetals);

			UIManager.AddWorldSpaceButton(tabNames[i], str_hit[i], tr_rod, new Vector3(0f, 0.3f, 0f));
			UIManager.AddWorldSpaceButton(tabNames[i], str_nextSubstance[i], tr_rod, new Vector3(0f, 0.3f, 0f));
		}

		parameters = UIManager.GetParameterData();

		// Next is enabled only at the end of StrikeSubstanceCoroutine, so a substance must be
		// struck before next can be used.
		parameters.worldSpaceButton[str_nextSubstance[0]].Disable();
		parameters.worldSpaceButton[str_nextSubstance[1]].Disable();
	}

	void SetInitialParameters()
	{
		vec_initialRodPos = tr_rod.position;
		audioSources = transform.Find("Setup").GetComponents<AudioSource>();
	}

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}

	/// <summary>
	/// Stops the rod's animation and puts it back upright at its cached position. It then unlocks
	/// the current tab's hit button and toggle group, which a strike cut short by StopAllCoroutines
	/// would have left locked.
	/// </summary>
	void ResetSetup()
	{
		currentSubstanceIndex = 0;

		tr_rod.GetComponent<Animation>().Stop();
		tr_rod.eulerAngles = new Vector3(-90f, 0f, 0f);
		tr_rod.position = vec_initialRodPos;

		parameters.worldSpaceButton[str_hit[currentTab - 1]].Enable();
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = true;
	}

	void OnTabChange(int _prevTab, int _currentTab)
	{
		if (currentTab == _currentTab)
			return;

		// Cancels any strike or earlier tab switch, so none of their remaining steps run after the
		// switch.
		StopAllCoroutines();
		currentTab = _currentTab;
		StartCoroutine(TabChangeCoroutine(currentTab));
	}

	IEnumerator TabChangeCoroutine(int _currentTab)
	{
		switch (_currentTab)
		{
			case 1:
				CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
				// Waits half of the one-second camera move before swapping groups. It then selects
				// the group's first substance, and ResetSetup follows.
				yield return new WaitForSeconds(0.5f);
				tr_nonMetals[0].parent.gameObject.SetActive(false);
				tr_metals[0].parent.gameObject.SetActive(true);
				parameters.toggleGroup[toggleGroupNames[0]].selected = 0;
				SelectMetal(0);
				break;

			case 2:
				CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
				yield return new WaitForSeconds(0.5f);
				tr_metals[0].parent.gameObject.SetActive(false);
				tr_nonMetals[0].parent.gameObject.SetActive(true);
				parameters.toggleGroup[toggleGroupNames[1]].selected = 0;
				SelectNonMetal(0);
				break;
		}

		ResetSetup();
	}

	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_hit[0] || _parameter == str_hit[1])
			StrikeSubstance();
		else if (_parameter == toggleGroupNames[0])
			SelectMetal(parameters.toggleGroup[toggleGroupNames[0]].selected);
		else if (_parameter == toggleGroupNames[1])
			SelectNonMetal(parameters.toggleGroup[toggleGroupNames[1]].selected);
		else if (_parameter == str_nextSubstance[0])
			ShowNextSubstance(true);
		else if (_parameter == str_nextSubstance[1])
			ShowNextSubstance(false);
	}

	/// <summary>
	/// Wraps around: with three metals, index 2 goes back to 0. It only sets the toggle group's
	/// selection and does not call SelectMetal itself.
	/// </summary>
	void ShowNextSubstance(bool _isMetal)
	{
		if (_isMetal)
		{
			if (currentSubstanceIndex < tr_metals.Length - 1)
				currentSubstanceIndex++;
			else
				currentSubstanceIndex = 0;

			parameters.toggleGroup[toggleGroupNames[0]].selected = currentSubstanceIndex;
		}
		else
		{
			if (currentSubstanceIndex < tr_nonMetals.Length - 1)
				currentSubstanceIndex++;
			else
				currentSubstanceIndex = 0;

			parameters.toggleGroup[toggleGroupNames[1]].selected = currentSubstanceIndex;
		}
	}

	void SelectMetal(int _index)
	{
		parameters.worldSpaceButton[str_nextSubstance[0]].Disable();
		parameters.worldSpaceButton[str_hit[0]].Enable();

		for (int i = 0; i < tr_metals.Length; i++)
			tr_metals[i].gameObject.SetActive(false);

		tr_metals[_index].gameObject.SetActive(true);

		currentSubstanceIndex = _index;
	}

	void SelectNonMetal(int _index)
	{
		parameters.worldSpaceButton[str_nextSubstance[1]].Disable();
		parameters.worldSpaceButton[str_hit[1]].Enable();

		for (int i = 0; i < tr_nonMetals.Length; i++)
			tr_nonMetals[i].gameObject.SetActive(false);

		tr_nonMetals[_index].gameObject.SetActive(true);

		currentSubstanceIndex = _index;
	}

	void StrikeSubstance()
	{
		// Locking the toggle group and the hit button keeps currentSubstanceIndex fixed while the
		// coroutine runs.
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = false;
		parameters.worldSpaceButton[str_hit[currentTab - 1]].Disable();
		StartCoroutine(StrikeSubstanceCoroutine());
	}

	IEnumerator StrikeSubstanceCoroutine()
	{
		// Sequence: lift for 0.35 s and approach for 0.5 s, then the rod animation plays. After
		// 0.25 s the target animation and sound play, and after another 0.25 s the rod returns
		// over 0.5 s, about 1.85 s in all. Each wait matches the length of its move.
		Transform _target = currentTab == 1 ? tr_metals[currentSubstanceIndex] : tr_nonMetals[currentSubstanceIndex];
		Vector3 _liftPos = vec_initialRodPos + new Vector3(0f, 0.2f, 0f);

		Utilities.MoveTowards(tr_rod, _liftPos, .35f, Ease.In);
		yield return new WaitForSeconds(.35f);

		Vector3 _rodTargetPos = GetTargetOffset() + _target.position;
		Utilities.MoveTowards(tr_rod, _rodTargetPos, .5f, Ease.In);
		yield return new WaitForSeconds(.5f);

		tr_rod.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(.25f);
		_target.GetComponent<Animation>().Play();
		PlayAudio();
		yield return new WaitForSeconds(.25f);

		Utilities.MoveTowards(tr_rod, vec_initialRodPos, 0.5f, Ease.In);
		yield return new WaitForSeconds(.5f);

		// Tip numbers are 1-based, so the third substance shows tip 3.
		UIManager.ShowTip(currentSubstanceIndex + 1);
		parameters.worldSpaceButton[str_nextSubstance[currentTab - 1]].Enable();
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = true;
	}

	/// <summary>
	/// Returns the offset from the target where the rod stops. For example, tab 2 with index 2
	/// gives (0.075, 0.065, -0.25).
	/// </summary>
	Vector3 GetTargetOffset()
	{
		if (currentSubstanceIndex == 0)
		{
			return currentTab == 1 ?
					new Vector3(0.1f, 0.065f, -0.35f) :
					new Vector3(0.075f, 0.065f, -0.3f);
		}
		else if (currentSubstanceIndex == 1)
		{
			return currentTab == 1 ?
					new Vector3(0.1f, 0.065f, -0.35f) :
					new Vector3(0.075f, 0.065f, -0.3f);
		}

		return currentTab == 1 ?
				new Vector3(0.1f, 0.075f, -0.35f) :
				new Vector3(0.075f, 0.065f, -0.25f);
	}

	void PlayAudio()
	{
		if (currentTab == 1)
			audioSources[currentSubstanceIndex].Play();
		else
			audioSources[3].Play();
	}

	/// <summary>
	/// Detaches the handlers from UIManager's static events, so a destroyed instance is not called
	/// later.
	/// </summary>
	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
	}
}
