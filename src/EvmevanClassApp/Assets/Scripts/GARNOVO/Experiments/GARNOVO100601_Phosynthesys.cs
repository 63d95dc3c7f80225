/*
 * Runs a three-stage photosynthesis demonstration, switching stages whenever the UI reports a tab
 * change. ProcessStep turns a one-based tab number into a coroutine. The principle stage fades in
 * elements, arrows and labels one after another. The leaf breakdown stage fades away the plant
 * body and leaf layers while moving the camera into the leaf cell. The photosynthesis stage gives
 * the cell a shield material and plays its arrows together with the interactions component. Stage
 * coroutines reset the scene objects they use through the Reset methods. The leafCellShown flag
 * tells the photosynthesis stage whether the breakdown stage already finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO100601_Phosynthesys : MonoBehaviour
{
    public GameObject go_customLabelsForExp;
    /// <summary>
    /// Only HideAllMaterials touches these; it zeroes their alpha directly on the Material objects,
    /// not on per-renderer copies.
    /// </summary>
    public Material[] materialsToFade;
    public Material mat_DarkGreen;
    public Material mat_LeafGreen;
    public Material mat_Purple;
    public Material mat_Shield;
    /// <summary>
    /// Entries 0 to 2 appear one per loop pass in PrincipleSteps; entry 3 is faded in from white
    /// and plays a pop-up animation.
    /// </summary>
    public Transform[] tr_principlElements;
    /// <summary>
    /// Entries 0 to 2 belong to the principle stage and 3 to 6 to the photosynthesis stage; entry 3
    /// must have both "Straight" and "Bend" children.
    /// </summary>
    public Transform[] tr_principleArrows;
    public ParticleSystem sunParticleSystem;
    public Transform[] tr_mainLeafParts;
    public Transform tr_plantBody;
    public Transform tr_leafCell;
    public Transform tr_principleElementLabels;
    public Transform tr_photosynElementLabels;
    public Transform tr_labels;
    /// <summary>
    /// Filled by GetGlowSprites with seven sprites, which GlowCellContents pulses at random.
    /// </summary>
    SpriteRenderer[] spr_cellContents;
    Color32 normalColor = new Color32(60, 90, 140, 255);
    Color32 highlightedColor = new Color32(40, 60, 100, 255);
    /// <summary>
    /// Zero-based index of the last stage started; -1 lets the first ProcessStep call always run.
    /// </summary>
    int prevStep = -1;
    /// <summary>
    /// Set true only when LeafBreakDownStep reaches its end, and cleared by ResetLeafBreakDown.
    /// </summary>
    bool leafCellShown = false;
    [HideInInspector]
    public float glowWaitTime;
    public GARNOVO100601_PhotosynthesisInteractions interactions;
    /// <summary>
    /// Arrow colours and glow sprites must be set up before the first stage starts fading or
    /// glowing; ProcessStep(0, 1) becomes stage 0.
    /// </summary>
    void Start()
    {
        SetUpArrowColors();
        GetGlowSprites();
        glowWaitTime = 0.65f;
        ProcessStep(0, 1);
        PelmeLix.UIManager.OnTabChange += ProcessStep;
    }

    void DisableLabels()
    {
    }

    /// <summary>
    /// Colours are set with alpha 0 so arrows stay invisible until FadeMeshes raises alpha; the
    /// four photosynthesis arrow clips run at double speed.
    /// </summary>
    void SetUpArrowColors()
    {
        SetArrowColor(tr_principleArrows[0], Color.white);
        SetArrowColor(tr_principleArrows[1], Color.blue);
        SetArrowColor(tr_principleArrows[2], Color.red);
        SetArrowColor(tr_principleArrows[3], Color.white);
        SetArrowColor(tr_principleArrows[4], Color.blue);
        SetArrowColor(tr_principleArrows[5], Color.yellow);
        SetArrowColor(tr_principleArrows[6], Color.red);
        tr_principleArrows[3].GetComponent<Animation>()["GARNOVO100601_CO2Arrow"].speed = 2f;
        tr_principleArrows[4].GetComponent<Animation>()["GARNOVO100601_H2OArrow"].speed = 2f;
        tr_principleArrows[5].GetComponent<Animation>()["GARNOVO100601_C6H12O2Arrow"].speed = 2f;
        tr_principleArrows[6].GetComponent<Animation>()["GARNOVO100601_O2Arrow"].speed = 2f;
    }

    /// <summary>
    /// Stopping each animation before playing its reset clip returns the arrow to its start pose
    /// even mid-clip.
    /// </summary>
    void ResetPhotoSynthesis()
    {

        tr_principleArrows[3].Find("Straight").gameObject.SetActive(false);
        tr_principleArrows[3].Find("Bend").gameObject.SetActive(false);
        tr_principleArrows[4].Find("Straight").gameObject.SetActive(false);
        tr_principleArrows[5].Find("Straight").gameObject.SetActive(false);
        tr_principleArrows[6].Find("Straight").gameObject.SetActive(false);

        for (int i = 3; i < 7; i++)
            tr_principleArrows[i].GetComponent<Animation>().Stop();

        tr_principleArrows[3].GetComponent<Animation>().Play("GARNOVO100601_CO2ArrowReset");
        tr_principleArrows[4].GetComponent<Animation>().Play("GARNOVO100601_H2OArrowReset");
        tr_principleArrows[5].GetComponent<Animation>().Play("GARNOVO100601_C6H12O2ArrowReset");
        tr_principleArrows[6].GetComponent<Animation>().Play("GARNOVO100601_O2ArrowReset");

        // Hides the leaf-part group and the sun so the stage starts with only the cell content.
        tr_mainLeafParts[0].parent.gameObject.SetActive(false);
        sunParticleSystem.Stop();

        ResetElementsAndArrows();
        interactions.StopAllInteractions();
        // Uses the principle label count for both label parents, so the photosynthesis label
        // parent needs at least as many children or GetChild throws.
        for (int i = 0; i < tr_principleElementLabels.childCount; i++)
        {
            tr_principleElementLabels.GetChild(i).gameObject.SetActive(false);
            tr_photosynElementLabels.GetChild(i).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Order matters: ResetPhotoSynthesis hides the leaf-part group, and ResetLeafBreakDown then
    /// turns it and the plant body back on, so the full plant ends visible.
    /// </summary>
    void ResetPrinciple()
    {
        tr_leafCell.gameObject.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            tr_principleArrows[i].GetComponent<Animation>().Stop();
            tr_principleArrows[i].GetComponent<Animation>().Play("GARNOVO100601_ArrowFirstReset");
        }
        ResetPhotoSynthesis();
        ResetLeafBreakDown();

    }

    void ResetLeafBreakDown()
    {
        tr_plantBody.gameObject.SetActive(true);
        // Undoes SetMaterialToFadeMode from the breakdown stage before restoring full alpha.
        SetMaterialToOpaqueMode(tr_plantBody);
        MakeMeshesVisible(tr_plantBody, 1);

        tr_mainLeafParts[0].parent.gameObject.SetActive(true);

        for (int i = 0; i < tr_mainLeafParts.Length; i++)
        {
            MakeMeshesVisible(tr_mainLeafParts[i], 1);
        }
        // Also restores the default cell materials that MakeCellsTranparent replaced.
        leafCellShown = false;
        MakeCellsNormal();
    }

    void ResetElementsAndArrows()
    {
        for (int i = 0; i < tr_principleArrows.Length; i++)
        {
            tr_principleArrows[i].gameObject.SetActive(false);
        }

        // Resets the pop-up clip before deactivating, so the next PrincipleSteps plays it from its
        // start pose.
        tr_principlElements[3].GetComponent<Animation>().Stop();
        tr_principlElements[3].GetComponent<Animation>().Play("GARNOVO100601_C6H12O2PopUpReset");

        for (int i = 0; i < tr_principlElements.Length; i++)
        {
            tr_principlElements[i].gameObject.SetActive(false);
        }
    }

    void ResetCellContentColor()
    {
        for (int i = 0; i < spr_cellContents.Length; i++)
        {
            // Alpha 0 keeps every glow invisible; GlowCellContents reads sprite 0's colour as the
            // shared start colour and raises only alpha, so all sprites must share it.
            spr_cellContents[i].color = new Color32(255, 255, 106, 0);
        }
    }

    void HideAllMaterials()
    {
        for (int i = 0; i < materialsToFade.Length; i++)
        {
            Color _clr = materialsToFade[i].color;
            _clr.a = 0;
            materialsToFade[i].color = _clr;
        }
    }

    /// <summary>
    /// Arguments are one-based tab numbers and the chosen stage depends only on _step. Example: tab
    /// 2 gives _step 1 and starts LeafBreakDownStep; tab 4 gives 3 and only resets. Repeating the
    /// current stage does nothing.
    /// </summary>
    public void ProcessStep(int _prevStep, int _step)
    {
        _prevStep--;
        _step--;
        if (prevStep == _step)
        {
            return;
        }
        // Halts the previous stage and any fades or glow loop it started on this component; the
        // interactions component's own animations are stopped separately in ResetPhotoSynthesis.
        StopAllCoroutines();
        prevStep = _step;
        switch (_step)
        {
            case 0:
                StartCoroutine(PrincipleSteps());
                break;
            case 1:
                StartCoroutine(LeafBreakDownStep());
                break;
            case 2:
                StartCoroutine(PhotosynthesisSteps());
                break;
            case 3:
                ResetPrinciple();
                break;
        }
    }

    /// <summary>
    /// Moves alpha between 0 and 1 over _time seconds while keeping each mesh's RGB. The object is
    /// activated first when fading in and deactivated at the end when fading out. The loop exits
    /// once _t reaches 1 without a final assignment, so the last value set is just short of the
    /// target.
    /// </summary>
    IEnumerator FadeMeshes(Transform _tr_withMeshes, bool _fadeOut = false, float _time = 1f)
    {
        if (!_fadeOut)
            _tr_withMeshes.gameObject.SetActive(true);

        MeshRenderer[] _meshes = _tr_withMeshes.GetComponentsInChildren<MeshRenderer>();
        // Integers are enough because alpha only ever travels between 0 and 1.
        int _startAlpha = _fadeOut ? 1 : 0;
        int _targetAlpha = _fadeOut ? 0 : 1;
        float _t = 0f;

        bool isGridPresent = false;
        SpriteRenderer _grid = null;

        // The plant body needs a "Grid" child, and its sprite fades from opaque to clear whichever
        // direction the meshes go.
        if (_tr_withMeshes == tr_plantBody)
        {
            _grid = _tr_withMeshes.Find("Grid").GetComponent<SpriteRenderer>();
            isGridPresent = true;
        }
        while (_t < 1f)
        {
            for (int i = 0; i < _meshes.Length; i++)
            {
                Color _col = _meshes[i].material.color;
                _meshes[i].material.color = Color.Lerp(new Color(_col.r, _col.g, _col.b, _startAlpha), new Color(_col.r, _col.g, _col.b, _targetAlpha), _t);
            }

            if (isGridPresent)
            {
                _grid.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), _t);
            }
            // Example: _time 0.25 at 60 frames per second adds about 0.067 per frame, so the fade
            // takes about 15 frames.
            _t += Time.deltaTime / _time;
            yield return null;
        }
        if (_fadeOut)
        {
            _tr_withMeshes.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Two phases: clear white to opaque white over _time/1.5, then white to each mesh's own colour
    /// at full alpha over _time/2.5. With _time 1 that is about 0.67 s plus 0.4 s.
    /// </summary>
    IEnumerator FadeMeshesInFromWhite(Transform _tr_withMeshes , float _time = 1f)
    {
        _tr_withMeshes.gameObject.SetActive(true);

        MeshRenderer[] _meshes = _tr_withMeshes.GetComponentsInChildren<MeshRenderer>();
        // Target colours are captured before the first phase overwrites every material with white.
        Color[] _targetColor = new Color[_meshes.Length];
        for (int i = 0; i < _meshes.Length; i++)
        {
            _targetColor[i] = _meshes[i].material.color;
            _targetColor[i].a = 1f;
        }
        
        float _t = 0f;

        while (_t < 1f)
        {
            for (int i = 0; i < _meshes.Length; i++)
            {
                _meshes[i].material.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, _t);
            }
            _t += Time.deltaTime / (_time / 1.5f);
            yield return null;
        }

        _t = 0f;
        while (_t < 1f)
        {
            for (int i = 0; i < _meshes.Length; i++)
            {
                _meshes[i].material.color = Color.Lerp(Color.white, _targetColor[i], _t);
            }
            _t += Time.deltaTime / (_time / 2.5f);
            yield return null;
        }
    }

    IEnumerator PrincipleSteps()
    {
        CameraManager.ChangeCameraWindow(transform.parent.Find("CameraSetup/CameraLocation"), transform.parent.Find("CameraSetup/CameraTarget"), 0.5f, true);
        // Waiting to the end of the frame lets the camera change begin before the scene is reset.
        yield return new WaitForEndOfFrame();
        ResetPrinciple();
        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(1.8f);
        CameraManager.isManualRotationNeeded = true;
        // Passes 0 and 1 show the element, its label, then its arrow; pass 1 then adds the sun,
        // label 4 and the pop-up element. Pass 2 reverses the order, arrow before element.
        for (int i = 0; i < 3; i++)
        {
            if (i < 2)
            {
                StartCoroutine(FadeMeshes(tr_principlElements[i], false, 1f));
                yield return new WaitForSeconds(1f);
                tr_principleElementLabels.GetChild(i).gameObject.SetActive(true);

                // The fade and the wait share the same 0.25 s, so the arrow animation starts once
                // the arrow is visible.
                StartCoroutine(FadeMeshes(tr_principleArrows[i], false, 0.25f));
                yield return new WaitForSeconds(0.25f);
                tr_principleArrows[i].GetComponent<Animation>().Play();
                yield return new WaitForSeconds(2f);

                if (i == 1)
                {
                    sunParticleSystem.Play();
                    yield return new WaitForSeconds(1f);
                    tr_principleElementLabels.GetChild(4).gameObject.SetActive(true);
                    yield return new WaitForSeconds(2f);

                    StartCoroutine(FadeMeshesInFromWhite(tr_principlElements[3], 1f));
                    yield return new WaitForSeconds(1f);
                    tr_principlElements[3].GetComponent<Animation>().Play();
                    yield return new WaitForSeconds(2f);
                    tr_principleElementLabels.GetChild(3).gameObject.SetActive(true);
                    yield return new WaitForSeconds(2f);
                }
            }
            else
            {
                StartCoroutine(FadeMeshes(tr_principleArrows[i], false, 0.25f));
                yield return new WaitForSeconds(0.25f);
                tr_principleArrows[i].GetComponent<Animation>().Play();
                yield return new WaitForSeconds(1f);
                
                StartCoroutine(FadeMeshes(tr_principlElements[i], false, 1f));
                yield return new WaitForSeconds(1f);
                tr_principleElementLabels.GetChild(i).gameObject.SetActive(true);
            }
            
        }

        // The proceed button appears only if the whole sequence runs without being interrupted by
        // another ProcessStep.
        PelmeLix.UIManager.ShowTip(1);
        PelmeLix.UIManager.ShowProceedButton(true);
    }

    IEnumerator LeafBreakDownStep()
    {
        CameraManager.isManualRotationNeeded = false;
        CameraManager.ChangeCameraWindow(transform.parent.Find("CameraSetup/CameraLocation"), transform.parent.Find("CameraSetup/CameraTarget"), 1f, true);
        yield return new WaitForSeconds(0.5f);
        ResetPrinciple();
        yield return new WaitForSeconds(0.5f);

        CameraManager.ChangeCameraLocation(transform.parent.Find("CameraSetup/CameraLocation1"), 1.5f, false, true);
        yield return new WaitForSeconds(0.8f);

        // Opaque materials ignore alpha, so the plant body must be in fade mode before FadeMeshes
        // can make it disappear.
        SetMaterialToFadeMode(tr_plantBody);
        StartCoroutine(FadeMeshes(tr_plantBody, true, 1f));
        yield return new WaitForSeconds(2f);
        CameraManager.ChangeCameraLocation(transform.parent.Find("CameraSetup/CameraLocation2"), 1.5f, false, true);

        // The leaf layers fade out in sequence while the camera steps through locations 1, 2 and 4
        // toward the cell.
        StartCoroutine(FadeMeshes(tr_mainLeafParts[0], true, 1f));
        yield return new WaitForSeconds(1.5f);
        tr_leafCell.gameObject.SetActive(true);
        CameraManager.ChangeCameraLocation(transform.parent.Find("CameraSetup/CameraLocation4"), 1f, false, true);
        StartCoroutine(FadeMeshes(tr_mainLeafParts[1], true, 1f));
        CameraManager.isManualRotationNeeded = true;
        yield return new WaitForSeconds(0.9f);

        CameraManager.ChangeCameraWindow(transform.parent.Find("CameraSetup/CameraLocation3"), transform.parent.Find("CameraSetup/CameraTarget3"), 1f, true);
        yield return new WaitForEndOfFrame();
        PelmeLix.UIManager.ShowTip(1);
        // If the coroutine is stopped earlier, the flag stays false and PhotosynthesisSteps takes
        // its hide-and-show path.
        leafCellShown = true;
        PelmeLix.UIManager.ShowProceedButton(true);
    }

    IEnumerator PhotosynthesisSteps()
    {
        // When the cell is already framed, only a short camera move is needed; otherwise the cell
        // is hidden first so it can be reshown cleanly.
        if (leafCellShown)
        {
            CameraManager.ChangeCameraLocation(transform.parent.Find("CameraSetup/CameraLocation3"), 0.5f, false, true);
            yield return new WaitForSeconds(0.5f);
        }
        else
            tr_leafCell.gameObject.SetActive(false);

        CameraManager.ChangeCameraWindow(transform.parent.Find("CameraSetup/CameraLocation3"), transform.parent.Find("CameraSetup/CameraTarget3"), 1f, true);
        ResetPhotoSynthesis();
        CameraManager.isManualRotationNeeded = true;
        if (!leafCellShown)
        {            
            // Coming from another stage, the plant and leaf parts are hidden directly instead of
            // faded out.
            tr_mainLeafParts[0].parent.gameObject.SetActive(false);
            tr_plantBody.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.15f);
            tr_leafCell.gameObject.SetActive(true);
            MakeCellsTranparent();
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            MakeCellsTranparent();
        }

        // Label 4 is shown first; the loop then shows labels 0 to 3 through i - 3.
        tr_photosynElementLabels.GetChild(4).gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        // The glow loop never ends by itself; it runs until the next ProcessStep calls
        // StopAllCoroutines.
        StartCoroutine(GlowCellContents());
        interactions.StartGlowAnimation();
        // Arrows 3 and 4 get their label before the arrow appears, while arrows 5 and 6 get it
        // after the arrow animation has run 1.25 s.
        for (int i = 3; i < 7; i++)
        {
            if (i < 5)
            {
                if (i == 3)
                {
                    interactions.StartCo2Animation();
                }
                else
                {
                    interactions.StartH2OAnimation();
                }
                yield return new WaitForSeconds(0.25f);
                tr_photosynElementLabels.GetChild(i - 3).gameObject.SetActive(true);
                // The parent is activated as well, since FadeMeshes only activates the arrow
                // itself.
                tr_principleArrows[i].parent.gameObject.SetActive(true);

                StartCoroutine(FadeMeshes(tr_principleArrows[i], false, 0.25f));
                yield return new WaitForSeconds(0.25f);
                tr_principleArrows[i].GetComponent<Animation>().Play();
                yield return new WaitForSeconds(1f);
            }
            else
            {
                if (i == 5)
                {
                    interactions.StartGlucoseAnimation();
                }else if(i == 6)
                {
                    interactions.StartO2Animation();
                }
                StartCoroutine(FadeMeshes(tr_principleArrows[i], false, 0.25f));
                yield return new WaitForSeconds(0.25f);
                tr_principleArrows[i].parent.gameObject.SetActive(true);
                tr_principleArrows[i].GetComponent<Animation>().Play();
                yield return new WaitForSeconds(1.25f);
                tr_photosynElementLabels.GetChild(i - 3).gameObject.SetActive(true);

               
            }

        }

        PelmeLix.UIManager.ShowTip(1);
        PelmeLix.UIManager.ShowTip(2);
        PelmeLix.UIManager.ShowTip(3);
        PelmeLix.UIManager.ShowTip(4);
        PelmeLix.UIManager.ShowProceedButton(true);
    }

    /// <summary>
    /// Each pass picks a sprite other than the previous one, fades its alpha up over glowWaitTime,
    /// fades it back down, then deactivates it.
    /// </summary>
    IEnumerator GlowCellContents()
    {
        ResetCellContentColor();
        yield return new WaitForSeconds(1.35f);
        // Starting at 0 means the first pulse is never on sprite 0; the inner retry loop relies on
        // there being at least two sprites.
        int _prevRnd = 0;
        Color _startColor = spr_cellContents[0].color;
        Color _targetColor = _startColor;
        _targetColor.a = 1;
        while (true)
        {
            // The integer Random.Range excludes its upper bound, so indices run 0 to 6 with seven
            // sprites.
            int rnd = Random.Range(0, spr_cellContents.Length);
            while (_prevRnd == rnd)
                rnd = Random.Range(0, spr_cellContents.Length);
            
            float _t = 0f;

            spr_cellContents[rnd].gameObject.SetActive(true);
            while (_t < 1f)
            {
                spr_cellContents[rnd].color = Color.Lerp(_startColor, _targetColor, _t);
                _t += Time.deltaTime / glowWaitTime;
                yield return null;
            }
            _t = 0f;
            while (_t < 1f)
            {
                spr_cellContents[rnd].color = Color.Lerp(_targetColor, _startColor, _t);
                
                _t += Time.deltaTime / glowWaitTime;
                yield return null;
            }
            _prevRnd = rnd;
            spr_cellContents[rnd].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// The leaf cell's "Glows" child must have at least seven children, or GetChild throws.
    /// </summary>
    void GetGlowSprites()
    {
        Transform _glowParent = tr_leafCell.Find("Glows");
        spr_cellContents = new SpriteRenderer[7];
        for (int i = 0; i < 7; i++)
        {
            spr_cellContents[i] = _glowParent.GetChild(i).GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// The first seven children of "ObjectsChangeToShield" get the shield material and the cell's
    /// sun light is switched on; MakeCellsNormal reverses both.
    /// </summary>
    void MakeCellsTranparent()
    {
        

        Transform _changeToShield = tr_leafCell.Find("ObjectsChangeToShield");

        for (int i = 0; i < 7; i++)
        {
            _changeToShield.GetChild(i).GetComponent<Renderer>().material = mat_Shield;
        }
        tr_leafCell.Find("SunLight").gameObject.SetActive(true);
    }

    /// <summary>
    /// Children 0 to 2 get leaf green, 3 to 5 dark green and 6 purple, restoring the look before
    /// MakeCellsTranparent.
    /// </summary>
    void MakeCellsNormal()
    {
        int i = 0;

        Transform _changeToShield = tr_leafCell.Find("ObjectsChangeToShield");
        for (i = 0; i < 3; i++)
        {
            _changeToShield.GetChild(i).GetComponent<Renderer>().material = mat_LeafGreen;
        }

        for (i = 3; i < 6; i++)
        {
            _changeToShield.GetChild(i).GetComponent<Renderer>().material = mat_DarkGreen;
        }

        _changeToShield.GetChild(6).GetComponent<Renderer>().material = mat_Purple;
        tr_leafCell.Find("SunLight").gameObject.SetActive(false);
    }

    /// <summary>
    /// These are the Standard shader's fade settings: alpha blending, no depth writes and the
    /// transparent render queue 3000, so mesh alpha takes effect.
    /// </summary>
    void SetMaterialToFadeMode(Transform _tr_toChange)
    {
        MeshRenderer[] _meshes = _tr_toChange.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < _meshes.Length; i++)
        {
            Material _mat = _meshes[i].material;
            _mat.SetFloat("_Mode", 2);
            _mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            _mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            _mat.SetInt("_ZWrite", 0);
            _mat.DisableKeyword("_ALPHATEST_ON");
            _mat.EnableKeyword("_ALPHABLEND_ON");
            _mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            _mat.renderQueue = 3000;
        }
    }

    /// <summary>
    /// Switches back to opaque blending with depth writes; render queue -1 makes the material use
    /// its shader's default queue.
    /// </summary>
    void SetMaterialToOpaqueMode(Transform _tr_toChange)
    {
        MeshRenderer[] _meshes = _tr_toChange.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < _meshes.Length; i++)
        {
            Material _mat = _meshes[i].material;
            _mat.SetFloat("_Mode", 0);
            _mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            _mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            _mat.SetInt("_ZWrite", 1);
            _mat.DisableKeyword("_ALPHATEST_ON");
            _mat.DisableKeyword("_ALPHABLEND_ON");
            _mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            _mat.renderQueue = -1;
        }
    }
    /// <summary>
    /// Keeps the colour's RGB but forces alpha 0, so the arrow stays hidden until faded in.
    /// </summary>
    void SetArrowColor(Transform _tr_Arrow, Color _targetColor)
    {
        MeshRenderer[] _meshes = _tr_Arrow.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < _meshes.Length; i++)
        {
            _meshes[i].material.color = new Color(_targetColor.r, _targetColor.g, _targetColor.b, 0f);
        }
    }

    /// <summary>
    /// Alpha is an int, so meshes end either fully clear or fully opaque; the plant body's grid is
    /// always made opaque.
    /// </summary>
    void MakeMeshesVisible(Transform _tr_withMeshes, int _alpha = 1)
    {
        _tr_withMeshes.gameObject.SetActive(true);
        MeshRenderer[] _meshes = _tr_withMeshes.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < _meshes.Length; i++)
        {
            Color _color = _meshes[i].material.color;
            _color.a = _alpha;
            _meshes[i].material.color = _color;
        }

        if(_tr_withMeshes == tr_plantBody)
        {
            _tr_withMeshes.Find("Grid").GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,1f);
        }
    }

    /// <summary>
    /// Unsubscribes from the static tab event so it cannot call ProcessStep on a destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        PelmeLix.UIManager.OnTabChange-= ProcessStep;
    }
}
