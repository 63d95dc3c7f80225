/*
 * Drives a four-tab scene that shows a female body, its reproductive system, an animated cross
 * section and an ovum. Start finds the child transforms by path, creates the tabs and subscribes
 * OnTabChange to UIManager's tab event, and OnDestroy removes that handler. On each tab change,
 * running coroutines are stopped and every model is hidden. TabChangeProcess then turns on only
 * the models for the chosen tab and moves the camera. For the middle two tabs it plays the
 * cross-section clip forward or backward and fades the materials.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100802_FemaleReproductionSystem : MonoBehaviour
{
    #region Private Variables - Transforms
    /// <summary>
    /// Camera pair for the first tab. The second pair is shared by the second and third tabs, and
    /// the fourth pair is used by the ovum tab.
    /// </summary>
    Transform tr_cameraLocation;
    Transform tr_cameraTarget;

    Transform tr_cameraLocation2;
    Transform tr_cameraTarget2;

    Transform tr_cameraLocation4;
    Transform tr_cameraTarget4;

    /// <summary>
    /// Three views of the reproductive system: a static mesh, an animated skinned mesh that carries
    /// the cross-section clip, and an intersection mesh that fades in after the clip.
    /// </summary>
    Transform tr_femaleReproductiveSystem;
    Transform tr_femaleReproductiveSystemCrossSection;
    Transform tr_femaleReproductiveSystemAnimation;

    Transform tr_femaleBody;
    /// <summary>
    /// Comes from the animated reproductive-system object and plays the clip
    /// "GARNOVO100802_CrossSection".
    /// </summary>
    Animation anim_crossSection;
    #endregion Private Variables - Transforms


    // Ovum
    Transform tr_ovum;

    #region Private Variables - Others
    ParameterData parameters;
    // Tabs
    string[] tabs = { "tab1Name", "tab2Name", "tab3Name", "ovum" };
    #endregion Private Variables - Others


    #region MonoBehaviour Functions
    // Use this for initialization
    void Start()
    {
        // References must be found before SubscribeEvents, because OnTabChange uses these
        // transforms right away. A tab event that arrived first would meet null fields.
        GetReferences();
        CreateUI();
        SubscribeEvents();
    }
    #endregion MonoBehaviour FUnctions


    #region Called in Start
    void GetReferences()
    {
        // transform.Find returns null for a path that does not exist, and the later SetActive
        // calls would then throw.
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");

        tr_cameraLocation2 = transform.Find("CameraSetup/CameraLocation2");
        tr_cameraTarget2 = transform.Find("CameraSetup/CameraTarget2");

        tr_cameraLocation4 = transform.Find("CameraSetup/CameraLocation4");
        tr_cameraTarget4 = transform.Find("CameraSetup/CameraTarget4");

        tr_femaleBody = transform.Find("Setup/Female HumanBody");


        tr_femaleReproductiveSystem = transform.Find("Setup/Female Reproductive System");
        tr_femaleReproductiveSystemAnimation = transform.Find("Setup/Female Reproductive System Animation");
        tr_femaleReproductiveSystemCrossSection = transform.Find("Setup/Female Reproductive System Intersection");

        // Depends on tr_femaleReproductiveSystemAnimation being found on the line above.
        anim_crossSection = tr_femaleReproductiveSystemAnimation.GetComponent<Animation>();

        tr_ovum = transform.Find("Setup/Ovum");
    }
    #endregion Called in Start

    #region Called in OnDestroy
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    #endregion Called in OnDestroy


    #region UI
    void CreateUI()
    {
        // Create all tabs
        for (int _index = 0; _index < tabs.Length; _index++)
        {
            // Tabs are added in array order, so array index 0 to 3 matches the cases in
            // TabChangeProcess.
            UIManager.AddTab(tabs[_index]);
        }

        // Get Parameters
        parameters = UIManager.GetParameterData();

        // show tip after a delay
        Invoke("ShowTip", .1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip();
    }
    #endregion UI

    #region Scene And Parameter Control

    void OnTabChange(int _previousTab, int _currentTab)
    {
        // Stops a pending TabChangeProcess, such as the third tab's 2.5 s wait, so its later fades
        // do not apply to the new tab.
        StopAllCoroutines();
        // Hiding everything first means each case below only has to enable what it shows.
        ResetValues();

        // _currentTab passed is always incremented by 1 and ranges from 1 to 4
        // Since tab indices range from 0 to 3, we need to decrement the _currentTab by 1
        StartCoroutine(TabChangeProcess(_currentTab - 1, _previousTab));

        // The tip is shown on every tab change, as well as once shortly after startup.
        UIManager.ShowTip();
    }

    //resetting all the values before scene switch
    void ResetValues()
    {
        tr_femaleBody.gameObject.SetActive(false);
        tr_femaleReproductiveSystem.gameObject.SetActive(false);
        tr_femaleReproductiveSystemAnimation.gameObject.SetActive(false);
        tr_femaleReproductiveSystemCrossSection.gameObject.SetActive(false);
        tr_ovum.gameObject.SetActive(false);
    }

    // Coroutine. Fires on switching tabs
    System.Collections.IEnumerator TabChangeProcess(int _currentTab, int preTab)
    {
        // Any index outside 0 to 3 leaves every model hidden and the camera unchanged.
        switch (_currentTab)
        {
            case 0:
                tr_femaleBody.gameObject.SetActive(true);
                tr_femaleReproductiveSystem.gameObject.SetActive(true);
                CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1f, false);


                CameraManager.SetCameraPan(-5f, 5f, -5f, 5f);
                break;
            case 1:
                tr_femaleBody.gameObject.SetActive(true);

                CameraManager.ChangeCameraTarget(tr_cameraLocation2, tr_cameraTarget2, 1f, false);

                CameraManager.SetCameraPan(-3f, -0.8f, 1f, 3f);

                // preTab is passed through without the decrement, so this compares against
                // UIManager's own numbering. If it matches, the static system is shown and no clip
                // plays.
                if (preTab == 1)
                {
                    tr_femaleReproductiveSystem.gameObject.SetActive(true);
                    tr_femaleReproductiveSystemAnimation.gameObject.SetActive(false);
                }
                else
                {
                    tr_femaleReproductiveSystem.gameObject.SetActive(false);
                    tr_femaleReproductiveSystemAnimation.gameObject.SetActive(true);

                    // Forces the animated mesh opaque, because the third tab fades it to zero and
                    // that alpha would otherwise persist.
                    ChangeReproductiveSystemAnimationAlphaToOne();
                    // A zero-second wait still yields, so the clip is reversed one frame after the
                    // object is activated.
                    yield return new WaitForSeconds(0);

                    CrossSectionAnimationInReverse();
                }

                break;
            case 2:

                CameraManager.ChangeCameraTarget(tr_cameraLocation2, tr_cameraTarget2, 1f, false);
                CameraManager.SetCameraPan(-3f, -0.8f, 1f, 3f);

                tr_femaleReproductiveSystemAnimation.gameObject.SetActive(true);

                ChangeReproductiveSystemAnimationAlphaToOne();
                // The clip runs forward at triple speed. After 2.5 s the animated mesh fades out
                // while the intersection mesh fades in, both with 0.5 as the last argument.
                CrossSectionAnimation();
                yield return new WaitForSeconds(2.5f);
                ChangeReproductiveSystemAnimationAlphaToZero();
                ChangeCrossSectionAlphaToOne();
                break;
            case 3:

                // Uses 0.5 instead of the 1 used by the other tabs.
                CameraManager.ChangeCameraTarget(tr_cameraLocation4, tr_cameraTarget4, 0.5f, false);
                tr_ovum.gameObject.SetActive(true);
                break;
        }
    }

    void ChangeReproductiveSystemAnimationAlphaToOne()
    {
        Utilities.ChangeMaterialAlpha(tr_femaleReproductiveSystemAnimation.GetComponent<SkinnedMeshRenderer>().material, 1f, 0f);
    }

    void ChangeReproductiveSystemAnimationAlphaToZero()
    {
        Material _material = tr_femaleReproductiveSystemAnimation.GetComponent<SkinnedMeshRenderer>().material;
        Utilities.ChangeMaterialAlpha(_material, 0f, 0.5f);
    }

    void ChangeCrossSectionAlphaToOne()
    {
        Material _material = tr_femaleReproductiveSystemCrossSection.GetComponent<MeshRenderer>().material;
        // The render mode is switched before the object is activated and its alpha is raised to 1.
        Utilities.ChangeRenderMode(_material, BlendMode.Fade);
        tr_femaleReproductiveSystemCrossSection.gameObject.SetActive(true);

        Utilities.ChangeMaterialAlpha(_material, 1f, 0.5f);
    }

    void CrossSectionAnimationInReverse()
    {
        // Starting at the clip's length with speed -3 plays it from end to start at three times
        // normal speed, so a clip of length L takes L/3 seconds.
        anim_crossSection["GARNOVO100802_CrossSection"].time = anim_crossSection["GARNOVO100802_CrossSection"].length;
        anim_crossSection["GARNOVO100802_CrossSection"].speed = -3;
        anim_crossSection.Play("GARNOVO100802_CrossSection");
    }
    void CrossSectionAnimation()
    {
        // Restarts from time 0 at triple speed. It mirrors CrossSectionAnimationInReverse.
        anim_crossSection["GARNOVO100802_CrossSection"].time = 0;
        anim_crossSection["GARNOVO100802_CrossSection"].speed = 3;
        anim_crossSection.Play("GARNOVO100802_CrossSection");
    }
    #endregion Scene And Parameter Control

    #region Event Subscription
    void SubscribeEvents()
    {
        // Paired with UnsubscribeEvents in OnDestroy, so the static event keeps no reference to a
        // destroyed object.
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion Event Subscription
}
