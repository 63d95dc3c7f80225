/*
 * Shows how object distance affects the image in the eye. A single slider from 0.3 to 10 m places
 * a tree, moves its image and sets a blur factor on a material. When the mouse is released after a
 * drag, a half-second coroutine moves the image back to its starting position, clears the blur and
 * scrubs the pupil cross-section clip. Start builds the UI first because later steps read
 * parameters. The rays animation then keeps the slider locked for two seconds. isSliderChanaging
 * marks a drag in progress and records the distance at its start.
 */
using System.Collections;
using UnityEngine;

public class GARNOVO101102_PowerOfAccommodation : MonoBehaviour
{
    // setup in scene
    public Animation anim_pupilCrossSection;
    [SerializeField] private Transform tr_DynamicObjects;
    [SerializeField] private Transform tr_screenImage;
    [SerializeField] private Transform tr_eyeBall;
    [SerializeField] private Transform tr_rays;

    // Setup in code
    private Transform tr_tree;
    private Transform tr_treeImage;
    private Transform tr_lens;
    private Material mat_blurMaterial;
    private Vector3 vec3_initialTreeImagePos;
    /// <summary>
    /// Lower end of the blur mapping: blur is mapped with endpoints 4 m → 0 and 10 m → 12.
    /// </summary>
    private float farPoint = 4.0f;
    private float objectDistance;
    private bool isSliderChanaging;
    private float initialObjectDistance;
    private PelmeLix.ParameterData parameters;
    private string str_tabNames = "tabName";
    private string str_sliders = "sliderName";
    private bool isTip3Shown;
    private bool isTip4Shown;

    private void Start()
    {
        CreateUI();
        SetInitialParamters();
        SubscribeEvents();
        StartCoroutine(RaysAnimation());
    }

    private void SetInitialParamters()
    {
        PelmeLix.UIManager.DisableViewCube(true, true);

        tr_tree = tr_DynamicObjects.Find("Tree");
        tr_treeImage = tr_DynamicObjects.Find("TreeImage");
        tr_lens = tr_DynamicObjects.Find("Lens");
        // sharedMaterial is the material shared by every renderer that uses it, so changing
        // _Factor here affects all of them.
        mat_blurMaterial = tr_screenImage.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
        vec3_initialTreeImagePos = tr_treeImage.position;

        // initialObjectDistance is still 0 at this point. The first AdjustCorrectVisionCoroutine
        // therefore scrubs the pupil clip from 1 (1 − 0/10) to 0.2 (1 − 8/10).
        parameters.slider[str_sliders].value = 8f;
        objectDistance = parameters.slider[str_sliders].value;
        OnSliderValueChange();
        StartCoroutine("AdjustCorrectVisionCoroutine");
        Invoke("ShowTip1AndTip2", 2f);
    }
    private void ShowTip1AndTip2()
    {
        PelmeLix.UIManager.ShowTip(1);
        Invoke("ShowTip2", 1f);
    }
    private void ShowTip2()
    {
        PelmeLix.UIManager.ShowTip(2);
    }

    private void CreateUI()
    {
        PelmeLix.UIManager.AddTab(str_tabNames);
        PelmeLix.UIManager.AddSlider(str_tabNames, str_sliders, "m", 0.3f, 10f, 4f, 1, null, null);

        parameters = PelmeLix.UIManager.GetParameterData();
        // Locked until RaysAnimation has waited two seconds.
        parameters.slider[str_sliders].interactable = false;
    }

    private void SubscribeEvents()
    {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }

    private IEnumerator RaysAnimation()
    {
        for (int i = 0; i < tr_rays.childCount; i++)
        {
            tr_rays.GetChild(i).GetComponent<GARNOVO1011020304_Rays>().StartRayAnimation(2f);
        }

        yield return new WaitForSeconds(2f);
        parameters.slider[str_sliders].interactable = true;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_sliders)
        {
            // Only the first change of a drag records the starting distance. Later changes in the
            // same drag keep it until OnPointerUp clears the flag.
            if (!isSliderChanaging)
            {
                isSliderChanaging = true;
                initialObjectDistance = objectDistance;
            }
            objectDistance = parameters.slider[_parameter].value;

            // Every change below 1 m or above 7 m calls ShowTip again, not just the first one.
            if (objectDistance < 1f)
            {
                PelmeLix.UIManager.ShowTip(4);
                isTip4Shown = true;
            }
            else if (objectDistance > 7f)
            {
                PelmeLix.UIManager.ShowTip(3);
                isTip3Shown = true;
            }

            OnSliderValueChange();
        } 
    }

    private void OnSliderValueChange()
    {
        StopCoroutine("AdjustCorrectVisionCoroutine");
        FindImageObjectPositionsAndBlurness();
    }

    private void FindImageObjectPositionsAndBlurness()
    {
        // Tree x runs from 1.5 at 0.3 m to −5.5 at 10 m. The image target x runs from 5.24 to 3.7
        // over the same range.
        tr_tree.position = new Vector3(PelmeLix.Utilities.GetLinearValue(0.3f, 10f, 1.5f, -5.5f, objectDistance), -1.14f, 0f);
        Vector3 _vec_targetImageScreenPosition = new Vector3(PelmeLix.Utilities.GetLinearValue(0.3f, 10f, 5.24f, 3.7f, objectDistance), 0.226f, 0f);
        StopCoroutine("adjustTreeImgPosition");
        StartCoroutine("adjustTreeImgPosition", _vec_targetImageScreenPosition);
        float _blurness = PelmeLix.Utilities.GetLinearValue(farPoint, 10f, 0f, 12f, objectDistance);
        mat_blurMaterial.SetFloat("_Factor", _blurness);
    }

    /// <summary>
    /// Each frame lerps from the current position with a growing _t, which gives an easing motion.
    /// Since _t grows by ten times the frame time, the move lasts about a tenth of a second.
    /// </summary>
    IEnumerator adjustTreeImgPosition(Vector3 _vec_targetPosition)
    {
        float _t = 0f;

        while(_t < 1f)
        {
            tr_treeImage.position = Vector3.Lerp(tr_treeImage.position, _vec_targetPosition, _t);
            
            _t += Time.deltaTime * 10;
            yield return null;
        }
        yield return 0;
    }

    private void Update()
    {
        // A left-button release anywhere on screen ends the drag. A release without a preceding
        // slider change does nothing.
        if (Input.GetMouseButtonUp(0) && isSliderChanaging)
        { 
            OnPointerUp();
        }
    }

    private void OnPointerUp()
    {
        isSliderChanaging = false;
        StopCoroutine("AdjustCorrectVisionCoroutine");
        StartCoroutine("AdjustCorrectVisionCoroutine");
    }

    /// <summary>
    /// _t grows by deltaTime / 0.5, so the run takes about half a second. The pupil time goes from
    /// 1 − start/10 to 1 − end/10. For example, a drag from 8 m to 2 m scrubs from 0.2 to 0.8.
    /// </summary>
    IEnumerator AdjustCorrectVisionCoroutine()
    {
        float _startBlur = mat_blurMaterial.GetFloat("_Factor");
        float animationStartTime = 1 - initialObjectDistance / 10f;
        float animationEndtTime = 1 - objectDistance / 10f;

        Vector3 _imageStartPosition = tr_treeImage.position;
        Vector3 _imageTargetPosition = GetImageTargetPosition();

        float _t = 0f;

        anim_pupilCrossSection.Play();
        while (_t < 1f)
        {
            tr_treeImage.position = Vector3.Lerp(_imageStartPosition, _imageTargetPosition, _t);
            anim_pupilCrossSection["GARNOVO1011_PupilDilationCrossSection"].normalizedTime = Mathf.Lerp(animationStartTime, animationEndtTime, _t);
            float _currentBlur = Mathf.Lerp(_startBlur, 0f, _t);
            mat_blurMaterial.SetFloat("_Factor", _currentBlur);

            _t += Time.deltaTime / 0.5f;
            yield return null;
        }
        anim_pupilCrossSection.Stop();
        // Snaps to the exact target, because the last loop step uses a _t just below 1.
        tr_treeImage.position = _imageTargetPosition;

    }

    /// <summary>
    /// The z scale runs from 7.5 at 10 m to 15 at 0.3 m, while x and y stay at 7.5.
    /// </summary>
    private Vector3 GetLensTargetScale()
    {
        Vector3 _vec_targetLensScale = new Vector3(7.5f,
                                                    7.5f,
                                                    PelmeLix.Utilities.GetLinearValue(10f, 0.3f, 7.5f, 15f, objectDistance));
        return _vec_targetLensScale;
    }
    /// <summary>
    /// Returns the tree image position recorded in SetInitialParamters, so every correction moves
    /// the image back to that spot.
    /// </summary>
    private Vector3 GetImageTargetPosition()
    {
        Vector3 _vec_targetImageScreenPosition = vec3_initialTreeImagePos;
        return _vec_targetImageScreenPosition;
    }
}
