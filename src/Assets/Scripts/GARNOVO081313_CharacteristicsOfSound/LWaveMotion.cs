/*
 * Moves each child of this object along local x by amp·cos(freq·(t − dx/speed)) to draw a
 * longitudinal wave of particles. Here dx is the child's world x minus the first base position's
 * x. Start lays the base positions out in columns of colCount children. SetTime resets t, and
 * OnEnable calls it so the wave restarts when the object is enabled.
 */
using UnityEngine;

public class LWaveMotion : MonoBehaviour
{
    /* Particle must use a 2D*/
    public float t;
    Vector3[] vec3_origins;

    public float freq=1, amp=1, speed=1;
    public bool isParticle2D = true;

    public int colCount = 10;
    public Vector2 vec2_offset = Vector2.one*0.2f;

    void Start()
    {
        vec3_origins = new Vector3[transform.childCount];
        
        for(int i=0; i < transform.childCount; i++)
        {
            // Integer division gives the column and the remainder gives the row. For example, with
            // colCount 10, child 23 sits at x 0.4 and y 0.6, and every child takes its z from the
            // first child.
            vec3_origins[i] = new Vector3(vec2_offset.x * Mathf.Floor(i/colCount), vec2_offset.y * Mathf.Floor(i % colCount), transform.GetChild(0).localPosition.z);
        }
    }

    void Update()
    {
        t += Time.deltaTime;
        for(int i=0; i < transform.childCount; i++)
        {
            float displacement = amp * Mathf.Cos(freq*(t - (transform.GetChild(i).position.x - vec3_origins[0].x)/speed));
            transform.GetChild(i).localPosition = new Vector3(vec3_origins[i].x + displacement, vec3_origins[i].y, vec3_origins[i].z);

            // Each particle is turned to face the main camera so that a flat sprite always shows
            // its face.
            if(isParticle2D) transform.GetChild(i).rotation = Quaternion.LookRotation(-CameraManager.tr_mainCamera.forward, CameraManager.tr_mainCamera.up);
        }
    }
    private void OnEnable()
    {
        SetTime();
    }

    public void SetTime(float _t=0)
    {
        t = _t;
    }
}
