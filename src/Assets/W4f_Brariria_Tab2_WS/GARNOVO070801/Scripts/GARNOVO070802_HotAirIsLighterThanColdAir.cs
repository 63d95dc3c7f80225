/*
 * Lights a flame under a hanging stick, waits three seconds, then tilts the stick by replaying a
 * stored rotation tween, after which only reset stays available. Update keeps two pivot transforms
 * pinned to the stick's hang points every frame, so whatever hangs from them follows the stick as
 * it turns.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using PelmeLix;


public class GARNOVO070802_HotAirIsLighterThanColdAir : MonoBehaviour
{
	private ParameterData parameter;

	// Public.
	public Transform tr_stick;
	public Transform tr_hangL, tr_hangR;
	public Transform tr_pivotL, tr_pivotR;
	public GameObject go_flame;

	// Private.
	private Tween tw_stickRot;

	// Constant.
	private string
	str_tabSim = "simulation",
	str_burn = "burn",
	str_reset = "reset";


	void Start()
	{
		this.CreateUI();
		this.SetInitialParameters();
		this.SubscribeEvents();
	}
	void CreateUI()
	{
		UIManager.AddTab(this.str_tabSim);
		UIManager.AddWorldSpaceButton(str_tabSim, str_burn, tr_stick, new Vector3(0, -1));
		UIManager.AddWorldSpaceButton(str_tabSim, str_reset, tr_stick, new Vector3(0, -1));

		parameter = UIManager.GetParameterData();
	}
	void SetInitialParameters()
	{
		parameter.worldSpaceButton[str_reset].Disable();
		go_flame.SetActive(false);
		// Rotates to -20 degrees on local Z over 5 seconds; Burn replays it with Restart(true).
		this.tw_stickRot = this.tr_stick.DOLocalRotate(Vector3.forward * -20, 5);
	}
	void SubscribeEvents()
	{
		UIManager.OnParametersChange += this.OnParameterChange;
	}
	void OnDestroy()
	{
		this.UnsubscribeEvents();
	}
	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= this.OnParameterChange;
	}
	void OnParameterChange(string _parameter)
	{
		// Any value other than burn, reset included, reloads the scene.
		if(_parameter == this.str_burn)
			this.StartCoroutine(this.Burn());
		else
			Utilities.ReloadScene(); 
	}
	void Update()
	{
		this.tr_pivotL.position = tr_hangL.position;
		this.tr_pivotR.position = tr_hangR.position;
	}
	IEnumerator Burn()
	{
		this.parameter.worldSpaceButton[this.str_burn].Disable();
		this.go_flame.SetActive(true);
		// The flame shows for 3 seconds before the stick starts moving.
		yield return new WaitForSeconds(3);
		this.tw_stickRot.Restart(true);
		UIManager.ShowTip(1);
		yield return this.tw_stickRot.WaitForCompletion();
		this.parameter.worldSpaceButton[this.str_reset].Enable();
	}
}
