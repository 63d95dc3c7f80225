/*
 * Runs a two-button paper chromatography animation. Connect plays the paper's default clip, then
 * dip plays the dipping clip, after which the paper pivots shrink while the ink marks cross-fade,
 * and a final showing clip plays. Each button hides itself, and the next step is scheduled with
 * Invoke using the length of the clip just started, so the steps follow one order. Front and back
 * copies of the paper are changed together with identical arguments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO090207_Chromatography : MonoBehaviour
{

	[SerializeField]
	Transform tr_paperSetup;

    PelmeLix.ParameterData parameterData;
    Transform tr_upperLayerPaperFront;
    Transform tr_paperPivotFront;
	Transform tr_upperLayerPaperBack;
	Transform tr_paperPivotBack;

	MeshRenderer mr_inkMarkFront;
	MeshRenderer mr_inkMarkFadedFront;
	MeshRenderer mr_inkMarkBack;
	MeshRenderer mr_inkMarkFadedBack;
    Animation anim_paper;

	string str_simulation = "simulation";
	string str_connect = "connect";
	string str_dip = "dip";

	string str_connectPaper = "GARNOVO090207_ConnectPaper";
	string str_dipPaper = "GARNOVO090207_DipPaper";
	string str_showPaper = "GARNOVO090207_ShowPaper";

		/// <summary>
		/// CreateUI must come before SetInitialParameters, which hides the dip button through
		/// parameterData.
		/// </summary>
		private void Start()
		{
			GetReferences();
			CreateUI();
			SubscribeEvents();
			SetInitialParameters();
		}

		/// <summary>
		/// References come from fixed child indices: child 1 of the setup holds the front pivot (0)
		/// and ink marks (1, 2), and its child 3 holds the back set in the same layout.
		/// </summary>
		void GetReferences()
		{
			anim_paper = tr_paperSetup.GetComponent<Animation>();
			Transform _paperSetup3 = tr_paperSetup.GetChild(1);
			tr_paperPivotFront = _paperSetup3.GetChild(0);
			tr_upperLayerPaperFront = tr_paperPivotFront.GetChild(0);
			mr_inkMarkFront = _paperSetup3.GetChild(1).GetComponent<MeshRenderer>();
			mr_inkMarkFadedFront = _paperSetup3.GetChild(2).GetComponent<MeshRenderer>();

			Transform _paperSetup4 = _paperSetup3.GetChild(3);
			tr_paperPivotBack = _paperSetup4.GetChild(0);
			tr_upperLayerPaperBack = tr_paperPivotBack.GetChild(0);
			mr_inkMarkBack = _paperSetup4.GetChild(1).GetComponent<MeshRenderer>();
			mr_inkMarkFadedBack = _paperSetup4.GetChild(2).GetComponent<MeshRenderer>();
		}

		private void OnDestroy()
		{
			UnsubscribeEvents();
		}

		void CreateUI()
		{
			PelmeLix.UIManager.AddTab(str_simulation);
			PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_connect, tr_paperSetup, new Vector3(0,0.5f,0));
			PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_dip, tr_paperSetup, new Vector3(0,1,0));
			parameterData = PelmeLix.UIManager.GetParameterData();
		}

		void SetInitialParameters()
		{
			HideButton(str_dip);
		}

		void SubscribeEvents()
		{
			PelmeLix.UIManager.OnParametersChange += OnParameterChange;
		}

		void UnsubscribeEvents()
		{
			PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
		}

		void OnParameterChange(string _parameter)
		{
			if( _parameter == str_connect )
				OnConnect();
			else if( _parameter == str_dip ) 
				OnDip();
		}

		void OnConnect()
		{
			HideButton(str_connect);
			anim_paper.Play();
			// Invoke finds ShowDipButton by name, so renaming that method silently stops the dip
			// button from appearing.
			Invoke("ShowDipButton", PelmeLix.Utilities.GetAnimationLength(anim_paper, str_connectPaper));
		}

		void ShowDipButton()
		{
			ShowButton(str_dip);
		}

		void OnDip()
		{
			HideButton(str_dip);
			anim_paper.Play(str_dipPaper);
			Invoke("StartChromatographyProcess", PelmeLix.Utilities.GetAnimationLength(anim_paper, str_dipPaper));
		}

		void StartChromatographyProcess()
		{
			StartCoroutine( Chromatography() );
		}

		/// <summary>
		/// Only the back call's result is yielded on; the front call gets the same arguments so
		/// both halves move in step. The pivots are scaled to z 0.85 and then to 0.13, with the ink
		/// cross-fade started between the two stages.
		/// </summary>
		IEnumerator Chromatography()
		{
			PelmeLix.UIManager.ShowStopWatch(4, 52);
			PelmeLix.Utilities.ScaleObject(tr_paperPivotFront, new Vector3(1,1,0.85f), 8);
			yield return( PelmeLix.Utilities.ScaleObject(tr_paperPivotBack, new Vector3(1,1,0.85f), 8) );
			PelmeLix.Utilities.ChangeMaterialAlpha(mr_inkMarkFront.material, 0, 8, false);
			PelmeLix.Utilities.ChangeMaterialAlpha(mr_inkMarkFadedFront.material, 1, 8, false);
			PelmeLix.Utilities.ChangeMaterialAlpha(mr_inkMarkBack.material, 0, 8, false);
			PelmeLix.Utilities.ChangeMaterialAlpha(mr_inkMarkFadedBack.material, 1, 8, false);
			PelmeLix.UIManager.ShowTip(1);
			PelmeLix.Utilities.ScaleObject(tr_paperPivotFront, new Vector3(1,1,0.13f), 40f);
			yield return( PelmeLix.Utilities.ScaleObject(tr_paperPivotBack, new Vector3(1,1,0.13f), 40) );
			// Fades the upper paper layers out before the showing clip plays.
			PelmeLix.Utilities.ChangeMaterialAlpha(tr_upperLayerPaperFront.GetComponent<MeshRenderer>().material, 0, 4, false);
			yield return( PelmeLix.Utilities.ChangeMaterialAlpha(tr_upperLayerPaperBack.GetComponent<MeshRenderer>().material, 0, 4, false) );
			anim_paper.Play(str_showPaper);
		}

		/// <summary>
		/// The key must be one registered in CreateUI.
		/// </summary>
		void ShowButton(string _buttonKey)
		{
			parameterData.worldSpaceButton[_buttonKey].Enable();
		}

		void HideButton(string _buttonKey)
		{
			parameterData.worldSpaceButton[_buttonKey].Disable();
		}
}
