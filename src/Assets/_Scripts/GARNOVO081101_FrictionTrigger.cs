/*
 * Keeps the push and friction arrows on the ball each frame and, while the ball is inside this
 * trigger zone, shows them tilted to match the slope.
 */
using UnityEngine;

public class GARNOVO081101_FrictionTrigger : MonoBehaviour
{
    //to identify wether the ball has entered the trigger zone
    public Collider col_ball;

    public GameObject go_arrowPush;
    public GameObject go_arrowFriction;

    void Start()
    {
        go_arrowPush.SetActive(false);
        go_arrowFriction.SetActive(false);
    }

    void Update()
    {
        // Both arrows follow the ball even while hidden, so they appear in place when shown.
        go_arrowPush.transform.position = col_ball.transform.position;
        go_arrowFriction.transform.position = col_ball.transform.position;
    }

    //Arrows adjust themselves according to the surface
    private void OnTriggerEnter(Collider other)
    {
        if (other == col_ball)
        {
            go_arrowPush.SetActive(true);
            go_arrowFriction.SetActive(true);

            // The 40° tilts line the arrows up with the incline; the friction arrow is turned 180°
            // to point the other way.
            go_arrowPush.transform.eulerAngles = new Vector3(0, 0, -40f);
            go_arrowFriction.transform.eulerAngles = new Vector3(0, 180f, 40f);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other == col_ball)
        {
            go_arrowPush.SetActive(false);
            // Only the push arrow is hidden; both are leveled again for flat ground.
            go_arrowPush.transform.eulerAngles = new Vector3(0, 0, 0);
            go_arrowFriction.transform.eulerAngles = new Vector3(0, 180f, 0);
        }
    }
}
