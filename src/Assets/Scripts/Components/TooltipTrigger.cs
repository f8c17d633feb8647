/*
 * Drives the shared TooltipView from pointer events on this UI element. Entering computes a
 * position just below the pointer and shows the text. Leaving fades the tooltip out, and selecting
 * hides it at once. Every handler does nothing on mobile platforms. The text is NonLocalizedString
 * when it is set, and otherwise the localized LookupKey.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipTrigger : UIController, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
{
	[Header("Optional Non-localized string (overrides l10n)")]
	public string NonLocalizedString;

	[Header("l10n Key")]
	public string LookupKey;

	public void OnPointerEnter(PointerEventData eventData)
	{
		if ( !GlobalServiceLocator.ApplicationService.IsMobilePlatform )
		{
			float x = eventData.position.x;
			float y = eventData.position.y;

			Vector3 pos;
			// Uses the Canvas on the root object, or failing that the first Canvas found under the
			// root, to decide how to convert the pointer position.
			Canvas c = transform.root.GetComponent<Canvas>();
			if (c == null)
			{
				c = transform.root.GetComponentInChildren<Canvas>();
			}

			// A ScreenSpaceCamera canvas places objects in world space, so the screen point goes
			// through Camera.main. The z of the result is forced to 0. Any other render mode uses
			// the screen position directly.
			if (c.renderMode == RenderMode.ScreenSpaceCamera)
			{
				// The 20 subtracted from y puts the tooltip 20 screen pixels below the pointer.
				Vector3 canvasPos = new Vector3(x, y - 20f, 0);
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(canvasPos);
				pos = new Vector3(worldPos.x, worldPos.y, 0);
			}
			else
			{
				pos = new Vector3(x, y - 20, 0);
			}

			StartHover(pos);
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		//If a UI element gets selected (e.g. with a mouse click)
		//then we instantly hide the tooltip
		if ( !GlobalServiceLocator.ApplicationService.IsMobilePlatform )
		{
			StopHoverInstantly();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if ( !GlobalServiceLocator.ApplicationService.IsMobilePlatform )
		{
			StopHover();
		}
	}

	protected void StartHover(Vector3 position)
	{
		if ( !GlobalServiceLocator.ApplicationService.IsMobilePlatform && TooltipView.Instance != null )
		{
			// A non-empty NonLocalizedString wins; for example, with it set to "Close" and
			// LookupKey set, "Close" is shown unlocalized.
			string lookup = string.IsNullOrEmpty(NonLocalizedString) ? l10n(this.LookupKey) : this.NonLocalizedString;
			TooltipView.Instance.ShowTooltip(lookup, position);
		}
	}

	protected void StopHover()
	{
		if ( !GlobalServiceLocator.ApplicationService.IsMobilePlatform )
		{
			TooltipView.Instance.HideTooltip();
		}
	}

	protected void StopHoverInstantly()
	{
		if ( !GlobalServiceLocator.ApplicationService.IsMobilePlatform && TooltipView.Instance != null )
		{
			TooltipView.Instance.HideTooltipInstantly();
		}
	}
}
