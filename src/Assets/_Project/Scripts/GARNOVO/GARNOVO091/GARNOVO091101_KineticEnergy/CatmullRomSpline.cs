using UnityEngine;

/// <summary>
/// Draws a smooth line (a thread, a rope) through marked points: a Catmull-Rom spline, sampled into this object's LineRenderer.
/// </summary>
public class CatmullRomSpline : MonoBehaviour
{
    [SerializeField] private int pointsPerSegment = 10;

    private Transform[] tr_points;
    private LineRenderer lineRenderer;

    /// <summary>
    /// Marks the points that the line passes through, in order. The line follows them as they move.
    /// </summary>
    public void Mark(Transform[] _points)
    {
        tr_points = _points;
    }

    /// <summary>
    /// Draws the line through the marked points at their current positions.
    /// </summary>
    public void DisplayLine()
    {
        if (tr_points == null || tr_points.Length < 2)
            return;

        if (lineRenderer == null)
            lineRenderer = GetComponent<LineRenderer>();

        int _last = tr_points.Length - 1;
        lineRenderer.positionCount = _last * pointsPerSegment + 1;

        for (int a = 0; a < _last; a++)
        {
            // The ends have no neighbour outside, so each end stands in for its own.
            Vector3 _p0 = tr_points[Mathf.Max(a - 1, 0)].position;
            Vector3 _p1 = tr_points[a].position;
            Vector3 _p2 = tr_points[a + 1].position;
            Vector3 _p3 = tr_points[Mathf.Min(a + 2, _last)].position;

            for (int b = 0; b < pointsPerSegment; b++)
                lineRenderer.SetPosition(a * pointsPerSegment + b, GetPoint(_p0, _p1, _p2, _p3, (float)b / pointsPerSegment));
        }

        lineRenderer.SetPosition(_last * pointsPerSegment, tr_points[_last].position);
    }

    /// <summary>
    /// The point at _t (0 to 1) on the segment from _p1 to _p2.
    /// </summary>
    Vector3 GetPoint(Vector3 _p0, Vector3 _p1, Vector3 _p2, Vector3 _p3, float _t)
    {
        float _t2 = _t * _t;
        float _t3 = _t2 * _t;

        return 0.5f * (2f * _p1 + (_p2 - _p0) * _t + (2f * _p0 - 5f * _p1 + 4f * _p2 - _p3) * _t2 + (-_p0 + 3f * _p1 - 3f * _p2 + _p3) * _t3);
    }
}
