/*
 * Runs a three-step test tube demo driven by world-space buttons: heating in hot water, taking the
 * tube out, then cooling in cold water, with a reset that reloads the scene. Each step is a
 * coroutine that disables its own button, moves the tube through marker transforms with DOTween,
 * advances the balloon clip for a fixed time, then enables only the next step's button, so the
 * steps can only run in order. The shared tw field carries the last tween of one step into the
 * next.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using PelmeLix;


public class GARNOVO070801_AirExpandsOnHeating : MonoBehaviour
{
	/// <summary>
	/// Filled in CreateUI from UIManager after the buttons are added, and every button lookup by
	/// name below relies on that order.
	/// </summary>
	private ParameterData parameter;

	// Public.
	public Transform tr_testTube;
	public Transform tr_raise1, tr_drop1, tr_rest1;
	public Transform tr_raise2, tr_drop2, tr_rest2;
	public Animation anim_balloon;
	public GameObject go_testTubeShadow;

	// Private.
	private Vector3 vec_intialPositionOfTestTube;
	private float lengthOfBalloonAnimation;
	private float speedOfBalloonAnimation;
	private Tween tw;

	// Constant.
	private string
	str_tabSim = "simulation",
	str_hotWater = "placeInHotWater",
	str_remove = "remove",
	str_coldWater = "placeInColdWater",
	str_reset = "reset",
	str_expandBalloon = "GARNOVO070801_ExpandBalloon";
	/// <summary>
	/// Seconds the balloon clip runs in each step; speedOfBalloonAnimation is derived from it.
	/// </summary>
	private float waitTimeForBalloonExpand = 20f;


	void Start()
	{
		this.CreateUI();
		this.SetInitialParameters();
		this.SubscribeEvents();
	}
	void CreateUI()
	{
		// One offset shared by all four buttons, so they sit at the same spot on the tube and are
		// told apart by which one is enabled.
		Vector3 vec = new Vector3(0.5f, 1, 0);

		UIManager.AddTab(this.str_tabSim);
		UIManager.AddWorldSpaceButton(str_tabSim, str_hotWater, tr_testTube, vec);
		UIManager.AddWorldSpaceButton(str_tabSim, str_remove, tr_testTube, vec);
		UIManager.AddWorldSpaceButton(str_tabSim, str_coldWater, tr_testTube, vec);
		UIManager.AddWorldSpaceButton(str_tabSim, str_reset, tr_testTube, vec);

		parameter = UIManager.GetParameterData();
	}
	void SetInitialParameters()
	{
		// Only placeInHotWater stays enabled at start.
		parameter.worldSpaceButton[str_coldWater].Disable();
		parameter.worldSpaceButton[str_remove].Disable();
		parameter.worldSpaceButton[str_reset].Disable();

		// 0.25 / 20 = 0.0125, so 20 seconds at this speed covers 0.25 seconds of clip time per
		// step.
		speedOfBalloonAnimation = 0.25f / this.waitTimeForBalloonExpand;
		vec_intialPositionOfTestTube = tr_testTube.position;
		lengthOfBalloonAnimation = Utilities.GetAnimationLength(anim_balloon, str_expandBalloon);
		// Leaves the expand clip parked at time 0, so the first PlayAnimation starts from the
		// clip's beginning.
		Utilities.PlayAnimationInReverse(anim_balloon, str_expandBalloon, -1f);
		anim_balloon[str_expandBalloon].time = 0f;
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
		if(_parameter == this.str_hotWater)
			this.StartCoroutine(this.PlaceInHotWater());
		else if(_parameter == this.str_remove)
			this.StartCoroutine(this.RemoveFromHotWater());
		else if(_parameter == this.str_coldWater)
			this.StartCoroutine(this.PlaceInColdWater());
		else if(_parameter == this.str_reset)
			Utilities.ReloadScene();
	}
	IEnumerator PlaceInHotWater()
	{
		this.parameter.worldSpaceButton[this.str_hotWater].Disable();
		this.go_testTubeShadow.SetActive(false);
		tw = this.tr_testTube.DOMoveY(1.2f, 1f).Play();
		yield return tw.WaitForCompletion();
		tw = this.tr_testTube.DOMove(this.tr_raise1.position, 1f).Play();
		yield return tw.WaitForCompletion();
		tw = this.tr_testTube.DOMove(this.tr_drop1.position, 1f).Play();
		yield return tw.WaitForCompletion();
		// This move is not kept in tw; it runs alongside the 0.5 s rotation, so waiting on the
		// rotation covers both.
		this.tr_testTube.DOMove(this.tr_rest1.position, 0.5f).Play();
		tw = this.tr_testTube.DORotate(this.tr_rest1.eulerAngles, 0.5f).Play();
		yield return tw.WaitForCompletion();
		Utilities.PlayAnimation(anim_balloon, str_expandBalloon, speedOfBalloonAnimation);
		yield return new WaitForSeconds(this.waitTimeForBalloonExpand);
		Utilities.PauseAnimation(this.anim_balloon, this.str_expandBalloon);
		UIManager.ShowTip(1);
		this.parameter.worldSpaceButton[this.str_remove].Enable();
	}
    IEnumerator RemoveFromHotWater()
	{
		this.parameter.worldSpaceButton[this.str_remove].Disable();
		// tw still holds the rest1 rotation from PlaceInHotWater, so rewinding it undoes that
		// tilt; the rest1 move is not rewound, and the next two moves carry the tube back instead.
		tw.SmoothRewind();
		yield return tw.WaitForRewind();
		tw = this.tr_testTube.DOMove(this.tr_raise1.position, 1f).Play();
		yield return tw.WaitForCompletion();
		tw = this.tr_testTube.DOMove(this.vec_intialPositionOfTestTube, 1f).Play();
		yield return tw.WaitForCompletion();
		// The shadow comes back only once the tube is at its starting position again.
		this.go_testTubeShadow.SetActive(true);

		// Carries the balloon clip on from where PlaceInHotWater paused it, for another 20
		// seconds.
		Utilities.ResumeAnimation(anim_balloon, str_expandBalloon, speedOfBalloonAnimation);
		yield return new WaitForSeconds(this.waitTimeForBalloonExpand);
		Utilities.PauseAnimation(this.anim_balloon, this.str_expandBalloon);
		this.parameter.worldSpaceButton[this.str_coldWater].Enable();
	}
	IEnumerator PlaceInColdWater()
	{
		this.parameter.worldSpaceButton[this.str_coldWater].Disable();
		this.go_testTubeShadow.SetActive(false);
		tw = this.tr_testTube.DOMoveY(1.2f, 1f).Play();
		yield return tw.WaitForCompletion();
		tw = this.tr_testTube.DOMove(this.tr_raise2.position, 1f).Play();
		yield return tw.WaitForCompletion();
		tw = this.tr_testTube.DOMove(this.tr_drop2.position, 1f).Play();
		yield return tw.WaitForCompletion();
		this.tr_testTube.DOMove(this.tr_rest2.position, 0.5f).Play();
		tw = this.tr_testTube.DORotate(this.tr_rest2.eulerAngles, 0.5f).Play();
		yield return tw.WaitForCompletion();
		// Resumes the clip a third time and, unlike the earlier steps, leaves it running after the
		// wait.
		Utilities.ResumeAnimation(anim_balloon, str_expandBalloon, speedOfBalloonAnimation);
		yield return new WaitForSeconds(this.waitTimeForBalloonExpand);
		UIManager.ShowTip(2);
		this.parameter.worldSpaceButton[this.str_reset].Enable();
	}
}
