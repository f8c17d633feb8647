/*
 * Shows one party member as a list row and forwards host, invite-permission and kick actions for
 * that member to the friend service. OnDataSet stores the member and shows its name. Refresh,
 * called from Start and virtual so subclasses can extend it, picks the role sprite. Refresh reads
 * partyMember_ without a null check, so data must be set before Start runs.
 */
using Debug = UnityEngine.Debug;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasePartyMemberListItem : ListItem<PartyMember>
{
    public Sprite HostSprite, InviteSprite, VanillaSprite;
    public Image PlayerImage;
    public TextMeshProUGUI PlayerName;
    public Button playerButton;
    public GameObject giveHostButtonPanel;
    public GameObject giveInviteButtonPanel;
    public GameObject kickButtonPanel;
    public TintController Tinter;

    // Always keep track of party member
    protected PartyMember partyMember_;

    void Start()
    {
        Refresh();
    }

    public void OnGiveHostButtonClick()
    {
        Debug.LogFormat("Giving Host Powers to user {0}", partyMember_.Username);
        GlobalServiceLocator.FriendService.GiveHost(partyMember_);
    }

    public void OnGiveInviteButtonClick()
    {
        Debug.LogFormat("Giving Invite Powers to user {0}", partyMember_.Username);
        GlobalServiceLocator.FriendService.GiveInvitePermissions(partyMember_);
    }

    public void OnKickButtonClick()
    {
        Debug.LogFormat("Kicking user {0}", partyMember_.Username);
        GlobalServiceLocator.FriendService.Kick(partyMember_);
    }

    /// <summary>
    /// Refreshes visuals.
    /// </summary>
    protected virtual void Refresh()
    {
        // Checked in the order host, then invite powers, then plain, so a host with invite powers
        // still gets the host sprite.
        if (partyMember_.IsHost)
        {
            PlayerImage.sprite = HostSprite;
        }
        else if (!partyMember_.IsHost && partyMember_.HasInvitePowers)
        {
            PlayerImage.sprite = InviteSprite;
        }
        else
        {
            PlayerImage.sprite = VanillaSprite;
        }
    }

    protected override void OnDataSet(PartyMember data)
    {
        // The stored member is what the button handlers and Refresh act on later.
        partyMember_ = data;
        PlayerName.text = data.Username;
    }
}
