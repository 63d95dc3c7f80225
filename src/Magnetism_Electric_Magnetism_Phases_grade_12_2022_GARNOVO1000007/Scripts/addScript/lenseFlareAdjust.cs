/*
 * Sets the bulb flare's brightness each frame from the generator's voltage field.
 */
using UnityEngine;

public class lenseFlareAdjust : MonoBehaviour
{
    public float stength;
    public LensFlare bulbFlare;
    public GARNOVO101312_ElectricACGenerator scr_gen;

    void Update()
    {
        // Below a voltage of 2.5, the brightness is also scaled by stength.
        if((scr_gen.voltage / 5f) + 0.3f<0.8f)
            bulbFlare.brightness = scr_gen.voltage / 4f * stength;
        else
            bulbFlare.brightness = scr_gen.voltage / 4f;
    }
}
