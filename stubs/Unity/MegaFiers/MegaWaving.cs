// Stand-in for the MegaFiers asset-store package's MegaWaving modifier (not rebuilt here): no mesh is deformed;
// it holds whether its waving is animated.
using UnityEngine;

public class MegaWaving : MonoBehaviour
{
    public bool animate = true;
}
