/*
 * Each frame moves both arrow transforms to their guide transforms' positions, copying position
 * only, not rotation.
 */
using UnityEngine;

public class ArrowFollow : MonoBehaviour
{
    public Transform tr_arrow1;
    public Transform tr_arrow2;
    public Transform tr_arrowGuide1;
    public Transform tr_arrowGuide2;

    
    void Update()
    {
        tr_arrow1.position = tr_arrowGuide1.position;
        tr_arrow2.position = tr_arrowGuide2.position;
    }
}
