/*
 * Runs a pH-test simulation across ten tabs, one per solution, each with its own test and reset
 * world-space button. Start builds the UI, creates the strip tweens and subscribes to UIManager
 * events, and OnDestroy unsubscribes. A test lifts and dips the strip, tints it, then moves it
 * along a scale by its pH. The 1-based thisTab indexes every per-tab array as thisTab-1, so these
 * arrays need at least ten entries.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO100211_pHTestOfDifferentSolutions : MonoBehaviour
{
	private ParameterData parameter;

	public Color[] col_testColors;
	public float[] pHLevels;
	public Transform tr_strip;
	public Transform tr_dippingPoint;
	public Transform tr_destination;
	public MeshRenderer mr_strip;
	public TextMesh text_pHLevel;
	public MeshRenderer mr_solution;
	public Material[] mat_solutions;

	private int thisTab = 1;
	private string[] str_tabs = {"salivaBefore", "salivaAfter", "lemonJuice", "aeratedDrink", "carrotJuice", "coffee", "tomatoJuice", "tapWater", "1MNAOH", "1MHCL"};
	private string[] str_testPH = {"testPH1", "testPH2", "testPH3", "testPH4", "testPH5", "testPH6", "testPH7", "testPH8", "testPH9", "testPH10"};
	private string[] str_reset = {"reset1", "reset2", "reset3", "reset4", "reset5", "reset6", "reset7", "reset8", "reset9", "reset10"};
	/// <summary>
	/// Maps each tab to an index in mat_solutions; for example, tab 3 reads solutionMap[2] = 3 and
	/// shows mat_solutions[3].
	/// </summary>
	private int[] solutionMap = {0,0,3,0,2,4,1,0,0,0};

	private Tween[] tw_stripDip = new Tween[3];
	private Tween[] tw_stripPlace = new Tween[2];

	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	//Create All UI Elements
	private void CreateUI()
	{
		for(int i=0;i<10;++i)
		{
			UIManager.AddTab(str_tabs[i]);
			UIManager.AddWorldSpaceButton(str_tabs[i], str_testPH[i], tr_dippingPoint, new Vector3(0f,0.25f), null, null);
			UIManager.AddWorldSpaceButton(str_tabs[i], str_reset[i], tr_dippingPoint, new Vector3(0f,0.25f), null, null);
		}

		// This is fetched after the buttons are added, because SetInitialParameters looks them up
		// by key.
		parameter = UIManager.GetParameterData();
	}

	//Set initial settings
	private void SetInitialParameters()
	{
		parameter.worldSpaceButton[str_testPH[thisTab-1]].Enable();
		parameter.worldSpaceButton[str_reset[thisTab-1]].Disable();
		// Clearing the second material lets ColorChange fade the strip from transparent to the
		// test colour.
		mr_strip.materials[1].color = Color.clear;

		tw_stripDip[0] = tr_strip.DOLocalMove(new Vector3(0f,0.5f,0f),1f);
		tw_stripDip[1] = tr_strip.DOLocalRotate(tr_dippingPoint.localEulerAngles,1.5f);
		tw_stripDip[2] = tr_strip.DOLocalMove(tr_dippingPoint.localPosition,1f);
		// The z offset places the strip by pH; for example, pH 7.0 gives 7 × 0.11 = 0.77 along z.
		tw_stripPlace[0] = tr_strip.DOLocalMove(new Vector3(tr_destination.position.x, tr_destination.position.y, tr_destination.position.z - 0.11f*pHLevels[thisTab-1]),2f);
		tw_stripPlace[1] = tr_strip.DOLocalRotate(new Vector3(0,90,0),1f);
	}

	//Event Subscription
	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
	}

	//Event UnSubscription
	private void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
	}

	//Button Click
	private void OnParameterChange(string _parameter)
	{
		// Only the current tab's button keys are handled, so clicks from other tabs are ignored.
		if(_parameter == str_testPH[thisTab-1])
		{
			StartCoroutine(OnTest());
		}
		else if(_parameter == str_reset[thisTab-1])
		{
			OnReset();
		}
	}

	//When Tab Changes
	private void OnTabChange(int _prevTab, int _thisTab)
	{
		// thisTab is set before OnReset, which rebuilds the tweens using the new tab's pH.
		thisTab = _thisTab;
		OnReset();

		mr_solution.material = mat_solutions[solutionMap[thisTab-1]];
	}

	//When test begins
	private IEnumerator OnTest()
	{
		parameter.worldSpaceButton[str_testPH[thisTab-1]].Disable();
		tr_strip.Find("Shadow").gameObject.SetActive(false);
		tw_stripDip[0].Restart();
		tw_stripDip[1].Restart();

		// Only the lift is awaited, so the 1.5-second rotation is still finishing while the dip
		// starts.
		yield return tw_stripDip[0].WaitForCompletion();

		tw_stripDip[2].Restart();
		yield return tw_stripDip[2].WaitForCompletion();

		// The tint runs alongside the rewind rather than before it.
		StartCoroutine(ColorChange(mr_strip, col_testColors[thisTab-1],1f));
		tw_stripDip[2].SmoothRewind();
		yield return tw_stripDip[2].WaitForRewind();

		tw_stripPlace[0].Restart();
		tw_stripPlace[1].Restart();
		yield return tw_stripPlace[0].WaitForCompletion();

		tr_strip.Find("Shadow").gameObject.SetActive(true);
		text_pHLevel.text = "pH " + pHLevels[thisTab-1].ToString("F1");
		text_pHLevel.gameObject.SetActive(true);
		UIManager.ShowTip(1);
		parameter.worldSpaceButton[str_reset[thisTab-1]].Enable();
	}

	//Gradually changes color of the strip
	private IEnumerator ColorChange(MeshRenderer _mr, Color _finalColor, float _timeToChange)
	{
		Color _startColor = _mr.materials[1].color;
		float _normalizedTimeLapse = 0;
		while(_normalizedTimeLapse < 1)
		{
			// The last step can push the value past 1, but Color.Lerp clamps it.
			_normalizedTimeLapse += Time.deltaTime/_timeToChange;
			_mr.materials[1].color = Color.Lerp(_startColor, _finalColor, _normalizedTimeLapse);

			yield return true;
		}
	}

	//Reset function to revert to initial settings
	private void OnReset()
	{
		// Coroutines stop first so OnTest cannot restart tweens. Rewinding then returns the strip
		// to its start pose before every DOTween tween is killed, and SetInitialParameters
		// recreates them.
		StopAllCoroutines();
		DOTween.RewindAll();
		DOTween.KillAll(false);

		text_pHLevel.gameObject.SetActive(false);
		SetInitialParameters();
	}
}
