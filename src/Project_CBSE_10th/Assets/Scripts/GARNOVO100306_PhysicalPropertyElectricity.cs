/*
 * Runs a two-tab electrical-conduction demo. With the plug key in, a metal on tab 1 lights the
 * bulb and sets current-flow flags on its materials and the wires; a non-metal on tab 2 only gets
 * a tip. Start builds a toggle group and a key button per tab, then subscribes to UIManager.
 * OnParameterChange routes key presses to PlaceKeyInOut and toggle changes to the select methods.
 * isKeyIn, currentTab and currentSubstance are shared state, and isKeyIn only flips at the end of
 * the 0.3 s key coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO100306_PhysicalPropertyElectricity : MonoBehaviour
{
	#region PUBLIC_VARIABLES


	#endregion

	#region PRIVATE_VARIABLES

	[SerializeField]
	Transform[] tr_metals;

	[SerializeField]
	Transform[] tr_nonMetals;

	[SerializeField]
	PlugKey scr_plugKey;

	[SerializeField]
	BulbIntensityControl scr_bulbIntensity;

	[SerializeField]
	Material	mat_wiresCurrentFlow;

	/// <summary>
	/// Sprite set passed to both key buttons when they are created.
	/// </summary>
	[SerializeField]
	Sprite[]	spr_keyInOut;


	string[] 	tabNames = new string[]{"tab1Name", "tab2Name"};
	string[]	toggleGroupNames = new string[]{"metals", "nonMetals"};
	List<string> toggleMetals = new List<string>(new string[]{"iron", "copper", "aluminium", "gold"});
	List<string> toggleNonMetals = new List<string>(new string[]{"coal", "sulphur", "diamond"});

	/// <summary>
	/// Key button name per tab, indexed by currentTab - 1.
	/// </summary>
	string[]	plugKey = new string[]{"plugKey1", "plugKey2"};
    int			currentTab = 1;
	int			currentSubstance;
	
	bool		isKeyIn;
	ParameterData parameters;
	#endregion



	#region UNITY_CALLBACKS


	// Use this for initialization
	void Start ()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	#endregion
	
	#region PRIVATE_METHODS

	void CreateUI()
	{
		for(int i = 0; i < 2; i++)
		{
			UIManager.AddTab(tabNames[i]);
			UIManager.AddToggleGroup(tabNames[i], toggleGroupNames[i], (i == 0) ? toggleMetals: toggleNonMetals);
			UIManager.AddWorldSpaceButton(tabNames[i], plugKey[i], scr_plugKey.transform.Find("Key"), new Vector3(0, 0.6f, 0), spr_keyInOut);
		}
		parameters = UIManager.GetParameterData();
	}


	void SetInitialParameters()
	{
		// Starts with the bulb at intensity 0 and every current-flow flag cleared for metal index
		// 0.
		HideCurrent();
	}


	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}


	void ResetSetup()
	{
		scr_plugKey.ResetKey();
		isKeyIn = false;
		// Resets the new tab's key button, because currentTab is already updated when OnTabChange
		// calls this.
		parameters.worldSpaceButton[plugKey[currentTab - 1]].Reset();
        scr_bulbIntensity.SetBulbIntensity(0);
		currentSubstance = 0;
		// HideCurrent runs after the index is set to 0, so it clears the first metal's flags
		// rather than those of the metal last shown.
		HideCurrent();
	}


	void OnTabChange(int _prevTab, int _currentTab)
	{
		// Reselecting the active tab does nothing, so a key move in progress is not cancelled.
		if(currentTab == _currentTab)
		{
			return;
		}
		// Coroutines are stopped before ResetSetup so a pending key coroutine cannot set isKeyIn
		// or re-enable a button after the reset.
		StopAllCoroutines();
		currentTab = _currentTab;
		ResetSetup();
		StartCoroutine(TabChangeCoroutine(currentTab));
	}


	IEnumerator TabChangeCoroutine(int _currentTab)
	{
		switch(_currentTab)
		{
			case 1:
				CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 1f, true);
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
    }
	void OnParameterChange(string _parameter)
    {
		if(_parameter == plugKey[0] || _parameter == plugKey[1])
		{
			PlaceKeyInOut();
		}
		else if(_parameter == toggleGroupNames[0])
		{
			SelectMetal(parameters.toggleGroup[toggleGroupNames[0]].selected);
		}
		else if(_parameter == toggleGroupNames[1])
		{
			SelectNonMetal(parameters.toggleGroup[toggleGroupNames[1]].selected);

		}
    }


	void SelectMetal(int _index)
	{
		for(int i = 0; i < tr_metals.Length; i++)
		{
			tr_metals[i].gameObject.SetActive(false);
		}
		tr_metals[_index].gameObject.SetActive(true);
		currentSubstance = _index;
		// With the key in, switching metals sets the new metal's flow flags and shows its tip.
		if(isKeyIn)
		{
			ShowCurrent();
			UIManager.ShowTip(currentSubstance + 1);
		}
		else
		{
			HideCurrent();
		}
    }
	


	void SelectNonMetal(int _index)
	{
		for(int i = 0; i < tr_nonMetals.Length; i++)
		{
			tr_nonMetals[i].gameObject.SetActive(false);
		}
		tr_nonMetals[_index].gameObject.SetActive(true);
		currentSubstance = _index;
		// A non-metal never lights the bulb; with the key in, only the tip changes.
		if(isKeyIn)
		{
			UIManager.ShowTip(currentSubstance + 1);
		}
	}

	void PlaceKeyInOut()
	{
		if(isKeyIn)
		{
			RemoveKey();
		}
		else
		{
			PlaceKey();
		}
	}


	void PlaceKey()
	{
		parameters.worldSpaceButton[plugKey[currentTab - 1]].Disable();
		StartCoroutine(PlaceKeyCoroutine());
	}

	IEnumerator PlaceKeyCoroutine()
	{
		scr_plugKey.PlaceKey();
		// The key button stays disabled for these 0.3 s, and isKeyIn is set at the end. A second
		// press cannot arrive until this finishes.
		yield return new WaitForSeconds(.3f);
		//Check For Metals Only
		if(currentTab == 1)
		{
			ShowCurrent();
		}
		// The tip is shown on both tabs, numbered by the 1-based substance index.
		UIManager.ShowTip(currentSubstance + 1);
		parameters.worldSpaceButton[plugKey[currentTab - 1]].Enable();
        isKeyIn = true;
	}




	void RemoveKey()
	{
		parameters.worldSpaceButton[plugKey[currentTab - 1]].Disable();
		//Check For Metals Only
		if(currentTab == 1)
		{
			// Current is hidden at once, before the key finishes moving out.
			HideCurrent();
		}
		StartCoroutine(RemoveKeyCoroutine());
    }
	
	
	IEnumerator RemoveKeyCoroutine()
	{
		scr_plugKey.RemoveKey();
		yield return new WaitForSeconds(.3f);
		parameters.worldSpaceButton[plugKey[currentTab - 1]].Enable();
        isKeyIn = false;
	}


	/// <summary>
	/// Sets bulb intensity 5 and sets _IsCurrentFlowing to 1 on the shared wire material. It also
	/// sets the flag on material slot 1 of the current metal's first two children, so
	/// currentSubstance must be a valid index into tr_metals.
	/// </summary>
	void ShowCurrent()
	{
		scr_bulbIntensity.SetBulbIntensity(5);
		tr_metals[currentSubstance].GetChild(0).GetComponent<MeshRenderer>().materials[1].SetFloat("_IsCurrentFlowing", 1);
		tr_metals[currentSubstance].GetChild(1).GetComponent<MeshRenderer>().materials[1].SetFloat("_IsCurrentFlowing", 1);
		mat_wiresCurrentFlow.SetFloat("_IsCurrentFlowing", 1);

	}

	/// <summary>
	/// Mirror of ShowCurrent with flag 0 and intensity 0. It always reads
	/// tr_metals[currentSubstance], even on the non-metal tab, so that index must also be valid for
	/// tr_metals.
	/// </summary>
	void HideCurrent()
	{	
		scr_bulbIntensity.SetBulbIntensity(0);
		tr_metals[currentSubstance].GetChild(0).GetComponent<MeshRenderer>().materials[1].SetFloat("_IsCurrentFlowing", 0);
		tr_metals[currentSubstance].GetChild(1).GetComponent<MeshRenderer>().materials[1].SetFloat("_IsCurrentFlowing", 0);
		mat_wiresCurrentFlow.SetFloat("_IsCurrentFlowing", 0);          
	}

	#endregion

	#region EVENT_HANDLERS

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	#endregion

	#region HELPER_METHODS

	/// <summary>
	/// Removes both handlers from UIManager's static events.
	/// </summary>
	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
    }

	#endregion

	#region PUBLIC_METHODS




	#endregion
}
