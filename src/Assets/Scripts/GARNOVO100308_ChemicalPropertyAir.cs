/*
 * Runs a one-tab demonstration of heating five metals over a burner. The toggle index (sodium,
 * copper, mg, gold, ironFiling) picks the object, the burn coroutine and the tip number, which is
 * the index plus 1. Start builds the tab, two burner-anchored buttons and the toggle group, caches
 * each metal's start pose, then subscribes. Selecting a metal first resets the whole scene. Burn
 * locks the UI and runs that metal's timed coroutine, which ends by showing a tip and unlocking
 * the toggle group and the next button.
 */
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UIManager = PelmeLix.UIManager;
using EventManager = PelmeLix.EventManager;
using Utilities = PelmeLix.Utilities;
using Ease = PelmeLix.Ease;

public class GARNOVO100308_ChemicalPropertyAir : MonoBehaviour
{
	[SerializeField] Transform[] tr_metals;
	[SerializeField] Transform tr_Burner;
	[SerializeField] Transform tr_tongs;
	[SerializeField] Transform tr_watchGlass;
	/// <summary>
	/// These particles are not moved with the bottle. Update moves them to the bottle's ParticlePos
	/// each frame while pouringIronFiling is true.
	/// </summary>
	ParticleSystem ps_ironFiling, ps_flameSparkles;
	/// <summary>
	/// World positions and Euler angles, captured once and index-aligned with tr_metals.
	/// ResetMetals and the iron-filing return move use them.
	/// </summary>
	Vector3[] vec3_metalsInitPos, vec3_metalsInitRot;
	bool pouringIronFiling;
	/// <summary>
	/// 0-based index into tr_metals. SelectMetal sets it from the toggle group, and
	/// ShowNextSubstance advances it.
	/// </summary>
	int currentSubstance;

	string tab, str_startButton, str_nextButton, str_toggleGroupName;
	List<string> str_metalNames;
	ParameterData parameters;

	public GARNOVO100308_ChemicalPropertyAir()
	{
		tab = "tab1Name";

		str_startButton = "burn";
		str_nextButton = "nextMetal";
		str_toggleGroupName = "Select Metal : ";

		str_metalNames = new List<string>() { "sodium", "copper", "mg", "gold", "ironFiling" };
	}

	void CreateUI()
	{
		UIManager.AddTab(tab);

		UIManager.AddWorldSpaceButton(tab, str_startButton, tr_Burner.Find("ButtonTarget"), new Vector3(-0.4f, 0f, 0f));
		UIManager.AddWorldSpaceButton(tab, str_nextButton, tr_Burner.Find("ButtonTarget"), new Vector3(-0.4f, 0f, 0f));

		UIManager.AddToggleGroup(tab, str_toggleGroupName, str_metalNames);

		parameters = UIManager.GetParameterData();
	}

	/// <summary>
	/// Must run after CreateUI because it reads parameters. It greys the sodium cube, the colour
	/// ResetSimulation restores after the burn turns it black.
	/// </summary>
	void SetInitialParameters()
	{
		ps_ironFiling = transform.Find("Setup/IronDustParticle").GetComponent<ParticleSystem>();
		ps_flameSparkles = tr_Burner.Find("SparksEffect").GetComponent<ParticleSystem>();

		vec3_metalsInitPos = new Vector3[tr_metals.Length];
		vec3_metalsInitRot = new Vector3[tr_metals.Length];

		for (int i = 0; i < tr_metals.Length; i++)
		{
			vec3_metalsInitPos[i] = tr_metals[i].position;
			vec3_metalsInitRot[i] = tr_metals[i].eulerAngles;
		}

		parameters.worldSpaceButton[str_nextButton].Disable();

		tr_metals[0].Find("Cube").GetComponent<MeshRenderer>().material.color = Color.grey;
	}

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}

	/// <summary>
	/// Undoes every burn's effects: it restores metal poses, turns the flame off, greys the sodium
	/// cube, fades copper's overlay out, and restores the ribbon, its label and its strips. It then
	/// plays the watch glass and tong reset clips and unlocks burn and the toggle group.
	/// </summary>
	void ResetSimulation()
	{
		parameters.worldSpaceButton[str_nextButton].Disable();
		ResetMetals();

		tr_Burner.Find("FlameParticle").gameObject.SetActive(false);

		tr_metals[0].Find("Cube").GetComponent<MeshRenderer>().material.color = Color.grey;
		// This is the call the copper burn uses to reach 0.95 over 5 s; here it goes back to 0 in
		// 0.01 s.
		Utilities.ChangeMaterialAlpha(tr_metals[1].GetComponent<MeshRenderer>().materials[1], 0, 0.01f);

		tr_metals[2].GetComponent<Animation>().Play("GARNOVO100308_MgRibbonReset");
		EnableMgStrips();
		tr_metals[2].Find("MgRibbonLabel").gameObject.SetActive(true);

		tr_watchGlass.GetComponent<Animation>().Play("GARNOVO100308_WatchGlassContentReset");
		tr_tongs.GetComponent<Animation>().Play("GARNOVO100308_TongReset");

		parameters.worldSpaceButton[str_startButton].Enable();
		parameters.toggleGroup[str_toggleGroupName].interactable = true;
	}

	void ResetMetals()
	{
		for (int i = 0; i < tr_metals.Length; i++)
		{
			// Burns parent the held metal to the tongs, so it is reparented here before its world
			// pose is restored.
			tr_metals[i].parent = transform;
			tr_metals[i].position = vec3_metalsInitPos[i];
			tr_metals[i].eulerAngles = vec3_metalsInitRot[i];
		}
	}

	void EnableMgStrips()
	{
		Transform _tr_RibbonParts = tr_metals[2].Find("Ribbons");
		for (int i = 0; i < _tr_RibbonParts.childCount; i++)
			_tr_RibbonParts.GetChild(i).gameObject.SetActive(true);
	}

	void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void Update()
	{
		if (pouringIronFiling == true)
			ps_ironFiling.transform.position = tr_metals[4].Find("bottle/ParticlePos").position;
	}

	void OnParameterChange(string _name)
	{
		if (_name == str_toggleGroupName)
			SelectMetal(parameters.toggleGroup[str_toggleGroupName].selected);
		else if (_name == str_startButton)
			StartSimulation();
		else if (_name == str_nextButton)
			ShowNextSubstance();
	}

	/// <summary>
	/// Wraps to 0 after the last metal, so index 4 goes to 0 with five metals. It only updates the
	/// toggle group's selection.
	/// </summary>
	void ShowNextSubstance()
	{
		if (currentSubstance < tr_metals.Length - 1)
			currentSubstance++;
		else
			currentSubstance = 0;

		parameters.toggleGroup[str_toggleGroupName].selected = currentSubstance;
	}

	/// <summary>
	/// Every selection starts from the reset scene, which clears the previous burn's results.
	/// </summary>
	void SelectMetal(int _index)
	{
		ResetSimulation();

		currentSubstance = _index;

		for (int i = 0; i < tr_metals.Length; i++)
			tr_metals[i].gameObject.SetActive(false);

		tr_metals[_index].gameObject.SetActive(true);

		// The iron filings have their own bottle, so the watch glass and tongs are hidden for
		// them. Of the others, only sodium shows the watch glass liquid.
		if (_index == 4)
		{
			tr_watchGlass.gameObject.SetActive(false);
			tr_tongs.gameObject.SetActive(false);
		}
		else
		{
			tr_watchGlass.gameObject.SetActive(true);
			tr_tongs.gameObject.SetActive(true);

			if (_index == 0)
				tr_watchGlass.Find("Liquid").gameObject.SetActive(true);
			else
				tr_watchGlass.Find("Liquid").gameObject.SetActive(false);
		}
	}

	void StartSimulation()
	{
		parameters.toggleGroup[str_toggleGroupName].interactable = false;
		parameters.worldSpaceButton[str_startButton].Disable();

		// The ribbon label is hidden for every burn, not just magnesium; ResetSimulation shows it
		// again.
		tr_metals[2].Find("MgRibbonLabel").gameObject.SetActive(false);

		switch (parameters.toggleGroup[str_toggleGroupName].selected)
		{
			case 0:
				StartCoroutine(StartBurningSodium());
				break;

			case 1:
				StartCoroutine(StartBurningCopper());
				break;

			case 2:
				StartCoroutine(StartBurningMg());
				break;

			case 3:
				StartCoroutine(StartBurningGold());
				break;

			case 4:
				StartCoroutine(StartBurnIronFiling());
				break;
		}
	}

	/// <summary>
	/// Grabs with the tongs for 1.5 s, then parents the copper to them so it follows their
	/// animation. After 1 s, its second material fades to 0.95 alpha over 5 s before the tip is
	/// shown.
	/// </summary>
	IEnumerator StartBurningCopper()
	{
		tr_Burner.Find("FlameParticle").gameObject.SetActive(true);

		tr_tongs.GetComponent<Animation>().Play("GARNOVO100308_TongGrabCopper");
		yield return new WaitForSeconds(1.5f);

		tr_metals[1].parent = tr_tongs;

		yield return new WaitForSeconds(1f);

		Utilities.ChangeMaterialAlpha(tr_metals[1].GetComponent<MeshRenderer>().materials[1], 0.95f, 5);

		yield return new WaitForSeconds(5f);

		UIManager.ShowTip(2);
		parameters.worldSpaceButton[str_nextButton].Enable();
		parameters.toggleGroup[str_toggleGroupName].interactable = true;
	}

	IEnumerator StartBurningMg()
	{
		tr_Burner.Find("FlameParticle").gameObject.SetActive(true);

		tr_tongs.GetComponent<Animation>().Play("GARNOVO100308_TongGrabMg");
		yield return new WaitForSeconds(1.5f);

		tr_metals[2].parent = tr_tongs;

		yield return new WaitForSeconds(1.3f);

		tr_metals[2].Find("FlamesParticle").GetComponent<ParticleSystem>().Play();
		yield return new WaitForSeconds(.5f);

		tr_metals[2].GetComponent<Animation>().Play("GARNOVO100308_MgRibbonBurn");
		// Runs alongside the 12.5 s wait and hides one ribbon child per second, from last to
		// first. A ribbon with up to 12 children is fully hidden before the flames stop.
		StartCoroutine(MgRibbonBurnCoroutine());

		yield return new WaitForSeconds(12.5f);

		tr_metals[2].Find("FlamesParticle").GetComponent<ParticleSystem>().Stop();

		yield return new WaitForSeconds(1f);

		tr_tongs.GetComponent<Animation>().Play("GARNOVO100308_TongRelease");
		// The burnt piece moves to (0.25, -0.45, 0) over 0.7 s while the broken pieces appear in
		// the watch glass, and is hidden once the move ends.
		Utilities.MoveTowards(tr_metals[2].Find("BurntRibbon"), new Vector3(0.25f, -0.45f, 0), .7f, Ease.In);
		StartCoroutine(BrokenRibbonEffectCoroutine());

		yield return new WaitForSeconds(.7f);

		UIManager.ShowTip(3);
		tr_metals[2].Find("BurntRibbon").gameObject.SetActive(false);
		parameters.worldSpaceButton[str_nextButton].Enable();
		parameters.toggleGroup[str_toggleGroupName].interactable = true;
	}

	IEnumerator MgRibbonBurnCoroutine()
	{
		Transform _tr_RibbonParts = tr_metals[2].Find("Ribbons");
		for (int i = _tr_RibbonParts.childCount - 1; i >= 0; i--)
		{
			yield return new WaitForSeconds(1);
			_tr_RibbonParts.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Activates the break object and waits 0.5 s, then reveals its pieces from last to first every
	/// 0.04 s. With 10 pieces, the reveal ends 0.9 s after it starts.
	/// </summary>
	IEnumerator BrokenRibbonEffectCoroutine()
	{
		Transform _tr_BrokenRibbon = tr_watchGlass.Find("RibbionBreak");
		_tr_BrokenRibbon.gameObject.SetActive(true);

		yield return new WaitForSeconds(.5f);

		for (int i = _tr_BrokenRibbon.childCount - 1; i >= 0; i--)
		{
			_tr_BrokenRibbon.GetChild(i).GetComponent<MeshRenderer>().enabled = true;
			yield return new WaitForSeconds(.04f);
		}
	}

	IEnumerator StartBurningGold()
	{
		tr_Burner.Find("FlameParticle").gameObject.SetActive(true);

		tr_tongs.GetComponent<Animation>().Play("GARNOVO100308_TongGrabGold");
		yield return new WaitForSeconds(1.5f);

		tr_metals[3].parent = tr_tongs;

		// Gold is held in the flame for 7 s, and nothing else is triggered before the tip.
		yield return new WaitForSeconds(7f);

		UIManager.ShowTip(4);
		parameters.worldSpaceButton[str_nextButton].Enable();
		parameters.toggleGroup[str_toggleGroupName].interactable = true;
	}

	IEnumerator StartBurningSodium()
	{
		tr_Burner.Find("FlameParticle").gameObject.SetActive(true);

		tr_tongs.GetComponent<Animation>().Play("GARNOVO100308_TongGrabSodium");
		yield return new WaitForSeconds(1.5f);

		tr_metals[0].parent = tr_tongs;

		yield return new WaitForSeconds(1.25f);

		tr_metals[0].Find("FlamesParticle").GetComponent<ParticleSystem>().Play();
		yield return new WaitForSeconds(3f);

		// After 3 s of flames, the explosion plays and the cube turns black; ResetSimulation greys
		// it again.
		tr_metals[0].Find("PlasmaExplosionEffect").GetComponent<ParticleSystem>().Play();
		tr_metals[0].Find("Cube").GetComponent<MeshRenderer>().material.color = Color.black;
		tr_metals[0].Find("FlamesParticle").GetComponent<ParticleSystem>().Stop();

		yield return new WaitForSeconds(5f);

		UIManager.ShowTip(1);
		parameters.worldSpaceButton[str_nextButton].Enable();
		parameters.toggleGroup[str_toggleGroupName].interactable = true;
	}

	IEnumerator StartBurnIronFiling()
	{
		tr_Burner.Find("FlameParticle").gameObject.SetActive(true);
		tr_metals[4].Find("Shadow").gameObject.SetActive(false);

		// The target is the burner position moved 0.8 in x and 4.5 in y, keeping the bottle's own
		// z. A burner at (0, 0, 0) with the bottle at z 2 gives (0.8, 4.5, 2).
		Vector3 _targetPosition = tr_Burner.position;
		_targetPosition.z = tr_metals[4].position.z;
		_targetPosition.y += 4.5f;
		_targetPosition.x += 0.8f;

		Utilities.MoveTowards(tr_metals[4], _targetPosition, 1f, Ease.In);
		yield return new WaitForSeconds(1f);

		Utilities.Rotate(tr_metals[4].Find("bottle"), new Vector3(0f, -180f, -150), 0.5f);
		yield return new WaitForSeconds(0.5f);

		tr_metals[4].GetComponent<Animation>().Play("GARNOVO100308_BurnIronFiling");
		yield return new WaitForSeconds(0.3f);
		// Set once the pour animation has run for 0.3 s. Update keeps the particles at the bottle
		// mouth until the flag is cleared below.
		pouringIronFiling = true;
		ps_ironFiling.Play();
		ps_flameSparkles.Play();
		tr_Burner.Find("FlameParticle").GetComponent<Animation>().Play();

		// Replays FlameSparkles five times at 0.5 s steps, a 2.5 s pour.
		for (int i = 0; i < 5; i++)
		{
			tr_Burner.Find("FlameSparkles").GetComponent<ParticleSystem>().Play();
			yield return new WaitForSeconds(0.5f);
		}

		tr_metals[4].GetComponent<Animation>().Stop();
		ps_ironFiling.Stop();
		tr_Burner.Find("FlameParticle").GetComponent<Animation>().Stop();
		ps_flameSparkles.Stop();
		pouringIronFiling = false;

		Utilities.Rotate(tr_metals[4].Find("bottle"), new Vector3(-180f, 0f, -180f), 0.5f);
		yield return new WaitForSeconds(0.5f);

		// Moves back to the position cached in SetInitialParameters.
		Utilities.MoveTowards(tr_metals[4], vec3_metalsInitPos[4], 1f, Ease.In);
		yield return new WaitForSeconds(1f);

		UIManager.ShowTip(5);
		tr_metals[4].Find("Shadow").gameObject.SetActive(true);
		parameters.worldSpaceButton[str_nextButton].Enable();
		parameters.toggleGroup[str_toggleGroupName].interactable = true;
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	/// <summary>
	/// Detaches the handler from UIManager's static event, so later parameter changes do not reach
	/// a destroyed instance.
	/// </summary>
	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}
}
