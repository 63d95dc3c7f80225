/*
 * Runs the jet from one hole while the water above it is more than 0.13 units high, and lowers the
 * shared level transform as it runs. The static holeCount tracks enabled instances, so the drain
 * rate rises with the number of open holes. When the height runs out, the object is destroyed, or
 * deactivated if reusable, and OnDisable drops the count.
 */
using UnityEngine;

public class WaterDischarge : MonoBehaviour
{
    /// <summary>
    /// Equals the number of enabled instances.
    /// </summary>
    public static int holeCount;
    public static bool showForce = true;

    public bool reusable; //to deactivate instead of destroy for next tab
    public Transform tr_waterLevel;

    ParticleSystem ps_waterDischarge;
    ArrowController ar_pressureVector;

    void OnEnable()
    {
        holeCount++;
        ps_waterDischarge = GetComponent<ParticleSystem>();
        ar_pressureVector = GetComponentInChildren<ArrowController>();
    }

    void Update()
    {
        ar_pressureVector.SetActive(showForce);
        if (tr_waterLevel.position.y - transform.position.y > 0.13f)
        {
            ParticleSystem.MainModule settings = ps_waterDischarge.main;
            float waterHeight = Mathf.Clamp(tr_waterLevel.position.y - transform.position.y, 0.2f, 10f);
            // Speed is 2h² + 0.4, e.g. h = 1 gives 2.4, and the 0.2 floor gives 0.48.
            settings.startSpeed = new ParticleSystem.MinMaxCurve(2f * Mathf.Pow(waterHeight,2f) + 0.4f);
            if (showForce)
            {
                ar_pressureVector.ScaleToRange(waterHeight, 0, 5, 5, 0);
            }

            // Each of n holes lowers the level by 0.05n per second, e.g. two holes drain 0.2 in
            // total per second.
            tr_waterLevel.Translate(0, -0.05f * holeCount * Time.deltaTime, 0);
        }
        else
        {
            if (!reusable)
            {
                Destroy(this.gameObject);
            }
            else
            {
                // Deactivated rather than destroyed, so Open can show it again.
                this.gameObject.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        holeCount--;
    }

    public void ToggleForce()
    {
        ar_pressureVector.gameObject.SetActive(!ar_pressureVector.gameObject.activeSelf);
    }
}
