/*
 * Shows a two-tab brain scene. Each tab change hides all three models, then shows the brain and
 * body on the first tab, or the cross section with tips 1 and 2 on the second. Both tabs point the
 * camera at the same location and target with a zero duration.
 */
using UnityEngine;
using System.Collections;
using PelmeLix;
public class GARNOVO100703_HumanBrain : MonoBehaviour
{

	string[] tabs = new string[] {"tab1Name", "tab2Name"};
	int currentTab = -1;

	Transform tr_cameraLocation, tr_cameraTarget, tr_humanBrain, tr_humanBody, tr_humanBrainCrossSection;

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

	private void GetReferences()
	{
		tr_cameraLocation = transform.Find ("CameraSetup/CameraLocation");
		tr_cameraTarget = transform.Find ("CameraSetup/CameraTarget");
		tr_humanBrain = transform.Find ("Setup/Human Brain");
		tr_humanBrainCrossSection = transform.Find ("Setup/Human Brain Cross Section");
		tr_humanBody = transform.Find ("Setup/HumanBody");
	}

	private void CreateUI()
	{
		for (int i = 0; i < tabs.Length; i++) 
		{
			UIManager.AddTab (tabs[i]);
		}
		Invoke ("ShowTip", 0.1f);
	}

	private void ShowTip()
	{
		UIManager.ShowTip (1);
	}

	private void SubscribeEvents()
	{
		UIManager.OnTabChange += OnTabChange;
	}

	private void UnsubscribeEvents()
	{
		UIManager.OnTabChange -= OnTabChange;
	}

	private void OnTabChange(int _previousTab, int _currentTab)
	{
		// The tab number is shifted down by one, and reselecting the shown tab returns before any
		// model is hidden.
		if (currentTab == _currentTab - 1) {
			return;
		}
		currentTab = _currentTab - 1;
		ResetValues ();
		StartCoroutine (TabChangeProcess (_currentTab - 1));
	}

	IEnumerator TabChangeProcess(int _currentTab)
	{
		switch (_currentTab) {
		case 0:
			tr_humanBrain.gameObject.SetActive (true);
			tr_humanBody.gameObject.SetActive (true);
			break;
		case 1: 
			tr_humanBrainCrossSection.gameObject.SetActive(true);
			UIManager.ShowTip (1);
			UIManager.ShowTip (2);
			break;
		}
		// Runs after the switch for any value, even one that matches no case, so the camera always
		// returns to the shared view.
		CameraManager.ChangeCameraTarget (tr_cameraLocation, tr_cameraTarget, 0, true, false);
		yield return new WaitForSeconds (.5f);
	}

	void ResetValues()
	{
		tr_humanBrain.gameObject.SetActive (false);
		tr_humanBrainCrossSection.gameObject.SetActive (false);
		tr_humanBody.gameObject.SetActive (false);
	}
}
