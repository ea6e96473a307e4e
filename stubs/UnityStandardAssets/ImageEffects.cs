// Stand-in for UnityStandardAssets.ImageEffects' BlurOptimized and ColorCorrectionCurves (camera effects, own code; values only).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public int downsample = 1;
        public float blurSize = 3f;
        public int blurIterations = 2;
    }

    public class ColorCorrectionCurves : MonoBehaviour
    {
        public AnimationCurve redChannel;
        public AnimationCurve greenChannel;
        public AnimationCurve blueChannel;
        public float saturation = 1f;
    }
}
