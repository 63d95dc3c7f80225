using UnityEngine;

// A building beside the space ship's path: it scrolls past, down the screen, as fast as the ship flies (km/h), and comes round again.
public class GARNOVO0908_Building : MonoBehaviour
{
    [HideInInspector]
    public static float currentSpeed;

    [SerializeField] private float distancePerKmph = 0.0002f;
    [SerializeField] private float loopLength = 20f;

    private Vector3 vec_startPosition;
    private float distance;

    private void Start()
    {
        vec_startPosition = transform.localPosition;
    }

    private void Update()
    {
        distance += currentSpeed * distancePerKmph * Time.deltaTime;
        transform.localPosition = vec_startPosition + Vector3.down * Mathf.Repeat(distance, loopLength);
    }
}
