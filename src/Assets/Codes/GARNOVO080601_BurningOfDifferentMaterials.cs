/*
 * Drives a two-tab burning demo: each tab lists material models, a burn button plays the matching
 * clip on the shared setup's Animation component, and reset returns the setup to that clip's
 * start. Tab data lives in tabElements, whose model names become toggle keys, and button keys come
 * from parallel two-entry arrays indexed by currentTab. UIManager events arrive in
 * OnParameterChange and OnTabChange, which both pass through OnToggleChangeReset to restore the
 * buttons. Delayed Invoke calls show a tip 3 s after a burn and enable next after 10 s; reset,
 * toggle and tab changes cancel them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO080601_BurningOfDifferentMaterials : MonoBehaviour {

	/// <summary>
	/// Per-tab settings; tabs is an array of this struct, so the code writes through tabs[i] to
	/// change a tab's fields in place.
	/// </summary>
	[System.Serializable]
	struct tabElements
	{
		public string tabName;
		public GameObject[] Models;
		[HideInInspector] public List<string> togglesKey;
		public string toggleGroupNames;//it is public only for empty toggle group

		//case if inital model does not need to show camera to some pffset location
		public void LoadSelectedModel(int _index, bool _isActive, Transform _cameraLocation = null)
		{
			// Hides every model first so at most one is visible; with _isActive false the call
			// just hides them all.
			for (int i = Models.Length ,j = 0; j < i; j++)
			{
				Models[j].SetActive(false);
			}
			// The move takes 0.001 s; no caller here passes a location, so the camera stays where
			// it is.
			if(_cameraLocation != null)
				CameraManager.ChangeCameraLocation(_cameraLocation, 0.001f, true, true);
			Models[_index].SetActive(_isActive);
		}
	}

	ParameterData parameter;

	public GameObject[] EnvironmentObjects;
	public GameObject tr_Setup;

	[SerializeField] tabElements[] tabs;
	/// <summary>
	/// Zero-based index into tabs and the button key arrays; OnTabChange sets it to UIManager's tab
	/// number minus one.
	/// </summary>
	int currentTab = 0;

	#region STRINGVARIABLES
	/// <summary>
	/// One key per tab in each array, so the str_Burn[i] lookups in CreateUI cap the number of tabs
	/// at two.
	/// </summary>
	string[] str_Burn = new string[] {"burn1", "burn2"};
	string[] str_reset = new string[] {"reset1", "reset2"};
	string[] str_next = new string[] {"next1", "next2"};
	#endregion

	#region BUILTINMETHODS

	void Start ()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void OnDestroy ()
	{
		UnsubscribeEvents();
	}

	#endregion

	#region CUSTOMMETHODS

	void CreateUI()
	{
		int n_numberOfTabs = tabs.Length;

		for (int i = 0; i < n_numberOfTabs; i++)
		{
			// Builds each tab's toggle keys from its model names (a model named Coal gives the key
			// coal), keeping toggle order equal to model order so the selected index maps straight
			// into Models.
			for (int a = tabs[i].Models.Length, j = 0; j < a; j++)
			{
				string str_modelName = tabs[i].Models[j].name;
				tabs[i].togglesKey.Add(FirstCharacterToLower(str_modelName));
			}

		}

		for (int i = 0; i < n_numberOfTabs; i++)
		{
			print(tabs[i].tabName);
			UIManager.AddTab(tabs[i].tabName);
			// Gives a tab a unique group name such as emptySpace1, because every selection lookup
			// keys on this name.
			if(tabs[i].toggleGroupNames == string.Empty)
				tabs[i].toggleGroupNames = "emptySpace" + i;
			UIManager.AddToggleGroup(tabs[i].tabName , tabs[i].toggleGroupNames , tabs[i].togglesKey);
			// Burn and reset share a position and are switched in opposite pairs, so at most one
			// of them is enabled; next sits to their right.
			UIManager.AddWorldSpaceButton(tabs[i].tabName, str_Burn[i], new Vector3(50f, 60f, 0f));
			UIManager.AddWorldSpaceButton(tabs[i].tabName, str_reset[i], new Vector3(50f, 60f, 0f));
			UIManager.AddWorldSpaceButton(tabs[i].tabName, str_next[i], new Vector3(250f, 60f, 0f));
		}
		parameter = UIManager.GetParameterData();
	}

	string FirstCharacterToLower(string str)
	{
    // Null, empty or already-lowercase names come back unchanged; otherwise only the first
    // character is lowered, using the invariant culture.
    if (string.IsNullOrEmpty(str) || char.IsLower(str, 0))
        return str;		
    return char.ToLowerInvariant(str[0]) + str.Substring(1);
	}

	void SetInitialParameters()
	{
		EnableSetup();

		parameter.worldSpaceButton[str_reset[0]].Disable();
		parameter.worldSpaceButton[str_reset[1]].Disable();

		parameter.worldSpaceButton[str_next[0]].Disable();
		parameter.worldSpaceButton[str_next[1]].Disable();
	}
	void EnableSetup()
	{
		int environmentNumberOfModel = EnvironmentObjects.Length;

		// Index 0 is the spoon object, hidden at start; EnableSpoon and DisableSpoon swap it with
		// index 2.
		EnvironmentObjects[0].SetActive(false);
		for (int i = 1; i < environmentNumberOfModel; i++)
		{
			EnvironmentObjects[i].SetActive(true);
		}

		InitiateToggleObjects();
	}
	void InitiateToggleObjects()
    {
		int numberOfTabs = tabs.Length;

		// Only the first tab starts with its first model shown; the others start with every model
		// hidden.
		tabs[0].LoadSelectedModel(0,true);
		for (int i = 1; i < numberOfTabs; i++)
		{	
			tabs[i].LoadSelectedModel(0, false);
		}
    }

	void SubscribeEvents ()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents ()
    {
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
    }

	#endregion

	#region EVENTHANDLERS

	void OnParameterChange (string _parameter)
	{
		// Read before branching, so each branch below acts on the current tab's selection.
		int currentTabToggleIndex = parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected;

		if (_parameter == tabs[currentTab].toggleGroupNames)
		{
			OnToggleChangeReset(currentTabToggleIndex);
			tabs[currentTab].LoadSelectedModel(currentTabToggleIndex, true);
			// The spoon follows index 3 of the current tab here; OnTabChange uses the same rule
			// with the first tab's selection.
			if(currentTabToggleIndex == 3) //spoonIndex
				EnableSpoon();
			else
				DisableSpoon();
		}
		else if (_parameter == str_Burn[currentTab])
		{
			OnClickBurnButtonPlayAnimations(currentTabToggleIndex);
			// Next becomes available 10 s after a burn unless a reset, toggle change or tab change
			// cancels it first.
			Invoke("EnableGoToNextButton", 10);
		}
		else if(_parameter == str_reset[currentTab])
		{
			OnClickResetButtonPlayAnimations(currentTabToggleIndex);
			parameter.worldSpaceButton[str_reset[currentTab]].Disable();
			parameter.worldSpaceButton[str_Burn[currentTab]].Enable();
		}
		else if(_parameter == str_next[currentTab])
		{
			OnClickNextButton();
		}
	}

	void EnableSpoon()
	{
		EnvironmentObjects[2].SetActive(false);
		EnvironmentObjects[0].SetActive(true);
	}
	void DisableSpoon()
	{
		EnvironmentObjects[2].SetActive(true);
		EnvironmentObjects[0].SetActive(false);
	}
	void OnToggleChangeReset(int _selectedToggle)
	{
		CancelInvoke("EnableGoToNextButton");
		OnClickResetButtonPlayAnimations(_selectedToggle);
		
		parameter.worldSpaceButton[str_Burn[currentTab]].Enable();
		parameter.worldSpaceButton[str_reset[currentTab]].Disable();
		parameter.worldSpaceButton[str_next[currentTab]].Disable();
	}
	void OnClickBurnButtonPlayAnimations(int _selectedToggle)
	{
		print("current tab : "+currentTab);
		print("selected toggle"+ _selectedToggle);
		if(currentTab == 0 && _selectedToggle == 0)
		{
			OnBurnPlayAnimation("GARNOVO100404_MatchStick");
		}
		else if(currentTab == 1 && _selectedToggle == 0)
		{
			OnBurnPlayAnimation("GARNOVO100404_Nail");
		}
		// Index 0 is handled above and has no case here; indexes 1 and 2 pick a clip per tab, and
		// 3 plays the kerosine clip on either tab. For example, currentTab 1 with index 2 plays
		// GARNOVO100404_Glass.
		switch (_selectedToggle)
		{
			case 1:
				if(currentTab == 0)
					OnBurnPlayAnimation("GARNOVO100404_Coal");
				else
					OnBurnPlayAnimation("GARNOVO100404_Stone");
				break;
			case 2:
				if(currentTab == 0)
					OnBurnPlayAnimation("GARNOVO100404_Straw");
				else
					OnBurnPlayAnimation("GARNOVO100404_Glass");
				break;
			case 3:
				OnBurnPlayAnimation("GARNOVO100404_Kerosine");
				break;
		}
	}
	void OnClickResetButtonPlayAnimations(int _selectedToggle)
	{
		// Drops the pending tip and next-button timer so a reset also undoes the burn's timed
		// follow-ups.
		CancelInvoke("ShowTip");
		CancelInvoke("EnableGoToNextButton");
		if(currentTab == 0 && _selectedToggle == 0)
		{
			StartCoroutine(reset("GARNOVO100404_MatchStick"));
		}
		else if (currentTab == 1 && _selectedToggle == 0)
		{
			StartCoroutine(reset("GARNOVO100404_Nail"));
		}
		// Uses the same index-to-clip mapping as the burn method; the two must change together, or
		// a reset would rewind a different clip than the one played.
		switch (_selectedToggle)
		{
			case 1:
				if(currentTab == 0)
					StartCoroutine(reset("GARNOVO100404_Coal"));
				else
					StartCoroutine(reset("GARNOVO100404_Stone"));
				break;
			case 2:
				if(currentTab == 0)
					StartCoroutine(reset("GARNOVO100404_Straw"));
				else
					StartCoroutine(reset("GARNOVO100404_Glass"));
				break;
			case 3:
				StartCoroutine(reset("GARNOVO100404_Kerosine"));
				break;
		}
	}
	void OnClickNextButton()
	{
		parameter.worldSpaceButton[str_next[currentTab]].Disable();
		parameter.worldSpaceButton[str_Burn[currentTab]].Enable();
		// Steps to the next material, wrapping after index 3 on the first tab and after 2 on the
		// second; for example, on the second tab 2 becomes 3 and is then set back to 0.
		parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected++;
		if(currentTab == 0 && parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected > 3)
		{
			parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected = 0;
		}
		else if (currentTab == 1 && parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected > 2)
		{
			parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected = 0;
		}
		// Re-enters the toggle branch as if the user had picked the new material, which resets the
		// buttons, loads the model and updates the spoon.
		OnParameterChange(tabs[currentTab].toggleGroupNames);
	}
	void OnBurnPlayAnimation(string _animationFile)
	{
		parameter.worldSpaceButton[str_Burn[currentTab]].Disable();
		parameter.worldSpaceButton[str_reset[currentTab]].Enable();

		tr_Setup.GetComponent<Animation>().Play(_animationFile);

		// The tip appears 3 s after the burn starts; reset and tab changes cancel it.
		Invoke("ShowTip", 3);
	}

	void ShowTip()
	{
		UIManager.ShowTip(1);
	}

	/// <summary>
	/// Plays the clip, waits a frame, sets it to 0.01 s, waits another frame and stops it, bringing
	/// the setup back to the clip's start instead of where a burn left it.
	/// </summary>
	IEnumerator reset(string _animationFile)
	{
		tr_Setup.GetComponent<Animation>().Play(_animationFile);
		yield return null;
		tr_Setup.GetComponent<Animation>()[_animationFile].time = 0.01f;
		yield return null;
		tr_Setup.GetComponent<Animation>().Stop(_animationFile);
	}
	void EnableGoToNextButton()
	{
		// Reached only through the 10 s Invoke; it leaves burn and reset both disabled until next
		// is pressed.
		parameter.worldSpaceButton[str_reset[currentTab]].Disable();
		parameter.worldSpaceButton[str_next[currentTab]].Enable();
	}

	void OnTabChange(int _previousTab, int _currentTab)
	{
		CancelInvoke("ShowTip");
		CancelInvoke("EnableGoToNextButton");
		// Tab numbers here start at 1, so tabs 1 and 2 map to currentTab 0 and 1; higher numbers
		// leave the current tab and its models as they are.
		if(_currentTab < 3)
		{
			tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected,false);
			currentTab = _currentTab - 1;
			tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected, true);
			OnToggleChangeReset(parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected);
		}

		// The spoon is hidden on the second tab; on any other tab it follows the first tab's
		// selection, so kerosine (index 3) there shows it.
		if(_currentTab == 2)
		{
			DisableSpoon();
		}
		else
		{
			if(parameter.toggleGroup[tabs[0].toggleGroupNames].selected == 3)
			{
				EnableSpoon();
			}
			else
			{
				DisableSpoon();
			}
		}

	}
	#endregion
}
