/*
 * Home-scene controller that routes the Play button, toggles the friends panel from two header
 * buttons and toggles the burger menu on Escape.
 */
using UnityEngine;

public class BigHomeSceneController : BaseHomeSceneController
{
	[Header("Burger")]
	public BigBurgerMenuController BurgerMenu;

	[Header("Steam Controller")]
	public HomeSteamController homeSteamController;

	public override void PlayHandler()
	{
		PlaySound("Sound/Common/ClickSound");

        // The order matters: party or queue state defers to the base handler, an owned Ticket item
        // skips the restriction check, and only restricted users who are not on trial get the
        // Steam link popup.
        if (GlobalServiceLocator.FriendService.InParty || currentPlayState_ == PlayState.InQueue)
        {
            base.PlayHandler();
			return;
		}

        if (GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.Ticket, 1))
		{
			ShowView(View.GameModeSelect);
			return;
		}

		if (GlobalServiceLocator.UserService.IsRestrictedUser() && !GlobalServiceLocator.UserService.IsTrialUser())
		{
			homeSteamController.ShowSteamLinkPopup(true);
		}
		else
		{
			ShowView(View.GameModeSelect);
		}
    }

	public void HandleHeaderFriendsButtonClick()
	{
		// A second click while the panel shows Friends or Chat closes it instead of reopening.
		if (FriendsPanelController.viewMode == global::FriendsPanelController.ViewMode.Friends ||
			FriendsPanelController.viewMode == global::FriendsPanelController.ViewMode.Chat)
		{
			FriendsPanelController.OnCloseButtonClicked();
			return;
		}
		OnFriendsButtonClick();
	}

	public void HandleHeaderNotificationsButtonClick()
	{
		// Same toggle for the Notifications view.
		if (FriendsPanelController.viewMode == global::FriendsPanelController.ViewMode.Notifications)
		{
			FriendsPanelController.OnCloseButtonClicked();
			return;
		}
		OnNotificationsButtonClick();
	}

	void OnGUI() {
        Event e = Event.current;
	    // Mobile platforms never toggle the menu from Escape.
	    if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape &&
	        !GlobalServiceLocator.ApplicationService.IsMobilePlatform)
	    {
		    BurgerMenu.RequestToggleBurgerMenu();
	    }
    }
}
