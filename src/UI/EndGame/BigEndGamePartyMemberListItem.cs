/*
 * Extends the base party-member row with friend status, report state and a previous-roles panel.
 * RefreshUI recomputes each button's visibility, interactivity and tooltip from the row's data,
 * the reported-player records and the friend lists. Clicking the previous-roles button toggles its
 * panel, and the close button hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.EndGame
{
    public class BigEndGamePartyMemberListItem : BaseEndGamePartyMemberListItem
    {
        public Button IsAFriendButton;
        public Button PreviousRolesButton;
        public TooltipTrigger reportPlayerTooltip;
        public TooltipTrigger previousRolesTooltip;
        private bool isShowingPreviousRoles = false;

        /// <summary>
        /// The player is treated as already reported if a report exists under either their position
        /// or their account name.
        /// </summary>
        protected override void RefreshUI()
        {
            bool isMe = IsThisMe();

            bool isAlreadyReported = 
                GlobalServiceLocator.GameService.IsPlayerAlreadyReported(Data.Position) ||
                GlobalServiceLocator.GameService.IsPlayerAlreadyReported(Data.AccountName);
            if (isAlreadyReported)
            {
                // Set the report button tooltip.
                reportPlayerTooltip.NonLocalizedString = l10n("GUI_ALREADY_REPORTED");
            }
            else
            {
                // Reset the report button tooltip.
                reportPlayerTooltip.NonLocalizedString = l10n("GUI_REPORT");
            }

            // Report button
            bool isReportButtonEnabled = !isAlreadyReported && !isMe;

            // Your own row hides the report button. Other rows show it but disable it once the
            // player has been reported.
            ReportButton.interactable = isReportButtonEnabled;
            ReportButton.gameObject.SetActive(!isMe);

            // Add friend button
            bool isFriendRequested = false;
            // Friend lookups compare account names case-insensitively. If the friend service or
            // its list is missing, both friend buttons are hidden.
            if (GlobalServiceLocator.FriendService != null && GlobalServiceLocator.FriendService.Friends != null)
            {
                bool isFriend = GlobalServiceLocator.FriendService.Friends.Find(f => f.UserName.ToLower() == Data.AccountName.ToLower()) != null;
                bool hasFriendRequestOut = GlobalServiceLocator.FriendService.FriendRequests.Find(f => f.UserName.ToLower() == Data.AccountName.ToLower()) != null;
                isFriendRequested = isFriend || hasFriendRequestOut;
                // "Add friend" is hidden when the player is already a friend or has a pending
                // request. "Is a friend" is shown only for an actual friend. Neither appears on
                // your own row.
                AddFriendButton.gameObject.SetActive(!isFriendRequested && !isMe);
                IsAFriendButton.gameObject.SetActive(isFriend && !isMe);
            }
            else
            {
                AddFriendButton.gameObject.SetActive(false);
                IsAFriendButton.gameObject.SetActive(false);
            }

            // Past rotations
            bool hasPastRotations = Data.Roles.Count > 1;
            // The button always stays visible but is clickable only with two or more roles. A
            // single role disables it and shows the "no previous roles" tooltip.
            PreviousRolesButton.interactable = hasPastRotations;
            PreviousRolesButton.gameObject.SetActive(true);

            if (!hasPastRotations)
            {
                previousRolesTooltip.NonLocalizedString = l10n("GUI_POST_GAME_LOBBY_NO_PREVIOUS_ROLES");

            }
            else
            {
                previousRolesTooltip.NonLocalizedString = l10n("GUI_POST_GAME_LOBBY_PREVIOUS_ROLES");
            }
        }
        public override void HandleClickAddFriend()
        {
            PlaySound("Sound/Common/ClickSound");
            base.HandleClickAddFriend();
        }
        /// <summary>
        /// Each click flips the panel, using the stored flag as the current state.
        /// </summary>
        public void HandleClickPreviousRoles()
        {
            PlaySound("Sound/Common/ClickSound");
            EnablePreviousRolesPanel(!isShowingPreviousRoles);
        }
        public void HandleClickClosePreviousRoles()
        {
            PlaySound("Sound/Common/ClickSound");
            EnablePreviousRolesPanel(false); 
        }

        /// <summary>
        /// The roles panel and the control panel are shown and hidden together, and the flag is
        /// kept in step so the next toggle flips correctly.
        /// </summary>
        private void EnablePreviousRolesPanel(bool enable)
        {
            PreviousRolesPanel.SetActive(enable);
            controlPanel.gameObject.SetActive(enable);
            isShowingPreviousRoles = enable;
        }
    }
}
