/*
 * Scales a UI element from zero up to its size and back down as yieldable tween coroutines,
 * remembering the scale to restore between calls.
 */
using UnityEngine;

public class CauldronBalloonPopController : MonoBehaviour
{
  private Vector3 originalSize_ = Vector3.zero;
  private float m_lerpTime = 0.3f;

  public Vector3 OriginalSize
  {
    get{ return originalSize_; }
  }

  public System.Collections.IEnumerator TweenIn(string name, float lerpTime = 0.3f)
  {
    m_lerpTime = lerpTime;
    RectTransform rt = this.GetComponent<RectTransform>();
    // A zero cached scale means nothing has been captured yet, so the current scale is taken once.
    if( originalSize_ == Vector3.zero ){
        originalSize_ = rt.localScale;
    }
    rt.localScale = Vector3.zero;
    yield return new PopTween(name, rt, Vector3.zero, originalSize_, m_lerpTime);
  }

  public System.Collections.IEnumerator TweenOut(string name, float lerpTime = 0.3f)
  { 
    m_lerpTime = lerpTime;
    RectTransform rt = this.GetComponent<RectTransform>();
    // Recording the scale before shrinking lets a later TweenIn return to it.
    originalSize_ = rt.localScale;
    yield return new PopTween(name, rt, originalSize_, Vector3.zero, m_lerpTime);
  }
  
  public System.Collections.IEnumerator TweenDelay(float delay)
  {
    yield return new TweenDelay(delay);
  }
}
