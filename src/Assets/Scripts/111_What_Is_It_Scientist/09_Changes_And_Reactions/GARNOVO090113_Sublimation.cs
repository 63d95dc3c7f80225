/*
 * Runs a sublimation demonstration driven by UIManager buttons. Start builds a heat and a reset
 * button at the salt, keeps reset disabled and prepares a 45-second tween that shrinks the salt to
 * zero. Pressing heat runs one coroutine: flames, then shrinking salt with gas, vapor label and a
 * fading patch, ending with reset enabled. Reset reloads the scene.
 */
using UnityEngine;
using PelmeLix;
using DG.Tweening;

public class GARNOVO090113_Sublimation : MonoBehaviour
{
	ParameterData parameter;

	public Transform tr_salt;
	public ParticleSystem ps_flames, ps_gas;
	public MeshRenderer mr_patch;
	public GameObject go_vaporLabel, go_patchLabel;

	string str_tabSim = "simulation";
	string str_buttonHeat = "heat";
	string str_buttonReset = "reset";

	Tween tw_salt;

	void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	void CreateUI()
	{
		UIManager.AddTab(str_tabSim);

		UIManager.AddWorldSpaceButton(str_tabSim, str_buttonHeat, tr_salt, Vector3.up * 1.3f);
		UIManager.AddWorldSpaceButton(str_tabSim, str_buttonReset, tr_salt, Vector3.up * 1.3f);
		
		parameter = UIManager.GetParameterData();
	}

	void SetInitialParameters()
	{
		parameter.worldSpaceButton[str_buttonReset].Disable();
		// The shrink tween is stored here so OnHeat can restart it and wait for its end.
		tw_salt = tr_salt.DOScale(Vector3.one * 0f, 45f);
	}

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}

	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_buttonHeat)
		{
			StartCoroutine(OnHeat());
		}
		else if (_parameter == str_buttonReset)
		{
			Utilities.ReloadScene();
		}
	}

	System.Collections.IEnumerator OnHeat()
	{
		parameter.worldSpaceButton[str_buttonHeat].Disable();

		ps_flames.Play();

		yield return new WaitForSeconds(5f);
		// Restart plays the 45-second shrink from its start, so it begins 5 seconds after heating.
		tw_salt.Restart();
		ps_gas.Play();
		go_vaporLabel.SetActive(true);

		UIManager.ShowTip(1);

		mr_patch.material.DOFloat(0.1f, "_Cutoff", 40f).Play();
		yield return new WaitForSeconds(10f);
		go_patchLabel.SetActive(true);

		// The patch label appeared 10 seconds into the shrink, so this waits about 35 seconds
		// more.
		yield return tw_salt.WaitForCompletion();

		ps_gas.Stop();
		tr_salt.gameObject.SetActive(false);
		go_vaporLabel.SetActive(false);

		parameter.worldSpaceButton[str_buttonReset].Enable();

		UIManager.ShowTip(2);
	}
}
