/*
 * Plays a tween demo on this object's Image. Start runs TestTweenSequenceParallel as a coroutine.
 * The other coroutines build alternative fade sequences from the same tween types.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestTweenController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(TestTweenSequenceParallel());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private IEnumerator TestTweens()
    {
        yield return TweenIn();
        yield return new WaitForSeconds(2f);
        yield return TweenOut();
    }

    private IEnumerator TestTweenSequence()
    {
        yield return new TweenSequence()
            .Add(new ImageColorTween(GetComponent<Image>(), new Color(1, 1, 1, 0), Color.white, duration: 2f))
            .Add(new TweenDelay(2))
            .Add(new ImageColorTween(GetComponent<Image>(), Color.white, new Color(1, 1, 1, 0), duration: 2f));
    }

    private IEnumerator TestTweenSequenceParallel()
    {
        Image image = GetComponent<Image>();
        Vector2 pos1 = new Vector2(300, 300);
        Vector2 pos2 = new Vector2(0, 0);
        // The color fade and a custom tween are grouped in one ParallelTween. The custom tween
        // lerps anchoredPosition from pos1 to pos2 over 3.5 seconds, so t = 0.5 places the image
        // at (150, 150).
        var para = new ParallelTween(
            new ImageColorTween(GetComponent<Image>(), new Color(1, 1, 1, 0), Color.white, duration: 2f),
            new CustomTween(t => 
            {
                Vector2 pos = Vector2.Lerp(pos1, pos2, t);
                image.GetComponent<RectTransform>().anchoredPosition = pos;
            }, duration: 3.5f)
            );
        var tweenDelay = new TweenDelay(1);
        var seq2 = new ImageColorTween(GetComponent<Image>(), Color.white, new Color(1, 1, 1, 0), duration: 2f);
        // The parallel group, a 1-second TweenDelay and a 2-second fade from white to alpha 0 are
        // passed to TweenSequence in that order.
        yield return new TweenSequence(para, tweenDelay, seq2);
    }

    public IEnumerator TweenIn()
    {
        yield return new ImageColorTween(GetComponent<Image>(), new Color(1, 1, 1, 0), Color.white, duration: 2f);
    }

    public IEnumerator TweenOut()
    {
        yield return new ImageColorTween(GetComponent<Image>(), Color.white, new Color(1, 1, 1, 0), duration: 2f);
    }
}
