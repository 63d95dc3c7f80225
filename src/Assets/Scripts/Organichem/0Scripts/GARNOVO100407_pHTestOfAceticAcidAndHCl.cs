/*
 * Runs two pH tests in separate tabs, sharing two watch glasses of solution. In tab 1, litmus
 * paper is dipped first into acetic acid and then into dilute HCl. Each test button starts a dip
 * coroutine that tints the red and then the blue paper, and at its end enables the button whose
 * key is stored in str_testInTab1. In tab 2, a universal indicator dropper fills from a bottle,
 * pauses over each glass, releases drops and recolours each solution. Every switch to tab 1 or 2
 * moves the camera and, 0.1 s later, stops running coroutines, invokes, animations and particles
 * before restoring the scene for that tab.
 */
using System;
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100407_pHTestOfAceticAcidAndHCl : MonoBehaviour
{
 #region Variables

  #region Serialized
  #region World space buttons
  [SerializeField] private Transform tr_cameraTarget;
  [SerializeField] private Transform tr_cameraLocation;
  
  [Header("World space buttons")]
  [SerializeField] private Transform tr_followTargetForAceticAcidTestInTab1;
  [SerializeField] private Transform tr_followTargetForDilHClTestInTab1;
  [SerializeField] private Transform tr_followTargetForTestInTab2;
  
  [SerializeField] private Vector3 vec_buttonOffsetInTab1;
  [SerializeField] private Vector3 vec_buttonOffsetInTab2;
  #endregion
  
  #region Watch glasses

  [Header("Watch glasses")]
  [SerializeField] private Animation[] anim_watchGlasses;
  
  [SerializeField] private MeshRenderer[] mr_solutions;

  [SerializeField] private Color32 col_defaultSolution, col_finalAeticAcid, col_finalDilHCl;
  #endregion
  #region  Litmus papers
  [Header("Litmus papers")]

  [SerializeField] private GameObject go_litmusPaper;
  
  [SerializeField] private Animation[] anim_litmusPapers;
  
  [SerializeField] private MeshRenderer[] mr_redLitmuses, mr_blueLitmuses;

  [SerializeField] private Color32 col_defaultLitmus, col_finalLitmus;

  [SerializeField] private float timeToDip, timeBetweenDipToShow;
  
  #endregion
  #region Universal indicator
  [Header("Universal indicator")]

  [SerializeField] private GameObject go_universalIndicator;
  
  [SerializeField] private LiquidVolumeAnimator liquidAnimator_bottle, liquidAnimator_dropper;
  
  [SerializeField] private Animation anim_dropper;
  
  [SerializeField] private ParticleSystem ps_drop, ps_waterImpact;
  #endregion
  #endregion
  #region Private
  private ParameterData parameterData;
  
  #region Watch glasses

  private int lengthOfWatchGlasses;
  private Transform[] tr_watchGlasses;
  private Vector3 vec_initialPositionOfWatchGlass;

  #endregion  
  #region  Litmus papers

  private Transform[] tr_redLitmuses, tr_blueLitmuses;

  private Vector3 vec_initialPositionOfRedLitmus, vec_initialPositionOfBlueLitmus;

  private int lengthOfRedLitmuses;

  /// <summary>
  /// Holds the key of the button to enable when the current dip finishes. It starts null and is set
  /// to empty after the HCl test; both values are skipped by EnableButton.
  /// </summary>
  private string str_testInTab1;
  
  private Animation anim_litmusPaper;

  private MeshRenderer mr_redLitmus, mr_blueLitmus;
  
  /// <summary>
  /// These are built once from the inspector times and reused by every yield in DipLitmusPapers.
  /// </summary>
  WaitForSeconds wfs_timeToDip, wfs_timeBetweenDipAndShow;
  
  #endregion
  #region Universal indicator
  
  private Transform tr_dropper;
  
  private Vector3 vec_initialPositionOfDropper;

  #endregion
  #region String variables

  private string str_pHTestInTab1 = "pHTestInTab1";
  private string str_testAceticAcidInTab1 = "testAceticAcidInTab1";
  /// <summary>
  /// The HCl button in tab 1 is registered under this key.
  /// </summary>
  private string str_testDilHClInTab1 = "testDilHClInTab2";
  private string str_pHTestInTab2 = "pHTestInTab2";
  private string str_testInTab2 = "testInTab2";

  #endregion
  #region Vector 3 variables
  private Vector3 vec_zero = new Vector3(0, 0, 0);

  #endregion
  #region Animation variables
  private string str_litmusPaperAnimation = "GARNOVO100407_DipLitmusPaper";
  private string str_dropperAnimationName = "GARNOVO100407_AddUniversalIndicatorFromDropper";
  #endregion
  #endregion
  #endregion
  
  #region MonoBehaviour
  private void Start()
  {
   CreateUI();
   // CreateUI must run first, because SetInitialParameters disables a button through
   // parameterData, which CreateUI assigns.
   SetInitialParameters();
   SubscribeEvents();
  }

  private void OnDestroy()
  {
   UnsubscribeEvents();
  }
  #endregion //monobehaviour
  
  #region initial setup
  
  private void CreateUI()
  {
   UIManager.AddTab(str_pHTestInTab1);
   UIManager.AddWorldSpaceButton(str_pHTestInTab1, str_testAceticAcidInTab1, tr_followTargetForAceticAcidTestInTab1, vec_buttonOffsetInTab1);
   UIManager.AddWorldSpaceButton(str_pHTestInTab1, str_testDilHClInTab1, tr_followTargetForDilHClTestInTab1, vec_buttonOffsetInTab1);
   
   UIManager.AddTab(str_pHTestInTab2);
   UIManager.AddWorldSpaceButton(str_pHTestInTab2, str_testInTab2, tr_followTargetForTestInTab2, vec_buttonOffsetInTab2);
   
   parameterData = UIManager.GetParameterData();
  }
  
  private void SetInitialParameters()
  {
   wfs_timeToDip = new WaitForSeconds(timeToDip);
   wfs_timeBetweenDipAndShow = new WaitForSeconds(timeBetweenDipToShow);
   
   DisableButton(str_testDilHClInTab1);

   GetInitialValuesForWatchGlasses();
   GetInitialValuesForLitmusPaper();
   GetInitialValuesForUniversalIndicator();
  }

  private void GetInitialValuesForWatchGlasses()
  {
   lengthOfWatchGlasses = anim_watchGlasses.Length;
   tr_watchGlasses = new Transform[lengthOfWatchGlasses];

   for (int i = 0; i < lengthOfWatchGlasses; i++)
    tr_watchGlasses[i] = anim_watchGlasses[i].transform;

   // The first glass's local position is used for every glass in ResetWatchGlasses, so all glasses
   // are expected to share that local position. The array needs at least one element.
   vec_initialPositionOfWatchGlass = tr_watchGlasses[0].localPosition;
  }

  private void GetInitialValuesForLitmusPaper()
  {
   lengthOfRedLitmuses = mr_redLitmuses.Length;
   
   tr_redLitmuses = new Transform[lengthOfRedLitmuses];
   // Both arrays are sized from the red list, so mr_blueLitmuses must have at least as many
   // entries as mr_redLitmuses.
   tr_blueLitmuses = new Transform[lengthOfRedLitmuses];

   for (int i = 0; i < lengthOfRedLitmuses; i++)
   {
    tr_redLitmuses[i] = mr_redLitmuses[i].transform;
    tr_blueLitmuses[i] = mr_blueLitmuses[i].transform;
   }

   vec_initialPositionOfRedLitmus = tr_redLitmuses[0].localPosition;
   vec_initialPositionOfBlueLitmus = tr_blueLitmuses[0].localPosition;
  }

  private void GetInitialValuesForUniversalIndicator()
  {
   tr_dropper = anim_dropper.transform;
   vec_initialPositionOfDropper = tr_dropper.localPosition;
  }
  
  #endregion initial setup
  
  #region Subscribe and Unsubscribe events
  
  private void SubscribeEvents()
  {
   UIManager.OnTabChange += OnTabChange;
   UIManager.OnParametersChange += OnParameterChange;
  }
  
  private void UnsubscribeEvents()
  {
   UIManager.OnTabChange -= OnTabChange;
   UIManager.OnParametersChange -= OnParameterChange;
  }
  
  #endregion Subscribe and Unsubscribe events
  
  #region On event receivers

  private void OnTabChange(int _prevTab, int _currentTab)
  {
   // Tab 3 returns without touching the camera. Any other index moves the camera, but only tabs 1
   // and 2 rebuild the scene.
   if (_currentTab == 3)
    return;
   
   CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget);

   // The 0.1 s delay lets the camera move begin before the scene is reset.
   if (_currentTab == 1)
    Invoke("ShowLitmusPapers", .1f);
   else if (_currentTab == 2)
    Invoke("ShowUniversalIndicator", .1f);
  }

  private void ShowLitmusPapers()
  {
   EnableButton(str_testAceticAcidInTab1);
   DisableButton(str_testDilHClInTab1);
   DisableButton(str_testInTab2);
   
   go_litmusPaper.SetActive(true);
   go_universalIndicator.SetActive(false);

   // The common reset runs before the tab-specific reset, so any coroutine still writing colours
   // or levels is stopped before those values are restored.
   ResetCommonStuff();
   ResetLitmusPapers();
  }

  private void ShowUniversalIndicator()
  {
   DisableButton(str_testAceticAcidInTab1);
   DisableButton(str_testDilHClInTab1);
   EnableButton(str_testInTab2);
   
   go_litmusPaper.SetActive(false);
   go_universalIndicator.SetActive(true);

   ResetCommonStuff();
   ResetUniversalIndicator();
  }

  private void ResetCommonStuff()
  {
   // This stops the dip and pour coroutines and the repeating drop, so nothing from the previous
   // tab keeps changing the scene.
   StopAllCoroutines();
   CancelInvoke("ChangeDropperLiquidLevelInstantly");
   StopAllAnimations();
   StopAllParticleSystems();
   ResetWatchGlasses();
  }
  
  private void StopAllAnimations()
  {
   for (int _tempLength = anim_litmusPapers.Length, i = 0; i < _tempLength; i++)
    anim_litmusPapers[i].Stop();

   anim_dropper.Stop();
  }

  private void StopAllParticleSystems()
  {
   ps_drop.Stop(true);
  }

  private void ResetWatchGlasses()
  {
   for (int _tempLength = anim_watchGlasses.Length, i = 0; i < _tempLength; i++)
   {
    tr_watchGlasses[i].localPosition = vec_initialPositionOfWatchGlass;
    tr_watchGlasses[i].localEulerAngles = vec_zero;
    // Each glass's solution colour returns to the default, undoing ChangeSolutionMaterialColor.
    mr_solutions[i].material.color = col_defaultSolution;
   }
  }

  private void ResetLitmusPapers()
  {
   for (int i = 0; i < lengthOfRedLitmuses; i++)
   {
    tr_redLitmuses[i].localPosition = vec_initialPositionOfRedLitmus;
    tr_redLitmuses[i].localEulerAngles = vec_zero;
    // The litmus tint lives in the second material slot (index 1), the same slot
    // ChangeLitmusPaperMaterialColor fades.
    mr_redLitmuses[i].materials[1].color = col_defaultLitmus;

    tr_blueLitmuses[i].localPosition = vec_initialPositionOfBlueLitmus;
    tr_blueLitmuses[i].localEulerAngles = vec_zero;
    mr_blueLitmuses[i].materials[1].color = col_defaultLitmus;
   }
  }

  private void ResetUniversalIndicator()
  {
   tr_dropper.localPosition = vec_initialPositionOfDropper;
   // The levels return to their start values. A pour moves 0.025 out of the bottle and 0.2 into
   // the dropper, which the drops then empty.
   liquidAnimator_bottle.level = .6f;
   liquidAnimator_dropper.level = 0;
  }

  private void OnParameterChange(string _parameter)
  {
   if (_parameter == str_testAceticAcidInTab1)
    OnPHTestByLitmus1();
   else if (_parameter == str_testDilHClInTab1)
    OnPHTestByLitmus2();
   else if (_parameter == str_testInTab2)
    OnPHTestByUniversalIndicator();
  }
  
  #endregion
  
  #region On UI interactions

  private void OnPHTestByLitmus1()
  {
   DisableButton(str_testAceticAcidInTab1);
   // After the acetic acid dip finishes, the HCl button is enabled next.
   str_testInTab1 = str_testDilHClInTab1;
        
   SetPHTestByLitmusPaperVariables(0);
  }
  
  private void OnPHTestByLitmus2()
  {
   DisableButton(str_testDilHClInTab1);
   // With an empty key, the EnableButton call at the end of the dip does nothing, so no further
   // litmus button appears.
   str_testInTab1 = String.Empty;
        
   SetPHTestByLitmusPaperVariables(1);
  }

  /// <summary>
  /// Index 0 selects the acetic acid set and 1 the HCl set. The fields set here are read by
  /// DipLitmusPapers, so they must be assigned before it starts.
  /// </summary>
  private void SetPHTestByLitmusPaperVariables(short _solutionId)
  {
   anim_litmusPaper = anim_litmusPapers[_solutionId];
   mr_redLitmus = mr_redLitmuses[_solutionId];
   mr_blueLitmus = mr_blueLitmuses[_solutionId];
   
   StartCoroutine(DipLitmusPapers());
  }

  /// <summary>
  /// The clip plays once. The red paper is dipped at timeToDip and the blue paper at 2·timeToDip +
  /// timeBetweenDipToShow plus the tint time, so the clip must place both dips at those moments.
  /// </summary>
  private IEnumerator DipLitmusPapers()
  {
   #region Dip red litmus

   PlayAnimation(anim_litmusPaper, str_litmusPaperAnimation);
      
   yield return wfs_timeToDip;
      
   // Speed is set to 0 instead of stopping, so the clip holds its pose while the colour fades,
   // then continues from the same time.
   PauseAnimation(anim_litmusPaper, str_litmusPaperAnimation);
      
   yield return StartCoroutine(ChangeLitmusPaperMaterialColor(mr_redLitmus, col_finalLitmus, 1f));
      
   ResumeAnimation(anim_litmusPaper, str_litmusPaperAnimation);

   yield return wfs_timeBetweenDipAndShow;

   #endregion
       
   #region Dip blue litmus
        
   yield return wfs_timeToDip;
      
   PauseAnimation(anim_litmusPaper, str_litmusPaperAnimation);

   yield return StartCoroutine(ChangeLitmusPaperMaterialColor(mr_blueLitmus, col_finalLitmus, 1f));
      
   ResumeAnimation(anim_litmusPaper, str_litmusPaperAnimation);
      
   yield return wfs_timeBetweenDipAndShow;
      
   #endregion
   
   EnableButton(str_testInTab1);
  }

  private IEnumerator ChangeLitmusPaperMaterialColor(MeshRenderer _mr, Color32 _finalColor, float _timeToChange)
  {
   // The fade starts from the current colour, so a second run on an already tinted paper stays at
   // the final colour.
   Color32 _startColor = (Color32)_mr.materials[1].color;

   float _normalizedTimeLapse = 0;

   while (_normalizedTimeLapse < 1f)
   {
    // With a 1 s change at 60 fps, t grows by about 0.0167 per frame and passes 1 after about 60
    // frames. Lerp clamps t, so the last frame lands exactly on the final colour.
    _normalizedTimeLapse += Time.deltaTime / _timeToChange;

    _mr.materials[1].color = Color32.Lerp(_startColor, _finalColor, _normalizedTimeLapse);
    
    // Yielding any non-instruction value resumes on the next frame.
    yield return true;
   }
  }
  
  private void OnPHTestByUniversalIndicator()
  {
   DisableButton(str_testInTab2);
   
   StartCoroutine(PourUniversalIndicator());
  }
  
  private IEnumerator PourUniversalIndicator()
  {
   // The bottle and the dropper change together over 0.5 s; only the dropper coroutine is awaited,
   // since both end at the same time.
   StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_bottle, -.025f, .5f));
   yield return StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_dropper, .2f, .5f));

   PlayAnimation(anim_dropper, str_dropperAnimationName);
   yield return new WaitForSeconds(1);
   PauseAnimation(anim_dropper, str_dropperAnimationName);
   // Repeating at 0 and 0.5 s and cancelled after 0.8 s, this fires twice per glass. Each call
   // removes 0.05, so two glasses take the dropper from 0.2 down to 0.
   InvokeRepeating("ChangeDropperLiquidLevelInstantly", 0, .5f);

   yield return new WaitForSeconds(.5f);
   // The colour change is not awaited, so it overlaps the dropper's move to the second glass.
   StartCoroutine(ChangeSolutionMaterialColor(mr_solutions[0], col_finalAeticAcid, 1f));

   yield return new WaitForSeconds(.3f);
   CancelInvoke("ChangeDropperLiquidLevelInstantly");

   ResumeAnimation(anim_dropper, str_dropperAnimationName);
   
   yield return new WaitForSeconds(1);
   PauseAnimation(anim_dropper, str_dropperAnimationName);
   InvokeRepeating("ChangeDropperLiquidLevelInstantly", 0, .5f);

   yield return new WaitForSeconds(.5f);
   StartCoroutine(ChangeSolutionMaterialColor(mr_solutions[1], col_finalDilHCl, 1f));

   yield return new WaitForSeconds(.3f);
   CancelInvoke("ChangeDropperLiquidLevelInstantly");

   ResumeAnimation(anim_dropper, str_dropperAnimationName);
  }
  
  private IEnumerator ChangeLiquidLevelBy(LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _timeToChange)
  {
   float _startLevel = _liquidAnimator.level;
   float _endLevel = _startLevel + _changeBy;

   float _normalizedTimeLpase = 0;

   while (_normalizedTimeLpase < 1f)
   {
    _normalizedTimeLpase += Time.deltaTime / _timeToChange;
    
    _liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLpase);

    yield return true;
   }
  }

  private void ChangeDropperLiquidLevelInstantly()
  {
   ps_drop.Play(true);
   
   // This is a relative change, so the final level depends on how many calls run before
   // CancelInvoke.
   liquidAnimator_dropper.level -= 0.05f;
  }

  private IEnumerator ChangeSolutionMaterialColor(MeshRenderer _mr, Color32 _finalColor, float _timeToChange)
  {
   Color32 _startColor = (Color32)_mr.material.color;

   float _normalizedTimeLapse = 0;

   while (_normalizedTimeLapse < 1f)
   {
    _normalizedTimeLapse += Time.deltaTime / _timeToChange;

    Color32 _color = Color32.Lerp(_startColor, _finalColor, _normalizedTimeLapse);

    // The same colour is written to both the _Color and _SColor shader properties.
    _mr.material.SetColor("_Color", _color);
    _mr.material.SetColor("_SColor", _color);

    yield return true;
   }
  }
  #endregion
  
  #region Animation Utilities

  private void PlayAnimation(Animation _anim, string _animName)
  {
   // Resetting speed and time makes a restart begin from frame 0 even if the clip was left paused
   // by an earlier run.
   _anim[_animName].speed = 1;
   _anim[_animName].time = 0;
   _anim.Play(_animName);
  }
  
  private void PauseAnimation(Animation _anim, string _animName)
  {
   _anim[_animName].speed = 0;
  }
  
  private void ResumeAnimation(Animation _anim, string _animName)
  {
   _anim[_animName].speed = 1;
  }

  #endregion
  
  #region Button related
  private void DisableButton(string _buttonKey)
  {
   // Null and empty keys are ignored, so str_testInTab1 can mean "nothing next" before any test
   // and after the last one.
   if (_buttonKey == null || _buttonKey == string.Empty)
    return;

   parameterData.worldSpaceButton[_buttonKey].Disable();
  }

  private void EnableButton(string _buttonKey)
  {
   if (_buttonKey == null || _buttonKey == string.Empty)
    return;

   parameterData.worldSpaceButton[_buttonKey].Enable();
  }
  #endregion
}
