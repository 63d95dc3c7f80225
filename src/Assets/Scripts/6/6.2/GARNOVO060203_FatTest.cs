/*
 * Drives a fat test that runs one specimen per UI tab through four steps: place and squash the
 * specimen on folded paper, open the paper to the light, let it dry, then reset. Start caches
 * transforms, animations and starting poses, then registers a tab and four world-space buttons for
 * each specimen. It hides every button except the first tab's crush button. Each button handler
 * hides its own button and starts a coroutine that enables the next step's button when it ends, so
 * the steps can only run in order. A tab change or the reset button stops all coroutines and
 * invokes, then restores the paper, cylinder and specimens from the cached poses.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO060203_FatTest : MonoBehaviour
{
    [Header("Watch glass")]
    [SerializeField] private Transform tr_watchGlass;

    [Header("Paper")]
    [SerializeField] private Transform tr_paperSetup;

    [Header("Cylinder")]
    [SerializeField] private Transform tr_cylinder;

    [Header("Specimen")]
    [SerializeField] private Specimen[] specimens = null;

    private ParameterData parameterData;

    private Transform tr_paper;
    private Animation anim_foldPaper;
    private Vector3 vec_initialPositionOfPaper;
    private Quaternion qt_initialRotationOfPaper;
    private SkinnedMeshRenderer smr_paper;
    /// <summary>
    /// Cached id of the paper material's _Fade float. ResetPaper sets it to 1.4, Crush lowers it
    /// for solid specimens, and DryPaperAndShowResult raises it back.
    /// </summary>
    private int shaderId_fade;

    /// <summary>
    /// Pile shown on the paper for isPowder specimens; it stays inactive at zero scale until Crush
    /// grows it.
    /// </summary>
    private Transform tr_riceOnPaper;
    private Animation anim_riceOnPaper;

    private GameObject go_oilLabel;
    private GameObject go_waterLabel;

    private Animation anim_cylinder;
    private Vector3 vec_intialPositionOfCylinder;
    private Quaternion qt_initialRotationOfCylinder;

    private Specimen currentSpecimen;
    private int numberOfSpecimens;
    /// <summary>
    /// Zero-based index into specimens and str_buttons for the tab on screen.
    /// </summary>
    private short currentTab;

    private string[] str_tabs = { "driedCoconut", "rawPotato", "groundnut", "uncookedPoweredRice", "boiledEgg" };
    /// <summary>
    /// One row per tab with button ids in step order (crush, test, let it dry, reset). Every id is
    /// unique across tabs, so each tab's buttons are separate entries in parameterData, and
    /// ShowButton/HideButton index a row by step number.
    /// </summary>
    private string[][] str_buttons = { new string[] { "crush1", "test1", "letItDry1", "reset1" }, new string[] { "crush2", "test2", "letItDry2", "reset2" }, new string[] { "crush3", "test3", "letItDry3", "reset3" }, new string[] { "crush4", "test4", "letItDry4", "reset4" }, new string[] { "crush5", "test5", "letItDry5", "reset5" } };

    private string str_foldPaper = "GARNOVO060203_FoldPaper";
    private string str_holdPaperInLight = "GARNOVO060203_HoldPaperInLight";
    private string str_cylinderAnimation = "GARNOVO060203_Crush";

    private void Start()
    {
        // The order matters: CreateUI needs tr_paper and numberOfSpecimens from GetReferences, and
        // SetInitialParameters needs parameterData, which CreateUI fetches.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void GetReferences()
    {
        GetReferencesOfPaper();
        GetReferencesOfCylinder();
        GetReferencesOfSpecimens();
    }

    private void GetReferencesOfPaper()
    {
        // Relies on child order: under the setup, the paper is at index 0 and the powder pile at
        // 1. Under the paper, the oil and water labels are at 1 and 2.
        tr_paper = tr_paperSetup.GetChild(0);
        anim_foldPaper = tr_paper.GetComponent<Animation>();

        vec_initialPositionOfPaper = tr_paper.localPosition;
        qt_initialRotationOfPaper = tr_paper.localRotation;

        smr_paper = tr_paper.GetComponent<SkinnedMeshRenderer>();
        shaderId_fade = Shader.PropertyToID("_Fade");

        tr_riceOnPaper = tr_paperSetup.GetChild(1);
        anim_riceOnPaper = tr_riceOnPaper.GetComponent<Animation>();

        go_oilLabel = tr_paper.GetChild(1).gameObject;
        go_oilLabel.SetActive(false);
        go_waterLabel = tr_paper.GetChild(2).gameObject;
        go_waterLabel.SetActive(false);
    }

    private void GetReferencesOfCylinder()
    {
        anim_cylinder = tr_cylinder.GetComponent<Animation>();
        // The cylinder pose is stored in world space, unlike the paper and specimens, and
        // ResetCylinder restores it the same way.
        vec_intialPositionOfCylinder = tr_cylinder.position;
        qt_initialRotationOfCylinder = tr_cylinder.rotation;
    }

    private void GetReferencesOfSpecimens()
    {
        numberOfSpecimens = specimens.Length;

        for(int i = 0; i < numberOfSpecimens; i++)
        {
            // Caches each specimen's Animation and local pose, plus the pose of each direct child.
            // ResetSpecimen uses these to undo the place and remove animations and Crush's scale
            // changes.
            specimens[i].anim_place = specimens[i].tr_specimen.GetComponent<Animation>();
            specimens[i].vec_initialPosition = specimens[i].tr_specimen.localPosition;
            specimens[i].qt_initialRotation = specimens[i].tr_specimen.localRotation;
            specimens[i].vec_initialScale = specimens[i].tr_specimen.localScale;

            // The child arrays are sized from childCount here, and ResetSpecimen loops over
            // childCount again, so the number of children must stay the same.
            int numberOfChildren = specimens[i].tr_specimen.childCount;
            specimens[i].vec_initialPostionsOfChildren = new Vector3[numberOfChildren];
            specimens[i].qt_initialRotationsOfChildren = new Quaternion[numberOfChildren];
            specimens[i].vec_initialScalesOfChildren = new Vector3[numberOfChildren];

            for (int j = 0; j < numberOfChildren; j++)
            {
                specimens[i].vec_initialPostionsOfChildren[j] = specimens[i].tr_specimen.GetChild(j).localPosition;
                specimens[i].qt_initialRotationsOfChildren[j] = specimens[i].tr_specimen.GetChild(j).localRotation;
                specimens[i].vec_initialScalesOfChildren[j] = specimens[i].tr_specimen.GetChild(j).localScale;
            }

            specimens[i].go_label.SetActive(true);
        }
    }

    private void CreateUI()
    {
        for(int i = 0; i < numberOfSpecimens; i++)
        {
            // One tab per specimen; str_tabs and str_buttons are read at index i, so they need at
            // least as many entries as specimens.
            UIManager.AddTab(str_tabs[i]);

            int numberOfButtons = str_buttons[i].Length;
            // The crush button is anchored to the watch glass and the other three to the paper.
            // Let-it-dry and reset share one offset because only one of them is enabled at a time.
            UIManager.AddWorldSpaceButton(str_tabs[i], str_buttons[i][0], tr_watchGlass, new Vector3(0, 1, 0), null, null);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_buttons[i][1], tr_paper, new Vector3(0.6f, 0, 0), null, null);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_buttons[i][2], tr_paper, new Vector3(1, 0, 0), null, null);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_buttons[i][3], tr_paper, new Vector3(1, 0, 0), null, null);
        }

        // Fetched after every button has been added; ShowButton and HideButton look buttons up in
        // it by id.
        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        for(int i = 0; i < numberOfSpecimens; i++)
        {
            specimens[i].tr_specimen.gameObject.SetActive(false);
        }

        currentSpecimen = specimens[0];
        currentSpecimen.tr_specimen.gameObject.SetActive(true);

        tr_riceOnPaper.gameObject.SetActive(false);
        tr_riceOnPaper.localScale = new Vector3(0, 0, 0);

        // currentTab is still 0 here, so the overload that takes a tab index is used to disable
        // buttons on every tab. After that, only tab 0's crush button is enabled.
        for(int i = 0; i < numberOfSpecimens; i++)
        {
            int numberOfButtons = str_buttons[i].Length;
            for (int j = 0; j < numberOfButtons; j++)
            {
                HideButton(i, j);
            }
        }

        ShowButton(0);
    }

    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Stops the running step before the specimen is swapped, so a leftover coroutine cannot
        // keep changing the paper or the new specimen.
        Reset();

        currentSpecimen.tr_specimen.gameObject.SetActive(false);
        ResetSpecimen();

        // The incoming tab number is reduced by 1. For example, _currentTab 3 selects specimens[2]
        // and the crush3 to reset3 buttons.
        currentTab = (short)(_currentTab - 1);
        // Specimen is a struct, so this copies the entry; its cached fields were already filled by
        // GetReferencesOfSpecimens.
        currentSpecimen = specimens[currentTab];

        // Runs after currentTab changes, so ResetUI enables and disables the new tab's buttons.
        ResetScene();
        currentSpecimen.tr_specimen.gameObject.SetActive(true);
    }

    private void Reset()
    {
        StopCoroutines();
        CancelInvoke();
    }

    /// <summary>
    /// Resets every specimen, not just the current one, to its cached pose, and shows each label
    /// again.
    /// </summary>
    private void ResetSpecimen()
    {
        for(int i = 0; i < numberOfSpecimens; i++)
        {
            specimens[i].anim_place.Stop();
            specimens[i].tr_specimen.localPosition = specimens[i].vec_initialPosition;
            specimens[i].tr_specimen.localRotation = specimens[i].qt_initialRotation;
            specimens[i].tr_specimen.localScale = specimens[i].vec_initialScale;

            int numberOfChildren = specimens[i].tr_specimen.childCount;
            for (int j = 0; j < numberOfChildren; j++)
            {
                specimens[i].tr_specimen.GetChild(j).localPosition = specimens[i].vec_initialPostionsOfChildren[j];
                specimens[i].tr_specimen.GetChild(j).localRotation = specimens[i].qt_initialRotationsOfChildren[j];
                specimens[i].tr_specimen.GetChild(j).localScale = specimens[i].vec_initialScalesOfChildren[j];
            }

            specimens[i].go_label.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the scene to the state before step one: stopwatch hidden, only crush enabled, paper
    /// flat at _Fade 1.4, cylinder back at its start pose.
    /// </summary>
    private void ResetScene()
    {
        UIManager.HideStopWatch();
        ResetUI();
        ResetPaper();
        ResetCylinder();
        ResetSpecimen();

        ShowButton(0);
    }

    private void ResetUI()
    {
        ShowButton(0);

        HideButton(1);
        HideButton(2);
        HideButton(3);

    }

    private void ResetPaper()
    {
        anim_foldPaper.Stop();

        tr_paper.localPosition = vec_initialPositionOfPaper;
        tr_paper.localRotation = qt_initialRotationOfPaper;

        // Clears blend shapes 0 to 7 on the paper mesh; the count is fixed here.
        for(int i = 0; i < 8; i++)
        {
            smr_paper.SetBlendShapeWeight(i, 0);
        }

        // 1.4 is _Fade's start value: Crush counts down from it and drying lerps back up to it.
        smr_paper.material.SetFloat(shaderId_fade, 1.4f);

        tr_riceOnPaper.gameObject.SetActive(false);
        tr_riceOnPaper.localScale = new Vector3(0, 0, 0);

        go_oilLabel.SetActive(false);
        go_waterLabel.SetActive(false);
    }

    private void ResetCylinder()
    {
        anim_cylinder.Stop();

        tr_cylinder.position = vec_intialPositionOfCylinder;
        tr_cylinder.rotation = qt_initialRotationOfCylinder;
    }

    private void StopCoroutines()
    {
        StopAllCoroutines();
    }

    private void OnParameterChange(string _parameter)
    {
        // Compares only against the current tab's ids, so ids from other tabs' buttons do nothing.
        if(_parameter == str_buttons[currentTab][0])
        {
            OnCrush();
        }
        else if(_parameter == str_buttons[currentTab][1])
        {
            OnTest();
        }
        else if(_parameter == str_buttons[currentTab][2])
        {
            OnLetItDry();
        }
        else if(_parameter == str_buttons[currentTab][3])
        {
            OnReset();
        }
    }

    private void OnCrush()
    {
        // The button is hidden before the coroutine starts, so a second press cannot start a
        // parallel Crush.
        HideButton(0);
        StartCoroutine(Crush());
    }

    private IEnumerator Crush()
    {
        currentSpecimen.go_label.SetActive(false);
        Utilities.PlayAnimation(currentSpecimen.anim_place, currentSpecimen.str_placeAnimationName);

        // Powder specimens use fixed waits and grow the pile from zero to full scale. Other
        // specimens wait for the whole place clip.
        if (currentSpecimen.isPowder)
        {
            yield return new WaitForSeconds(1.835f);

            tr_riceOnPaper.gameObject.SetActive(true);
            yield return Utilities.ScaleObject(tr_riceOnPaper, new Vector3(1, 1, 1), 0.5f);
            yield return new WaitForSeconds(0.835f);
        }
        else
        {
            yield return new WaitForSeconds(Utilities.GetAnimationLength(currentSpecimen.anim_place, currentSpecimen.str_placeAnimationName));
        }
        // The paper folds after the specimen is in place. The cylinder clip starts once the full
        // length of the fold clip has passed.
        Utilities.PlayAnimation(anim_foldPaper, str_foldPaper);
        yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_foldPaper, str_foldPaper));
        Utilities.PlayAnimation(anim_cylinder, str_cylinderAnimation);
        yield return new WaitForSeconds(0.5f);

        // Three squash steps, 0.334 s apart, each lower y scale by 0.3, so the pile goes 1 to 0.7
        // to 0.4 to 0.1. A solid specimen instead loses 0.9 from its y scale, and _Fade drops by
        // 0.1 per step, from 1.4 to 1.1 after a reset.
        for(int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(0.167f);
            if (currentSpecimen.isPowder)
            {
                tr_riceOnPaper.localScale -= new Vector3(0, 0.3f, 0);
            }
            else
            {
                currentSpecimen.tr_specimen.localScale -= new Vector3(0, 0.3f, 0);
                float _fade = smr_paper.material.GetFloat(shaderId_fade) - 0.1f;
                smr_paper.material.SetFloat(shaderId_fade, _fade);
            }
            yield return new WaitForSeconds(0.167f);
        }
        
        // Solid specimens end with _Fade at 1, the value drying starts its lerp from; powder
        // leaves it at 1.4.
        if(!currentSpecimen.isPowder)
        {
            smr_paper.material.SetFloat(shaderId_fade, 1);
        }

        yield return new WaitForSeconds(0.5f);

        ShowButton(1);
    }

    private void OnTest()
    {
        HideButton(1);
        StartCoroutine(OpenPaperAndHoldInLight());
    }

    private IEnumerator OpenPaperAndHoldInLight()
    {
        // Plays the fold clip backwards (speed -1) and waits its length.
        Utilities.PlayAnimationInReverse(anim_foldPaper, str_foldPaper, -1);
        yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_foldPaper, str_foldPaper));

        // For powder, the specimen's remove clip name is played on the pile's Animation, so the
        // clip must exist there; otherwise it plays on the specimen's own Animation.
        if (currentSpecimen.isPowder)
        {
            Utilities.PlayAnimation(anim_riceOnPaper, currentSpecimen.str_removeAnimationName);
        }
        else
        {
            Utilities.PlayAnimation(currentSpecimen.anim_place, currentSpecimen.str_removeAnimationName);
        }

        Utilities.PlayAnimation(anim_foldPaper, str_holdPaperInLight);
        yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_foldPaper, str_holdPaperInLight));

        // containsFat shows the oil label; a solid specimen without fat shows the water label;
        // powder without fat shows neither.
        if (currentSpecimen.containsFat)
        {
            go_oilLabel.SetActive(true);
        }
        else if(!currentSpecimen.isPowder)
        {
            go_waterLabel.SetActive(true);
        }

        ShowButton(2);
    }

    private void OnLetItDry()
    {
        HideButton(2);
        StartCoroutine(DryPaperAndShowResult());
    }

    private IEnumerator DryPaperAndShowResult()
    {
        float _timeToDry = 10;
        // The stopwatch covers the same 10 s this coroutine waits or lerps.
        UIManager.ShowStopWatch(1f, _timeToDry);

        if (currentSpecimen.containsFat || currentSpecimen.isPowder)
        {
            yield return new WaitForSeconds(_timeToDry);
        }
        else
        {
            // Lerps _Fade from 1 to 1.4. t grows by deltaTime/10, about 0.00167 per frame at 60
            // fps, so roughly 600 frames. Mathf.Lerp clamps t, so the last frame sets exactly 1.4.
            float _t = 0;
            while(_t < 1)
            {
                _t += Time.deltaTime / _timeToDry;
                float _fade = Mathf.Lerp(1, 1.4f, _t);
                smr_paper.material.SetFloat(shaderId_fade, _fade);
                yield return null;
            }

            go_waterLabel.SetActive(false);
        }

        UIManager.ShowTip(1);
        ShowButton(3);
    }

    private void OnReset()
    {
        HideButton(3);
        // Same reset as a tab change, but the tab and specimen stay as they are.
        Reset();
        ResetScene();
    }

    private void ShowButton(int _index)
    {
        parameterData.worldSpaceButton[str_buttons[currentTab][_index]].Enable();
    }

    private void HideButton(int _index)
    {
        parameterData.worldSpaceButton[str_buttons[currentTab][_index]].Disable();
    }

    /// <summary>
    /// Takes an explicit tab, so setup can reach buttons of tabs other than currentTab.
    /// </summary>
    private void HideButton(int _tab, int _index)
    {
        parameterData.worldSpaceButton[str_buttons[_tab][_index]].Disable();
    }

    /// <summary>
    /// The HideInInspector fields are filled at start by GetReferencesOfSpecimens. isPowder chooses
    /// between the pile and the specimen in Crush and the test step. containsFat picks the oil
    /// label, and it or isPowder skips the fade while drying.
    /// </summary>
    [System.Serializable]
    private struct Specimen
    {
        public Transform tr_specimen;
        public string str_placeAnimationName;
        public string str_removeAnimationName;
        public GameObject go_label;

        public bool isPowder;
        public bool containsFat;

        [HideInInspector] public Animation anim_place;
        [HideInInspector] public Vector3 vec_initialPosition;
        [HideInInspector] public Quaternion qt_initialRotation;
        [HideInInspector] public Vector3 vec_initialScale;
        [HideInInspector] public Vector3[] vec_initialPostionsOfChildren;
        [HideInInspector] public Quaternion[] qt_initialRotationsOfChildren;
        [HideInInspector] public Vector3[] vec_initialScalesOfChildren;

    }
}
