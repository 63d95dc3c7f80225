/*
 * Draws a ray path through a chain of transforms with a LineRenderer and refreshes it every frame
 * while updateRayPoints is set. It can swap to an alternate point set when a lens is enabled, and
 * StartRayAnimation grows the line one segment at a time.
 */
using System.Collections;
using UnityEngine;

using PelmeLix;

public class GARNOVO1011020304_Rays : MonoBehaviour
{
	public Transform[] tr_points;
	public Transform[] tr_pointsWithLens;
	private Transform[] tr_pointsBackup;

	private LineRenderer line_ray;

	[HideInInspector]
	public bool updateRayPoints = true;

	// ------------------------

	void Awake ()
	{
		// Keeps the inspector-assigned point set so LensEnabled(false) can restore it after a
		// swap.
		tr_pointsBackup = tr_points;
		line_ray = GetComponent<LineRenderer> ();
		line_ray.positionCount = tr_points.Length;
		SetRayPoints ();
	}

	void Update ()
	{
		if (updateRayPoints)
			SetRayPoints ();
	}

	private void SetRayPoints ()
	{
		for (int i = 0; i < tr_points.Length; i++)
			line_ray.SetPosition (i, tr_points [i].position);
	}

	public void LensEnabled (bool isEnabled)
	{
		if (isEnabled)
			tr_points = tr_pointsWithLens;
		else
			tr_points = tr_pointsBackup;

		line_ray.positionCount = tr_points.Length;
	}

	public void StartRayAnimation (float _time)
	{
		// Per-frame refresh is paused so Update does not overwrite the growing line, and the
		// coroutine turns it back on when done.
		updateRayPoints = false;
		StartCoroutine (RaysAnimationCoroutine (_time));
	}

	private IEnumerator RaysAnimationCoroutine (float _time)
	{
		SetRayPoints ();

		// Collapses the line to its first point, and each lerp coroutine then appends one vertex,
		// so tr_points needs at least three entries.
		line_ray.positionCount = 1;
		StartCoroutine (LerpLineRenderPointsCoroutine(line_ray, tr_points [1].position, 0.5f * _time, Ease.In));

		yield return new WaitForSeconds (0.5f * _time);

		StartCoroutine (LerpLineRenderPointsCoroutine(line_ray, tr_points [2].position, 0.5f * _time, Ease.In));

		yield return new WaitForSeconds (0.5f * _time);

		line_ray.positionCount = tr_points.Length;
		updateRayPoints = true;
	}

	private IEnumerator LerpLineRenderPointsCoroutine (LineRenderer _lineRenderer, Vector3 _targetPoint, float _time, Ease _ease)
	{
		_lineRenderer.positionCount++;
		int _currentPointIndex = _lineRenderer.positionCount - 1;

		_lineRenderer.SetPosition (_currentPointIndex, _lineRenderer.GetPosition (_currentPointIndex - 1));

		Vector3 _startPos = _lineRenderer.GetPosition (_currentPointIndex);

		float _t = 0;
		while (_t < 1)
		{
			float _easeT;
			// Ease.In follows 1 - cos(t·π/2), so at t = 0.5 the point has covered about 29% of the
			// way, while Ease.Out uses sin and covers about 71%.
			if (_ease == Ease.In)
				_easeT = 1 - Mathf.Cos (_t * Mathf.PI * 0.5f);
			else if (_ease == Ease.Out)
				_easeT = Mathf.Sin (_t * Mathf.PI * 0.5f);
			else
				_easeT = _t;

			_lineRenderer.SetPosition (_currentPointIndex, Vector3.Lerp (_startPos, _targetPoint, _easeT));
			_t += Time.deltaTime / _time;

			yield return null;
		}
		// The loop exits before drawing with t at or past 1, so the final vertex is placed on the
		// target explicitly.
		_lineRenderer.SetPosition (_currentPointIndex, _targetPoint);
	}
}
