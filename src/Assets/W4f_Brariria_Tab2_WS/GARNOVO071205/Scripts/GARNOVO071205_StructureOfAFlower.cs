/*
 * Shows one of two setups per tab and moves the camera to that tab's location on each tab change,
 * rescheduling tip 1 a second later.
 */
using UnityEngine;
using PelmeLix;


public class GARNOVO071205_StructureOfAFlower : MonoBehaviour
{
	// Public.
	public GameObject[] go_setups;
	/// <summary>
	/// Like go_setups, indexed in step with str_tabs, so it needs at least two entries.
	/// </summary>
	public Transform[] tr_cameraLocations;
	public Transform tr_cameraTarget;

	// Constant.
	private string[] str_tabs = new string[] { "flower", "crossSection" };


	void Start()
	{
		this.CreateUI();
		this.SetInitialParameters();
		this.SubscribeEvents();
	}
	void CreateUI()
	{
		for(int i = 0; i < str_tabs.Length; i++)
			UIManager.AddTab(str_tabs[i]);
	}
	void SetInitialParameters()
	{
		for(int i = 0; i < str_tabs.Length; i++)
			go_setups[i].SetActive(i == 0);

		Invoke("ShowTip", 1);
	}
	void ShowTip()
	{
		UIManager.ShowTip(1);
	}
	void SubscribeEvents()
	{
		UIManager.OnTabChange += this.OnTabChange;
	}
	void OnDestroy()
	{
		this.UnsubscribeEvents();
	}
	void UnsubscribeEvents()
	{
		UIManager.OnTabChange -= this.OnTabChange;
	}
	void OnTabChange(int _prevTab, int _currentTab)
	{
		// Drops a pending ShowTip so fast tab switches leave only one tip queued; tab numbers
		// start at 1 here, so tab 1 maps to index 0.
		CancelInvoke();
		for(int i = 0; i < str_tabs.Length; i++)
			go_setups[i].SetActive(i == _currentTab - 1);

		CameraManager.ChangeCameraTarget(tr_cameraLocations[_currentTab - 1], tr_cameraTarget);
		Invoke("ShowTip", 1);
	}
}
