/*
 * Handles the home screen's Play button and fits the friends or party panel around the on-screen
 * keyboard. PlayHandler hands off to the base handler while the user is in a party or queued.
 * Otherwise it opens game mode selection, except that a restricted, non-trial user without a
 * ticket gets the ads popup instead.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System;
using Random = UnityEngine.Random;
using UnityEngine.Networking;

/// <summary>
/// Controls home page UI
/// </summary>
public class HomeSceneController : BaseHomeSceneController
{
    public override void PlayHandler()
    {
        PlaySound("Sound/Common/ClickSound");
        // The party and queue states skip the ticket check entirely.
        if (GlobalServiceLocator.FriendService.InParty || currentPlayState_ == PlayState.InQueue)
        {
            // If we're in a party, bypass the deckbuilder.
            base.PlayHandler();
            return;
        }
        // If current user doesn't have Tickets, show restricted popup
        if (!GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.Ticket, 1))
        {
            // Trial users count as unrestricted here, so only restricted non-trial users without a
            // ticket are sent to the ads popup.
            if (GlobalServiceLocator.UserService.IsRestrictedUser() && !GlobalServiceLocator.UserService.IsTrialUser())
            {
                ShowRestrictedWithAdsPopup();
            }
            else
            {
                ShowView(View.GameModeSelect);
            }
        }
        else
        {
            ShowView(View.GameModeSelect);
        }
    }

    public void HandleOnKeyboardOpened(Rect area)
    {
        if (FriendsPanel.gameObject.activeInHierarchy)
        {
            // A negative height delta shrinks the panel by the keyboard height. Only one panel is
            // adjusted, and the friends panel wins if both are active.
            FriendsPanel.sizeDelta = new Vector2(0, -area.height);
        }
        else if (PartyPanel.gameObject.activeInHierarchy)
        {
            PartyPanel.sizeDelta = new Vector2(0, -area.height);
        }
    }

    public void HandleOnKeyboardClosed()
    {
        if (FriendsPanel.gameObject.activeInHierarchy)
        {
            // This resets only the panel that is active now, using the same friends-first order as
            // the opening handler.
            FriendsPanel.sizeDelta = new Vector2(0, 0);
        }
        else if (PartyPanel.gameObject.activeInHierarchy)
        {
            PartyPanel.sizeDelta = new Vector2(0, 0);
        }
    }
}
