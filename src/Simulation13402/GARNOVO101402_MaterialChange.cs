/*
 * Swaps the material on the first child's MeshRenderer to the first or second entry of
 * mat_particles, read from the parent's GARNOVO101402_SolarCellAnimation on each call.
 */
using UnityEngine;

public class GARNOVO101402_MaterialChange : MonoBehaviour
{
    MeshRenderer mesh_sunParticle;

    void Awake()
    {
        // Child 0 must already have a MeshRenderer when Awake runs, or both setters will fail.
        mesh_sunParticle = transform.GetChild(0).GetComponent<MeshRenderer>();
    }

    public void SetMaterial1()
    {
        mesh_sunParticle.material = transform.parent.GetComponent<GARNOVO101402_SolarCellAnimation>().mat_particles[0];
    }

    public void SetMaterial2()
    {
        // mat_particles needs at least two entries for this index.
        mesh_sunParticle.material = transform.parent.GetComponent<GARNOVO101402_SolarCellAnimation>().mat_particles[1];
    }
}
