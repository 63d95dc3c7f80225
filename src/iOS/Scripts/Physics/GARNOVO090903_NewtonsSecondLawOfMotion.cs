/*
 * Runs an F = ma demo with hit and reset buttons above the ball and force (5–10 N) and mass (1–4
 * kg) sliders, all built through UIManager. Mass changes rescale the ball and move it and the
 * stick back into place; force changes light that many meter segments. Hitting locks the controls,
 * tweens the stick toward the strike point in two loops, then gives the ball an impulse of force
 * divided by mass. Once the ball slows, a labelled flag is planted where it stopped. Reset freezes
 * the ball back at the spawn x and rewinds the stick tween.
 */
using UnityEngine;
using DG.Tweening;
using PelmeLix;
using System.Collections;
using TMPro;
using System.Collections.Generic;

public class GARNOVO090903_NewtonsSecondLawOfMotion : MonoBehaviour 
{
	private ParameterData parameter;
	private string str_tabSim="simulation", str_force="force", str_mass = "mass", str_hit="hit", str_reset="reset";

	public Transform tr_ballSpawn;
	public Rigidbody rb_ball;
	public Transform tr_stick, tr_strikePoint;
	public Transform tr_dandaMeter;
	public Color[] col_dandaMeterColors;

	private Tween tw_strike;

	/// <summary>
	/// These are parallel lists: index j holds one force/mass string pair that has already been
	/// flagged.
	/// </summary>
	private List<string> ls_forces = new List<string>(), ls_masses = new List<string>();
	public Transform[] tr_flags;
	/// <summary>
	/// currentFlag is the next flag to place; it wraps around flagCount.
	/// </summary>
	private int currentFlag, flagCount;

	void Start ()
	{
		CreateUI ();
		SetInitialParameters ();
		SubscribeEvents ();
	}

	void CreateUI()
	{
		UIManager.AddTab (str_tabSim);
		// The buttons follow the ball, at 2 and 3 units above it.
		UIManager.AddWorldSpaceButton (str_tabSim, str_hit, rb_ball.transform, Vector3.up * 2);
		UIManager.AddWorldSpaceButton (str_tabSim, str_reset, rb_ball.transform, Vector3.up * 3);
		// Force runs from 5 to 10 with default 8; mass runs from 1 to 4 with default 2; both use
		// two decimals.
		UIManager.AddSlider (str_tabSim, str_force, "N", 5, 10, 8, 2);
		UIManager.AddSlider (str_tabSim, str_mass, "kg", 1, 4, 2, 2);

		parameter = UIManager.GetParameterData ();
	}

	void SetInitialParameters()
	{
		currentFlag = 0;
		flagCount = tr_flags.Length;
		HideFlags ();
		SetDandaMeterColor ();
		parameter.worldSpaceButton [str_reset].Disable ();
	}

	void SetDandaMeterColor()
	{
		for(int i=0, count = tr_dandaMeter.childCount;i<count;i++)
		{
			// col_dandaMeterColors needs at least as many entries as the meter has children.
			// Segment i shows when i <= force − 5, so force 8 shows segments 0 to 3.
			tr_dandaMeter.GetChild (i).GetComponent<MeshRenderer>().material.color = col_dandaMeterColors[i];
			tr_dandaMeter.GetChild (i).gameObject.SetActive (i <= parameter.slider [str_force].value - 5);
		}
	}

	void HideFlags()
	{
		for (int i = 0; i < flagCount; i++)
			tr_flags [i].gameObject.SetActive (false);
	}

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}

	void OnDestroy()
	{
		UnsubscribeEvents ();
	}

	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_hit)
			StartCoroutine (OnHit ());
		else if (_parameter == str_reset)
			OnReset ();
		else if (_parameter == str_mass)
			ChangeMass (parameter.slider [str_mass].value);
		else if (_parameter == str_force)
		{
			for (int i = 0, count = tr_dandaMeter.childCount; i < count; i++) 
				tr_dandaMeter.GetChild (i).gameObject.SetActive (i <= parameter.slider [str_force].value - 5);
		}
	}

	IEnumerator OnHit()
	{
		parameter.worldSpaceButton [str_hit].Disable ();
		parameter.slider [str_force].interactable = false;
		parameter.slider [str_mass].interactable = false;
		tr_dandaMeter.gameObject.SetActive (false);

		// The tween duration is 0.3 / force, so force 8 takes 0.0375 s per loop, and a stronger
		// force makes the stick swing faster.
		tw_strike = tr_stick.DOMoveX (tr_strikePoint.position.x, 0.3f / parameter.slider [str_force].value).SetLoops (2).Play ();
		yield return tw_strike.WaitForCompletion ();

		rb_ball.isKinematic = false;
		// Force 8 and mass 2 give an impulse of 4; the ball's speed also depends on the rigidbody
		// mass, which this code never changes.
		float _force = 1 * parameter.slider [str_force].value / parameter.slider [str_mass].value;
		rb_ball.AddForce (Vector3.right * _force, ForceMode.Impulse);

		// Without this wait, the check below could pass before a physics step has applied the
		// impulse.
		yield return new WaitForSeconds (0.2f);

		// Also passes if the ball is moving backwards.
		yield return new WaitUntil (()=>rb_ball.velocity.x < 0.05f);

		FlagAsInappropriate ();

		parameter.worldSpaceButton [str_reset].Enable ();
	}

	void FlagAsInappropriate()
	{
        // Formatting to 2 decimal places.
		string _forceString = parameter.slider [str_force].value.ToString ("F2"), _massString = parameter.slider [str_mass].value.ToString ("F2");

		// For example, 8 / 2 gives "4.00".
		string _accelerationString = (parameter.slider [str_force].value / parameter.slider [str_mass].value).ToString ("F2");

		bool _canFlag = true;

		// Pairs are compared as formatted strings, so values that match to two decimals count as
		// duplicates and get no new flag.
		for (int i = ls_forces.Count, j = 0; j < i; j++) 
        {
			if (ls_forces [j] == _forceString && ls_masses [j] == _massString) 
            {
				_canFlag = false;
				break;
			}
		}

		if (_canFlag == false)
			return;

		ls_forces.Add (_forceString);
        ls_masses.Add (_massString);

        // Each flag needs its children in order: 0 for force, 1 for acceleration, 2 for mass.
        tr_flags [currentFlag].GetChild (0).GetComponent<TextMeshPro> ().text = "F = " + _forceString + " N";
		tr_flags [currentFlag].GetChild (1).GetComponent<TextMeshPro> ().text = "A = " + _accelerationString + " ms<sup>-2</sup>";
		tr_flags [currentFlag].GetChild (2).GetComponent<TextMeshPro> ().text = "M = " + _massString + " kg";

		Vector3 worldPosition = tr_flags [currentFlag].position;
		worldPosition.x = rb_ball.position.x;
		// Flags are staggered in depth: the first sits 2 units from the ball, the second 4, and so
		// on.
		worldPosition.z = rb_ball.position.z + 2 * (currentFlag + 1);
		tr_flags [currentFlag].position = worldPosition;
		tr_flags [currentFlag].gameObject.SetActive (true);

		// After wrapping, the oldest flag is reused; the history lists are never trimmed, so a
		// pair whose flag was reused is still not flagged again.
		currentFlag = (currentFlag + 1) % flagCount;
	}

	void ChangeMass(float _mass)
	{
		rb_ball.transform.localScale = Vector3.one * Utilities.GetLinearValue (1, 4, 0.75f, 2, _mass);
		// The two-argument constructor sets z to 0, and y is half the new scale.
		rb_ball.transform.position = new Vector3 (tr_ballSpawn.position.x, rb_ball.transform.localScale.x / 2);
		tr_stick.transform.position = new Vector3 (tr_stick.position.x, rb_ball.position.y);
	}

	void OnReset()
	{
		rb_ball.isKinematic = true;
		rb_ball.transform.position = new Vector3 (tr_ballSpawn.position.x, rb_ball.transform.localScale.x / 2, 0);
		rb_ball.transform.eulerAngles = Vector3.zero;
		// tw_strike exists here because reset is enabled only after a hit has completed.
		tw_strike.Rewind ();
		tr_dandaMeter.gameObject.SetActive (true);
		parameter.slider [str_force].interactable = true;
		parameter.slider [str_mass].interactable = true;
		parameter.worldSpaceButton [str_reset].Disable ();
		parameter.worldSpaceButton [str_hit].Enable ();
	}
}
