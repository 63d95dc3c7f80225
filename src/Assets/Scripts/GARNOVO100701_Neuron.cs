/*
 * Drives a four-tab scene in which each tab shows one setup object and moves the camera to a
 * preset location and target. Start caches objects by hierarchy path, adds the tabs and a message
 * box to UIManager, hides the seven touch signifiers and subscribes to the tab and selection
 * events, which OnDestroy removes. Each tab change first runs Reset, which hides every setup
 * object and rewinds the cluster groups' impulse animations. Taps on objects whose parent is named
 * group1 to group7 play that group's impulse. The first visit to the second tab starts an endless
 * coroutine that pulses the signifiers, and Update keeps each signifier facing the main camera.
 */
using UnityEngine;
using System.Collections;
using PelmeLix;
using System.Collections.Generic;
public class GARNOVO100701_Neuron : MonoBehaviour
{

	Animator anim_chemicalSignalOne, anim_chemicalSignalTwo;

	/// <summary>
	/// Index i here is the zero-based tab that OnTabChange derives, and tabs[1] hosts the message
	/// box.
	/// </summary>
	string[] tabs = new string[] {"tab1Name", "tab2Name", "tab3Name", "tab4Name"};
	/// <summary>
	/// Starts at -1 so the first tab event is never taken as a repeat of the current tab.
	/// </summary>
	int currentTab = -1;
	/// <summary>
	/// Set once and never cleared, so at most one pulse coroutine runs.
	/// </summary>
	bool isColorChanged = false;
	Color32 initialColor;
	Vector3 vec3_initialSize;

	/// <summary>
	/// Entry i belongs to the object under group(i+1), and OnObjectSelect and Reset pair that group
	/// with child i of tr_neuronCluster.
	/// </summary>
	SpriteRenderer[] touchSignifierSpriteRenderer = new SpriteRenderer[7];
	Transform[] tr_touchSignifier = new Transform[7];
	Transform tr_cameraLocationNeuron, tr_cameraTargetNeuron;
	Transform tr_cameraLocationNeuronClusterOne, tr_cameraTargetNeuronClusterOne;
	Transform tr_cameraLocationNeuronClusterTwo, tr_cameraTargetNeuronClusterTwo;
	Transform tr_cameraLocationNeuronJunction, tr_cameraTargetNeuronJunction;
	Transform tr_neuron;
	Transform tr_neuronCluster;
	Transform tr_neuronCluster2;
	Transform tr_neuroMuscularJunction;
	Transform tr_chemicalSignalOne, tr_chemicalSignalTwo;
	Transform tr_initialCameraPostition;

	ParameterData parameters;

	/// <summary>
	/// Counts group taps across the component's lifetime and is not reset on tab changes.
	/// </summary>
	int numberOfTapsForTab2 = 0;

	private void Start()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void Update(){

		// Turning every frame keeps the flat signifier sprites facing the camera as it moves.
		tr_touchSignifier[0].LookAt(Camera.main.transform);
		tr_touchSignifier[1].LookAt(Camera.main.transform);
		tr_touchSignifier[2].LookAt(Camera.main.transform);
		tr_touchSignifier[3].LookAt(Camera.main.transform);
		tr_touchSignifier[4].LookAt(Camera.main.transform);
		tr_touchSignifier[5].LookAt(Camera.main.transform);
		tr_touchSignifier[6].LookAt(Camera.main.transform);

	}

	private void GetReferences()
	{
		// Each path must exist under this object, since later lines use the results without null
		// checks.
		tr_touchSignifier[0]= transform.Find("Setup/Neuron Cluster/group1/TouchSignifier");
		tr_touchSignifier[1]= transform.Find("Setup/Neuron Cluster/group2/TouchSignifier2");
		tr_touchSignifier[2]= transform.Find("Setup/Neuron Cluster/group3/TouchSignifier3");
		tr_touchSignifier[3]= transform.Find("Setup/Neuron Cluster/group4/TouchSignifier4");
		tr_touchSignifier[4]= transform.Find("Setup/Neuron Cluster/group5/TouchSignifier5");
		tr_touchSignifier[5]= transform.Find("Setup/Neuron Cluster/group6/TouchSignifier6");
		tr_touchSignifier[6]= transform.Find("Setup/Neuron Cluster/group7/TouchSignifier7");
		touchSignifierSpriteRenderer[0]=tr_touchSignifier[0].GetComponent<SpriteRenderer>();
		touchSignifierSpriteRenderer[1]=tr_touchSignifier[1].GetComponent<SpriteRenderer>();
		touchSignifierSpriteRenderer[2]=tr_touchSignifier[2].GetComponent<SpriteRenderer>();
		touchSignifierSpriteRenderer[3]=tr_touchSignifier[3].GetComponent<SpriteRenderer>();
		touchSignifierSpriteRenderer[4]=tr_touchSignifier[4].GetComponent<SpriteRenderer>();
		touchSignifierSpriteRenderer[5]=tr_touchSignifier[5].GetComponent<SpriteRenderer>();
		touchSignifierSpriteRenderer[6]=tr_touchSignifier[6].GetComponent<SpriteRenderer>();
		tr_cameraLocationNeuron = transform.Find("CameraSetup/CameraLocationNeuron");
		tr_cameraTargetNeuron = transform.Find("CameraSetup/CameraTargetNeuron");
		tr_cameraLocationNeuronClusterOne = transform.Find("CameraSetup/CameraLocationNeuronClusterOne");
		tr_cameraTargetNeuronClusterOne = transform.Find("CameraSetup/CameraTargetNeuronClusterOne");
		tr_cameraLocationNeuronClusterTwo = transform.Find("CameraSetup/CameraLocationNeuronClusterTwo");
		tr_cameraLocationNeuronJunction = transform.Find("CameraSetup/CameraLocationNeuronJunction");
		tr_cameraTargetNeuronJunction = transform.Find("CameraSetup/CameraTargetNeuronJunction");
		tr_cameraTargetNeuronClusterTwo = transform.Find("CameraSetup/CameraTargetNeuronClusterTwo");
		tr_neuron = transform.Find("Setup/Neuron");
		tr_neuronCluster = transform.Find("Setup/Neuron Cluster");
		tr_neuronCluster2 = transform.Find("Setup/Neuron Cluster Two");
		tr_neuroMuscularJunction = transform.Find("Setup/NeuroMuscularJunction");
		tr_chemicalSignalOne = transform.Find("Setup/Neuron Cluster Two/ChemicalSignalOne");
		tr_chemicalSignalTwo = transform.Find("Setup/Neuron Cluster Two/ChemicalSignalTwo");
		// Both animators must define the trigger parameters that EnableChemicalSynapse sets.
		anim_chemicalSignalOne = tr_chemicalSignalOne.GetComponent<Animator>();
		anim_chemicalSignalTwo = tr_chemicalSignalTwo.GetComponent<Animator>();
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void CreateUI()
	{
		for (int i = 0; i < tabs.Length; i++) 
		{
			UIManager.AddTab (tabs[i]);
		}
		// Fetched after the tabs are added, and its messageBox entry "message" is shown and hidden
		// by later methods.
		parameters = UIManager.GetParameterData();
		UIManager.AddMessageBox (tabs[1], "message", "Click On Neuron Head", new Vector3 (-150, 90f, 0));
		parameters.messageBox ["message"].Show ();
		// Invoke looks the method up by name, so renaming ShowTip stops the delayed tip without a
		// compile error.
		Invoke ("ShowTip", 0.1f);
	}

	private void ShowTip()
	{
		UIManager.ShowTip (1);
	}

	private void SetInitialParameters(){
		// Signifiers start hidden, and ChangeTouchSignifierColor activates them one at a time.
		DisableSignifiersSpriteRenderer ();
	}

	private void SubscribeEvents()
	{
		UIManager.OnTabChange += OnTabChange;
		InputManager.OnObjectSelect += OnObjectSelect;
	}

	private void UnsubscribeEvents()
	{
		// Removes the handlers from the static events so they stop calling into this component
		// once it is destroyed.
		UIManager.OnTabChange -= OnTabChange;
		InputManager.OnObjectSelect -= OnObjectSelect;
	}

	void DisableSignifiersSpriteRenderer()
	{
		touchSignifierSpriteRenderer[0].gameObject.SetActive(false);
		touchSignifierSpriteRenderer[1].gameObject.SetActive(false);
		touchSignifierSpriteRenderer[2].gameObject.SetActive(false);
		touchSignifierSpriteRenderer[3].gameObject.SetActive(false);
		touchSignifierSpriteRenderer[4].gameObject.SetActive(false);
		touchSignifierSpriteRenderer[5].gameObject.SetActive(false);
		touchSignifierSpriteRenderer[6].gameObject.SetActive(false);
	}

	private void OnTabChange(int _previousTab, int _currentTab)
	{
		// UIManager's tab index is one-based here: _currentTab 1 becomes 0 and runs case 0.
		// Selecting the current tab again returns before Reset and the tip.
		if (currentTab == _currentTab - 1) {
			return;
		}
		currentTab = _currentTab - 1;
		// Reset runs first so that only the newly enabled object stays active.
		Reset ();
		StartCoroutine (TabChangeProcess (_currentTab - 1));
		UIManager.ShowTip (1);
	}

	/// <summary>
	/// The switch runs synchronously when StartCoroutine is called, and nothing follows the
	/// one-second wait.
	/// </summary>
	IEnumerator TabChangeProcess(int _currentTab)
	{
		switch (_currentTab) {
		case 0:
			EnableTabOneSimulation ();
			break;
		case 1: 
			EnableTabTwoSimulation ();
			break;

		case 2:
			EnableTabThreeSimulation ();
			break;

		case 3: 
			EnableTabFourSimulation ();
			break;
		}
		yield return new WaitForSeconds (1f);
	}

	void EnableTabOneSimulation()
	{
		tr_neuron.gameObject.SetActive (true);
		CameraManager.ChangeCameraTarget (tr_cameraLocationNeuron, tr_cameraTargetNeuron, 1f, false, true);
	}

	void EnableTabTwoSimulation()
	{
		// Only the first visit starts the pulse loop. Later visits reactivate the cluster and show
		// the message again.
		if (!isColorChanged) {
			isColorChanged = true;
			StartCoroutine (ChangeTouchSignifierColor ());
		}
		tr_neuronCluster.gameObject.SetActive (true);
		parameters.messageBox ["message"].Show ();
		CameraManager.ChangeCameraTarget (tr_cameraLocationNeuronClusterOne, tr_cameraTargetNeuronClusterOne, 1f, false, true);
	}

	void EnableTabThreeSimulation()
	{
		// Children 2 to 6 appear while the two-second camera move runs and are hidden by the
		// Invoke that matches that duration.
		EnableSurroundingNeurons ();
		tr_neuronCluster2.gameObject.SetActive (true);
		CameraManager.ChangeCameraTarget (tr_cameraLocationNeuronClusterTwo, tr_cameraTargetNeuronClusterTwo, 2f, false, true);
		// The call still fires after two seconds even if another tab is chosen in the meantime.
		Invoke ("DisableSurroundingNeurons", 2f);
		EnableChemicalSynapse();
	}

	void EnableTabFourSimulation()
	{
		tr_neuroMuscularJunction.gameObject.SetActive (true);
		CameraManager.ChangeCameraTarget (tr_cameraLocationNeuronJunction, tr_cameraTargetNeuronJunction, 1f, false, true);
	}


	void Reset()
	{
		tr_neuron.gameObject.SetActive (false);
		tr_neuronCluster2.gameObject.SetActive (false);
		tr_neuroMuscularJunction.gameObject.SetActive (false);
		// Child i must be group(i+1), so that each reset clip rewinds the group whose impulse
		// OnObjectSelect plays.
		tr_neuronCluster.GetChild (0).GetComponent<Animation> ().Play ("GARNOVO100701_ResetGroupOne_Impulse");
		tr_neuronCluster.GetChild (1).GetComponent<Animation> ().Play ("GARNOVO100701_ResetGroupTwo_Impulse");
		tr_neuronCluster.GetChild (2).GetComponent<Animation> ().Play ("GARNOVO100701_ResetGroupThree_Impulse");
		tr_neuronCluster.GetChild (3).GetComponent<Animation> ().Play ("GARNOVO100701_ResetGroupFour_Impulse");
		tr_neuronCluster.GetChild (4).GetComponent<Animation> ().Play ("GARNOVO100701_ResetGroupFive_Impulse");
		tr_neuronCluster.GetChild (5).GetComponent<Animation> ().Play ("GARNOVO100701_ResetGroupSix_Impulse");
		tr_neuronCluster.GetChild (6).GetComponent<Animation> ().Play ("GARNOVO100701_ResetGroupSeven_Impulse");
		// The pulse coroutine runs on this component, not on the cluster, so it keeps going.
		// Signifiers it activates under the inactive cluster stay invisible.
		tr_neuronCluster.gameObject.SetActive (false);
	}

	private void OnObjectSelect(PointerData _pointerData)
	{
		// The parent's name picks the group. This handler is not limited to the second tab, and
		// any selected object must have a parent.
		if (_pointerData.pressingObject.transform.parent.name == "group1") {
			numberOfTapsForTab2++;
			tr_neuronCluster.GetChild (0).GetComponent<Animation> ().Play ("GARNOVO100701_NeuronGroupOne_Impulse");
		} else if (_pointerData.pressingObject.transform.parent.name == "group2") {
			numberOfTapsForTab2++;
			tr_neuronCluster.GetChild (1).GetComponent<Animation> ().Play ("GARNOVO100701_NeuronGroupTwo_Impulse");
		} else if (_pointerData.pressingObject.transform.parent.name == "group3")
		{
			numberOfTapsForTab2++;
			tr_neuronCluster.GetChild (2).GetComponent<Animation> ().Play ("GARNOVO100701_NeuronGroupThree_Impulse");
		}

		else if (_pointerData.pressingObject.transform.parent.name == "group4") {
			numberOfTapsForTab2++;
			tr_neuronCluster.GetChild (3).GetComponent<Animation> ().Play ("GARNOVO100701_NeuronGroupFour_Impulse");
		} else if (_pointerData.pressingObject.transform.parent.name == "group5")
		{
			numberOfTapsForTab2++;
			tr_neuronCluster.GetChild (4).GetComponent<Animation> ().Play ("GARNOVO100701_NeuronGroupFive_Impulse");
		}
		else if (_pointerData.pressingObject.transform.parent.name == "group6") {
			numberOfTapsForTab2++;
			tr_neuronCluster.GetChild (5).GetComponent<Animation> ().Play ("GARNOVO100701_NeuronGroupSix_Impulse");
		} else if (_pointerData.pressingObject.transform.parent.name == "group7")
		{
			numberOfTapsForTab2++;
			tr_neuronCluster.GetChild (6).GetComponent<Animation> ().Play ("GARNOVO100701_NeuronGroupSeven_Impulse");
		}
		// Runs for every selection, including ones that matched no group.
		DisableMessageBoxIfNumberOfTabsAreSignificant ();
	}

	void DisableMessageBoxIfNumberOfTabsAreSignificant()
	{
		// With a threshold of 3, the fourth group tap hides the message. Later visits to tab two
		// show it again until the next tap.
		if (numberOfTapsForTab2 > 3) {
			parameters.messageBox ["message"].Hide ();
		}
	}

	void EnableChemicalSynapse()
	{
		// The triggers fire on every entry to the third tab.
		anim_chemicalSignalOne.SetTrigger ("ChemicalSignalOne");
		anim_chemicalSignalTwo.SetTrigger ("ChemicalSignalTwo");
	}


	IEnumerator ChangeTouchSignifierColor()
	{
		// The start color and size come from signifier 0 and are reused for all seven, across
		// every cycle.
		initialColor = touchSignifierSpriteRenderer[0].color;
		vec3_initialSize = tr_touchSignifier [0].localScale;
		Vector3 _vec3_finalSize = new Vector3 (0.12f, 0.12f, 0.35f);
		Color32 _finalColor = new Color32 (255, 255, 255, 0);
		float _t = 0f;
		// The loop never exits by itself and ends only when this component stops running
		// coroutines.
		while (true) 
		{
			// The signifiers pulse in turn, because _t rises by 2 per second. At 60 fps each pulse
			// takes about 30 frames, and Lerp clamps any overshoot past 1. A finished signifier
			// stays active but has reached alpha 0, so only the current one shows.
			for(int i = 0; i < 7; i++){
				touchSignifierSpriteRenderer[i].gameObject.SetActive(true);
				while (_t < 1f) 
				{
					_t += Time.deltaTime * 2f;
					touchSignifierSpriteRenderer[i].color = Color32.Lerp (initialColor, _finalColor, _t);
					tr_touchSignifier [i].localScale = Vector3.Lerp (vec3_initialSize, _vec3_finalSize, _t);
					yield return null;
				}
				// Resetting _t gives the next signifier a full pulse instead of ending its inner
				// loop at once.
				_t = 0f;
			}
			// After all seven have pulsed, they are restored and hidden before the cycle starts
			// again with signifier 0.
			SetSignifiersColorToInitialColor ();
			SetSignifiersScaleToInitialScale ();
			DisableSignifiersSpriteRenderer ();
		}
	}

	void SetSignifiersColorToInitialColor()
	{
		// Uses a fixed alpha of 150 rather than the captured initialColor, while pulses still
		// begin from initialColor.
		Color32 _initialColor = new Color32 (255, 255, 255, 150);
		for (int i = 0; i < 7; i++) 
		{
			touchSignifierSpriteRenderer [i].color = _initialColor;
		}
	}

	void SetSignifiersScaleToInitialScale()
	{
		// Uses a fixed scale of 0.03 on x and y rather than the captured vec3_initialSize.
		Vector3 _vec3_initialScale = new Vector3 (0.03f, 0.03f, 0.35f);
		for (int i = 0; i < 7; i++) 
		{
			tr_touchSignifier [i].localScale = _vec3_initialScale;
		}
	}


	void DisableSurroundingNeurons()
	{
		// Children 0 and 1 of tr_neuronCluster2 are left active.
		tr_neuronCluster2.GetChild (2).gameObject.SetActive (false);
		tr_neuronCluster2.GetChild (3).gameObject.SetActive (false);
		tr_neuronCluster2.GetChild (4).gameObject.SetActive (false);
		tr_neuronCluster2.GetChild (5).gameObject.SetActive (false);
		tr_neuronCluster2.GetChild (6).gameObject.SetActive (false);
	}

	void EnableSurroundingNeurons()
	{
		tr_neuronCluster2.GetChild (2).gameObject.SetActive (true);
		tr_neuronCluster2.GetChild (3).gameObject.SetActive (true);
		tr_neuronCluster2.GetChild (4).gameObject.SetActive (true);
		tr_neuronCluster2.GetChild (5).gameObject.SetActive (true);
		tr_neuronCluster2.GetChild (6).gameObject.SetActive (true);
	}

}
