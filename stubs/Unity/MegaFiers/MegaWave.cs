// Stand-in for the MegaFiers asset-store package's MegaWave modifier (not rebuilt here): no mesh is deformed;
// it holds whether its wave is animated.
using UnityEngine;

public class MegaWave : MonoBehaviour
{
    public bool animate = true;
}
