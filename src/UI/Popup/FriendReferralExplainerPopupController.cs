using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// This is the refer-a-friend explainer popup. It is shown with ShowPopup and destroyed when
/// closed.
/// </summary>
public class FriendReferralExplainerPopupController : UIController
{
	[Header("Text")]
	public TextMeshProUGUI	ReferAFriendExplainerHeader;
	public TextMeshProUGUI	ReferAFriendExplainerText;
	
	[Header("Buttons")]
	public Button			CloseButton;
	public Button			MoreInfoButton;
	
	// -------------------------------------
	// MAIN METHODS
	// -------------------------------------
	public IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// Sets up information and activates this prefab.
	/// </summary>
	public void ShowPopup()
	{
		gameObject.SetActive(true);
		// Each ShowPopup call adds another listener. None are removed here; they go away with the
		// destroyed object.
		CloseButton.onClick.AddListener(()=>{
			HandleCloseButtonClick();
		});
	}
	
	/// <summary>
	/// Closes this popup menu when other popups are activated or the popup is dismissed.
	/// </summary>
	public void Close()
	{
		// The object is destroyed rather than hidden, so a closed popup can't be shown again and
		// needs a new instance.
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Plays the click sound and closes this popup menu.
	/// </summary>
	public void HandleCloseButtonClick()
	{
		PlaySound("Sound/Common/ClickSound");
		Close();
	}
}
