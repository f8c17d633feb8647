/// <summary>
/// Controller for all menus and dialogs on the HomeScene.
/// </summary>
public class HomeScenePopupController : UIController
{
	// --------------------
	// VARIABLES
	// ---------------------
	public UnityEngine.RectTransform	SafeZone;

	public PromotionPopup			promotionPopupPrefab;
	public AddFriendPopupController addFriendPanelPrefab;
	public DialogController 		scrollingPopupPrefab;
	public AcceptRankedPopupController acceptRankedPopupPrefab;
	public RankedBackInQueuePopupController rankedBackInQueuePopupPrefab;
	public RankedTimeoutPopupController rankedTimeoutPopupPrefab;
	public PartyGameModeSelectPopupController partyGameModeSelectPopupPrefab;
	public PartyInvitePopupController PartyInvitePopupPrefab;
		
	private PromotionPopup			promotionPopupInstance;

	// ------------------------------------
	// MAIN METHODS
	// ------------------------------------
	private System.Collections.IEnumerator Start()
	{
		// PromotionsService is only used after services are initialized, so the subscription waits
		// for that.
		yield return new WaitForServiceInitialization();
		
		// Listen for future promotions
		GlobalServiceLocator.PromotionsService.OnPromotionReceived += HandleOnPromotionReceived;
		
		PreloadSounds(new [] { "Sound/Common/ClickSound" });
	}

	/// <summary>
	/// Show a new promotion.
	/// </summary>
	/// <param name="promoDetails"></param>
	public void ShowPromotion(IPromotionService.PromotionDetails promoDetails)
	{
		// Only one promotion popup is kept. Any earlier one is closed before the new one replaces
		// the reference.
		if(promotionPopupInstance != null)
		{
			promotionPopupInstance.Close();
		}
		
		// The popup is parented to this controller's own RectTransform rather than SafeZone.
		promotionPopupInstance = CreatePrefab(promotionPopupPrefab, GetComponent<UnityEngine.RectTransform>());
		promotionPopupInstance.ShowPromotion(promoDetails);

		// Clear after showing, so it doesn't haunt us later and try to relive from a backgrounding.
		GlobalServiceLocator.PromotionsService.ClearCurrentPromotion();
	}
	
	/// <summary>
	/// Handles it when a promotion is received.
	/// </summary>
	private void HandleOnPromotionReceived(IPromotionService.PromotionDetails promoDetails)
	{
		ShowPromotion(promoDetails);
	}
	
	/// <summary>
	/// Show the prefab dialog for add friend system.
	/// </summary>
	public void ShowAddFriendDialog()
	{
		CreatePrefab(addFriendPanelPrefab, SafeZone);
	}
	
	/// <summary>
	/// Show the prefab for accepting a ranked match.
	/// </summary>
	/// <returns></returns>
	public AcceptRankedPopupController ShowAcceptRankedPopup()
	{
		return CreatePrefab(acceptRankedPopupPrefab, SafeZone).Show();
	}
	
	/// <summary>
	/// Show the prefab for being back in the ranked queue.
	/// </summary>
	/// <returns></returns>
	public RankedBackInQueuePopupController ShowRankedBackInQueuePopup()
	{
		return CreatePrefab(rankedBackInQueuePopupPrefab, SafeZone).Show().AutoClose();
	}
	
	/// <summary>
	/// Show the prefab for a ranked timeout.
	/// </summary>
	/// <param name="secondsRemaining"></param>
	/// <returns></returns>
	public RankedTimeoutPopupController ShowRankedTimeoutPopup(int secondsRemaining)
	{
		var popup = CreatePrefab(rankedTimeoutPopupPrefab, SafeZone).Show(secondsRemaining).AutoClose();
		return popup;
	}
	
	/// <summary>
	/// Show the prefab for selecting the party game mode.
	/// </summary>
	/// <param name="gameMode"></param>
	/// <returns></returns>
	public PartyGameModeSelectPopupController ShowPartyGameModeSelectPopup(GameMode gameMode)
	{
		UnityEngine.Debug.Log("Show Party Game Mode Select Popup");
		PlaySound("Sound/Common/ClickSound");

		// A null mode creates no popup and returns null, so callers get null back. The click sound
		// has already played by then.
		if(gameMode == null)
		{
			UnityEngine.Debug.LogErrorFormat("GameMode passed in to ShowPartyGameModeSelectPopup was null.");
			return null;
		}
		// Like the invite popup, this is parented to this controller rather than SafeZone.
		// PartyViewController looks for the invite popup under this object.
		return CreatePrefab(partyGameModeSelectPopupPrefab, GetComponent<UnityEngine.RectTransform>()).Show(gameMode);
	}

	/// <summary>
	/// Show the prefab for inviting friends to the party.
	/// </summary>
	public void ShowPartyInvitePopup()
	{
		UnityEngine.Debug.Log("Show Party Invite Popup");
		PlaySound("Sound/Common/ClickSound");
		CreatePrefab(PartyInvitePopupPrefab, GetComponent<UnityEngine.RectTransform>()).Show();
	}
	
	/// <summary>
	/// Show the prefab for help with the cauldron
	/// </summary>
	public void ShowCauldronHelpPopup()
	{
		UnityEngine.Debug.Log("Show Cauldron Help Popup");
		PlaySound("Sound/Common/ClickSound");
		ShowDialog(l10n("CAULDRON_HELP"), DialogDetails.Preset.OK).AutoClose();
	}

	/// <summary>
	/// Show the prefab for game rules
	/// </summary>
	public void ShowGameRulesPopup()
	{
		UnityEngine.Debug.Log("Show Game Rules Popup");
		PlaySound("Sound/Common/ClickSound");
		ShowDialog(l10n("GUI_GAME_RULES"), DialogDetails.Preset.OK).AutoClose();
	}

	private void OnDestroy()
	{
		// This matches the subscription in Start. Removing a handler that was never added does
		// nothing, so this also holds if Start never finished.
		GlobalServiceLocator.PromotionsService.OnPromotionReceived -= HandleOnPromotionReceived;
	}
}
