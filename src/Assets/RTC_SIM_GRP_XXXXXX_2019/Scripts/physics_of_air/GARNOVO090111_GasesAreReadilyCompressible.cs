/*
 * Runs a five-step syringe demonstration in which each step is started by a world-space button:
 * fill water, load chalk, cork, compress, then reset. Start adds one tab with the five buttons and
 * builds every DOTween tween up front. It then subscribes to the UI's parameter-change event, and
 * OnParameterChange routes each button name to its step. Each step coroutine disables its own
 * button, replays prebuilt tweens in order while waiting on the ones that gate the next move, and
 * then enables the next button, so the steps can only run in sequence. Reset rewinds the tweens
 * and enables the first button again.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GARNOVO090111_GasesAreReadilyCompressible : MonoBehaviour
{
	// REFERENCES ----------------------------------------------------------------

	// Parameters reference
	PelmeLix.ParameterData parameter;

	// Transforms
	public Transform []	tr_buttonFollows                                  ;

	// Air
	public Transform tr_syringeAir                                        ;
	/// <summary>
	/// Moved by OnCompress to push the air plunger inward.
	/// </summary>
	public Transform tr_plungerAir                                        ;

	// Water
	public Transform tr_syringeWater                                      ;
	public Transform tr_plungerWater                                      ;
	public Transform tr_Water                                             ;
	public Transform tr_beaker                                            ;

	/// <summary>
	/// Hidden when corking starts and shown again by OnReset.
	/// </summary>
	public Transform [] tr_corkShadow                                     ;

	/// <summary>
	/// Grows the water's X scale to 1 over 3 seconds while the water syringe empties.
	/// </summary>
	Tween tw_waterFill                                                    ;

	// Chalk
	public Transform tr_syringeChalk                                      ;
	public Transform tr_plungerChalk                                      ;
	public Transform tr_chalk                                             ;

	// Corks
	public Transform tr_corks                                             ;
	public Transform tr_corkPoint                                         ; // Point to place corks in tr_beaker

	// DOTWEEEN references
	Tween [] tw_syringeAir = new Tween [3]                                ;
	Tween [] tw_plungerAir = new Tween [3]                                ;
	/// <summary>
	/// Only index 0 is built: it raises the beaker while water is poured.
	/// </summary>
	Tween [] tw_beaker = new Tween [2]                                    ;
	Tween [] tw_syringeWater = new Tween [3]                              ;
	Tween [] tw_plungerWater = new Tween [3]                              ;

	/// <summary>
	/// Chalk moves to its loading spot, turns, then drops, in that order, during LoadChalk.
	/// </summary>
	Tween [] tw_chalk = new Tween [3]                                     ;
	Tween [] tw_syringeChalk = new Tween [3]                              ;
	Tween [] tw_plungerChalk = new Tween [3]                              ;

	/// <summary>
	/// Index 0 moves the corks along Z only, and index 1 then moves them fully onto tr_corkPoint's
	/// position.
	/// </summary>
	Tween [] tw_corks = new Tween[2]                                      ;

	// Tabs and buttons
	string str_tabSim = "simulation"                                      ;
	/// <summary>
	/// The order matters because each step enables str_buttons[i + 1], and tr_buttonFollows[i]
	/// anchors the button with the same index.
	/// </summary>
	string [] str_buttons = 
	{"fillWater", "fillChalk", "cork", "compress", "reset"} ;

	//----------------------------------------------------------------------------

	// INITIALISER METHODS ------------------------------------------------------

	/// <summary>
	/// Called when script is first loaded
	/// </summary>
	void Start ()
	{
		// CreateUI must run first because it fetches the parameter data that SetInitialParameters
		// uses to disable buttons.
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	/// <summary>
	/// Called when script is about to be destroyed
	/// </summary>
	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	/// <summary>
	/// Creates UI elements
	/// </summary>
	void CreateUI()
	{
		PelmeLix.UIManager.AddTab(str_tabSim);

		// The fixed count of 5 requires tr_buttonFollows to hold at least five transforms.
		for (int i = 0; i < 5; i++)
		{
			// Each button is placed on its follow transform, offset by Vector3.up.
			PelmeLix.UIManager.AddWorldSpaceButton(str_tabSim, str_buttons [i], tr_buttonFollows [i], Vector3.up);
		}

		// Buttons are looked up later by name through this data's worldSpaceButton table.
		parameter = PelmeLix.UIManager.GetParameterData();
	}

	/// <summary>
	/// Sets initial values on the parameters
	/// </summary>
	void SetInitialParameters()
	{
		// Disable all buttons except fill water
		for (int i = 1; i < 5; i++)
		{
			// Starting at index 1 leaves only the "fillWater" button usable at first.
			parameter.worldSpaceButton[str_buttons[i]].Disable();
		}

		// The tweens are created once here and replayed later with Restart and SmoothRewind,
		// rather than being built again on each click.
		tw_syringeAir [0] = tr_syringeAir.DOLocalMoveY(1.2f, 1f);
		tw_syringeAir [1] = tr_syringeAir.DOLocalRotate(new Vector3(0,180,-90), 1f);

		tw_plungerAir [0] = tr_plungerAir.DOLocalMoveX(-0.35f, 5);

		tw_syringeWater [0] = tr_syringeWater.DOLocalMoveY(1.2f, 1);
		tw_syringeWater [1] = tr_syringeWater.DOLocalRotate(new Vector3(0,180,-90), 1f);
		// Used after the lift to 1.2 in index 0, this lowers the syringe to 0.8 into the beaker
		// before pouring.
		tw_syringeWater [2] = tr_syringeWater.DOLocalMoveY(0.8f, 0.5f);
		tw_plungerWater [0] = tr_plungerWater.DOLocalMoveX(-0.2f, 2f);
		tw_waterFill = tr_Water.DOScaleX(1f, 3);
		tw_beaker [0] = tr_beaker.DOLocalMove(new Vector3(0,0.33f,0), 1f);

		tw_syringeChalk [0] = tr_syringeChalk.DOLocalMoveY(1.2f, 1f);
		tw_syringeChalk [1] = tr_syringeChalk.DOLocalRotate(new Vector3(0,180,-90), 1f);

		tw_plungerChalk [0] = tr_plungerChalk.DOLocalMoveX(-1.6f, 1f);

		tw_chalk [0] = tr_chalk.DOLocalMove(new Vector3(-0.025f,2), 1f);
		tw_chalk [1] = tr_chalk.DOLocalRotate(new Vector3(0,90,0), 2f);
		tw_chalk [2] = tr_chalk.DOLocalMoveY(1.2f, 1);

		// The cork targets are read once, at start, from tr_corkPoint's position.
		tw_corks [0] = tr_corks.DOLocalMoveZ(tr_corkPoint.position.z, 0.5f);
		tw_corks [1] = tr_corks.DOLocalMove(tr_corkPoint.position, 0.5f);
	}

	/// <summary>
	/// Subscribes the events.
	/// </summary>
	void SubscribeEvents()
	{
		// The handler receives the name of the changed parameter, which is matched against
		// str_buttons.
		PelmeLix.UIManager.OnParametersChange += OnParameterChange;
	}

	/// <summary>
	/// Unsubscribes the events.
	/// </summary>
	void UnsubscribeEvents()
	{
		// Removing the handler keeps the UI event from calling into this destroyed component.
		PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
	}
	//----------------------------------------------------------------------------

	// EVENT TRIGGERS -------------------------------------------------------

	/// <summary>
	/// Called when value in parameters are changed
	/// </summary>
	void OnParameterChange(string _parameter)
	{
		// Steps 0 to 3 run as coroutines so they can wait on tweens, and reset runs at once.
		if(_parameter == str_buttons[0])
		{
			StartCoroutine(OnPour());
		}
		else if(_parameter == str_buttons[1])
		{
			StartCoroutine(LoadChalk());
		}
		else if(_parameter == str_buttons[2])
		{
			StartCoroutine(OnCork());
		}
		else if(_parameter == str_buttons[3])
		{
			StartCoroutine(OnCompress());
		}
		else if(_parameter == str_buttons[4])
		{
			OnReset();
		}
	}
	//----------------------------------------------------------------------------

	// PRIVATE METHODS --------------------------------------------------------

	IEnumerator FillFluid(float _initialLevel = 0, float _finalLevel = 1, float _time = 1)
	{
		// The water's Y scale runs linearly from 0.3 times the initial level to 0.3 times the
		// final level over _time seconds; for example, 0 to 1 over 1 second gives 0.15 at half a
		// second.
		float _t = 0;
		while(_t < _time)
		{
			_t += Time.deltaTime;
			tr_Water.localScale = new Vector3(0.15f, 0.3f * (_initialLevel + (_finalLevel - _initialLevel) * (_t/ _time)), 0.15f);
			yield return null;
		}
	}

	IEnumerator OnPour()
	{
		// Disabling first stops a second click from starting the same sequence twice.
		parameter.worldSpaceButton[str_buttons[0]].Disable();
		// Restart(true, -1) replays each tween from its start and keeps its own delay.
		tw_syringeWater[0].Restart(true, -1);
		tw_syringeWater[1].Restart(true, -1);
		tw_plungerWater[0].Restart(true, -1);
		// The lift and the rotation both last 1 second, so waiting on the rotation covers both,
		// while the 2-second plunger tween keeps running.
		yield return tw_syringeWater[1].WaitForCompletion();
		// The beaker rises only once the syringe is turned over it.
		tw_beaker[0].Restart(true, -1);
		yield return tw_beaker[0].WaitForCompletion();
		tw_syringeWater[2].Restart(true, -1);
		yield return tw_syringeWater[2].WaitForCompletion();

		// The water object is shown only now and is hidden again by OnReset.
		tr_Water.gameObject.SetActive(true);
		tw_waterFill.Restart(true, -1);

		// The plunger travels back while the water level rises, so the two appear linked.
		tw_plungerWater[0].SmoothRewind();
		yield return tw_waterFill.WaitForCompletion();

		tw_syringeWater[2].SmoothRewind();
		yield return tw_syringeWater[2].WaitForCompletion();

		tw_beaker[0].SmoothRewind();
		// WaitForRewind is used because the beaker is going backwards, and the chalk button is
		// enabled once it has returned.
		yield return tw_beaker[0].WaitForRewind();

		parameter.worldSpaceButton[str_buttons[1]].Enable();
	}

	IEnumerator LoadChalk()
	{
		parameter.worldSpaceButton[str_buttons[1]].Disable();
		tw_syringeChalk[0].Restart(true, -1);
		tw_syringeChalk[1].Restart(true, -1);
		// The syringe must finish turning before the chalk and plunger start.
		yield return tw_syringeChalk[1].WaitForCompletion();

		tw_plungerChalk[0].Restart(true, -1);
		tw_chalk[0].Restart(true, -1);
		tw_chalk[1].Restart(true, -1);
		// The chalk rotation lasts 2 seconds, longer than the 1-second chalk move and plunger push
		// started with it.
		yield return tw_chalk[1].WaitForCompletion();
		// Lowers the chalk to 1.2, matching the syringe height, while the plunger returns.
		tw_chalk[2].Restart(true, -1);

		tw_plungerChalk[0].SmoothRewind();
		yield return tw_plungerChalk[0].WaitForCompletion();

		// Corking is allowed only after the chalk is in place.
		parameter.worldSpaceButton[str_buttons[2]].Enable();
	}
		
	IEnumerator OnCork()
	{
		parameter.worldSpaceButton[str_buttons[2]].Disable();
		// The cork shadows are hidden while the corks move onto the syringes.
		enableCorkShadow(false);
		tw_syringeAir[0].Restart(true, -1);
		tw_syringeAir[1].Restart(true, -1);
		yield return tw_syringeAir[1].WaitForCompletion();
		// The two cork moves run one after the other, Z first, then the full position.
		tw_corks[0].Restart(true, -1);
		yield return tw_corks[0].WaitForCompletion();
		tw_corks[1].Restart(true, -1);
		yield return tw_corks[1].WaitForCompletion();

		parameter.worldSpaceButton[str_buttons[3]].Enable();
	}

	/// <summary>
	/// Sets the active state of every transform in tr_corkShadow.
	/// </summary>
	void enableCorkShadow(bool flag){
		int len = tr_corkShadow.Length;
		for (int i = 0; i < len; i++) {
			tr_corkShadow [i].gameObject.SetActive(flag);
		}
	}

	IEnumerator OnCompress()
	{
		parameter.worldSpaceButton[str_buttons[3]].Disable();
		// A 5-second push of the air plunger by -0.35 gives the compression, and the tip and reset
		// button follow only after it ends.
		tw_plungerAir[0].Restart(true, -1);
		yield return tw_plungerAir[0].WaitForCompletion();
		PelmeLix.UIManager.ShowTip(1);
		parameter.worldSpaceButton[str_buttons[4]].Enable();
	}

	void OnReset()
	{
		parameter.worldSpaceButton[str_buttons[4]].Disable();
		// Hidden by hand because the rewind returns the water's scale but not its active state.
		tr_Water.gameObject.SetActive(false);
		// RewindAll acts on every DOTween tween in play, not only this script's, and with true it
		// also rewinds their delays.
		DOTween.RewindAll(true);
		parameter.worldSpaceButton[str_buttons[0]].Enable();
		// Shadows come back because OnCork hid them.
		enableCorkShadow(true);
	}
	//----------------------------------------------------------------------------
}
