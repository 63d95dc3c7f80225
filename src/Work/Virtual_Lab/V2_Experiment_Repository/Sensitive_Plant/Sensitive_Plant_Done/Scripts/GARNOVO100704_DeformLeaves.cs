/*
 * Closes one leaf pair of a branch when its collider is touched. InitiateDeformLeaves rotates each
 * leaflet under the leaf object's first two children over about three seconds. It also works with
 * the sibling leaf and the stem script, so closing the second leaf of a branch also bends the
 * stem. Start must run before any touch, because the references and target offsets are set only
 * there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO100704_DeformLeaves : MonoBehaviour
{
    GARNOVO100704_DeformStem scr_deformStem;

    public bool isOtherLeafClosed;

    GARNOVO100704_DeformLeaves scr_Leaf;

    Transform tr_leafCollider;
    Transform tr_branch;
    Transform tr_stem;
    Transform tr_branch1;
    Transform tr_branch2;
    Transform tr_leftLeaves;
    Transform tr_rightLeaves;

    /// <summary>
    /// Set once this leaf starts closing and never cleared in this class, so each leaf animates
    /// once; the sibling leaf reads it through scr_Leaf.
    /// </summary>
    bool isLeafClosed;

    Vector3 vec3_finalLeftLeafAngle;
    Vector3 vec3_finalRightLeafAngle;

    List<Vector3> ls_initialLeftLeafAngle = new List<Vector3>();
    List<Vector3> ls_finalLeftLeafAngle = new List<Vector3>();
    List<Vector3> ls_initialRightLeafAngle = new List<Vector3>();
    List<Vector3> ls_finalRightLeafAngle = new List<Vector3>();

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
        tr_leafCollider = transform;
        tr_branch = tr_leafCollider.parent.transform;
        tr_stem = tr_branch.parent.transform;
        // The leaf object's first two children hold the left and right leaflets; the right side
        // needs at least as many children as the left, since DeformLeaves indexes both sides with
        // the left count.
        tr_leftLeaves = tr_branch.GetChild(0).transform;
        tr_rightLeaves = tr_branch.GetChild(1).transform;
        scr_deformStem = transform.parent.parent.Find("StemCollider").GetComponent<GARNOVO100704_DeformStem>();

        // The sibling is found from the parent's name; any name other than Leaf1 or Leaf2 leaves
        // scr_Leaf null, and InitiateDeformLeaves reads it.
        if (transform.parent.name == "Leaf1")
        {
            scr_Leaf = transform.parent.parent.Find("Leaf2").Find("LeafCollider").GetComponent<GARNOVO100704_DeformLeaves>();
        }
        else if (transform.parent.name == "Leaf2")
        {
            scr_Leaf = transform.parent.parent.Find("Leaf1").Find("LeafCollider").GetComponent<GARNOVO100704_DeformLeaves>();
        }

        SetLeafRotationValues();
    }

    void SetLeafRotationValues()
    {
        // The group15 branch gets its own offsets; every other branch folds both sides by -90 on
        // z.
        if (transform.parent.parent.name == "group15")
        {
            vec3_finalLeftLeafAngle = new Vector3(48f, 53f, 100f);
            vec3_finalRightLeafAngle = new Vector3(-28f, 33f, -79f);
        }
        else
        {
            vec3_finalLeftLeafAngle = new Vector3(0f, 0f, -90f);
            vec3_finalRightLeafAngle = new Vector3(0f, 0f, -90f);
        }
    }



    public void InitiateDeformLeaves()
    {
        // For the second leaf of a pair, the stem call below calls InitiateDeformLeaves on both
        // leaves again; this leaf is not yet flagged at that point, so it passes through this
        // branch once more, and StopAllCoroutines drops the animation just started before
        // restarting it.
        if (!isLeafClosed && scr_Leaf.isLeafClosed)
        {
            StopAllCoroutines();
            StartCoroutine(DeformLeaves());
            scr_deformStem.InitiateDeformStem();
            isLeafClosed = true;
        }
        else if (!isLeafClosed && !scr_Leaf.isLeafClosed)
        {
            isLeafClosed = true;
            StartCoroutine(DeformLeaves());
        }
    }

    /// <summary>
    /// deforms the leaves
    /// </summary>
    IEnumerator DeformLeaves()
    {
        for (int _id = 0; _id < tr_leftLeaves.childCount; _id++)
        {
            ls_initialLeftLeafAngle.Add(tr_leftLeaves.GetChild(_id).eulerAngles);
            ls_finalLeftLeafAngle.Add(tr_leftLeaves.GetChild(_id).eulerAngles + vec3_finalLeftLeafAngle);
            ls_initialRightLeafAngle.Add(tr_rightLeaves.GetChild(_id).eulerAngles);
            ls_finalRightLeafAngle.Add(tr_rightLeaves.GetChild(_id).eulerAngles + vec3_finalRightLeafAngle);
        }

        float _leafDeformTime = 0f;

        while (_leafDeformTime < 1)
        {
            for (int _id = 0; _id < tr_leftLeaves.childCount; _id++)
            {
                // Child i's progress is time × childCount / (i+1), clamped by Lerp to 1: with 3
                // children, child 0 finishes at time 1/3, child 1 at 2/3 and child 2 at 1, so
                // lower indices close first.
                tr_leftLeaves.GetChild(_id).eulerAngles = Vector3.Lerp(ls_initialLeftLeafAngle[_id], ls_finalLeftLeafAngle[_id], _leafDeformTime * tr_leftLeaves.childCount / (_id + 1));
                tr_rightLeaves.GetChild(_id).eulerAngles = Vector3.Lerp(ls_initialRightLeafAngle[_id], ls_finalRightLeafAngle[_id], _leafDeformTime * tr_leftLeaves.childCount / (_id + 1));

            }
            // Dividing by 3 stretches the whole loop to about three seconds.
            _leafDeformTime += Time.deltaTime / 3f;
            yield return null;
        }

    }

    public void ResetDeformedLeaves()
    {

    }
}
