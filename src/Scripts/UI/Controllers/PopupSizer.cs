/*
 * On Start, scales the optional RectToSize uniformly: by MobileScale on mobile platforms,
 * otherwise by BigScreenScale (default 0.7, so 70%); with no rect assigned nothing happens.
 */
using UnityEngine;

public class PopupSizer : UIController
{
	[Header("Optional Sizing Panel")]
	[Tooltip("This rect (usually the dialog) if set is scaled larger or smaller depending on whether mobile or big screen.")]
	public RectTransform RectToSize;

	public float MobileScale = 1f;
	public float BigScreenScale = 0.7f;

	private void Start()
	{
		SizeMenuForBigScreen();
	}

	private void SizeMenuForBigScreen()
	{
		if(RectToSize != null)
		{
			float scale = GlobalServiceLocator.ApplicationService.IsMobilePlatform ? MobileScale : BigScreenScale;
			RectToSize.localScale = new Vector3(scale, scale, scale);
		}
	}
}
