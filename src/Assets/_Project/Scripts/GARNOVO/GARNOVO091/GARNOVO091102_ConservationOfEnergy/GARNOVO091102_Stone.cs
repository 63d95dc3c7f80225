/*
 * Forwards every collision this object enters to the conservation script, which treats it as
 * landing.
 */
using UnityEngine;

public class GARNOVO091102_Stone : MonoBehaviour
{
    [SerializeField] private GARNOVO091102_ConservationOfEnergy scr_conservationOfEnergy;

    private void OnCollisionEnter(Collision _collision)
    {
        scr_conservationOfEnergy.OnStoneTouchGround();
    }
}
