/*
 * On any collision, makes the other collider's Rigidbody kinematic.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100101_BurntRibbon : MonoBehaviour {
	private void OnCollisionEnter(Collision _other)
    {
        _other.collider.GetComponent<Rigidbody>().isKinematic = true;
    }
}
