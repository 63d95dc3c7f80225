/*
 * Runs the gas-exchange scene: a pumping sacs animation, a gas animation and a stream of blood
 * cells that each have their own Animation. The cells are restarted one after another in an
 * endless coroutine, each with a random roll. Start gathers references and then calls Disable, so
 * the scene begins hidden. Enable fades in, locks the camera, and sets the speed, which computes
 * waitTimeBetweenCells. It then staggers the cells and starts the loop. SetAnimationSpeed must run
 * before BloodCellsAnimationSetup, because the setup reads that spacing. Disable stops all
 * coroutines, fades out, and hides the sacs after 0.5 s.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100603_GasExchange : MonoBehaviour
{
    [SerializeField]
    MeshRenderer[] mr_objectsToFadeInOut;

    public Transform tr_sacs;
    public Transform tr_bloodCells;
    public Transform tr_gas;

    /// <summary>
    /// This is the spacing between consecutive cells, measured in clip time. It is derived in
    /// SetAnimationSpeed and is 0 until that runs.
    /// </summary>
    float waitTimeBetweenCells;

    Animation anim_sacs;
    Animation anim_gas;
    Animation[] anim_bloodCells;

    string str_sacsPump = "GARNOVO100603_SacsPump";
    string str_bloodCellMovement = "GARNOVO100603_BloodCellsMovement";
    string str_gas = "GARNOVO100603_Gas";
    int numberOfBloodCells;

    Coroutine cr_fadeInOut;

    float animationSpeed = 0.35f;

    void Start()
    {
        GetReferences();
        Disable();
    }

    void GetReferences()
    {
        anim_sacs = tr_sacs.GetComponent<Animation>();
        anim_gas = tr_gas.GetComponent<Animation>();
        // Every child of tr_bloodCells needs an Animation with the movement clip.
        // SetAnimationSpeed reads index 0, so at least one child is required.
        numberOfBloodCells = tr_bloodCells.childCount;
        anim_bloodCells = new Animation[numberOfBloodCells];
        for (int i = 0; i < numberOfBloodCells; i++)
        {
            anim_bloodCells[i] = tr_bloodCells.GetChild(i).GetComponent<Animation>();
        }
    }

    public void Enable()
    {
        Utilities.CancelExecution(cr_fadeInOut);
        // Called with no argument, this cancels every pending Invoke on this behaviour, including
        // the DisableSupprtingGameObjects queued by Disable.
        CancelInvoke();
        cr_fadeInOut = Utilities.MakeOpaque(mr_objectsToFadeInOut, 1f);
        ControlCameraAndViewCube();
        EnableSupportingGameObjects();
        SetAnimationSpeed(0.5f);
        BloodCellsAnimationSetup();
        StartCoroutine(BloodCellsMovement());
    }

    void ControlCameraAndViewCube()
    {
        CameraManager.isManualRotationNeeded = false;
        CameraManager.isAutoRotationNeeded = false;
        CameraManager.isPanRequired = false;
        UIManager.DisableViewCube();
    }

    void EnableSupportingGameObjects()
    {
        tr_sacs.gameObject.SetActive(true);
    }

    public void SetAnimationSpeed(float _sliderValue)
    {
        animationSpeed = (_sliderValue == 0 ? 0.25f : (_sliderValue / 2) + 0.35f);
        // Example: slider 0.5 gives a speed of 0.25 + 0.35 = 0.6, and the divisor becomes 0.6 +
        // 0.4 = 1.0. With a clip of length L and 10 cells, the spacing is L / 10. Slider 0 gives a
        // speed of 0.25 and a divisor of 0.65.
        waitTimeBetweenCells = (anim_bloodCells[0][str_bloodCellMovement].length / numberOfBloodCells) / (animationSpeed + 0.4f);

        anim_sacs[str_sacsPump].speed = animationSpeed;
        // Every slider change calls Play again on the sacs and the gas after their named states
        // get the new speed.
        anim_sacs.Play();

        anim_gas[str_gas].speed = animationSpeed;
        anim_gas.Play();
    }

    void BloodCellsAnimationSetup()
    {
        for (int i = 0; i < numberOfBloodCells; i++)
        {
            Vector3 _tempRotation = new Vector3(Random.RandomRange(0, 360), 0, 0);
            tr_bloodCells.GetChild(i).GetChild(0).GetChild(0).localRotation = Quaternion.Euler(_tempRotation);
            // This staggers the cells along the path instead of starting them together. With 4
            // cells and a spacing of 0.5, cell 0 starts at 2.0 s and cell 3 starts at 0.5 s into
            // the clip.
            anim_bloodCells[i][str_bloodCellMovement].time = (waitTimeBetweenCells * (numberOfBloodCells - i));
            // The cells always run at 0.45, whatever the slider says. BloodCellsMovement divides
            // by the same 0.45.
            anim_bloodCells[i][str_bloodCellMovement].speed = 0.45f;
            anim_bloodCells[i].Play(str_bloodCellMovement);
        }
    }

    /// <summary>
    /// The loop never ends on its own. Enable starts it without keeping a handle, so only
    /// StopAllCoroutines in Disable halts it.
    /// </summary>
    IEnumerator BloodCellsMovement()
    {
        while (true)
        {
            for (int i = 0; i < numberOfBloodCells; i++)
            {
                Vector3 _tempRotation = new Vector3(Random.RandomRange(0, 360), 0, 0);
                tr_bloodCells.GetChild(i).GetChild(0).GetChild(0).localRotation = Quaternion.Euler(_tempRotation);
                anim_bloodCells[i].Stop();
                anim_bloodCells[i].Play(str_bloodCellMovement);
                // Dividing by the cells' playback speed of 0.45 turns the clip-time spacing into
                // real seconds. The value is reread at every step, so a slider change takes effect
                // from the next cell onward.
                yield return new WaitForSeconds(waitTimeBetweenCells / 0.45f);
            }
        }
    }

    public void Disable()
    {
        StopAllCoroutines();
        Utilities.CancelExecution(cr_fadeInOut);
        cr_fadeInOut = Utilities.MakeTransparent(mr_objectsToFadeInOut, 0f);
        anim_sacs.Stop();
        anim_gas.Stop();
        Invoke(nameof(DisableSupprtingGameObjects), 0.5f);
    }

    void DisableSupprtingGameObjects()
    {
        tr_sacs.gameObject.SetActive(false);
    }
}
