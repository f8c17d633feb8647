/*
 * Popup that shows the localized change-password address once services are ready and opens it in
 * the browser on click. Closing destroys the popup object rather than hiding it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ChangePasswordPopupController : UIController
{
	public TextMeshProUGUI LinkField;

	private string url;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();

		url = l10n("GUI_URL_CHANGE_PW");
		LinkField.SetText(url);
	}

	public void ShowPopup()
	{
		gameObject.SetActive(true);
	}

	public void OnClickLink()
	{
		PlaySound("Sound/Common/ClickSound");

		// url is still null until Start has resumed after service initialization, so an early
		// click only plays the sound.
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}

	public void OnClickClose()
	{
		PlaySound("Sound/Common/ClickSound");

		Close();
	}

	private void Close()
	{
		Destroy(gameObject);
	}
}
