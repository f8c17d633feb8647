/*
 * Shows a text label as a tooltip; when TipDuration is positive it hides itself after that many
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToolTipController : MonoBehaviour 
{
	public TMPro.TextMeshProUGUI tipTextLabel;
	
	public float TipDuration;
	public float FadeDuration;
	
	public void SetText(string text)
	{
		tipTextLabel.text = text;
	}
	
	public void Show()
	{
		gameObject.SetActive(true);

		if ( TipDuration > 0.0f )
		{
			StartCoroutine( DelayedHide() );
		}
	}
	
	IEnumerator DelayedHide()
	{
	    yield return new WaitForSeconds(TipDuration);
		Hide();
	}
	
	public void Hide()
	{
		gameObject.GetComponent<CanvasGroupFader>().FadeOut(FadeDuration);
		// Destroying with the same delay as the fade lets the fade finish before the object is
		// removed.
		GameObject.Destroy( gameObject, FadeDuration );
	}
}
