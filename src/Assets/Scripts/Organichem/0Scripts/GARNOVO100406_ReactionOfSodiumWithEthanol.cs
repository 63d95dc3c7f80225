/*
 * Runs a one-shot animation of sodium being dropped into ethanol, driven by a Start button and a
 * Reset button. On Start the tongs and sodium children are cached with their starting transforms,
 * and a tab is created whose two world-space buttons follow the tongs. The script then listens for
 * UIManager parameter changes. The start coroutine times the tongs and sodium animations, hands
 * the sodium between parents, plays the ripples and swaps the labels. Reset first moves the
 * camera, then puts every object back to its cached state.
 */
using System;
using System.Collections;
using UnityEngine;
using PelmeLix;

/// <summary>
/// SetInitialParameters must run before CreateUI, because the buttons are anchored to tr_tongs,
/// which is only assigned there.
/// </summary>
public class GARNOVO100406_ReactionOfSodiumWithEthanol : MonoBehaviour
{
 #region Variables

  #region Serialized
  #region Camera

  [Header("Camera")] 
  [SerializeField] private Transform tr_cameraTarget;
  [SerializeField] private Transform tr_cameraLocation;

  #endregion
  #region Label objects

  [Header("Label objects")] 
  [SerializeField] private GameObject go_labelObjectForEthanol;
  [SerializeField] private GameObject go_labelObjectForSodiumEthoxide;
  [SerializeField] private GameObject go_labelObjectForH2Gas;
  #endregion
  #region Beaker
  [Header("Beaker")] 
  [SerializeField] private ParticleSystem ps_waterRipples;
  #endregion
  #region Tongs

  [Header("Tongs")]
  [SerializeField] private Animation anim_tongsSetup;

  #endregion  
  #region Sodium
  [Header("Sodium")] 
  [SerializeField] private Transform tr_sodiumSetup;
  #endregion
  
  #endregion
  #region Private

  private ParameterData parameterData;

  #region Tongs

  /// <summary>
  /// The moving part of the tongs is the first child of the animated root; its local pose is saved
  /// so Reset can undo the animation.
  /// </summary>
  private Transform tr_tongs;
  private Vector3 vec_initialPositionOfTongs;
  private Vector3 vec_initialEulerOfTongs;

  #endregion
  #region Sodium

  private Transform tr_sodium;

  private Animation anim_sodiumSetup;

  private Vector3 vec_initialPositionOfSodium;
  private Vector3 vec_initialScaleOfSodium;

  #endregion
  #region Particle systems

  /// <summary>
  /// Found as the first child of the sodium piece, so it moves with the sodium wherever it is
  /// parented.
  /// </summary>
  private ParticleSystem ps_fizz;

  #endregion
  #region String variables

  private string str_reactionOfSodiumWithEthanol = "reactionOfSodiumWithEthanol";

  private string str_start = "start";
  private string str_reset = "reset";

  #endregion
  #region Vector3 variables

  /// <summary>
  /// One world-space unit above the tongs; the start and reset buttons share this offset.
  /// </summary>
  private Vector3 vec_startButtonOffset = new Vector3(0f, 1f, 0f);

  #endregion
  #region Animation related

  private string str_tongs = "GARNOVO100406_PutSodium";
  private string str_sodium = "GARNOVO100406_SodiumReaction";

  #endregion
  #endregion
  #endregion
  
  #region MonoBehaviour

  private void Start()
  {
   SetInitialParameters();
   CreateUI();
   SubscribeEvents();
  }
  
  private void OnDestroy()
  {
   UnsubscribeEvents();
  }
  
  #endregion MonoBehaviour
  
  #region In app UI
  
  private void CreateUI()
  {
   UIManager.AddTab(str_reactionOfSodiumWithEthanol);
   
   // Both buttons share the same anchor and offset, so they sit in the same spot in world space.
   UIManager.AddWorldSpaceButton(str_reactionOfSodiumWithEthanol, str_start, tr_tongs, vec_startButtonOffset);
   UIManager.AddWorldSpaceButton(str_reactionOfSodiumWithEthanol, str_reset, tr_tongs, vec_startButtonOffset);

   parameterData = UIManager.GetParameterData();

   // Reset stays disabled until the start coroutine finishes, so only one of the two buttons is
   // usable at a time.
   DisbaleButton(str_reset);
  }
  
  #endregion In app UI

  #region Set Initials

  private void SetInitialParameters()
  {
   #region Tongs stuff

   tr_tongs = anim_tongsSetup.transform.GetChild(0);
   
   vec_initialPositionOfTongs = tr_tongs.localPosition;
   vec_initialEulerOfTongs = tr_tongs.localEulerAngles;
   
   #endregion
   
   #region Sodium stuff

   tr_sodium = tr_sodiumSetup.GetChild(0);
   
   anim_sodiumSetup = tr_sodiumSetup.GetComponent<Animation>();

   // Position and scale are cached because the sodium animation changes them and Reset writes them
   // back.
   vec_initialPositionOfSodium = tr_sodium.localPosition;
   vec_initialScaleOfSodium = tr_sodium.localScale;

   #endregion
   
   #region Particle systems

   ps_fizz = tr_sodium.GetChild(0).GetComponent<ParticleSystem>();

   #endregion
  }
  
  #endregion Set Initials
  
  #region Subscribe and Unsubscribe events
  
  private void SubscribeEvents()
  {
   UIManager.OnParametersChange += OnParameterChange;
  }
  
  private void UnsubscribeEvents()
  {
   UIManager.OnParametersChange -= OnParameterChange;
  }
  
  #endregion Subscribe and Unsubscribe events

  #region On event receivers

  private void OnParameterChange(string _parameter)
  {
   if (_parameter == str_start)
    StartCoroutine(OnStartClick());
   else if (_parameter == str_reset)
    OnResetClick();
  }
  
  #endregion
  
  #region On UI Interactions

  private IEnumerator OnStartClick()
  {
   DisbaleButton(str_start);
   
   anim_tongsSetup.Play();

   // The waits below are matched to points in the tongs clip; changing the clip means retiming
   // these numbers.
   yield return new WaitForSeconds(1.166f);

   // Assigning the parent keeps the world position, so the sodium stays where it is and from now
   // on moves with the tongs.
   tr_sodium.parent = tr_tongs;

   yield return new WaitForSeconds(.664f);

   // Handing the sodium back lets the sodium setup's own animation move it from here on.
   tr_sodium.parent = tr_sodiumSetup;

   anim_sodiumSetup.Play();

   yield return new WaitForSeconds(.332f);
   
   // The pause freezes the tongs for 0.664 s while the sodium animation plays, then the tongs clip
   // resumes.
   Utilities.PauseAnimation(anim_tongsSetup, str_tongs);
   
   yield return new WaitForSeconds(.664f);

   Utilities.ResumeAnimation(anim_tongsSetup, str_tongs);

   ps_waterRipples.Play();

   yield return new WaitForSeconds(3f);

   go_labelObjectForH2Gas.SetActive(true);
   
   UIManager.ShowTip(1);
   
   yield return new WaitForSeconds(3f);
   
   ps_waterRipples.Stop();
   
   go_labelObjectForEthanol.SetActive(false);
   go_labelObjectForSodiumEthoxide.SetActive(true);

   // Since the sodium clip started, the coroutine has waited 0.332 + 0.664 + 3 + 3 = 6.996 s. For
   // example, a 10 s clip gives a wait of 3.004 s, so Reset is enabled when the sodium clip ends.
   yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_sodiumSetup, str_sodium) - (.332f + .664f) - 6f);
   
   EnableButton(str_reset);
  }
  
  private void OnResetClick()
  {
   CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget);
   
   // Invoke finds the method by name, so renaming Reset silently breaks this call; the 0.1 s delay
   // lets the camera change start first.
   Invoke("Reset", .1f);
  }
  
  #endregion

  #region Reset

  private void Reset()
  {
   anim_tongsSetup.Stop();
      
   tr_tongs.localPosition = vec_initialPositionOfTongs;
   tr_tongs.localEulerAngles = vec_initialEulerOfTongs;
   
   // Re-enables the sodium object in case it was deactivated during the run.
   tr_sodium.gameObject.SetActive(true);

   anim_sodiumSetup.Stop();
   
   tr_sodium.localPosition = vec_initialPositionOfSodium;
   tr_sodium.localScale = vec_initialScaleOfSodium;
      
   ps_waterRipples.Stop();
   // The fizz is stopped here but is never started in this script, so it must be started
   // elsewhere, for example by the sodium animation.
   ps_fizz.Stop();

   DisbaleButton(str_reset);
   EnableButton(str_start);
   
   go_labelObjectForSodiumEthoxide.SetActive(false);
   go_labelObjectForEthanol.SetActive(true);
   go_labelObjectForH2Gas.SetActive(false);
  }
  
  #endregion

  private void EnableButton(string _buttonKey)
  {
   parameterData.worldSpaceButton[_buttonKey].Enable();
  }
  
  private void DisbaleButton(string _buttonKey)
  {
   parameterData.worldSpaceButton[_buttonKey].Disable();
  }
}
