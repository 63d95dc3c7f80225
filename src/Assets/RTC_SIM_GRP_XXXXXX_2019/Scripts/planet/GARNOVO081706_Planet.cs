/*
 * Moves this object on an ellipse around its parent's origin, spins its first child about a set
 * axis, and keeps a trail of recent positions in its LineRenderer. At start, the absolute x of the
 * local position gives the ellipse's x radius, and dividing it by widthByHeightRatio gives the z
 * radius; rotation and revolution periods come from Earth-day counts times 0.1 seconds. Camera
 * changes set the trail width from the camera's distance to the world origin and decide whether
 * the label shows. Tab changes fade the planet and trail in or out, and Update stops moving it one
 * second after a fade-out begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class GARNOVO081706_Planet : MonoBehaviour
{
	[HeaderAttribute("Tab")]
	[SerializeField] int tab                                  ;
	/// <summary>
	/// Multiplied by 0.1 seconds per Earth day: for example, 365 days gives a 36.5-second
	/// revolution.
	/// </summary>
	[SerializeField] float numberOfEarthDaysToRotate          ;
	[SerializeField] float numberOfEarthDaysToRevolve         ;
	[HideInInspector] public LineRenderer lr_orbit            ;

	[HeaderAttribute("Elliptical orbit")]
	[SerializeField] bool  shouldDrawOrbit = true             ;
	/// <summary>
	/// Divides the x radius to get the z radius: for example, x = -300 and 1.5 give width 300 and
	/// height 200.
	/// </summary>
	[SerializeField] public float widthByHeightRatio = 1.5f   ;
	/// <summary>
	/// The angular spacing, in degrees of revolution, between trail points, which also sets the
	/// trail length.
	/// </summary>
	[SerializeField] public float deltaAngle = 5f             ;
	/// <summary>
	/// The range the LineRenderer width multiplier is clamped to.
	/// </summary>
	[SerializeField] float minThicknessOfOrbit = 0.6f         ;
	[SerializeField] float maxThicknessOfOrbit = 5f           ;

	[HeaderAttribute("Rotation")]
	[SerializeField] bool shouldRotate = true                 ;
	[SerializeField] Vector3 vec_directionOfRotation = new Vector3(0, -1, 0);

	[HeaderAttribute("Revolution")]
	[SerializeField] bool shouldRevolve = true                ;

	[HeaderAttribute("Camera")]
	[SerializeField] float minCameraOrbitRadius = 900         ;
	[SerializeField] float maxCameraOrbitRadius = 3500        ;
	/// <summary>
	/// The distance band in which the label shows on tab 1 only.
	/// </summary>
	[SerializeField] float minimumDistanceToShowLabel = 100   ;
	[SerializeField] float maximumDistanceToShowLabel = 200   ;

	float timeToCompleteOneEarthDay = 0.1f                    ;
	/// <summary>
	/// Trail positions, newest first, which are copied to the LineRenderer.
	/// </summary>
	List<Vector3> ls_points = new List<Vector3>()             ;

	// References
	Transform tr_planet                                       ;
	MeshRenderer [] mr_toFade                                 ;

	// Initial parameters
	Vector3 vec_startPosition                                 ;
	Vector3 vec_startEuler                                    ;

	/// <summary>
	/// Both periods are in seconds; a period of 0 would make each frame's angle step unbounded.
	/// </summary>
	float timeToCompleteOneRotation                           ;
	float timeToCompleteOneRevolution                         ;
	float angleOfRotation                                     ;
	float angleOfRevolution                                   ;
	float width                                               ;
	float height                                              ;
	/// <summary>
	/// The revolution angle at which the next trail point is recorded.
	/// </summary>
	float nextAngle                                           ;

	/// <summary>
	/// Cleared by OnFadeOut, which halts all motion until the planet is shown again.
	/// </summary>
	bool shouldUpdate = true                                  ;

	// Tabs
	short currentTab = 1                                      ;

	/// <summary>
	/// Handles returned by the fade helpers, kept so StopFading can cancel them.
	/// </summary>
	Coroutine cr_makeOpaque                                   ;
	Coroutine cr_makeTransparent                              ;

	GameObject go_label                                       ;

	void Start ()
	{
		GetReferences();
		SetInitialParameters();
		SubscribeEvents();
	}

	void GetReferences()
	{
		lr_orbit = GetComponent<LineRenderer>();
		// Requires child 0 to be the mesh that spins and a child named "Label"; Find returns null
		// otherwise, and .gameObject then throws.
		tr_planet = transform.GetChild(0);
		mr_toFade = GetComponentsInChildren<MeshRenderer>();
		go_label = transform.Find("Label").gameObject;
	}

	void SetInitialParameters()
	{
		vec_startPosition = transform.localPosition;
		vec_startEuler = transform.localEulerAngles;

		timeToCompleteOneRotation = numberOfEarthDaysToRotate * timeToCompleteOneEarthDay;
		timeToCompleteOneRevolution = numberOfEarthDaysToRevolve * timeToCompleteOneEarthDay;

		width = Mathf.Abs(vec_startPosition.x);
		height = width/widthByHeightRatio;

		// Seeds the trail with whatever positions the LineRenderer already holds.
		GetOrbitPoints();
		// Applies the width and label state before the first camera event arrives.
		OnCameraChange();
	}

	void GetOrbitPoints()
	{
		int positionCount = lr_orbit.positionCount;
		Vector3[] positions = new Vector3[positionCount];
		lr_orbit.GetPositions(positions);
		for (int i = 0; i < positionCount; i++)
		{
			ls_points.Add(positions[i]);
		}
	}

	void SubscribeEvents()
	{
		CameraManager.OnCameraChange += OnCameraChange;
		PelmeLix.UIManager.OnTabChange += OnTabChange;
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	void UnsubscribeEvents()
	{
		CameraManager.OnCameraChange -= OnCameraChange;
		PelmeLix.UIManager.OnTabChange -= OnTabChange;
	}

	void OnCameraChange()
	{
		// Measured from the world origin, not from this planet.
		float distance = Vector3.Distance(new Vector3(0,0,0), CameraManager.tr_mainCamera.position);
		float thicknessOfOrbit = PelmeLix.Utilities.GetLinearValue(minCameraOrbitRadius, maxCameraOrbitRadius, 
											minThicknessOfOrbit, maxThicknessOfOrbit, distance);
		// The clamp keeps the width within the thickness range when the camera is outside the min
		// to max radius.
		lr_orbit.widthMultiplier = Mathf.Clamp(thicknessOfOrbit, minThicknessOfOrbit, maxThicknessOfOrbit);

		// The planet's own tab always shows the label, tab 1 shows it only between 100 and 200
		// units by default (150 shows, 250 hides), and any other tab hides it.
		if(currentTab == tab)
		{
			go_label.SetActive(true);
		}
		else if(currentTab == 1)
		{
			if(distance < minimumDistanceToShowLabel || distance > maximumDistanceToShowLabel)
			{
				go_label.SetActive(false);
			}
			else
			{
				go_label.SetActive(true);
			}
		}
		else
		{
			go_label.SetActive(false);
		}
	}

	void OnTabChange(int _prevTab, int _currentTab)
	{
		currentTab = (short)_currentTab;
		// Cancels a pending OnFadeOut so a quick return to a visible tab doesn't freeze the planet
		// after it reappears.
		CancelInvoke();
		// Stops any fade still running before a new one starts in the other direction.
		StopFading();

		if(_currentTab == tab || _currentTab == 1)
		{
			Enable();
		}
		else
		{
			Disable();
		}
	}

	void Enable()
	{
		OnFadeIn();
		// Started by name so StopFading can stop it with StopCoroutine("Fade").
		StartCoroutine("Fade", 1);
		cr_makeOpaque = PelmeLix.Utilities.MakeOpaque(mr_toFade, 1f, 1f);
	}

	void StopFading()
	{
		StopCoroutine("Fade");
		PelmeLix.Utilities.CancelExecution(cr_makeOpaque);
		PelmeLix.Utilities.CancelExecution(cr_makeTransparent);
	}

	void OnFadeIn()
	{
		shouldUpdate = true;
	}

	IEnumerator Fade(float _finalAlpha)
	{
		// The gradient is a copy, so it is edited and then assigned back; only the first alpha key
		// is faded.
		Gradient colorGrad = lr_orbit.colorGradient;
		GradientAlphaKey[] _alphaKeys = colorGrad.alphaKeys;
		float _startAlpha = _alphaKeys[0].alpha;
		// The line is enabled before fading in so the fade is visible.
		if(_finalAlpha > 0){lr_orbit.enabled = true;}
		float _t = 0;

		while(_t < 1f)
		{
			_t += Time.deltaTime;
			// Lerps over about one second, since _t grows by deltaTime up to 1.
			float _alpha = Mathf.Lerp(_startAlpha, _finalAlpha, _t);
			_alphaKeys[0].alpha = _alpha;
			colorGrad.alphaKeys = _alphaKeys;
			lr_orbit.colorGradient = colorGrad;
			yield return null;
		}

		// The line is turned off only after a full fade to zero.
		if(_finalAlpha == 0){lr_orbit.enabled = false;}
	}

	void Disable()
	{
		StartCoroutine("Fade", 0);

		cr_makeTransparent = PelmeLix.Utilities.MakeTransparent(mr_toFade, 0f, 1f);

		// One second matches the fade length, so motion stops once the planet is invisible.
		Invoke("OnFadeOut", 1f);
	}

	void OnFadeOut()
	{
		shouldUpdate = false;
	}

	void Update ()
	{
		if(!shouldUpdate){return;}

		if(shouldRotate)
		{
			Rotate();
		}
		if(shouldRevolve)
		{
			Revolve();
		}
		if(shouldDrawOrbit)
		{
			UpdateOrbit();
		}
	}

	void Rotate()
	{
		// For example, a 2.4-second period gives 150 degrees per second, wrapped to stay below
		// 360.
		float deltaAngle = 360f/timeToCompleteOneRotation * Time.deltaTime;
		angleOfRotation += deltaAngle;
		if(angleOfRotation >= 360f)
		{
			angleOfRotation -= 360f;
		}

		tr_planet.localEulerAngles = vec_directionOfRotation * angleOfRotation;
	}

	void Revolve()
	{
		float deltaAngle = 360f/timeToCompleteOneRevolution * Time.deltaTime;
		// On wrapping, nextAngle is reset to the wrapped angle so trail sampling continues into
		// the new lap.
		if(angleOfRevolution >= 360)
		{
			angleOfRevolution -= 360f;
			nextAngle = angleOfRevolution;
		}

		// Finds the ellipse's parametric angle from the polar angle: for example, 45 degrees with
		// width 300 and height 200 gives atan(1.5), about 56.3 degrees, so x and z are both about
		// 166.4.
		float angle = Mathf.Atan(width * Mathf.Tan(angleOfRevolution * Mathf.Deg2Rad)/ height);
		float x = width * Mathf.Cos(angle);
		float z = height * Mathf.Sin(angle);

		// Atan only returns -90 to 90 degrees, so positions in the back half are mirrored through
		// the origin.
		if(angleOfRevolution > 90 && angleOfRevolution < 270)
		{
			x = -x;
			z = -z;
		}			

		transform.localPosition = new Vector3(x, vec_startPosition.y, z);
		// The yaw follows the revolution angle while the start X and Z tilts are kept.
		transform.localEulerAngles = new Vector3(vec_startEuler.x, -angleOfRevolution, vec_startEuler.z);

		// The angle advances after placement, so each frame shows the angle reached in the
		// previous one.
		angleOfRevolution += deltaAngle;
	}

	void UpdateOrbit()
	{
		// Caps the trail at ceil(330 / deltaAngle) points: with 5 degrees that is 66 points, about
		// 330 degrees of arc.
		int points = (int)Mathf.Ceil(330/deltaAngle);
		// A point is added only once revolution passes nextAngle, so points are about deltaAngle
		// apart, not one per frame.
		if(angleOfRevolution > nextAngle)
		{
			// Add a point to the orbit components' array
			ls_points.Insert(0, transform.position);

			// When the lines are drawn beyond certain amount, remove the marked items
			int numberOfPoints = ls_points.Count;
			if(numberOfPoints > points)
			{
				// Drops the oldest points from the end of the list beyond the cap.
				ls_points.RemoveRange(points, numberOfPoints - points);
			}

			lr_orbit.positionCount = ls_points.Count;
			lr_orbit.SetPositions(ls_points.ToArray());

			// Change the angle in steps of deltaAngle
			nextAngle = angleOfRevolution + deltaAngle;
		}
		// Keeps nextAngle in range after a lap.
		if(nextAngle >= 360f)
		{
			nextAngle -= 360f;
		}
	}	

}
