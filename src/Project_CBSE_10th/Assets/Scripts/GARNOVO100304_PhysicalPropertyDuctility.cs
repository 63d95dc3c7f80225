/*
 * Drives a two-tab ductility demo: tab 1 stretches a selected metal bar, and tab 2 plays a break
 * animation on a selected non-metal, with a ratchet animation pulling each time. Start builds the
 * UI, fixes the static rope ends and subscribes to UIManager events. OnParameterChange then routes
 * button and toggle names to the selection, stretch and next-substance handlers. Every handler
 * shares currentTab (1 or 2) and currentSubstanceIndex, and currentTab - 1 indexes the per-tab
 * name arrays. While updateRopePoints is true, Update keeps the two moving rope ends attached to
 * the active object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO100304_PhysicalPropertyDuctility : MonoBehaviour
{
	#region PUBLIC_VARIABLES


	#endregion

	#region PRIVATE_VARIABLES

	/// <summary>
	/// Metal objects in the same order as toggleMetals, so the toggle index is used directly as an
	/// array index. The parent of the first element is the group shown on tab 1.
	/// </summary>
	[SerializeField]
	Transform[] tr_metals;

	/// <summary>
	/// Non-metal objects in the same order as toggleNonMetals. The parent of the first element is
	/// the group shown on tab 2.
	/// </summary>
	[SerializeField]
	Transform[] tr_nonMetals;

	[SerializeField]
	Transform tr_rachetAndPawl;

	[SerializeField]
	LineRenderer lr_staticRope;

	[SerializeField]
	LineRenderer lr_MovingRope;
	
	[SerializeField]
	LineRenderer lr_MovingRope2;

	/// <summary>
	/// Children 0 and 1 are the two ends of the static rope. Children 2 and 3 are the fixed starts
	/// of the two moving ropes.
	/// </summary>
	[SerializeField]
	Transform tr_ropePoints;

	/// <summary>
	/// Gates the per-frame rope update. OnTabChange clears it, and ResetSetup sets it again once
	/// the new tab's objects are active.
	/// </summary>
	bool updateRopePoints;
	/// <summary>
	/// The paired arrays below are indexed by currentTab - 1: entry 0 belongs to tab 1 (metals) and
	/// entry 1 to tab 2 (non-metals).
	/// </summary>
	string[] tabNames = new string[]{"tab1Name", "tab2Name"};
	string[] toggleGroupNames = new string[]{"metals", "nonMetals"};
	List<string> toggleMetals = new List<string>( new string[]{"iron", "copper", "gold"});
	List<string> toggleNonMetals = new List<string>( new string[]{"coal", "sulphur"});

	string[] str_stretch = new string[]{"stretchMetal", "stretchNonMetal"};
	string[] str_nextSubstance = new string[]{"nextMetal", "nextNonMetal"};
	/// <summary>
	/// 1-based tab number as passed to OnTabChange, starting on tab 1.
	/// </summary>
	int currentTab = 1;
	int currentSubstanceIndex;
	ParameterData parameters;

	#endregion



	#region UNITY_CALLBACKS


	// Use this for initialization
	void Start ()
	{
		// CreateUI must come first because every handler reads parameters, which it fills.
		// Subscribing last means no event reaches a handler before that.
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(updateRopePoints)
		{
			SetRopeLinePoint();
		}
	}

	#endregion
	
	#region PRIVATE_METHODS

	void CreateUI()
	{
		for(int i = 0; i < 2; i++)
		{
			UIManager.AddTab(tabNames[i]);
			UIManager.AddToggleGroup(tabNames[i], toggleGroupNames[i], (i == 0) ? toggleMetals: toggleNonMetals);
			// Each tab's stretch and next buttons share one anchor and offset. The handlers keep
			// one of the pair disabled while the other is enabled.
			UIManager.AddWorldSpaceButton(tabNames[i], str_stretch[i], tr_rachetAndPawl.GetChild(0), new Vector3(-0.6f, -1.25f, 0), null);
			UIManager.AddWorldSpaceButton(tabNames[i], str_nextSubstance[i], tr_rachetAndPawl.GetChild(0), new Vector3(-0.6f, -1.25f, 0), null);
		}
		parameters = UIManager.GetParameterData();
		// Both next buttons start disabled. A next button is only enabled at the end of
		// StretchCoroutine.
		parameters.worldSpaceButton[str_nextSubstance[0]].Disable();
		parameters.worldSpaceButton[str_nextSubstance[1]].Disable();
	}



	void SetInitialParameters()
	{
		lr_staticRope.SetPosition(0, tr_ropePoints.GetChild(0).position);
		lr_staticRope.SetPosition(1, tr_ropePoints.GetChild(1).position);
		lr_MovingRope.SetPosition(0, tr_ropePoints.GetChild(2).position);
		lr_MovingRope2.SetPosition(0, tr_ropePoints.GetChild(3).position);
		updateRopePoints = true;
	}

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}


	/// <summary>
	/// Puts the current tab back to its pre-stretch state: first index, next off, stretch on,
	/// toggles usable, rope tracking on. It runs at the end of TabChangeCoroutine, after the new
	/// tab's first substance is selected.
	/// </summary>
	void ResetSetup()
	{
		currentSubstanceIndex = 0;
		parameters.worldSpaceButton[str_nextSubstance[currentTab - 1]].Disable();
		parameters.worldSpaceButton[str_stretch[currentTab - 1]].Enable();
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = true;
		updateRopePoints = true;
    }


	void OnTabChange(int _prevTab, int _currentTab)
	{
		// Tab 3 is ignored entirely, leaving currentTab, rope tracking and any running stretch
		// untouched.
		if(_currentTab == 3)
		{
			return;
		}
		// Stopping coroutines cancels an unfinished stretch or tab switch, so it cannot later
		// touch the buttons of the wrong tab. Rope tracking stays paused until ResetSetup.
		StopAllCoroutines();
		updateRopePoints = false;
        // Disables the next button of the tab being left, before currentTab is overwritten.
        parameters.worldSpaceButton[str_nextSubstance[currentTab - 1]].Disable();
		currentTab = _currentTab;
		StartCoroutine(TabChangeCoroutine(currentTab));
	}


	IEnumerator TabChangeCoroutine(int _currentTab)
	{
		switch(_currentTab)
		{
			case 1:
				CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
				// The half-second wait puts the group swap partway into the one-second camera
				// move.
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
	



	/// <summary>
	/// Dispatches on the name of the changed UI element. Both stretch buttons share one path, and
	/// StretchCoroutine reads currentTab to choose metal or non-metal behaviour.
	/// </summary>
	void OnParameterChange(string _parameter)
	{
		if(_parameter == str_stretch[0] || _parameter == str_stretch[1])
		{
			StartStretching();
		}
		else if(_parameter == toggleGroupNames[0])
		{
			SelectMetal(parameters.toggleGroup[toggleGroupNames[0]].selected);
		}
		else if(_parameter == toggleGroupNames[1])
		{
			SelectNonMetal(parameters.toggleGroup[toggleGroupNames[1]].selected);
		}
		else if(_parameter == str_nextSubstance[0])
		{
			ShowNextSubstance(true);
		}
		else if(_parameter == str_nextSubstance[1])
		{
			ShowNextSubstance(false);
		}
	}
	
	/// <summary>
	/// Advances currentSubstanceIndex with wrap-around and writes it to that tab's toggle group;
	/// for example, with three metals, index 2 becomes 0. It shows or hides no scene object itself.
	/// </summary>
	void ShowNextSubstance(bool _isMetal)
	{
		if(_isMetal)
		{
			if(currentSubstanceIndex < tr_metals.Length - 1)
			{
				currentSubstanceIndex = currentSubstanceIndex + 1;
			}
			else
			{
				currentSubstanceIndex = 0;
			}
			parameters.toggleGroup[toggleGroupNames[0]].selected = currentSubstanceIndex;
		}
		else
		{
			if(currentSubstanceIndex < tr_nonMetals.Length - 1)
			{
				currentSubstanceIndex = currentSubstanceIndex + 1;
			}
			else
			{
				currentSubstanceIndex = 0;
			}
			parameters.toggleGroup[toggleGroupNames[1]].selected = currentSubstanceIndex;
		}
	}

	/// <summary>
	/// Shows only the chosen metal and returns every metal to unit scale, undoing earlier
	/// stretches. It then resets the ratchet pose and restores the pre-stretch buttons. _index must
	/// lie within tr_metals.
	/// </summary>
	void SelectMetal(int _index)
	{
		for(int i = 0; i < tr_metals.Length; i++)
		{
			tr_metals[i].gameObject.SetActive(false);
		}
		tr_metals[_index].gameObject.SetActive(true);
		currentSubstanceIndex = _index;
		for(int i = 0; i < tr_metals.Length; i++)
		{
			tr_metals[i].localScale = new Vector3(1f, 1f, 1f);
		}
		tr_rachetAndPawl.GetComponent<Animation>().Play("GARNOVO100304_RachetReset");
		parameters.worldSpaceButton[str_nextSubstance[currentTab - 1]].Disable();
		parameters.worldSpaceButton[str_stretch[currentTab - 1]].Enable();
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = true;
	}

	void SelectNonMetal(int _index)
	{
		for(int i = 0; i < tr_nonMetals.Length; i++)
		{
			tr_nonMetals[i].gameObject.SetActive(false);
		}
		tr_nonMetals[_index].gameObject.SetActive(true);
		// Replaying the reset clip restores a non-metal broken in an earlier run.
		tr_nonMetals[_index].GetComponent<Animation>().Play("GARNOVO100304_CoalReset");
		currentSubstanceIndex = _index;
		tr_rachetAndPawl.GetComponent<Animation>().Play("GARNOVO100304_RachetReset");
		parameters.worldSpaceButton[str_nextSubstance[currentTab - 1]].Disable();
		parameters.worldSpaceButton[str_stretch[currentTab - 1]].Enable();
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = true;
	}

	/// <summary>
	/// Locks the toggle and stretch button while StretchCoroutine runs. The coroutine re-enables
	/// the toggle and the next button when it ends.
	/// </summary>
	void StartStretching()
	{
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = false;
		parameters.worldSpaceButton[str_stretch[currentTab - 1]].Disable();
		StartCoroutine(StretchCoroutine());
	}

	IEnumerator StretchCoroutine ()
	{
			// Every stretch restarts the ratchet clip from time 0 at normal speed.
			tr_rachetAndPawl.GetComponent<Animation>()["GARNOVO100304_RotateRachet"].time = 0;
			tr_rachetAndPawl.GetComponent<Animation>()["GARNOVO100304_RotateRachet"].speed = 1.0f;
			tr_rachetAndPawl.GetComponent<Animation>().Play("GARNOVO100304_RotateRachet");
			if(currentTab == 1)
			{
				// Scale lerps from (1,1,1) to the target as _t grows by deltaTime/7, taking about
				// seven seconds; at 60 fps that is about 0.0024 per frame. The last lerp uses a _t
				// below 1, so the assignment after the loop snaps to the exact target.
				Vector3 _targetScale = GetMetalsTargetScale();
				float _t = 0;
				while(_t < 1)
				{
					tr_metals[currentSubstanceIndex].localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), _targetScale , _t);
					_t = _t + Time.deltaTime / 7f;
					yield return null;
				}
				tr_metals[currentSubstanceIndex].localScale =  _targetScale;
				tr_rachetAndPawl.GetComponent<Animation>().Stop();
				// Plays the ratchet clip backwards at speed 1.5 from the 3-second mark for 0.2 s,
				// then switches to the reset clip.
				tr_rachetAndPawl.GetComponent<Animation>()["GARNOVO100304_RotateRachet"].time = 3f;
				tr_rachetAndPawl.GetComponent<Animation>()["GARNOVO100304_RotateRachet"].speed = -1.5f;
				tr_rachetAndPawl.GetComponent<Animation>().Play("GARNOVO100304_RotateRachet");
				yield return new WaitForSeconds(.2f);
				tr_rachetAndPawl.GetComponent<Animation>().Play("GARNOVO100304_RachetReset");
			}
			else
			{
				// Non-metals are not scaled. The break clip plays, and after 2 s the ratchet is
				// held at its 2-second mark for 0.05 s before resetting.
				tr_nonMetals[currentSubstanceIndex].GetComponent<Animation>().Play("GARNOVO100304_CoalBreak");
				yield return new WaitForSeconds(2f);
				tr_rachetAndPawl.GetComponent<Animation>().Stop();
				tr_rachetAndPawl.GetComponent<Animation>()["GARNOVO100304_RotateRachet"].time = 2.0f;
				tr_rachetAndPawl.GetComponent<Animation>().Play("GARNOVO100304_RotateRachet");
				yield return new WaitForSeconds(0.05f);
				tr_rachetAndPawl.GetComponent<Animation>().Play("GARNOVO100304_RachetReset");
				

			}
		// The tip number is the 1-based substance index on both tabs.
		UIManager.ShowTip(currentSubstanceIndex + 1);
		parameters.worldSpaceButton[str_nextSubstance[currentTab - 1]].Enable();
		parameters.toggleGroup[toggleGroupNames[currentTab - 1]].interactable = true;
    }


	/// <summary>
	/// Higher indices stretch longer and thinner: index 0 gives height 4, index 1 gives height 5,
	/// and any other index gives height 6 with width 0.3.
	/// </summary>
	Vector3 GetMetalsTargetScale()
	{
		if(currentSubstanceIndex == 0)
		{
			return new Vector3(.4f, 4f, .4f);
		}
		else if(currentSubstanceIndex == 1)
		{
			return new Vector3(.35f, 5f, .35f);
		}
		else
		{
			return new Vector3(.3f, 6f, .3f);
		}
	}

	/// <summary>
	/// Moves the far ends of the two moving ropes to the active object's child named Top and to its
	/// first child, so they follow the bar as it scales. The active object must have both children.
	/// </summary>
	void SetRopeLinePoint()
	{
		lr_MovingRope.SetPosition(1,  (currentTab == 1 ? tr_metals[currentSubstanceIndex].Find("Top").position : tr_nonMetals[currentSubstanceIndex].Find("Top").position));
		lr_MovingRope2.SetPosition(1, (currentTab == 1 ? tr_metals[currentSubstanceIndex].GetChild(0).position : tr_nonMetals[currentSubstanceIndex].GetChild(0).position));
    }

	#endregion

	#region EVENT_HANDLERS

	/// <summary>
	/// Removes the handlers from UIManager's static events so they are not invoked on a destroyed
	/// component.
	/// </summary>
	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	#endregion

	#region HELPER_METHODS

	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
    }

	#endregion

	#region PUBLIC_METHODS


	#endregion
}
