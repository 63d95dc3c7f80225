/*
 * Bends a branch group when its stem collider is touched or when the second leaf of the group
 * closes. InitiateDeformStem runs once: it closes both leaves of the group through their scripts,
 * then rotates the group and its first two children toward per-group offsets over about three
 * seconds. References and offsets are set in Start, so Start must run before any call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO100704_DeformStem : MonoBehaviour
{
    Transform tr_stemCollider;
    Transform tr_leftBranch;
    Transform tr_rightBranch;
    Transform tr_branch;

    GARNOVO100704_DeformLeaves scr_LeafOne;
    GARNOVO100704_DeformLeaves scr_LeafTwo;

    /// <summary>
    /// Keeps InitiateDeformStem to a single run; it is never cleared in this class.
    /// </summary>
    bool isStemDeformed;

    Vector3 vec3_initialStemAngle;
    Vector3 vec3_finalStemAngle;
    Vector3 vec3_initialLeftStemAngle;
    Vector3 vec3_finalLeftStemAngle;
    Vector3 vec3_initialRightStemAngle;
    Vector3 vec3_finalRightStemAngle;


    // Start is called before the first frame update
    void Start()
    {
        GetReferences();
    }

    /// <summary>
    /// Initializes all objects
    /// </summary>
    void GetReferences()
    {
        tr_stemCollider = transform;
        tr_branch = tr_stemCollider.parent.transform;
        tr_leftBranch = tr_branch.GetChild(0).transform;
        tr_rightBranch = tr_branch.GetChild(1).transform;
        scr_LeafOne = transform.parent.Find("Leaf1").Find("LeafCollider").GetComponent<GARNOVO100704_DeformLeaves>();
        scr_LeafTwo = transform.parent.Find("Leaf2").Find("LeafCollider").GetComponent<GARNOVO100704_DeformLeaves>();

        SetStemRotationValues();
    }

    void SetStemRotationValues()
    {
        // Offsets are chosen by the parent group's name; a group not listed keeps zero vectors, so
        // the coroutine still runs but nothing rotates.
        if (transform.parent.name == "group2")
        {
            vec3_finalLeftStemAngle = new Vector3(-30f, -45f, 0f);
            vec3_finalRightStemAngle = new Vector3(0f, 45f, 0f);
            vec3_finalStemAngle = new Vector3(-15f, 0f, 15f);
        }
        else if (transform.parent.name == "group13")
        {
            vec3_finalLeftStemAngle = new Vector3(-45f, -45f, 0f);
            vec3_finalRightStemAngle = new Vector3(-45f, 45f, 0f);
            vec3_finalStemAngle = new Vector3(0f, 0f, 45f);
        }
        else if (transform.parent.name == "group14")
        {
            vec3_finalLeftStemAngle = new Vector3(-40f, -45f, 0f);
            vec3_finalRightStemAngle = new Vector3(-40f, 45f, 0f);
            vec3_finalStemAngle = new Vector3(0f, 0f, 45f);
        }
        else if (transform.parent.name == "group10")
        {
            vec3_finalLeftStemAngle = new Vector3(-45f, -45f, 0f);
            vec3_finalRightStemAngle = new Vector3(-45f, 45f, 0f);
            vec3_finalStemAngle = new Vector3(0f, 0f, -45f);
        }
        else if (transform.parent.name == "group11")
        {
            vec3_finalLeftStemAngle = new Vector3(-45f, -45f, 0f);
            vec3_finalRightStemAngle = new Vector3(-45f, 45f, 0f);
            vec3_finalStemAngle = new Vector3(0f, 0f, -45f);
        }
        else if (transform.parent.name == "group15")
        {
            vec3_finalLeftStemAngle = new Vector3(-40f, -45f, 0f);
            vec3_finalRightStemAngle = new Vector3(-40f, 45f, 0f);
            vec3_finalStemAngle = new Vector3(-45f, 0f, 0f);
        }
    }

    public void InitiateDeformStem()
    {
        if (!isStemDeformed)
        {
            isStemDeformed = true;
            // Leaf1 is called first; with neither leaf closed, it just closes. Leaf2 then sees
            // Leaf1 closed and calls back into InitiateDeformStem, where the flag set above stops
            // a second run.
            scr_LeafOne.InitiateDeformLeaves();
            scr_LeafTwo.InitiateDeformLeaves();
            StartCoroutine(DeformStem());
        }
    }

    /// <summary>
    /// Deforms the stem 
    /// </summary>
    IEnumerator DeformStem()
    {
        // The offset fields are replaced by absolute targets (current angle plus offset), which is
        // only correct once; the isStemDeformed flag ensures that. Example for group13: a branch
        // at z 10 gets target z 55.
        vec3_initialLeftStemAngle = tr_leftBranch.eulerAngles;
        vec3_finalLeftStemAngle = tr_leftBranch.eulerAngles + vec3_finalLeftStemAngle;
        vec3_initialRightStemAngle = tr_rightBranch.eulerAngles;
        vec3_finalRightStemAngle = tr_rightBranch.eulerAngles + vec3_finalRightStemAngle;
        vec3_initialStemAngle = tr_branch.eulerAngles;
        vec3_finalStemAngle = tr_branch.eulerAngles + vec3_finalStemAngle;

        float _stemDeformTime = 0f;

        while (_stemDeformTime < 1)
        {
            // Lerp clamps to 1 and the time grows by deltaTime/3, so all three rotations finish
            // together after about three seconds; halfway through, the group13 branch in that
            // example is at z 32.5.
            tr_rightBranch.eulerAngles = Vector3.Lerp(vec3_initialRightStemAngle, vec3_finalRightStemAngle, _stemDeformTime);
            tr_leftBranch.eulerAngles = Vector3.Lerp(vec3_initialLeftStemAngle, vec3_finalLeftStemAngle, _stemDeformTime);
            tr_branch.eulerAngles = Vector3.Lerp(vec3_initialStemAngle, vec3_finalStemAngle, _stemDeformTime);
            _stemDeformTime += Time.deltaTime / 3f;

            yield return null;
        }
    }

    public void ResetDeformedStem()
    {

    }
}
