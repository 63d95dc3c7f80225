/*
 * Drives a torch-and-light-ray scene: it builds a simulation tab with a world-space light button
 * and two toggles, then routes UIManager parameter changes to handlers that raise OnLight or
 * OnShowNormals or switch the camera view. Start runs GetReferences first because CreateUI and
 * SetInitialParameters use the transforms it finds. Drag input from InputManager either moves the
 * torch inside a rectangle spanned by two marker children or rotates it about z within inspector
 * limits. UpdateLabelObjects places ray labels on the torch's LineRenderer according to how many
 * vertices it currently has.
 */
using UnityEngine;

using PelmeLix;

public class GARNOVO101107_RecombinationOfSpectrumOfWhiteLight: MonoBehaviour
{
	#region Parameters
	[Header("3D elements")]
	[SerializeField] private Transform tr_cameraSetup;
	[SerializeField] private Transform tr_torchSetup;
	[SerializeField] private Transform tr_labelObjects;
	/// <summary>
	/// Only the z components are read, as the clamp range in degrees for the torch's local z
	/// rotation.
	/// </summary>
	[SerializeField] private Vector3 minTorchEuler, maxTorchEuler;
	#endregion



	#region Variables
	// General References
	private ParameterData parameterData;
	//....................................................
	private string str_simulation = "simulation";
	private string str_showNormal = "showNormals";
	private string str_light = "light";
	private string str_view = "view";
	private string[] turnOnOff = new string[] {"turnOn", "turnOff"};
	//....................................................
	private LineRenderer lr_light;
	private Transform tr_torchDragObject, tr_torchRotateObject;
	private Transform tr_torchMaxPos, tr_torchMinPos;
	private Transform tr_cameraTarget, tr_cameraLocation, tr_cameraLocationForZoomIn;
	private Transform tr_incidentRay, tr_refractedRay, tr_emergentRay, tr_tirRay;
	private RaycastHit raycastHit;
	//....................................................
	private bool isTorchOn;
	/// <summary>
	/// World-space bounds copied from the min and max marker children once at start, so later moves
	/// of the markers do not change them.
	/// </summary>
	private float torchMinPosX, torchMaxPosX, torchMinPosY, torchMaxPosY;
	private float criticalAngle;
	private Vector3 prevRotatePos;
	private Vector3 torchPosOffset;
	private Vector3 torchScreenPos;
	#endregion
	
	
	
	#region Public Events
	public static event EventManager.eventHandlerWithOneArg<bool> OnLight;
	public static event EventManager.eventHandlerWithOneArg<bool> OnShowNormals;
	#endregion


	#region Public Methods
	#endregion



	#region Private Methods
	// MonoBehavior Funtions
	private void Start ()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}
	
	private void OnDestroy ()
	{
		UnsubscribeEvents();
	}
	//.........................................................................................
	private void GetReferences ()
	{
		tr_cameraLocation = tr_cameraSetup.Find("CameraLocation");
		tr_cameraTarget = tr_cameraSetup.Find("CameraTarget");
		tr_cameraLocationForZoomIn = tr_cameraSetup.Find("CameraLocationForZoomIn");
		//....................................................
		tr_torchDragObject = tr_torchSetup.GetChild(0);
		tr_torchRotateObject = tr_torchDragObject.GetChild(0);
		tr_torchMinPos = tr_torchSetup.GetChild(1);
		tr_torchMaxPos = tr_torchSetup.GetChild(2);
		lr_light = tr_torchDragObject.GetChild(7).GetComponent<LineRenderer>();
	}
	private void CreateUI ()
	{
		UIManager.AddTab(str_simulation);
		//....................................................
		UIManager.AddWorldSpaceButton(str_simulation, str_light, tr_torchDragObject, new Vector3(0.04f, 0.15f, 0.00f), null, turnOnOff);
		UIManager.AddToggle(str_simulation, str_showNormal, false);
		UIManager.AddToggle(str_simulation, str_view, false);
		//....................................................
		parameterData = UIManager.GetParameterData();
	}
	private void SetInitialParameters ()
	{
		torchMinPosX = tr_torchMinPos.position.x;
		torchMinPosY = tr_torchMinPos.position.y;
		torchMaxPosX = tr_torchMaxPos.position.x;
		torchMaxPosY = tr_torchMaxPos.position.y;
		//....................................................
		GetLabelObjects();
		// Labels start hidden until UpdateLabelObjects finds enough line vertices.
		SetLabelObjectsToFalse();
	}
	private void SubscribeEvents ()
	{
		// These subscriptions are removed again in OnDestroy so the static events stop calling
		// this component once it is destroyed.
		UIManager.OnParametersChange += OnParameterChange;
		InputManager.OnPrimaryInputDragStarted += OnTorchDragStart;
		InputManager.OnPrimaryInputDrag += OnTorchDrag;
	}
	private void UnsubscribeEvents ()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		InputManager.OnPrimaryInputDragStarted -= OnTorchDragStart;
		InputManager.OnPrimaryInputDrag -= OnTorchDrag;
	}
	//.........................................................................................
	private void OnCameraChange ()
	{
		UpdateLabelObjects();
	}
	//.........................................................................................
	// Parameters Callbacks
	private void OnParameterChange (string _parameterName)
	{
		if (_parameterName == str_showNormal)
		{
			OnShowNormalsToggleChange(parameterData.toggle[str_showNormal].isOn);
		}
		else if (_parameterName == str_light)
		{
			// The button carries no state of its own, so the torch state is flipped here and the
			// new value is passed on, which means the first press turns it on.
			OnTurnOnOffButtonClick(isTorchOn = !isTorchOn);
		}
		else if (_parameterName == str_view)
		{
			OnViewToggleChange(parameterData.toggle[str_view].isOn);
		}
	}
	//.........................................................................................
	private void OnTorchDragStart (PointerData _pointerData)
	{
		// Pressed objects are matched by GameObject name, not by reference.
		if (_pointerData.pressingObject == null) return;
		//....................................................
		if (_pointerData.pressingObject.name == tr_torchDragObject.name)
		{
			Vector3 mousePos = _pointerData.screenPosition;
			torchScreenPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchDragObject.position);
			mousePos.z = torchScreenPos.z;
			// Offset between the torch and the pointer's world point at the torch's screen depth,
			// so dragging keeps the grab point under the pointer instead of snapping the torch
			// centre to it.
			torchPosOffset = tr_torchDragObject.position - CameraManager.mainCamera.ScreenToWorldPoint(mousePos);
		}
		else if (_pointerData.pressingObject.name == tr_torchRotateObject.name)
		{
			Vector3 mousePos = _pointerData.screenPosition;
			// Depth is the camera-to-handle distance so the pointer maps to a world point near the
			// handle, and only its y is used while dragging.
			mousePos.z = Vector3.Distance(CameraManager.tr_mainCamera.position, tr_torchRotateObject.position);
			prevRotatePos = CameraManager.mainCamera.ScreenToWorldPoint(mousePos);
		}
	}
	private void OnTorchDrag (PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null) return;
		//....................................................
		if (_pointerData.pressingObject.name == tr_torchDragObject.name)
		{
			Vector3 mousePos = _pointerData.screenPosition;
			mousePos.z = torchScreenPos.z;
			// Reuses the depth stored at drag start, then clamps the result into the marker
			// rectangle and keeps z unchanged, so the torch moves only in x and y.
			Vector3 torchPos = CameraManager.mainCamera.ScreenToWorldPoint(mousePos) + torchPosOffset;
			torchPos.x = Mathf.Clamp(torchPos.x, torchMinPosX, torchMaxPosX);
			torchPos.y = Mathf.Clamp(torchPos.y, torchMinPosY, torchMaxPosY);
			torchPos.z = tr_torchDragObject.position.z;
			tr_torchDragObject.position = torchPos;
		}
		else if (_pointerData.pressingObject.name == tr_torchRotateObject.name)
		{
			Vector3 mousePos = _pointerData.screenPosition;
			mousePos.z = Vector3.Distance(CameraManager.tr_mainCamera.position, tr_torchRotateObject.position);
			Vector3 currecnt = CameraManager.mainCamera.ScreenToWorldPoint(mousePos);
			float diff = currecnt.y - prevRotatePos.y;
			// Vertical pointer movement turns the torch: 0.01 world units of upward motion changes
			// its z angle by -2 degrees.
			tr_torchDragObject.localEulerAngles -= new Vector3(0, 0, diff * 200);
			// localEulerAngles reports z in the 0-360 range, so the limits are compared in that
			// range; with limits 10 and 80, a value of 355 after the subtraction clamps to 80.
			tr_torchDragObject.localEulerAngles = new Vector3(tr_torchDragObject.localEulerAngles.x, tr_torchDragObject.localEulerAngles.y, Mathf.Clamp(tr_torchDragObject.localEulerAngles.z, minTorchEuler.z, maxTorchEuler.z));
			prevRotatePos = currecnt;
		}
	}
	private void OnTurnOnOffButtonClick (bool _isOn)
	{
		EventManager.EventTrigger<bool>(OnLight, _isOn);
		// ShowProceedButton runs 3 seconds after every press, whether the light was turned on or
		// off.
		Invoke("ShowProceedButton", 3f);
	}
	private void ShowProceedButton ()
	{
		UIManager.ShowProceedButton(true);
	}
	//.........................................................................................
	private void OnShowNormalsToggleChange (bool _isOn)
	{
		EventManager.EventTrigger<bool>(OnShowNormals, _isOn);
	}
	private void OnViewToggleChange (bool _isOn)
	{
		// Turning the view toggle on locks camera auto-rotation, manual rotation, pan and zoom,
		// hides the view cube and moves to the zoom-in location in orthographic projection;
		// turning it off restores the standard location, perspective and the view cube.
		CameraManager.isAutoRotationNeeded = !_isOn;
		CameraManager.isManualRotationNeeded = !_isOn;
		CameraManager.isPanRequired = !_isOn;
		CameraManager.isZoomRequired = !_isOn;
		//....................................................
		if (_isOn)
		{
			UIManager.DisableViewCube(true, true);
			CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomIn, tr_cameraTarget, 0.25f, false, true);
			CameraManager.ChangeProjectionTo(CameraManager.Projection.Orthographic, 0.5f, 0.25f);
		}
		else
		{
			UIManager.EnableViewCube(true, true);
			CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.25f, false, true);
			CameraManager.ChangeProjectionTo(CameraManager.Projection.Perspective, 0.5f, 0.25f);
		}
	}
	//.........................................................................................
	private void GetLabelObjects ()
	{
		tr_incidentRay = tr_labelObjects.GetChild(0);
		tr_refractedRay = tr_labelObjects.GetChild(1);
		tr_emergentRay = tr_labelObjects.GetChild(2);
		tr_tirRay = tr_labelObjects.GetChild(3);
	}
	public void UpdateLabelObjects ()
	{
		// Labels are hidden first and then revealed one stage at a time, so an early return leaves
		// the later labels hidden.
		SetLabelObjectsToFalse();
		//....................................................
		if (lr_light.positionCount < 3) return;
		tr_incidentRay.gameObject.SetActive(true);
		tr_incidentRay.position = Vector3.Lerp(lr_light.GetPosition(0), lr_light.GetPosition(1), 0.5f);
		tr_incidentRay.position += new Vector3(0, 0.01f, 0);
		//....................................................
		if (lr_light.positionCount < 4) return;
		tr_refractedRay.gameObject.SetActive(true);
		tr_refractedRay.position = Vector3.Lerp(lr_light.GetPosition(1), lr_light.GetPosition(2), 0.5f);
		tr_refractedRay.position += new Vector3(0, 0.01f, 0);
		//....................................................
		tr_emergentRay.gameObject.SetActive(true);
		tr_emergentRay.position = Vector3.Lerp(lr_light.GetPosition(lr_light.positionCount - 2), lr_light.GetPosition(lr_light.positionCount - 1), 0.03f);
		tr_emergentRay.position += new Vector3(0, 0.03f, 0);
		//....................................................
		if (lr_light.positionCount > 5) return;
		tr_tirRay.gameObject.SetActive(true);
		tr_tirRay.position = Vector3.Lerp(lr_light.GetPosition(2), lr_light.GetPosition(3), 0.5f);
		tr_tirRay.position -= new Vector3(0.01f, 0.01f, 0);
	}
	private void SetLabelObjectsToFalse ()
	{
		tr_incidentRay.gameObject.SetActive(false);
		tr_refractedRay.gameObject.SetActive(false);
		tr_emergentRay.gameObject.SetActive(false);
		tr_tirRay.gameObject.SetActive(false);
	}
	#endregion
}
