/*
 * Simulates electromagnetic induction between a draggable magnet and a solenoid. Each frame, any
 * movement of the magnet along x within inductionFieldRadius of the solenoid deflects a
 * galvanometer needle and toggles the current-flow shaders. Mouse down picks an object by raycast,
 * drag events move the magnet toward the pointer's hit on a plane, and mouse up releases it. The
 * needle angle depends on how far the magnet moved since the last frame, whether it moved away or
 * closer, and which pole faces the solenoid. The UI toggle flips that pole through a
 * lift-rotate-lower animation.
 */
using UnityEngine;
using PelmeLix;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class GARNOVO101310_ElectroMagneticInductionMagnet : MonoBehaviour
{
    private enum CurrentObject { None, Magnet, Solonoid }

    public Transform tr_magnet;
    public Transform tr_solonoid;
	public Transform tr_galvanometerNeedle;
    public Transform tr_solonoidWires;

    public Material mat_wireCurrentFlow;
    public Material mat_wireCurrentFlowThroughConductor;

    /// <summary>
    /// False until the toggle first flips the magnet; it flips on every rotation and reverses the
    /// deflection sign.
    /// </summary>
    bool magnetDirectionSouth;
    /// <summary>
    /// Last x offset of the magnet from the solenoid seen inside the field; the next frame's
    /// movement is measured against it.
    /// </summary>
    float previousDistMagnetSolonoid;
    Vector3 currentNeedleRotation;
    Vector3 initialMagnetPosition;
    /// <summary>
    /// Signed target angle in degrees about z; DeflectNeedle eases the needle toward it.
    /// </summary>
    float needleDeflectAngle;
    float magnetLiftAmount = 3f;
    float objectMoveSpeed = 50f;
    /// <summary>
    /// Half-width along x of the zone where magnet motion induces current.
    /// </summary>
    float inductionFieldRadius = 8f;
    CurrentObject currentSelectedObject;
    IEnumerator needleDeflectionCoroutine;
    ParameterData parameter;

    string tab1 = "tab1";
    string toggle1 = "toggle1"; 

    bool isTipShown;



    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(tab1);
        UIManager.AddToggle(tab1, toggle1, false);
        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        initialMagnetPosition = tr_magnet.position;   
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        InputManager.OnPrimaryInputDrag += OnPointerDrag;
        InputManager.OnPrimaryInputDragStarted += OnPointerDragStarted;
    }

    void Update()
    {
        // Mouse polling picks and releases the object, while dragging arrives through InputManager
        // events.
        if (Input.GetMouseButtonDown(0))
        {
            currentSelectedObject = OnPointerDown();
        }

        else if (Input.GetMouseButtonUp(0))
        {
            OnPointerUp();
        }

        DeflectNeedle();
    }

    void DeflectNeedle()
    { 
        DetectInductionField();

        // A dead band of ±0.05 degrees counts as no current, so the decaying angle turns the flow
        // off before it reaches exactly 0.
        if (needleDeflectAngle >= -0.05f && needleDeflectAngle <= 0.05f)
        { 
            HideCurrent();
        }
        else
        {
            ShowCurrent();
        }

        // Smooths toward the target at rate 10 × deltaTime, with x held at 25 and y at 0.
        currentNeedleRotation = Vector3.Lerp(currentNeedleRotation, new Vector3(25f, 0f, needleDeflectAngle), 10 * Time.deltaTime);
		tr_galvanometerNeedle.eulerAngles = currentNeedleRotation;
    }

    void OnParameterChange(string _parameterName)
    {
        if (_parameterName == toggle1)
        {
            RotateMagnet();
        } 
    }

    CurrentObject OnPointerDown()
    {     
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Casts only against the Default layer within 100 units. Any hit there stops manual camera
        // rotation until OnPointerUp, even when the hit is neither object.
        if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("Default")))
        {
            CameraManager.isManualRotationNeeded = false;

            // Matched by GameObject name, so the scene objects must keep these exact names to be
            // picked.
            if (hit.transform.name == "Magnet")
            {
                return CurrentObject.Magnet;
            }

            if (hit.transform.name == "Solonoid")
            {
                return CurrentObject.Solonoid;
            }
        }

        return CurrentObject.None;
    }

    void OnPointerUp()
    {
        currentSelectedObject = CurrentObject.None;
        CameraManager.isManualRotationNeeded = true;
    }

    void OnPointerDrag(PointerData _ptrData)
    {
        if (currentSelectedObject == CurrentObject.Magnet)
        {
            MoveMagnet();
        }
    }

    void OnPointerDragStarted(PointerData _ptrData)
    {
        // Rebaselines the offset when a drag starts inside the field, so the first frame of motion
        // is measured from where the magnet is now.
        if (tr_magnet.position.x < tr_solonoid.position.x + inductionFieldRadius && tr_magnet.position.x > tr_solonoid.position.x - inductionFieldRadius)
        {
            previousDistMagnetSolonoid = tr_magnet.position.x - tr_solonoid.position.x;
        }
    }

    bool DetectRayCastHit(ref Vector3 _rayCastHitPoint)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Plane layer only; the hit point gives the pointer's world position for the drag.
        if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("Plane")))
        {
            _rayCastHitPoint = hit.point;
            return true;
        }

        return false;
    }

    void MoveMagnet()
    {
        Vector3 _rayCastHitPoint = Vector3.zero;

        if (!DetectRayCastHit(ref _rayCastHitPoint))
        {
            return;
        }

        // Only x is kept, so the magnet slides along one axis. Each frame it moves 50 × deltaTime
        // of the gap; at 60 frames per second that is about 0.83 of the gap.
        Vector3 movePos = (_rayCastHitPoint - tr_magnet.position);
        movePos.y = 0;
        movePos.z = 0;

        tr_magnet.Translate(movePos * objectMoveSpeed * Time.deltaTime, Space.World);

        Vector3 ma = tr_magnet.position;
        // Keeps the magnet at least 1.5 right of the solenoid and no further than x = 11, so the
        // offset stays positive during a drag.
        ma.x = Mathf.Clamp(ma.x, tr_solonoid.position.x + 1.5f, 11f);
        tr_magnet.position = ma;
    }

    void RotateMagnet()
    {
        // Disabling the collider stops OnPointerDown from picking the magnet mid-animation, and
        // the toggle stays locked until the coroutine ends.
        tr_magnet.GetComponent<BoxCollider>().enabled = false;     
        parameter.toggle[toggle1].interactable = false;
        StartCoroutine(RotateMagnetCoroutine());
    }

    IEnumerator RotateMagnetCoroutine()
    {

        // Each wait matches the tween before it, so the steps run in turn: return to start, lift
        // 3, turn, lower. The return is itself magnet motion, so it deflects the needle if the
        // start position lies inside the field.
        Utilities.MoveTowards(tr_magnet, initialMagnetPosition, 0.2f, Ease.In);
        yield return new WaitForSeconds(0.2f);

        Vector3 _magnetTargetPos = tr_magnet.position;
        _magnetTargetPos.y += magnetLiftAmount;

        Utilities.MoveTowards(tr_magnet, _magnetTargetPos, 0.3f, Ease.In);
        yield return new WaitForSeconds(0.3f);

        // Picks the target from the current pole, then flips the flag; the first toggle turns the
        // magnet to −180 on z.
        Vector3 _targetRotation = magnetDirectionSouth ? new Vector3(0f, 0f, 0) : new Vector3(0, 0f, -180);
        magnetDirectionSouth = !magnetDirectionSouth;

        Utilities.Rotate(tr_magnet, _targetRotation, 0.5f);
        yield return new WaitForSeconds(0.5f);

        _magnetTargetPos.y -= magnetLiftAmount;
        Utilities.MoveTowards(tr_magnet, _magnetTargetPos, 0.3f, Ease.In);
        yield return new WaitForSeconds(0.3f);

        parameter.toggle[toggle1].interactable = true;
       
        tr_magnet.GetComponent<BoxCollider>().enabled = true;
    }

    void DetectInductionField()
    {
        if (tr_magnet.position.x < tr_solonoid.position.x + inductionFieldRadius && tr_magnet.position.x > tr_solonoid.position.x - inductionFieldRadius)
        {
            // Signed offset; MoveMagnet's clamp keeps it positive while dragging.
            float currentDistancebetweenMagnetAndSolenoid = tr_magnet.position.x - tr_solonoid.position.x;
            float changeInDistance = Mathf.Abs(previousDistMagnetSolonoid - currentDistancebetweenMagnetAndSolenoid);

            // No motion since the last frame: decay the angle by 10 × deltaTime and keep the
            // baseline.
            if (currentDistancebetweenMagnetAndSolenoid == previousDistMagnetSolonoid)
            {
                needleDeflectAngle = Mathf.Lerp(needleDeflectAngle, 0, 10 * Time.deltaTime);
                return;
            }

            // The magnitude builds on the previous angle's size, so steady motion accumulates it
            // up to the clamp at 38. A change of direction keeps that size and flips the sign.
            float changeInAngle = Mathf.Abs(needleDeflectAngle);
            float currentAngleSign = Mathf.Sign(needleDeflectAngle);

            changeInAngle = changeInAngle + (changeInDistance * 4);
            changeInAngle = Mathf.Clamp(changeInAngle, 0f, 38f);

            // An offset of zero or less leaves the angle unchanged, but the baseline is still
            // updated below.
            if (currentDistancebetweenMagnetAndSolenoid > 0)
            {

                // Moving away adds 2.4 × change on top of the clamped value, so the angle can pass
                // 38. Example with the north pole, angle 0 and offset 5 → 5.5: 0 + 0.5 × 4 = 2,
                // then −(2 + 1.2) = −3.2.
                if (previousDistMagnetSolonoid < currentDistancebetweenMagnetAndSolenoid)
                {  
                    if (!magnetDirectionSouth)
                    {
                        SetCurrentDirection(true);
                        needleDeflectAngle = -(changeInAngle + (changeInDistance * 2.4f));
                    }
                    else
                    {
                        SetCurrentDirection(false);
                        needleDeflectAngle = (changeInAngle + (changeInDistance * 2.4f));
                    }        
                         
                }

                else
                {
                    // Moving closer gives a positive angle for the north pole and a negative one
                    // for the south, with the current direction swapped to match.
                    if (!magnetDirectionSouth)
                    {
                        SetCurrentDirection(false);
                        needleDeflectAngle = changeInAngle;
                    }
                    else
                    {
                        SetCurrentDirection(true);
                        needleDeflectAngle = -changeInAngle;
                    }

                }
            }

            previousDistMagnetSolonoid = currentDistancebetweenMagnetAndSolenoid;
        }

        else
        {
            // Outside the field the angle decays and the baseline keeps its last value.
            needleDeflectAngle = Mathf.Lerp(needleDeflectAngle, 0, 10 * Time.deltaTime);
        }
    }

    void SetCurrentDirection(bool _clockWise)
    {
        if (_clockWise)
        {
            // Flow direction is the sign of _MasterSpeed; the conductor material runs at twice the
            // wire's speed.
            mat_wireCurrentFlow.SetFloat("_MasterSpeed", -2.5f);
            mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", -5f);
        }
        else
        {
            mat_wireCurrentFlow.SetFloat("_MasterSpeed", 2.5f);
            mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", 5f);
        }
    }

    void ShowCurrent()
    {
        // Schedules tip 1 one second after current first appears; the flag limits this to once per
        // lifetime of the component.
        if (!isTipShown)
        {
            Invoke("ShowTip", 1);
            isTipShown = true;
        }
       
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void HideCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        InputManager.OnPrimaryInputDrag -= OnPointerDrag;
        InputManager.OnPrimaryInputDragStarted -= OnPointerDragStarted;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }
}
