/*
 * Keeps a LineRenderer running through a serialized list of transforms. Their positions are copied
 * every LateUpdate, so the line follows points that were moved during Update.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class DrawLineRenderer : MonoBehaviour 
{
    [SerializeField]
    private Transform[] tr_points;

    private LineRenderer lr;
    private Vector3[] vec_points;
    private int numberOfpoints;

    private void Start()
    {
        lr = GetComponent<LineRenderer>();

        // The point count is fixed here. SetPoint can swap a transform but can never add one.
        numberOfpoints = tr_points.Length;
        vec_points = new Vector3[numberOfpoints];
    }

    private void LateUpdate()
    {
        GetPoints();

        lr.positionCount = numberOfpoints;
        lr.SetPositions(vec_points);
    }

    private void GetPoints()
    {
        for (int i = 0; i < numberOfpoints; i++)
        {
            vec_points[i] = tr_points[i].position;
        }
    }

    public void SetPoint(int _index, Transform _tr)
    {
        // An index outside the array is caught and logged instead of thrown.
        try
        {
            tr_points[_index] = _tr;
        }
        catch
        {
            Debug.LogError("Invalid index");
        }
    }
}
