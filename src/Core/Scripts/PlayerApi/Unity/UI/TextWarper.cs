using UnityEngine;

/// The curve along which the text beside it bends, each character raised by the curve's value at its place across the text.
public class TextWarper : MonoBehaviour
{
    public AnimationCurve VertexCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));

    public void SetVertexCurve(AnimationCurve curve)
    {
        VertexCurve = curve;
    }
}
