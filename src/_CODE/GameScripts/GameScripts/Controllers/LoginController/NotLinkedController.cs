/*
 * Fills the not-linked screen from the Steam or Facebook identity set on its hidden fields,
 * checking Steam first. For Steam, the blurb depends on Coven DLC ownership, and the link button
 * and existing-account label are shown. For Facebook they are hidden. With neither id set, only an
 * error is logged and the labels keep their previous text.
 */
using System;
using UnityEngine;
using TMPro;

public class NotLinkedController : UIController
{
	#region UI FIELDS
	[Header("Linking")]
	public TextMeshProUGUI TitleLabel;
	public TextMeshProUGUI BlurbLabel;
	public GameObject LinkButtonGO;
	public GameObject ExistingLabelGO;
	#endregion

	[HideInInspector]
	public string FacebookId;

	[HideInInspector]
	public string FacebookAuthToken;

	[HideInInspector]
	public ulong SteamId;

	[HideInInspector]
	public string SteamToken;


	private bool isFacebook { get { return !String.IsNullOrEmpty(FacebookId); } }
	/// <summary>
	/// Zero means no Steam id, so any non-zero value takes the Steam branch.
	/// </summary>
	private bool isSteam { get { return SteamId != ulong.MinValue; } }

	#region EVENTS
	private void OnEnable()
	{
		string title = String.Empty;
		string blurb = String.Empty;

		if (isSteam)
		{
			// Set welcome string.
			title = String.Format("{0} {1}",l10n("GUI_REGISTER_WELCOME0STEAM"),blurb);
			TitleLabel.SetText(title);

			// Set blurb string.
			if (GlobalServiceLocator.SteamService.IsCovenDLCOwned())
			{
				// Owners of the Coven DLC get a different blurb key from other Steam users.
				blurb = l10n("GUI_REGISTER_WELCOME1STEAMCOVEN");
			}
			else
			{
				blurb = l10n("GUI_REGISTER_WELCOME1STEAM");
			}
			BlurbLabel.SetText(blurb);

			// Show things that are Steam specific.
			LinkButtonGO.SetActive(true);
			ExistingLabelGO.SetActive(true);
		}
		else if (isFacebook)
		{
			// Set welcome string.
			title = String.Format("{0} {1}",l10n("GUI_REGISTER_WELCOME0FACEBOOK"),blurb);
			TitleLabel.SetText(title);

			// Set blurb string.
			blurb = l10n("GUI_REGISTER_WELCOME1");
			BlurbLabel.SetText(blurb);

			// Hide Steam specific.
			LinkButtonGO.SetActive(false);
			ExistingLabelGO.SetActive(false);
		}
        else
        {
			Debug.LogErrorFormat("Unsupported Platform in NotLinkedController OnEnable()");
        }
	}
	#endregion
}
