/*
 * Writes localized text into the legacy UI Text component required on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class NativeLocalizedTextController : BaseLocalizedTextController
{
	public override void SetText(string text)
	{
		GetComponent<Text>().text = text;
	}
}
