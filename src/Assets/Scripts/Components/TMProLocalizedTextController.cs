using UnityEngine;

[RequireComponent (typeof(TMPro.TextMeshProUGUI))]
public class TMProLocalizedTextController : BaseLocalizedTextController
{
	/// <summary>
	/// Sets the text of the underlying TMPro_Text component to this string.
	/// </summary>
	public override void SetText( string text )
	{
		// The component is fetched on every call rather than cached; RequireComponent keeps it
		// present.
		GetComponent<TMPro.TextMeshProUGUI>().SetText(text);
	}
}
