/*
 * Updates one end-game party member row. RefreshUI shows the control panel when the row is
 * selected. It hides the report button once this member was reported by position or account name,
 * and hides the add-friend button for existing friends or pending requests. The button panel shows
 * only when the row is selected, the member is not the local player, and at least one button is
 * visible.
 */
using UnityEngine;

public class EndGamePartyMemberListItem : BaseEndGamePartyMemberListItem
{
    public RectTransform buttonPanel;

    protected override void RefreshUI()
    {
        // Show panel*
        controlPanel.gameObject.SetActive(selected_);

        // Show report button* if hasn't reported
        bool hasAlreadyReported = GlobalServiceLocator.GameService.IsPlayerAlreadyReported(Data.Position) ||
                                  GlobalServiceLocator.GameService.IsPlayerAlreadyReported(Data.AccountName);
        ReportButton.gameObject.SetActive(!hasAlreadyReported);

        // Show add button* if not already a friend
        bool isFriendAlready = false;
        if (GlobalServiceLocator.FriendService != null &&
            GlobalServiceLocator.FriendService.Friends != null)
        {
            // Names are compared lower-cased, so differences in letter case still match.
            bool isExistingFriend = GlobalServiceLocator.FriendService.Friends.Find(f =>
                                    f.UserName.ToLower() == Data.AccountName.ToLower()) != null;
            bool isExistingFriendRequest = GlobalServiceLocator.FriendService.FriendRequests.Find(f =>
                                    f.UserName.ToLower() == Data.AccountName.ToLower()) != null;
            isFriendAlready = isExistingFriend || isExistingFriendRequest;
        }
        AddFriendButton.gameObject.SetActive(!isFriendAlready);

        // Show button panel* if (add button or report button)
        // *AND* not self
        buttonPanel.gameObject.SetActive(selected_ &&
                                         !IsThisMe() &&
                                         (AddFriendButton.gameObject.activeSelf ||
                                          ReportButton.gameObject.activeSelf));
    }

    public override void HandleClickThisButton()
    {
        base.HandleClickThisButton();
        // Refreshing after the base handler makes the panels reflect any state that handler
        // changed.
        RefreshUI();
    }

    public override void HandleClickAddFriend()
    {
        PlaySound("Sound/Common/ClickSound");
        // The control panel is hidden before the base friend request runs.
        controlPanel.gameObject.SetActive(false);
        base.HandleClickAddFriend();
    }
}
