/*
 * Runs a two-tab reflex scene in which a world-space button on each tab starts a prick animation.
 * The hand button moves the camera, fires the animator trigger after 2 s, and restores the camera
 * and the button after 16 s. The skin button fires its trigger at once and re-enables itself after
 * 9 s. Each tab change hides both setups, resets the animator and both buttons, shows one setup,
 * and cancels the other tab's pending Invokes.
 */
using UnityEngine;
using System.Collections;
using PelmeLix;
public class GARNOVO100702_ReflexArc : MonoBehaviour
{
	/// <summary>
	/// Assigned in the Inspector. This one animator receives both tabs' prick triggers and the
	/// Reset trigger.
	/// </summary>
	public Animator anim_stimulation;
	public Transform tr_skin;
	public Transform tr_humanRightArm;

	string[] tabs = new string[] {"tab1Name", "tab2Name"};
	/// <summary>
	/// These names are both the keys into parameters.worldSpaceButton and the values that
	/// OnParameterChange compares against.
	/// </summary>
	string str_prickOnHand = "PrickOnHand";
	string str_prickOnSkin = "PrickOnSkin";
	int currentTab = -1;

	Transform tr_cameraLocation, tr_cameraTarget, tr_cameraLocation2, tr_cameraTarget2, tr_cameraLocation3;
	Transform tr_reflexArc, tr_needleInTabTwo, tr_humanHand, tr_needleInTabOne;

	ParameterData parameters;

	private void Start()
	{
		GetReferences();
		CreateUI();
		SubscribeEvents();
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

		UIManager.AddWorldSpaceButton (tabs [0], str_prickOnHand, tr_humanRightArm, new Vector3 (-0.8f, 1f, 0f), null, null);
		UIManager.AddWorldSpaceButton (tabs [1], str_prickOnSkin, tr_skin, new Vector3 (-0.4f, 0f, 0f), null, null);
		parameters = UIManager.GetParameterData ();
		Invoke ("ShowTip", 0.1f);
	}


	private void ShowTip()
	{
		UIManager.ShowTip (1);
	}

	private void GetReferences()
	{
		tr_cameraLocation = transform.Find ("CameraSetup/CameraLocation");
		tr_cameraTarget = transform.Find ("CameraSetup/CameraTarget");
		tr_cameraLocation2 = transform.Find ("CameraSetup/CameraLocation2");
		tr_cameraTarget2 = transform.Find ("CameraSetup/CameraTarget2");
		tr_cameraLocation3 = transform.Find ("CameraSetup/CameraLocation3");
		tr_needleInTabOne = transform.Find ("HumanHand/needle");
		tr_humanHand = transform.Find ("HumanHand");
		tr_needleInTabTwo = transform.Find ("ReflexArc_SkinToMuscleReflex/needle");
		tr_reflexArc = transform.Find ("ReflexArc_SkinToMuscleReflex");
	}

	private void OnParameterChange(string _parameterName)
	{
		if (_parameterName == str_prickOnHand) {
			// The camera move takes 2 s, the same delay as the trigger Invoke below, so the prick
			// starts as the camera arrives.
			CameraManager.ChangeCameraTarget (tr_cameraLocation3, tr_cameraTarget, 2, false, true);
			parameters.worldSpaceButton [str_prickOnHand].Disable ();
			Invoke ("TriggerAnimatorOnPrick", 2);
			Invoke ("EnablePrickButtonInTabOne",16);
		}
		else if (_parameterName == str_prickOnSkin) {
			parameters.worldSpaceButton [str_prickOnSkin].Disable ();
			TriggerAnimatorOnPrick2 ();
			// Re-enabled after 9 s, unless a tab change has already re-enabled it through
			// ResetValues.
			Invoke ("EnablePrickButtonInTabTwo",9);
		}
	}

	void EnablePrickButtonInTabOne()
	{
		CameraManager.ChangeCameraTarget (tr_cameraLocation, tr_cameraTarget, 1, false, true);
		parameters.worldSpaceButton [str_prickOnHand].Enable ();
	}

	void EnablePrickButtonInTabTwo()
	{
		parameters.worldSpaceButton [str_prickOnSkin].Enable ();
	}

	private void OnTabChange(int _previousTab, int _currentTab)
	{
		if (currentTab == _currentTab - 1) {
			return;
		}
		currentTab = _currentTab - 1;
		ResetValues ();
		// Stops any earlier TabChangeProcess still in its wait; pending Invokes are not
		// coroutines, so each tab case cancels them itself.
		StopAllCoroutines ();	
		StartCoroutine (TabChangeProcess (_currentTab - 1));
		UIManager.ShowTip (1);
	}

	void TriggerAnimatorOnPrick()
	{
		anim_stimulation.SetTrigger ("OnClickButtonInTabOne");
	}

	void TriggerAnimatorOnPrick2()
	{
		anim_stimulation.SetTrigger ("OnClickButtonInTabTwo");
	}

	void ResetValues()
	{
		tr_reflexArc.gameObject.SetActive (false);
		tr_needleInTabTwo.gameObject.SetActive (false);
		tr_humanHand.gameObject.SetActive (false);
		tr_needleInTabOne.gameObject.SetActive (false);
		anim_stimulation.SetTrigger ("Reset");
		parameters.worldSpaceButton [str_prickOnHand].Enable ();
		parameters.worldSpaceButton [str_prickOnSkin].Enable ();
	}

	IEnumerator TabChangeProcess(int _currentTab)
	{

		switch (_currentTab) {
		case 0:
			// Drops the skin button's pending re-enable, which ResetValues has already done.
			CancelInvoke ("EnablePrickButtonInTabTwo");
			tr_humanHand.gameObject.SetActive (true);
			tr_needleInTabOne.gameObject.SetActive (true);
			CameraManager.ChangeCameraWindow (tr_cameraLocation, tr_cameraTarget, .5f, true);
			break;
		case 1: 
			// Drops tab one's pending trigger and camera restore, which would otherwise move the
			// camera back to the hand view up to 16 s later.
			CancelInvoke ("TriggerAnimatorOnPrick");
			CancelInvoke ("EnablePrickButtonInTabOne");
			tr_reflexArc.gameObject.SetActive(true);
			tr_needleInTabTwo.gameObject.SetActive(true);
			CameraManager.ChangeCameraWindow (tr_cameraLocation2, tr_cameraTarget2, .5f, true);
			break;
		}
		yield return new WaitForSeconds (.5f);
	}

	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}

	private void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
	}
}
