/*
 * Draws a labelled double-headed arrow between two transforms every frame. Two arrow children sit
 * on the points facing away from each other, the LineRenderer runs between their end markers, and
 * an optional text child is placed along the span. The hierarchy must hold the arrows at children
 * 0 and 1, each with its end marker at child 1, and the text at child 2.
 */
using UnityEngine;
using PelmeLix;

[RequireComponent(typeof(LineRenderer))]
public class DrawLineWithArrowAndText : MonoBehaviour 
{
    [Header("Points")]
    public Transform tr_point1;
    public Transform tr_point2;
    public float placeAt = 0.5f;
    public bool controlRotation = true;

    [Header("Text")]
    public bool showText;
    public Vector3 vec_textPositionOffset;
    public bool reverseText;
    public Vector3 vec_textAngleOffset;

    private Transform tr_arrow1;
    private Transform tr_arrow2;
    private Transform tr_arrow1End;
    private Transform tr_arrow2End;
    private LineRenderer lr;
    private Transform tr_text;
    private Vector3[] vec_arrowPoints = new Vector3[2];
    private Vector3[] vec_lrPoints = new Vector3[2];

	private void Start () 
	{
        GetReferences();
    }

    private void GetReferences()
    {
        tr_arrow1 = transform.GetChild(0);
        tr_arrow1End = tr_arrow1.GetChild(1);

        tr_arrow2 = transform.GetChild(1);
        tr_arrow2End = tr_arrow2.GetChild(1);

        lr = GetComponent<LineRenderer>();
        tr_text = transform.GetChild(2);
    }

	private void Update () 
	{
        PlaceArrows();

        DrawLine();

        if(showText)
        {
            PlaceText();
        }
    }

    private void PlaceArrows()
    {
        vec_arrowPoints[0] = tr_point1.position;
        vec_arrowPoints[1] = tr_point2.position;

        tr_arrow1.position = vec_arrowPoints[0];
        // Each arrow looks from the other point toward its own, so the two face outward. The first
        // uses this object's up axis, the second world up.
        tr_arrow1.rotation = Quaternion.LookRotation(vec_arrowPoints[0] - vec_arrowPoints[1], transform.up);
        
        tr_arrow2.position = vec_arrowPoints[1];
        tr_arrow2.rotation = Quaternion.LookRotation(vec_arrowPoints[1] - vec_arrowPoints[0]);
    }

    private void DrawLine()
    {
        lr.positionCount = 2;

        // The line runs between the end markers rather than the points themselves, so it joins the
        // arrows at their own end markers.
        lr.SetPosition(0, tr_arrow1End.position);
        lr.SetPosition(1, tr_arrow2End.position);
    }

    private void PlaceText()
    {
        // placeAt 0 puts the text at point 1, 1 at point 2, and 0.5 midway, before the offset is
        // added.
        tr_text.position = Vector3.Lerp(vec_arrowPoints[0], vec_arrowPoints[1], placeAt) + vec_textPositionOffset;

        // The text faces from point 1 toward point 2, or the other way when reverseText is set.
        Vector3 _textDir = (vec_arrowPoints[1] - vec_arrowPoints[0]) * (reverseText? -1 : 1);
        tr_text.rotation = Quaternion.LookRotation(_textDir);
        // When rotation is not controlled, the text's child 0 is given the fixed local angle again
        // every frame.
        if(!controlRotation)
        {
            tr_text.GetChild(0).localEulerAngles = vec_textAngleOffset;
        }
    }
}
