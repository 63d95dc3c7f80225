/*
 * Makes this object track the target's local x while keeping its own y and z.
 */
using UnityEngine;

public class GARNOVO090905_Follow : MonoBehaviour {
    public Transform target;

    private void Start() {

    }

    private void Update() {
        transform.localPosition = new Vector3(target.localPosition.x, transform.localPosition.y, transform.localPosition.z);
    }
}
