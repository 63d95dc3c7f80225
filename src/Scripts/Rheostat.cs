/*
 * Models a rheostat whose resistance, clamped to 0–10, is tied to the local x position of a rider
 * knob between -0.6 and 0.6, converted with Utilities.GetLinearValue. Update reads the mouse: a
 * press on the knob starts a drag, dragging moves the knob along the slider and raises
 * OnResistanceChange, and release ends the drag. SetResistance moves the knob without raising the
 * event.
 */
using UnityEngine;
using PelmeLix;
using EventManager = PelmeLix.EventManager;

public class Rheostat : MonoBehaviour {
    
    public event ResistanceChange OnResistanceChange;
    public delegate void ResistanceChange();
 
    private bool isHorizontallyPlaced;
    private Transform tr_knob;
    private Vector2 vec2_previousPointerPos;
    private float resistance = 5f;
    private bool knobSelected;
    private Vector3 vec3_offset;

    void Awake() {
        tr_knob = transform.Find("rheostat_rider");

        // DeltaAngle folds the y angle into -180..180, so 90 or 270 both count as rotated
        // sideways, in which case the knob's local x axis lies along world z.
        if(Mathf.Approximately(Mathf.Abs(Mathf.DeltaAngle(0f, transform.eulerAngles.y)), 90f)) {
            isHorizontallyPlaced = true;
        }
        
        SetResistance(resistance);
    }

    void Update() {
        // Release is handled first and returns, so no drag step runs in the frame the button goes
        // up.
        if (Input.GetMouseButtonUp(0)) {
            OnPointerUp();
            return;
        } else if (Input.GetMouseButtonDown(0)) {
            OnPointerDown();
         }

        if (knobSelected) {
            OnPointerDrag();
        }
    }

    public void SetResistance(float _resistance) {
        resistance = Mathf.Clamp(_resistance, 0, 10);
        Vector3 vec = tr_knob.localPosition;
        vec.x = Utilities.GetLinearValue(0f, 10f, -0.6f, 0.6f, resistance);
        tr_knob.localPosition = vec;
    }


    public float GetResistance() {
        return resistance;
    }
    
    private void OnPointerDown() {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      
        if(Physics.Raycast(ray, out hit)) {
            // Matches by name, so any hit object named like the knob is accepted.
            if(hit.transform.name == tr_knob.name) {
                knobSelected = true;
                vec2_previousPointerPos = Input.mousePosition;
                // While dragging, the box collider takes over from the sphere for the drag
                // raycasts; the stored offset keeps the knob from jumping to the hit point.
                tr_knob.GetComponent<SphereCollider>().enabled = false;
                tr_knob.GetComponent<BoxCollider>().enabled = true;
                vec3_offset = tr_knob.position  - hit.point;
            }

        }
    }
  

    void OnPointerDrag() {
        RaycastHit hit;
  
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      
        if(Physics.Raycast(ray, out hit)) {
            if(hit.transform.name == tr_knob.name) {
                // Turns off manual camera rotation while the knob moves; OnPointerUp turns it back
                // on.
                CameraManager.isManualRotationNeeded = false;

                if (!isHorizontallyPlaced) {
                    tr_knob.position = new Vector3(hit.point.x + vec3_offset.x, tr_knob.position.y, tr_knob.position.z);
                } else { 
                    tr_knob.position = new Vector3(tr_knob.position.x, tr_knob.position.y, hit.point.z + vec3_offset.z);
                }

                Vector3 pos = tr_knob.localPosition;

                // Only local x is clamped, after the world-axis move, which keeps the knob inside
                // the slider's range.
                pos.x = Mathf.Clamp(pos.x, -0.6f, 0.6f);

                tr_knob.localPosition = pos;

                resistance = Utilities.GetLinearValue(-0.6f, 0.6f, 0f, 10f, pos.x);

                if (OnResistanceChange != null) {
                    OnResistanceChange();
                }
            }
        } 
    }
    
    void OnPointerUp() {
        if (!knobSelected) {
            return;
        }
        
        CameraManager.isManualRotationNeeded = true;

        tr_knob.GetComponent<SphereCollider>().enabled = true;
        tr_knob.GetComponent<BoxCollider>().enabled = false;
        
        knobSelected = false;
    }

    public void EnableInteraction() {
        tr_knob.GetComponent<SphereCollider>().enabled = true;
        tr_knob.GetComponent<BoxCollider>().enabled = false;
    }

    public void DisableInteration() {
        tr_knob.GetComponent<SphereCollider>().enabled = false;
        tr_knob.GetComponent<BoxCollider>().enabled = false;
    }

    void OnDestroy() {
        OnResistanceChange = null;
    }
}
