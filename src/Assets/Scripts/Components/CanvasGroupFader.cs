/*
 * Moves the CanvasGroup's alpha to 1 or 0, either at once or over a duration, through a single
 * coroutine held in m_fade. Each new request cancels any fade in progress and starts from the
 * current alpha.
 */
using System.Collections;
using UnityEngine;

/// Fades the CanvasGroup beside it in and out.
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupFader : MonoBehaviour
{
    private Coroutine m_fade;

    private CanvasGroup Group
    {
        get { return GetComponent<CanvasGroup>(); }
    }

    public void FadeIn(float duration)
    {
        FadeTo(1f, duration);
    }

    public void FadeOut(float duration)
    {
        FadeTo(0f, duration);
    }

    public void FadeInInstantly()
    {
        FadeTo(1f, 0f);
    }

    public void FadeOutInstantly()
    {
        FadeTo(0f, 0f);
    }

    private void FadeTo(float alpha, float duration)
    {
        if (m_fade != null)
        {
            StopCoroutine(m_fade);
            m_fade = null;
        }

        // A coroutine cannot run on an inactive object, so in that case the target alpha is set at
        // once, as with a zero duration.
        if (duration <= 0f || !gameObject.activeInHierarchy)
        {
            Group.alpha = alpha;
        }
        else
        {
            m_fade = StartCoroutine(Fade(Group.alpha, alpha, duration));
        }
    }

    private IEnumerator Fade(float from, float to, float duration)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            Group.alpha = Mathf.Lerp(from, to, t / duration);
            yield return null;
        }
        // The loop ends before t reaches duration, so this sets the exact target; for example, a
        // last t of 0.48 with duration 0.5 only gets 96% of the way.
        Group.alpha = to;
        m_fade = null;
    }
}
