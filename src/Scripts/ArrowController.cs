/*
 * Draws an arrow from a Tail child stretched along local x and a Head child placed at the tail's
 * end, and can keep the arrow at a fixed offset from another transform each frame.
 */
using UnityEngine;
public class ArrowController : MonoBehaviour {
    GameObject go_head;
    GameObject go_tail;
    public Transform tr_follow;
    public Vector3 vec_followOffset = Vector3.zero;

    void Start() {
        go_head = transform.Find("Head").gameObject;
        go_tail = transform.Find("Tail").gameObject;
    }

    void Update() {
        if (tr_follow != null) {
            transform.position = tr_follow.position + vec_followOffset;
        }
    }

    public void SetActive(bool active) {
        go_head = transform.Find("Head").gameObject;
        go_tail = transform.Find("Tail").gameObject;

        go_head.SetActive(active);
        go_tail.SetActive(active);
    }

    /// <summary>
    /// Arrow parameters.
    /// </summary>
    /// <param name="_current">Current value</param>
    /// <param name="_min">Minimum Value</param>
    /// <param name="_max">Maximum Value</param>
    /// <param name="_size">Size from (_initialScale to _initialScale + _size)</param>
    /// <param name="_initialScale">Initial scale of arrow</param>
    public void ScaleToRange(float _current, float _min = 0, float _max = 1, 
        float _size = 5, float _initialScale = 1) {
        // Worked example with the defaults: _current 0.5 gives 1 + 5 × 0.5 = 3.5, so the tail gets
        // x-scale 3.5 and the head sits at x = 3.5 × 2 + 0.4 = 7.4.
        float scale = _initialScale + _size * (_current - _min) / (_max - _min);
        
        // Does nothing until Start or SetActive has looked up the children.
        if(go_tail != null) {
            go_tail.transform.localScale = new Vector3(scale, 1, 1);
            go_head.transform.localPosition = new Vector3(scale * 2 + 0.4f, 0, 0);

            // With an initial scale of zero the arrow stays hidden until it has grown by more than
            // 0.05.
            go_head.SetActive(scale - _initialScale > 0.05f || !Mathf.Approximately(_initialScale, 0));
            go_tail.SetActive(go_head.activeSelf);
        }
    }
}
