/*
 * Runs the hypermetropia counterpart of the three-tab lens scene: distance sliders from 0.3 to 10
 * move a tree and its image and set the blur, and a convex lens can be placed on tabs 2 and 3.
 * During a drag, OnSliderValueChange applies each value directly. On mouse release,
 * AdjustCorrectVisionCoroutine blends image position, blur and the pupil clip over 0.5 s. Here
 * blur is kept near the eye, below nearPoint + 0.5, rather than far from it. Placing or removing
 * the lens snaps the image and blur at once through CorrectionAfterLens, and a tab change resets
 * lens, rays, slider, eyeball scale and camera.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO101104_Hypermetropia : MonoBehaviour
{
    public Animation anim_pupilCrossSection;

    #region Private Serialized Variables
    [SerializeField] private Transform tr_DynamicObjects;
    [SerializeField] private Transform tr_screenImage;
    [SerializeField] private Transform tr_eyeBall;
    [SerializeField] private Transform tr_convexLens;
    [SerializeField] private Transform tr_rays;
    #endregion

    #region Private Variables
    private Transform tr_tree;
    private Transform tr_treeImage;
    private Transform tr_lens;
    /// <summary>
    /// sharedMaterial: every _Factor write here changes the material shared by all its renderers.
    /// </summary>
    private Material mat_blurMaterial;
    /// <summary>
    /// Captured once at start; the image-target and lens-correction code copy it and replace only
    /// x.
    /// </summary>
    private Vector3 vec3_initialTreeImagePos;
    private bool lensPlaced;
    /// <summary>
    /// Raised on the first slider event of a drag and cleared by OnPointerUp, so the pre-drag value
    /// is latched once per drag.
    /// </summary>
    private bool isSliderChanaging;
    private float initialSliderValue;
    /// <summary>
    /// sliderValue holds the last value applied through OnSliderValueChange, and initialSliderValue
    /// holds its value when the current drag began.
    /// </summary>
    private float sliderValue;

    /// <summary>
    /// Distance 4 is the reset value for every tab's slider and the zero point of the blur mapping.
    /// The settle checks use 4 + 0.5 = 4.5.
    /// </summary>
    private float nearPoint = 4;
    /// <summary>
    /// One-based tab number; sliders are looked up with currentTab - 1 and lens buttons with
    /// currentTab - 2.
    /// </summary>
    private int currentTab = 1;

    private ParameterData parameters; 
    private string[] str_tabNames = new string[] { "tabName", "tabName2", "tabName3" };
    private string[] str_sliders = new string[] { "sliderName", "sliderName2", "sliderName3" };
    private string[] str_placeLens = new string[] { "placeLens", "placeLens2" };
    private string[] str_removeLens = new string[] { "removeLens", "removeLens2" };
    #endregion

    #region private functions

    private void Start()
    {
        // parameters is only assigned inside CreateUI, so that call must precede
        // SetInitialParamters.
        CreateUI();
        SetInitialParamters();
        SubscribeEvents();
    }

    private void SetInitialParamters()
    {
        UIManager.DisableViewCube(true, true);

        tr_tree = tr_DynamicObjects.Find("Tree");
        tr_treeImage = tr_DynamicObjects.Find("TreeImage");
        tr_lens = tr_DynamicObjects.Find("Lens");

        mat_blurMaterial = tr_screenImage.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
        vec3_initialTreeImagePos = tr_treeImage.position;

        // Tab 1 opens at 8. initialSliderValue is still 0, so the first settle plays the pupil
        // clip from normalizedTime 1 to 1 - 8/10 = 0.2.
        parameters.slider[str_sliders[0]].value = 8;

        OnSliderValueChange(8);
        // Started by name so the string StopCoroutine calls can stop it. On tab 1 the blur target
        // is 0, so the opening blur fades out.
        StartCoroutine("AdjustCorrectVisionCoroutine");
        Invoke("ShowTip1", 1);
    }

    // Function to show tip for tab 1. Added to allow delay
    private void ShowTip1()
    {
        UIManager.ShowTip(1);
    }

    private void CreateUI()
    {
        for (int i = 0; i < str_tabNames.Length; i++)
        {
            UIManager.AddTab(str_tabNames[i]);

            UIManager.AddSlider(str_tabNames[i], str_sliders[i], "m", 0.3f, 10.0f, 4);

            // Lens buttons exist only for tabs 2 and 3. Tab i+1 gets pair index i-1, and both
            // buttons sit at the same offset from the eyeball.
            if (i > 0)
            {
                UIManager.AddWorldSpaceButton(str_tabNames[i], str_placeLens[i - 1], tr_eyeBall, new Vector3(-1f, 2, 0));
                UIManager.AddWorldSpaceButton(str_tabNames[i], str_removeLens[i - 1], tr_eyeBall, new Vector3(-1f, 2, 0));
            }
        }

        parameters = UIManager.GetParameterData();

        // Only the place button of each pair starts usable.
        parameters.worldSpaceButton[str_removeLens[0]].Disable();
        parameters.worldSpaceButton[str_removeLens[1]].Disable();
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    private void OnDestroy()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnTabChange(int _previousScene, int _currentScene)
    {
        // Re-selecting the current tab does nothing, so the scene is not reset.
        if (_currentScene == currentTab) return;

        // Drops a pending ShowTip1 from the previous tab.
        CancelInvoke();
        StopAllCoroutines();
        // SceneTransitionProcess runs up to its first yield inside this call, before currentTab is
        // updated on the next line. Code before that yield sees the old tab, and the delayed
        // ShowTip1 runs after the update.
        StartCoroutine(SceneTransitionProcess(_currentScene));
        currentTab = _currentScene;
    }

    IEnumerator SceneTransitionProcess(int _currentScene)
    {
        // Clears the lens first, so the slider reset below does not move the lens ray points.
        tr_convexLens.gameObject.SetActive(false);
        lensPlaced = false;
        ChangeRays(false);

        switch (_currentScene)
        {
            case 1:
                parameters.slider[str_sliders[0]].value = nearPoint;
                OnSliderValueChange(nearPoint);
                tr_eyeBall.localScale = new Vector3(1, 1, 1);
                break;
            case 2:
                parameters.slider[str_sliders[1]].value = nearPoint;
                OnSliderValueChange(nearPoint);
                tr_eyeBall.localScale = new Vector3(1, 1, 1);
                parameters.worldSpaceButton[str_removeLens[0]].Disable();
                parameters.worldSpaceButton[str_placeLens[0]].Enable();
                break;
            case 3:
                parameters.slider[str_sliders[2]].value = nearPoint;
                // Tab 3 resets through OnSliderValueChange2, whose image mapping runs from 4.9 to
                // 3.5 and which does not update sliderValue. The eyeball is shortened to 0.9 on z.
                OnSliderValueChange2(nearPoint);
                tr_eyeBall.localScale = new Vector3(1f, 1, 0.9f);
                parameters.worldSpaceButton[str_removeLens[1]].Disable();
                parameters.worldSpaceButton[str_placeLens[1]].Enable();
                break;
        }

        // Moves the camera to the CameraSetup children, with the same 0.5 s figure as the wait
        // below.
        CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, true);

        yield return new WaitForSeconds(0.5f);

        // The tip arrives about 1 s after the switch: 0.5 s wait plus 0.5 s invoke delay.
        Invoke("ShowTip1", 0.5f);
    }

    private void OnParameterChange(string _parameter)
    {
        // Every slider, tab 3's included, is applied through OnSliderValueChange with the 5.1 to
        // 3.7 image mapping.
        if (_parameter == str_sliders[0])
        {
            if (!isSliderChanaging)
            {
                isSliderChanaging = true;
                initialSliderValue = sliderValue;
            }
            OnSliderValueChange(parameters.slider[_parameter].value);
        }
        else if (_parameter == str_sliders[1])
        {
            if (!isSliderChanaging)
            {
                isSliderChanaging = true;
                initialSliderValue = sliderValue;
            }
            OnSliderValueChange(parameters.slider[_parameter].value);
        }
        else if (_parameter == str_sliders[2])
        {
            if (!isSliderChanaging)
            {
                isSliderChanaging = true;
                initialSliderValue = sliderValue;
            }
            OnSliderValueChange(parameters.slider[_parameter].value);
        }

        else if (_parameter == str_placeLens[0] || _parameter == str_placeLens[1])
        {
            PlaceRemoveLens(true);
        }
        else if (_parameter == str_removeLens[0] || _parameter == str_removeLens[1])
        {
            PlaceRemoveLens(false);
        }
    }

    // Entry point for Place/Remove Lens
    void PlaceRemoveLens(bool _place)
    {
        StartCoroutine(PlaceRemoveLensDelay(_place));
    }

    IEnumerator PlaceRemoveLensDelay(bool _place)
    {
        // Stops a running settle so it cannot overwrite the snapped lens result.
        StopCoroutine("AdjustCorrectVisionCoroutine");

        // Disable Lens button and enable remove button and vice versaa
        if (_place)
        {
            // currentTab - 2 gives index 0 on tab 2 and 1 on tab 3. The pressed button is disabled
            // before the 0.3 s wait so it cannot be pressed twice.
            parameters.worldSpaceButton[str_placeLens[currentTab - 2]].Disable();
            lensPlaced = true;
        }
        else
        {
            parameters.worldSpaceButton[str_removeLens[currentTab - 2]].Disable();
            lensPlaced = false;
        }

        // Change lens and rays
        tr_convexLens.gameObject.SetActive(_place);

        // When the lens is placed, this also moves its ray points to the current slider distance.
        ChangeRays(lensPlaced);

        // Apply changes to tree image post lens and after removal of lens
        CorrectionAfterLens();

        // Neither button of the pair is usable during this 0.3 s.
        yield return new WaitForSeconds(0.3f);

        if (_place)
        {
            parameters.worldSpaceButton[str_removeLens[currentTab - 2]].Enable();
        }
        else
        {
            parameters.worldSpaceButton[str_placeLens[currentTab - 2]].Enable();
        }

        // After removal nothing reapplies the slider, so the state left by CorrectionAfterLens
        // stays until the next slider move.
        UIManager.ShowTip(2);
    }

    void CorrectionAfterLens()
    {
        if (lensPlaced)
        {
            Vector3 targetPosition = vec3_initialTreeImagePos;
            if(currentTab == 3)
                targetPosition.x = 4.4f;

            tr_treeImage.position = targetPosition;
            // Blur 0 means a sharp image while the lens is in place.
            mat_blurMaterial.SetFloat("_Factor", 0);
        }
        else
        {
            // Without the lens the image is snapped, not eased. Tab 2 uses the same mapping as
            // OnSliderValueChange, tab 3 uses the same as OnSliderValueChange2, and tab 1 keeps
            // the start position.
            float _value = parameters.slider[str_sliders[currentTab - 1]].value;
            Vector3 targetPosition = vec3_initialTreeImagePos;

            if(currentTab == 2)
            {
                targetPosition.x = Utilities.GetLinearValue(0.3f, 10, 5.1f, 3.7f, _value);
            }
            else if(currentTab == 3)
            {
                targetPosition.x = Utilities.GetLinearValue(0.3f, 10, 4.9f, 3.5f, _value);
            }

            tr_treeImage.position = targetPosition;
            // The blur is set to a fixed 4 regardless of the slider.
            mat_blurMaterial.SetFloat("_Factor", 4);
        }
    }

    /* Master Function to Adjust the tree, image position, image blur and rays in case of value change 
     * of slider1 on tab1 */
    private void OnSliderValueChange(float _value)
    {
        // Stored first, so the next drag latches this as its starting value.
        sliderValue = _value;

        // Interrupts any settle so it does not fight the direct updates during a drag.
        StopCoroutine("AdjustCorrectVisionCoroutine");

        //Adjust tree and image position 
        tr_tree.position = new Vector3(Utilities.GetLinearValue(0.3f, 10, 1.5f, -5.5f, _value), -1.14f, 0);

        // The tree's x pairs slider 0.3 with 1.5 and 10 with -5.5. The image target pairs them
        // with 5.1 and 3.7.
        Vector3 targetPosition = new Vector3(Utilities.GetLinearValue(0.3f, 10, 5.1f, 3.7f, _value), 0.226f, 0);
        StopCoroutine("adjustTreeImgPosition");
        // Restarting by name replaces the previous easing rather than running two at once.
        StartCoroutine("adjustTreeImgPosition", targetPosition);

        // Adjust image blur
        float blurFactor = Utilities.GetLinearValue(nearPoint, 10, 0, 12, _value);
        // The arguments pair distance 4 (nearPoint) with blur 0 and distance 10 with blur 12.
        mat_blurMaterial.SetFloat("_Factor", blurFactor);

        // Adjust rays in case of lens placed
        if (lensPlaced)
        {
            // Lens ray points follow the slider only while the lens is shown.
            AdjustLensRayPoints(_value);
        }
    }

    /* Master Function to Adjust the tree, image position, image blur and rays in case of value change 
     * of slider2 on tab3 */
    private void OnSliderValueChange2(float _value)
    {
        StopCoroutine("AdjustCorrectVisionCoroutine");

        //Adjust tree and image position 
        tr_tree.position = new Vector3(Utilities.GetLinearValue(0.3f, 10, 1.5f, -5.5f, _value), -1.14f, 0);

        // Same tree mapping, but the image pairs 0.3 with 4.9 and 10 with 3.5.
        Vector3 targetPosition = new Vector3(Utilities.GetLinearValue(0.3f, 10, 4.9f, 3.5f, _value), 0.226f, 0);
        StopCoroutine("adjustTreeImgPosition");
        StartCoroutine("adjustTreeImgPosition", targetPosition);

        // Adjust image blur
        float blurFactor = Utilities.GetLinearValue(nearPoint, 10, 0, 12, _value);
        mat_blurMaterial.SetFloat("_Factor", blurFactor);

        // Adjust rays in case of lens placed
        if (lensPlaced)
        {
            AdjustLensRayPoints(_value);
        }
    }

    // Function to lerp image position to specified vector3 position
    IEnumerator adjustTreeImgPosition(Vector3 _vec_targetPosition)
    {
        float _t = 0;
        while (_t < 1)
        {
            // Interpolating from the current position each frame gives an ease-out. Since t gains
            // ten times the frame time, it finishes in about 0.1 s.
            tr_treeImage.position = Vector3.Lerp(tr_treeImage.position, _vec_targetPosition, _t);
            _t += Time.deltaTime * 10;
            yield return null;
        }
        yield return 0;
    }

    private void Update()
    {
        // Any left-button release ends a drag; this is what triggers the settle after slider
        // movement.
        if (Input.GetMouseButtonUp(0))
        {
            if (isSliderChanaging)
                OnPointerUp();
        }
    }

    private void OnPointerUp()
    {
        isSliderChanaging = false;

        // Auto adjust blur and image position coroutine
        StopCoroutine("AdjustCorrectVisionCoroutine");
        StartCoroutine("AdjustCorrectVisionCoroutine");
    }

    IEnumerator AdjustCorrectVisionCoroutine()
    {
        // The distance is read from the current tab's slider, not from sliderValue.
        float _distance = parameters.slider[str_sliders[currentTab - 1]].value;
        float _startBlur = mat_blurMaterial.GetFloat("_Factor");
        float _targetBlur = GetTargetBlurFactor(_distance);

        Vector3 _imageStartPosition = tr_treeImage.position;
        Vector3 _imageTargetPosition = GetImageTargetPosition(_distance);

        // The clip's normalizedTime is 1 at slider 0 and 0 at slider 10. For example, a drag from
        // 6 to 2 plays 0.4 to 0.8.
        float animationStartTime = 1 - (initialSliderValue / 10);
        float animationEndtTime = 1 - (sliderValue / 10f);


        float _t = 0;
        anim_pupilCrossSection.Play();
        while (_t < 1)
        {
            tr_treeImage.position = Vector3.Lerp(_imageStartPosition, _imageTargetPosition, _t);
            anim_pupilCrossSection["GARNOVO1011_PupilDilationCrossSection"].normalizedTime =  Mathf.Lerp(animationStartTime, animationEndtTime, _t);
            float _currentBlur = Mathf.Lerp(_startBlur, _targetBlur, _t);
            mat_blurMaterial.SetFloat("_Factor", _currentBlur);

            // Dividing by 0.5 gives a 0.5 s blend at any frame rate.
            _t += Time.deltaTime / 0.5f;
            yield return null;
        }

        anim_pupilCrossSection.Stop();
        // Final snap, because the loop stops with t still under 1 on its last frame.
        tr_treeImage.position = _imageTargetPosition;
    }

    private float GetTargetBlurFactor(float _distance)
    {
        float blur = 0;
        // With the lens in place, the settled blur is always 0.
        if (lensPlaced) return blur;

        if (currentTab == 2 || currentTab == 3)
        {
            // On tabs 2 and 3 below 4.5, the target uses the same mapping as the live slider blur,
            // so the blur stays. From 4.5 up the image settles sharp. Tab 1 always settles at 0.
            blur = _distance < nearPoint + 0.5f ? Utilities.GetLinearValue(nearPoint, 10, 0, 12, _distance) : 0;
        }

        return blur;
    }

    private Vector3 GetLensTargetScale(float _distance)
    {
        // The lens z scale starts at 15 on tabs 1 and 3 and at 10.5 on tab 2. Distance 10 pairs
        // with 7.5 and 0.3 pairs with that start.
        float initialLength = (currentTab == 1 || currentTab == 3) ? 15 : 10.5f;
        Vector3 targetScale = new Vector3(7.5f, 7.5f, Utilities.GetLinearValue(10, 0.3f, 7.5f, initialLength, _distance));
        return targetScale;
    }

    private Vector3 GetImageTargetPosition(float _distance)
    {
        Vector3 targetPosition = vec3_initialTreeImagePos;

        if (currentTab == 2)
        {
            // On tab 2 with no lens, below 4.5, x is raised to 4.2 if lower and kept otherwise:
            // 3.8 becomes 4.2, 4.7 stays 4.7. Otherwise it returns to the start position.
            if (_distance < nearPoint + 0.5f && !lensPlaced)
            {
                targetPosition.x = tr_treeImage.position.x < 4.2f ? 4.2f : tr_treeImage.position.x;
            }
        }
        else if (currentTab == 3)
        {
            if (lensPlaced)
            {
                targetPosition.x = 4.4f;
                return targetPosition;
            }

            // On tab 3 without a lens, below 4.5 x is held at 4.4 or more, and from 4.5 up it is
            // set to 4.4. So the target x on tab 3 is never below 4.4.
            if (_distance < nearPoint + 0.5f)
            {
                targetPosition.x = tr_treeImage.position.x < 4.4f ? 4.4f : tr_treeImage.position.x;
            }
            else
            {
                targetPosition.x = 4.4f;
            }
        }

        return targetPosition;
    }

    // Enable and disable rays with/without lens
    void ChangeRays(bool _lensEnabled)
    {
        for (int i = 0; i < tr_rays.childCount; i++)
        {
            // Each child of tr_rays needs a GARNOVO1011020304_Rays component.
            tr_rays.GetChild(i).GetComponent<GARNOVO1011020304_Rays>().LensEnabled(_lensEnabled);
        }

        if (_lensEnabled)
        {
            // Uses the current tab's slider so the lens rays match right away.
            AdjustLensRayPoints(parameters.slider[str_sliders[currentTab - 1]].value);
        }
    }

    // Master function to Adjust Convex Lens ray position. 
    void AdjustLensRayPoints(float _distance)
    {
        // The pieces meet at distance 4, where each child's end x in the first range equals its
        // start x in the second (0.7, 0.582, -0.448, -0.574), so there is no jump. Only x moves; y
        // and z stay 0.
        if (_distance < 4)
        {
            tr_convexLens.GetChild(0).localPosition = new Vector3(Utilities.GetLinearValue(0.3f, 4, 1.19f, 0.7f, _distance), 0, 0);
            tr_convexLens.GetChild(1).localPosition = new Vector3(Utilities.GetLinearValue(0.3f, 4, 1.09f, 0.582f, _distance), 0, 0);
            tr_convexLens.GetChild(2).localPosition = new Vector3(Utilities.GetLinearValue(0.3f, 4, -0.93f, -0.448f, _distance), 0, 0);
            tr_convexLens.GetChild(3).localPosition = new Vector3(Utilities.GetLinearValue(0.3f, 4, -1.03f, -0.574f, _distance), 0, 0);
        }
        else
        {
            tr_convexLens.GetChild(0).localPosition = new Vector3(Utilities.GetLinearValue(4, 10, 0.7f, 0.557f, _distance), 0, 0);
            tr_convexLens.GetChild(1).localPosition = new Vector3(Utilities.GetLinearValue(4, 10, 0.582f, 0.426f, _distance), 0, 0);
            tr_convexLens.GetChild(2).localPosition = new Vector3(Utilities.GetLinearValue(4, 10, -0.448f, -0.298f, _distance), 0, 0);
            tr_convexLens.GetChild(3).localPosition = new Vector3(Utilities.GetLinearValue(4, 10, -0.574f, -0.437f, _distance), 0, 0);
        }
    }

    #endregion
}
