/*
 * Shows either the uncooked or the cooked rice model and plays or stops named clips on the
 * Animation component on this GameObject for the solar cooker script. The two End methods hand
 * control back to scr_solarCooker: one starts the cooking timer and temperature rise, the other
 * shows the proceed button.
 */
using UnityEngine;

public class GARNOVO101405_SolarCookerWithPot : MonoBehaviour {

    public GARNOVO101405_SolarCooker    scr_solarCooker;										//this script is attached to eachother

    public GameObject				go_cooked;												
    public GameObject				go_uncooked;

    Animation						anim_solarCooker;

    void Start(){

        // PlayPotAnimation, StopPotAnimation and IsPlaying use this reference, so they rely on
        // Start having run first.
        anim_solarCooker = GetComponent<Animation>();										//get animation component attached to the same GO

        ChangeRice(true, false);															//uncooked rice only, bydefault
    }

    public void PlayPotAnimation(string _animName){
        
        anim_solarCooker.Play(_animName);
    }

    public void StopPotAnimation(string _animName){
        
        anim_solarCooker.Stop(_animName);
    }

    public bool IsPlaying(string _animName){
        
        return anim_solarCooker.IsPlaying(_animName);
    }

    void OnPlacePotInsideCookerEnd(){
        
        scr_solarCooker.StartTimer();
    }

    void OnPlacePotOutsideCookerEnd(){
       
        scr_solarCooker.ShowProceedButton();
    }
   
    /// <summary>
    /// SolarCooker passes (true, false) on reset and (false, true) once cooking time has elapsed.
    /// </summary>
    public void ChangeRice(bool _uncookedRice, bool _cookedRice){
        
        go_uncooked.SetActive(_uncookedRice);
        go_cooked.SetActive(_cookedRice);
    }
}
