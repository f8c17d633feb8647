// What the home scene file holds for the friends and the party beyond what the Unity stand-in fills:
// the party view's buttons have their labels, its chat box is the one beside its chat listener and
// its popups are the home scene's; the header's friend bubbles follow the friends panel's list; the
// referral panel holds its list of codes; the party invite popup's players are buttons; a party member
// item's host panels (give host, give invite power, kick) each hold a button calling its handler.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class FriendsSceneData
{
    public static void Complete(Component c)
    {
        if (c is PartyViewController party)
        {
            foreach (Button button in new[] { party.StartButton, party.InviteButton, party.GameModeSelectButton })
            {
                var label = new GameObject("Label");
                label.transform.SetParent(button.transform, false);
                label.AddComponent<TextMeshProUGUI>();
            }
            Object.DestroyImmediate(party.PartyChatController.gameObject);
            party.PartyChatController = party.partyChatListener.GetComponent<ChatController>();
            BaseHomeSceneController home = party.GetComponentInParent<BaseHomeSceneController>();
            if (home != null)
            {
                Object.DestroyImmediate(party.PopupController.gameObject);
                party.PopupController = home.PopupController;
            }
        }
        if (c is BasePartyMemberListItem member && member.GetComponent<HostButtons>() == null) member.gameObject.AddComponent<HostButtons>();
        if (c is PartyInvitePopupController invite && invite.ListItemTemplate.GetComponent<Button>() == null)
        {
            invite.ListItemTemplate.gameObject.AddComponent<Button>();
        }
        if (c is FriendReferralProfileController referrals)
        {
            var codes = new GameObject("CodesList");
            codes.transform.SetParent(referrals.transform, false);
            codes.AddComponent<FriendReferralsItemListController>();
        }
        if (c is HeaderFriendsNotificationController header)
        {
            BaseHomeSceneController home = Object.FindObjectsOfType<BaseHomeSceneController>().FirstOrDefault(h => h.transform.parent == null);
            if (home == null) return;
            Object.DestroyImmediate(header.friendsListController.gameObject);
            header.friendsListController = home.FriendsPanelController.FriendsList;
        }
    }

    /// The host panels' buttons: this sits on the item prefab, so each copy wires its own.
    class HostButtons : MonoBehaviour
    {
        void Awake()
        {
            var item = GetComponent<BasePartyMemberListItem>();
            item.giveHostButtonPanel.AddComponent<Button>().onClick.AddListener(item.OnGiveHostButtonClick);
            item.giveInviteButtonPanel.AddComponent<Button>().onClick.AddListener(item.OnGiveInviteButtonClick);
            item.kickButtonPanel.AddComponent<Button>().onClick.AddListener(item.OnKickButtonClick);
        }
    }
}
