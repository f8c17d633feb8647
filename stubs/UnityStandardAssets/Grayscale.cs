// Stand-in for Unity's Standard Assets image effect Grayscale (a renderer effect): plain, it
// draws nothing.
namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Texture textureRamp;
        public float rampOffset;
    }
}
