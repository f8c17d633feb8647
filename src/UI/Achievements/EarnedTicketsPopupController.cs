/*
 * Shows a popup announcing earned free tickets, choosing a localized blurb and a set of ticket
 * images from the ticket type and quantity. ShowPopup activates the object and hides every ticket
 * image, then turns on images for only one ticket family. An unrecognized type logs a warning and
 * keeps the fallback text. Closing destroys the game object rather than hiding it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Controller for the popup that shows the free tickets a player has earned.
/// </summary>
public class EarnedTicketsPopupController : UIController 
{
	[Header("UI")]
	public TMPro.TextMeshProUGUI	blurbLabel;
	public GameObject		classicTicketImage1;
	public GameObject		classicTicketImage2;
	public GameObject		classicTicketImage3;

	public GameObject		covenTicketImage1;
	public GameObject		covenTicketImage2;
	public GameObject		covenTicketImage3;
	
	// -------------------------------------
	// 			MAIN METHODS 
	// -------------------------------------
	/// <summary>
	/// Waits for service initialization, and then begins execution of this controller.
	/// </summary>
	/// <returns></returns>
	public IEnumerator Start () 
	{
		yield return new WaitForServiceInitialization();
	}

	private void Update()
	{
		
	}

	// -------------------------------------
	// 			CLICK METHODS 
	// -------------------------------------
	public void ShowPopup(int ticketType, int quantity)
	{
		gameObject.SetActive(true);

		// Clears images left over from an earlier call, so only the current family's images stay
		// visible.
		HideAllTickets();

		// Stays as the label text only when the switch falls through to default.
		string blurbText = "Unrecognized ticket type.";
		switch(ticketType)
		{
			case (int)TicketCollectionTypes.ClassicFree:

				if(quantity == 1)
				{
					blurbText = l10n("GUI_POPUP_CLASSIC_FREE_TICKET");
				}
				else
				{
					// Any quantity other than 1 uses the plural string; for example, 3 replaces
					// %quantity% with "3".
					blurbText = l10n("GUI_POPUP_CLASSIC_FREE_TICKETS").Replace("%quantity%", quantity.ToString());
				}

				// A quantity of 1 shows image 1 alone, 2 shows images 2 and 3, and 3 or more shows
				// all three. A quantity of 0 shows image 1 alone.
				classicTicketImage1.SetActive(quantity != 2);
				classicTicketImage2.SetActive(quantity > 1 ? true : false);
				classicTicketImage3.SetActive(quantity > 1 ? true : false);
			break;
			
			case (int)TicketCollectionTypes.CovenFree:

				if(quantity == 1)
				{
					blurbText = l10n("GUI_POPUP_COVEN_FREE_TICKET");
				}
				else
				{
					blurbText = l10n("GUI_POPUP_COVEN_FREE_TICKETS").Replace("%quantity%", quantity.ToString());
				}

				// Uses the same quantity-to-image layout as the classic case.
				covenTicketImage1.SetActive(quantity != 2);
				covenTicketImage2.SetActive(quantity > 1 ? true : false);
				covenTicketImage3.SetActive(quantity > 1 ? true : false);
			break;
			
			default:
				Debug.LogWarningFormat("Unrecognized ticket type: {0}", ticketType);
			break;
		}

		// Runs after the switch, so the label is updated on every path, including the warning
		// case.
		blurbLabel.SetText(blurbText);
	}

	private void HideAllTickets()
	{
		classicTicketImage1.SetActive(false);
		classicTicketImage2.SetActive(false);
		classicTicketImage3.SetActive(false);

		covenTicketImage1.SetActive(false);
		covenTicketImage2.SetActive(false);
		covenTicketImage3.SetActive(false);
	}


	/// <summary>
	/// Close this view controller.
	/// </summary>
	public void OnClickClose()
	{
		PlaySound ("Sound/Common/ClickSound");
		Close();
	}

	/// <summary>
	/// Closes this controller.
	/// </summary>
	public void Close()
	{
		Destroy(gameObject);
	}
}
