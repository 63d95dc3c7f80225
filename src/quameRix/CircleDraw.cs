/*
 * Draws a circle of radius 1 around the object's x and y position using a LineRenderer created in
 * Awake. Every point is recomputed each frame so the outline follows the object, and z is always
 * 0.
 */
using UnityEngine;

public class CircleDraw : MonoBehaviour
{
    private int size;

    private LineRenderer lineRenderer;
    private float theta_scale = 0.05f; //Set lower to add more points

    private float radius = 1f;

    private void Awake()
    {
        // With theta_scale at 0.05, 2π/0.05 ≈ 125.66. The cast truncates this to 125, and one more
        // gives 126 positions.
        float sizeValue = (2.0f * Mathf.PI) / theta_scale;
        size = (int)sizeValue;
        size++;

        lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
        lineRenderer.startWidth = 0.01f;
        lineRenderer.endWidth = 0.01f;
        lineRenderer.positionCount = size;
    }

    void Update()
    {
        Vector3 pos;
        float theta = 0f;

        for (int i = 0; i < size; i++)
        {
            theta += (2.0f * Mathf.PI * theta_scale);
            float x = radius * Mathf.Cos(theta);
            float y = radius * Mathf.Sin(theta);
            x += gameObject.transform.position.x;
            y += gameObject.transform.position.y;
            pos = new Vector3(x, y, 0);
            lineRenderer.SetPosition(i, pos);
        }
    }
}
