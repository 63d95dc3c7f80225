// Stand-in for the MegaFiers asset-store package's MegaBend modifier (not rebuilt here): no mesh is deformed;
// it holds the bend angle, in degrees, that its mesh would be bent by.
using UnityEngine;

public class MegaBend : MonoBehaviour
{
    public float angle;
}
