using TMPro;

/// One refer-a-friend code: the code, whether it is still available, and who redeemed it.
public class FriendReferralCodeListItem : ListItem<FriendReferral>
{
    public TextMeshProUGUI Code;
    public TextMeshProUGUI Status;
    public TextMeshProUGUI ReferredUsername;

    protected override void OnDataSet(FriendReferral data)
    {
        Code.SetText(data.Code);
        Status.SetText(l10n(data.Status == FriendReferralStatus.Available ? "GUI_FRIENDS_REFERRALS_AVAILABLE" : "GUI_FRIENDS_REFERRALS_REDEEMED"));
        ReferredUsername.SetText(data.ReferredUsername);
    }
}
