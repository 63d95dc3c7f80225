// Stand-in for Unity's Standard Assets image effect BlurOptimized (not rebuilt here): a camera's blur, held as a
// plain value (nothing is rendered). The project sets its iterations from a float, the more the blurrier.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurIterations = 2;
    }
}
