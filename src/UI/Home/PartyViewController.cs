using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UI Controller for the Party screen. Displays the party header, game mode selection, party chat and start controls.
/// </summary>
public class PartyViewController : HomeViewController 
{
	// --------------------------
	// PARTY SPECIFIC VARIABLES
	// --------------------------
	public RectTransform		SafeZone;

	public HomeScenePopupController	PopupController;
	public PartyPlayersList		partyPlayersList;
	public PartyInviteListController partyInviteList;
	public TextMeshProUGUI		viewLabel;
	public Button				StartButton;
	public Button				InviteButton;
	public Button				GameModeSelectButton;
	public GameObject			StartButtonGoldenFrame;
	/// <summary>
	/// This holds the brand at the moment the keyboard opened. HandleKeyboardClosed compares
	/// against it to decide whether to re-tint.
	/// </summary>
	private PermissionLevel 	tmpPermissionLevel = PermissionLevel.Unspecified;

	public TextMeshProUGUI		ChatPlaceholder;
	public PartyChatListener	partyChatListener;

	public TextMeshProUGUI		LabelPageTitle;
	public TMP_ColorGradient	ClassicFontGradient;
	public TMP_ColorGradient	CovenFontGradient;

	public Image				GameModeArrowImage;
	public GameObject			GameModeButtonGO;
	public GameObject			HorizontalDividerGO;

	public Image				BackgroundImage;
	public Sprite				BackgroundImageClassic;
	public Sprite				BackgroundImageCoven;

	public TintController		Tinter;
	
	[Header("Leave blank for mobile")]
	public ChatController		PartyChatController;

	/// <summary>
	/// This is only ever set on non-mobile platforms. When true, Update pulls focus to the chat
	/// input every frame.
	/// </summary>
	private bool				m_isGameReadyForChatBox;
	
	private IEnumerator Start()
	{
		Debug.Log("Starting PartyViewController");
		yield return new WaitForServiceInitialization();
		
		LabelPageTitle.SetText(l10n("GUI_PARTY_TITLE"));

		// Listeners are attached only after services exist, because they hang off FriendService.
		InitializeListeners();
		RefreshPartyView();
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	private void OnEnable()
	{
		// A null FriendService stands for services not yet initialized. In that case the first
		// refresh happens in Start instead.
		Debug.LogFormat("Enabling PartyViewController. Services Initialized: {0}", GlobalServiceLocator.FriendService != null);

		if(GlobalServiceLocator.FriendService != null)
		{
			RefreshPartyView();
		}

		if(!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			m_isGameReadyForChatBox	= true;
		}
	}

	private void OnDisable()
	{
		Debug.Log("Disabling PartyViewController");
		if(!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			m_isGameReadyForChatBox	= false;
		}
		// Temporary tints are reset whenever the view is hidden.
		Tinter.ResetTempTintColors(null);
	}

	private void InitializeListeners()
	{			
		GlobalServiceLocator.FriendService.OnUpdateYouHavePartyInvite += HandleOnUpdateYouHavePartyInvite;
		GlobalServiceLocator.FriendService.OnPartyStatusChanged += HandleOnUpdatePartyStatus;
		GlobalServiceLocator.FriendService.OnPartyMembersChanged += RefreshHeader;
		GlobalServiceLocator.FriendService.OnPartyMemberInvitesChanged += RefreshHeader;
		GlobalServiceLocator.FriendService.OnPartyLobbyTypeChanged += OnPartyLobbyTypeChanged;
		GlobalServiceLocator.FriendService.OnHostSetPartyConfigs += HandleOnHostSetPartyConfigs;
		GlobalServiceLocator.FriendService.OnPartyMemberInviteUpdated += HandleOnPartyMemberInviteUpdated;
		GlobalServiceLocator.FriendService.OnUpdateYouArePartyHost += HandleOnUpdateYouArePartyHost;
		GlobalServiceLocator.FriendService.OnKickedFromParty += HandleOnKickedFromParty;
		partyChatListener.OnPartyChatInitialized += HandleOnPartyChatInitialized;

		Debug.Log("PartyViewController listeners initialized.");
	}

	private void RemoveListeners()
	{
		GlobalServiceLocator.FriendService.OnUpdateYouHavePartyInvite -= HandleOnUpdateYouHavePartyInvite;
		GlobalServiceLocator.FriendService.OnPartyStatusChanged -= HandleOnUpdatePartyStatus;
		GlobalServiceLocator.FriendService.OnPartyMembersChanged -= RefreshHeader;
		GlobalServiceLocator.FriendService.OnPartyMemberInvitesChanged -= RefreshHeader;
		GlobalServiceLocator.FriendService.OnPartyLobbyTypeChanged -= OnPartyLobbyTypeChanged;
		GlobalServiceLocator.FriendService.OnHostSetPartyConfigs -= HandleOnHostSetPartyConfigs;
		GlobalServiceLocator.FriendService.OnPartyMemberInviteUpdated -= HandleOnPartyMemberInviteUpdated;
		GlobalServiceLocator.FriendService.OnUpdateYouArePartyHost -= HandleOnUpdateYouArePartyHost;
		GlobalServiceLocator.FriendService.OnKickedFromParty -= HandleOnKickedFromParty;
		partyChatListener.OnPartyChatInitialized -= HandleOnPartyChatInitialized;
	}

	private void RefreshPartyView()
	{
		Debug.Log("Entered PartyViewController.RefreshPartyView()");

		RefreshGameMode();
		RefreshHeader();
	}


	/// <summary>
	/// Called when the your party's Brand is changed (Classic/Coven)
	/// </summary>
	/// <param name="lobbyType"></param>
	private void OnPartyLobbyTypeChanged(int lobbyType)
	{
		Debug.LogFormat("Entered OnPartyLobbyTypeChanged. Brand: {0}", lobbyType);
		// The lobby type is an int that maps directly onto PermissionLevel. The brand is written
		// only when it differs.
		if((int)GlobalServiceLocator.UserService.CurrentBrand != lobbyType)
		{
			GlobalServiceLocator.UserService.CurrentBrand = (PermissionLevel)lobbyType;
		}

		RefreshHeader();
	}

	private void RefreshGameMode()
	{
		if(GlobalServiceLocator.FriendService.GameMode == null)
		{
			// When no mode exists yet, the brand falls back to Classic and the mode to Classic's
			// default from the game rules.
			GlobalServiceLocator.FriendService.GameMode = new GameMode();

			// Default to classic
			GlobalServiceLocator.UserService.CurrentBrand = PermissionLevel.Classic;
			GlobalServiceLocator.FriendService.GameMode = GetDefaultModeForBrand(PermissionLevel.Classic);
		}

		GameModeSelectButton.GetComponentInChildren<TextMeshProUGUI>().text = GlobalServiceLocator.FriendService.GameMode.Label;
		// The arrow shows only for the host, since only the host can open a working mode selector.
		GameModeArrowImage.gameObject.SetActive(GlobalServiceLocator.FriendService.IAmPartyHost);
	}

	/// <summary>
	/// Displays the party game select popup
	/// </summary>
	public void OnClickGameMode()
	{
		var modeToSend = GlobalServiceLocator.FriendService.GameMode;
		PartyGameModeSelectPopupController gameModeSelectPopup = PopupController.ShowPartyGameModeSelectPopup(modeToSend);
		// Button 1 confirms and button 2 cancels. The popup closes after any button.
		gameModeSelectPopup.OnButtonActivated += (buttonId) => {
			if (buttonId == 1)
			{
				// The new config is only sent to the server here. The local mode changes later, in
				// HandleOnHostSetPartyConfigs.
				var selectedGameModeId = gameModeSelectPopup.SelectedGameMode.Id;
				// Ignore any Confirm selections that are effectively the same as what we had.
				if(modeToSend.Id != selectedGameModeId)
				{
					var newBrand = (int)gameModeSelectPopup.SelectedBrand;
					GlobalServiceLocator.FriendService.HostSetPartyConfig(newBrand, selectedGameModeId);
				}
			}
			else if(buttonId == 2)
			{
				// cancelled
				Debug.Log("User cancelled out of the Party Game Mode Select popup.");
			}
			gameModeSelectPopup.Close();
		};
	}

	/// <summary>
	/// Displays the invite friends to party popup
	/// </summary>
	public void OnClickInviteFriends()
	{
		PopupController.ShowPartyInvitePopup();
	}

	/// <summary>
	/// Called when I receive a party invite
	/// </summary>
	/// <param name="a"></param>
	private void HandleOnUpdateYouHavePartyInvite(bool a)
	{
		RefreshHeader();
	}

	/// <summary>
	/// Called when I joined/left a party.
	/// </summary>
	protected void HandleOnUpdatePartyStatus(bool inParty)
	{
		Debug.Log("Entered PartyViewController.HandleUpdatePartyStatus");
		// On joining a party, any invite still pending is answered with Accept.
		if(inParty && GlobalServiceLocator.FriendService.PendingPartyInvite != null)
		{
			GlobalServiceLocator.FriendService.SendPartyInviteResponse(GlobalServiceLocator.FriendService.PendingPartyInvite, PartyResponse.Accept);
		}
	}

	/// <summary>
	/// Called when a party member invite is updated. When an invite is accepted, the host
	/// sends the current party config again.
	/// </summary>
	protected void HandleOnPartyMemberInviteUpdated(PartyMemberInvite partyMemberInvite)
	{
		// Only the host resends, and only on acceptance, so the new member receives the current
		// brand and mode.
		bool updatePartyConfig = GlobalServiceLocator.FriendService.IAmPartyHost && 
			partyMemberInvite.Status == PartyMemberInviteStatus.Accepted;
			
		if(updatePartyConfig)
		{
			int brand = (int)GlobalServiceLocator.UserService.CurrentBrand;
			int gameMode = GlobalServiceLocator.FriendService.GameMode.Id;
			GlobalServiceLocator.FriendService.HostSetPartyConfig(brand, gameMode);
		}
	}

	/// <summary>
	/// Called when the host of the party sets the brand config (Classic/Coven) and game mode for the party
	/// </summary>
	/// <param name="brand">Brand ID placed in PermissionLevel.cs</param>
	/// <param name="gameMode">GameMode ID from GameRules</param>
	/// <param name="result">Acceptance result</param>
	protected void HandleOnHostSetPartyConfigs(int brand, int gameMode, int result)
	{
		// Result 0 means accepted, 1 a rejected brand, and 2 a rejected mode. Any other value is
		// ignored without sound.
		Debug.Log(string.Format("Host clicked: Brand({0}) | Mode({1}) | Result({2})", brand, gameMode, result));

		// 0 = accepted
		if(result == 0)
		{
			// if the mode changed, ensure it's valid and set it.
			bool canSetBasedOnExistingMode = gameMode == 0
				|| GlobalServiceLocator.GameRulesService.GetGameRules().GameModes.ContainsKey(gameMode);

			// Mode id 0 means "use the brand's default". Any other id must exist in the game
			// rules, or nothing changes and the error sound plays.
			if(!canSetBasedOnExistingMode)
			{
				PlaySound("Sound/Common/Error");
				return;
			}

			// This guarantees a non-null mode so the Id comparison below can run.
			if(GlobalServiceLocator.FriendService.GameMode == null)
			{
				GlobalServiceLocator.FriendService.GameMode = new GameMode();
			}

			// When the mode id is unchanged, neither the brand nor the view is updated, even if
			// the brand value differs.
			if(GlobalServiceLocator.FriendService.GameMode.Id != gameMode)
			{
				GlobalServiceLocator.UserService.CurrentBrand = (PermissionLevel)brand;
				if(gameMode == 0)
				{
					GlobalServiceLocator.FriendService.GameMode = GetDefaultModeForBrand((PermissionLevel)brand);
				}
				else
				{
					GlobalServiceLocator.FriendService.GameMode = GlobalServiceLocator.GameRulesService.GetGameRules().GameModes[gameMode];
				}
				RefreshPartyView();
			}
		}
		// 1 = rejected BrandConfig
		// 2 = rejected GameMode
		else if(result == 1 || result == 2)
		{
			PlaySound("Sound/Common/Error");
		}
	}

	/// <summary>
	/// Called when I am given host responsibiilities.
	/// </summary>
	/// <param name="IAmPartyHost"></param>
	protected void HandleOnUpdateYouArePartyHost(bool IAmPartyHost)
	{
		RefreshHeader();
	}

	/// <summary>
	/// Logs a quick statement if the current user was kicked from the party
	/// </summary>
	protected void HandleOnKickedFromParty()
	{
		Debug.Log("I was kicked from party.");
	}

	/// <summary>
	/// Inaccurate name, given the direction we have decided to take the lobby.
	/// Previously called when the party chat was ready to accept input from this client.
	/// Now just means 'send them any pending invites'.
	/// </summary>
	private void HandleOnPartyChatInitialized()
	{
		if(GlobalServiceLocator.FriendService.PendingPartyInvite != null)
		{
			GlobalServiceLocator.FriendService.SendPartyInviteResponse(GlobalServiceLocator.FriendService.PendingPartyInvite, PartyResponse.Accept);
		}
	}

	private GameMode GetDefaultModeForBrand(PermissionLevel brand)
	{
		if(brand == PermissionLevel.Classic || brand == PermissionLevel.Coven)
		{
			var modeList = new List<GameMode>(GlobalServiceLocator.GameRulesService.GetGameRules().GameModes.Values);
			// DefaultForBrand is stored one above the PermissionLevel value. Brand value n matches
			// modes whose DefaultForBrand is n + 1. Find returns null when none matches.
			int brandAdjusted = (int)brand + 1;
			return modeList.Find((m) => m.DefaultForBrand == brandAdjusted);
		}
		// Brands other than Classic and Coven always get null.
		Debug.LogWarningFormat("No default game mode was found for brand {0}. Check GameRules.xml to ensure at least one mode is marked with DefaultForBrand with this brand id.", (int)brand);
		return null;
	}

	/// <summary>
	/// Sets the visibility and interactable states of elements based on priveleges
	/// </summary>
	private void RefreshHeader()
	{
		Debug.Log("Entered PartyViewController.ValidateHeader()");
		// The visible list decides whether the label counts party members or pending invites.
		bool isPartyPlayers = partyPlayersList.gameObject.activeSelf;

		Color brandTextColor = Tinter.GetBrandTextColor(false);

		if (viewLabel != null)
		{
			viewLabel.text = isPartyPlayers ? 
				string.Format(l10n("GUI_PARTY_PLAYERS")+": {0}", GlobalServiceLocator.FriendService.PartyMembers.Count ):
				string.Format(l10n("GUI_PARTY_INVITES")+": {0}", GlobalServiceLocator.FriendService.PartyMemberInvites.Count );
		}

		// Set the border color to Gray when this user is read-only
		Color borderColor = Color.gray;

		// Start and mode selection both need this user to be host and a mode to be set. Disabled
		// buttons are drawn gray.
		var gameMode = GlobalServiceLocator.FriendService.GameMode;
		// Set visibility statuses and state changes.
		StartButton.interactable = GlobalServiceLocator.FriendService.IAmPartyHost && gameMode != null;
		StartButton.GetComponentInChildren<TextMeshProUGUI>().color =
			StartButton.interactable ? brandTextColor : borderColor;

		StartButtonGoldenFrame.SetActive(StartButton.interactable);
		
		// Inviting is open to the host and to members with invite power.
		InviteButton.interactable = GlobalServiceLocator.FriendService.IAmPartyHost || GlobalServiceLocator.FriendService.IHavePartyInvitePower;
		InviteButton.GetComponentInChildren<TextMeshProUGUI>().color =
			InviteButton.interactable ? brandTextColor : borderColor;

		GameModeSelectButton.interactable = GlobalServiceLocator.FriendService.IAmPartyHost && gameMode != null;
		GameModeSelectButton.GetComponentInChildren<TextMeshProUGUI>().color =
			GameModeSelectButton.interactable ? brandTextColor : borderColor;
		
		// Assigning color also overwrites alpha, so the placeholder's alpha is saved and restored.
		var phAlpha = ChatPlaceholder.alpha;
		ChatPlaceholder.color = brandTextColor;
		ChatPlaceholder.alpha = phAlpha;

		switch (GlobalServiceLocator.UserService.CurrentBrand)
		{
			case PermissionLevel.Classic:
				LabelPageTitle.colorGradientPreset = ClassicFontGradient;
				break;
			case PermissionLevel.Coven:
				LabelPageTitle.colorGradientPreset = CovenFontGradient;
				break;
			default:
				Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", GlobalServiceLocator.UserService.CurrentBrand);
				break;
		}
		
		InitializeBackgroundImage();
		TintColors();
	}

	/// <summary>
	/// Player Host clicked on the Start button
	/// </summary>
	public void OnClickStartGame()
	{
		PlaySound("Sound/Common/ClickSound");

		var gameMode = GlobalServiceLocator.FriendService.GameMode;
		if(gameMode != null)
		{
			GlobalServiceLocator.FriendService.StartPartyGame(gameMode.Id);
		}
	}


	private void InitializeBackgroundImage()
	{
		Debug.Log("Entered PartyViewController.InitializeBackgroundImage");
		switch (GlobalServiceLocator.UserService.CurrentBrand)
		{
			case PermissionLevel.Classic:
				Debug.Log("Setting background image to Classic Background");
				BackgroundImage.sprite = BackgroundImageClassic;
			break;
			
			case PermissionLevel.Coven:
				Debug.Log("Setting background image to Coven Background");
				BackgroundImage.sprite = BackgroundImageCoven;
			break;

			default:
				Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", GlobalServiceLocator.UserService.CurrentBrand);
				break;
		}
	}

	private void TintColors()
	{
		Debug.Log("Entered PartyViewController.TintColors");
		switch (GlobalServiceLocator.UserService.CurrentBrand)
		{
			case PermissionLevel.Classic:
				Debug.Log("Tinting colors to Classic");
				Tinter.UpdateTintColors(PermissionLevel.Unspecified, null);
				break;
			
			case PermissionLevel.Coven:
				Debug.Log("Tinting colors to Coven");
				Tinter.UpdateTintColors(PermissionLevel.Unspecified, null);
				break;
			default:
				Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", GlobalServiceLocator.UserService.CurrentBrand);
				break;
		}
	}

	public void HandleKeyboardOpened(Rect area)
	{
		GameModeButtonGO.SetActive(false);
		HorizontalDividerGO.SetActive(false);
		// The brand is captured here so a change made while the keyboard was open can be detected
		// on close.
		tmpPermissionLevel = GlobalServiceLocator.UserService.CurrentBrand;
	}

	public void HandleKeyboardClosed()
	{
		GameModeButtonGO.SetActive(true);
		HorizontalDividerGO.SetActive(true);
		// Re-tinting happens only when the brand changed in between.
		if(tmpPermissionLevel != GlobalServiceLocator.UserService.CurrentBrand)
		{
			TintColors();
		}
	}

	private void Update ()
	{
		// This runs every frame on desktop, so focus returns to the chat box whenever nothing
		// blocks it.
		if(m_isGameReadyForChatBox && !GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			SetFocusToChatBox();
		}
	}

	/// <summary>
	/// Lock focus to the party chat text box so the user does not need to click on the chat box each time
	/// </summary>
	private void SetFocusToChatBox()
	{
		// Focus isn't taken while another text-editing popup is open, so typing there isn't
		// redirected to chat.
		bool noModalDialogOpen = !IsTextEditablePopupsOpen();
		if (noModalDialogOpen
			&& !GlobalServiceLocator.ApplicationService.IsMobilePlatform
			&& PartyChatController != null
			&& PartyChatController.chatInput != null
			&& !PartyChatController.chatInput.isFocused
			&& PartyChatController.chatInput.isActiveAndEnabled
			&& PartyChatController.chatInput.IsInteractable()) {

				EventSystem.current.SetSelectedGameObject(PartyChatController.chatInput.gameObject);
				PartyChatController.chatInput.ActivateInputField();
				// The caret goes to the end without selecting, so existing text isn't replaced by
				// the next keystroke.
				PartyChatController.chatInput.MoveToEndOfLine(false, false);
		}
	}

	/// <summary>
	/// Handles the scroll shortcuts. Unity didn't see to detect modifier key presses
	/// as part of the KeyboardManager, so we're checking on it here.
	/// </summary>
	private void OnGUI()
	{
		// No scroll controls on mobile.
		if(!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
		{
			var currentEvent = Event.current;
			// Ctrl+Shift+T scrolls chat to the top and Ctrl+Shift+B to the bottom.
			if (currentEvent.type == EventType.KeyDown
				&& currentEvent.shift
				&& currentEvent.control
				&& currentEvent.keyCode == KeyCode.T)
			{
				// PartyChatController is only expected on non-mobile platforms, which is why this
				// code sits inside the platform check.
				if(PartyChatController.gameObject.activeInHierarchy && PartyChatController.gameObject.activeSelf)
				{
					StartCoroutine(ScrollChatToTop(0f));
				}		
			}
			else if (currentEvent.type == EventType.KeyDown
				&& currentEvent.shift
				&& currentEvent.control
				&& currentEvent.keyCode == KeyCode.B)
			{
				if(PartyChatController.gameObject.activeInHierarchy && PartyChatController.gameObject.activeSelf)
				{
					StartCoroutine(ScrollChatToBottom(0f));
				}		
			}
		}
	}

	/// <summary>
	/// Detects if an InputField is active in any joinable Popup Prefabs.
	/// </summary>
	/// <returns>True when InputField is in use.</returns>
	private bool IsTextEditablePopupsOpen()
	{
		// Checks run in order and the first match wins. A chat panel only counts while it is
		// active.
		bool isPopupOpen = false;

		// Find any party invite popup
		if(PopupController.gameObject.GetComponentInChildren<PartyInvitePopupController>() != null)
		{
			isPopupOpen = true;
		}
		// Find any item in the Safezone
		else if (SafeZone != null)
		{
			if(SafeZone.gameObject.GetComponentInChildren<AddFriendPopupController>() != null)
			{
				isPopupOpen = true;
			}
			else
			{
				// We have a chat panel. Only count it when it is active.
				var availableItem = SafeZone.gameObject.GetComponentInChildren<BaseFriendChatPanelController>();
				if(availableItem != null && availableItem.gameObject.activeSelf && availableItem.gameObject.activeInHierarchy)
				{
					isPopupOpen = true;
				}
			}

		}

		return isPopupOpen;
	}
	
	private IEnumerator ScrollChatToBottom(float delay)
	{
		yield return new WaitForSeconds (delay);
		// 1 is the top of the scrolling area, 0 is the bottom
		PartyChatController.chatScrollBar.value = 0;
	}

	private IEnumerator ScrollChatToTop(float delay)
	{
		yield return new WaitForSeconds (delay);
		// 1 is the top of the scrolling area, 0 is the bottom
		PartyChatController.chatScrollBar.value = 1;
	}

}
