/*
 * Shows one party member in the end-game list. OnDataSet fills in the position, names, starting
 * role, status color and the roles the member held. Start subscribes to game and friend service
 * events, and OnDestroy removes the same five handlers so a destroyed item gets no callbacks.
 * Status events recolor only the item whose Data.Position matches. Report, friend-added and
 * selection events rerun RefreshUI, which is empty here for subclasses to fill.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseEndGamePartyMemberListItem : ListItem<EndGamePartyMemberInfo>
{
	public TextMeshProUGUI PositionNumber;
	public TextMeshProUGUI AccountName;
	public TextMeshProUGUI OriginalName;
	public TextMeshProUGUI RoleName;
	public TextMeshProUGUI PreviousRolesList;
	public RectTransform controlPanel;
	public GameObject PreviousRolesPanel;
	public Button AddFriendButton;
	public Button ReportButton;
	
	private void Start()
	{
		RefreshUI();

		GlobalServiceLocator.GameService.OnEndGamePartyMemberStatusChanged += HandleServerOnEndGamePartyMemberStatusChanged;		
		GlobalServiceLocator.GameService.OnUserDisconnected += HandleServerOnUserDisconnected;
		GlobalServiceLocator.GameService.OnUserLeftGame += HandleServerOnUserLeftGame;

		GlobalServiceLocator.GameService.OnEndGamePlayerReported += HandleClientOnEndGamePlayerReported;

		GlobalServiceLocator.FriendService.OnFriendAdded += HandleOnFriendAdded;
	}

    private void OnDestroy()
	{
		GlobalServiceLocator.GameService.OnEndGamePartyMemberStatusChanged -= HandleServerOnEndGamePartyMemberStatusChanged;
		GlobalServiceLocator.GameService.OnUserDisconnected -= HandleServerOnUserDisconnected;
		GlobalServiceLocator.GameService.OnUserLeftGame -= HandleServerOnUserLeftGame;
		
		GlobalServiceLocator.GameService.OnEndGamePlayerReported -= HandleClientOnEndGamePlayerReported;
		
		GlobalServiceLocator.FriendService.OnFriendAdded -= HandleOnFriendAdded;
	}
	
	private void HandleServerOnEndGamePartyMemberStatusChanged(int position, EndGamePartyMemberStatus status)
	{
		// Positions are compared as stored (zero-based); only the displayed number adds one.
		if(Data.Position == position)
		{
			UpdateStatusColor(status);
		}
	}

	private void HandleServerOnUserDisconnected(Player player)
	{
		if(player.Position == Data.Position)
		{
			UpdateStatusColor(EndGamePartyMemberStatus.Disconnected);
		}
	}

	private void HandleServerOnUserLeftGame(Player player)
	{
		if(player.Position == Data.Position)
		{
			UpdateStatusColor(EndGamePartyMemberStatus.Left);
		}
	}
	
	private void HandleClientOnEndGamePlayerReported(ReportedPlayerInfo reportedPlayerInfo)
	{
		RefreshUI();
	}
	
	private void HandleOnFriendAdded(Friend friend)
	{
		RefreshUI();
	}
	
	private void UpdateStatusColor(EndGamePartyMemberStatus status)
    {
	    Debug.LogFormat("Changing status for {0} to: {1}", Data.AccountName, Data.UserStatus);

	    Color color = GetColor(status);
	    // All four labels always get the same color, so checking PositionNumber alone is enough to
	    // skip a redundant assignment.
	    if(PositionNumber.color != color)
	    {
            PositionNumber.color = AccountName.color = RoleName.color = OriginalName.color = color;
	    }
    }

    private Color GetColor(EndGamePartyMemberStatus status)
    {
	    switch(status)
	    {
		    case EndGamePartyMemberStatus.Joined: return Color.white;
		    case EndGamePartyMemberStatus.Disconnected: return Color.red;
		    case EndGamePartyMemberStatus.Left: return Color.red;
		    // Every status other than Joined, Disconnected or Left is shown gray.
		    default: return Color.gray;
	    }
    }
    
	protected override void OnSelectedStateChanged()
	{
		base.OnSelectedStateChanged();

		RefreshUI();
	}
    
    protected virtual void RefreshUI()
    {
    }

    protected override void OnDataSet(EndGamePartyMemberInfo data)
    {
	    // Position is zero-based, so position 0 is shown as "1".
	    PositionNumber.SetText((data.Position + 1).ToString());
        AccountName.SetText(data.AccountName);
        OriginalName.SetText(data.OriginalName);
        // BeginningRoleId must be a valid key into the current game rules' Roles.
        RoleName.SetText(GlobalServiceLocator.GameRulesService.GetGameRules().Roles[data.BeginningRoleId].Name);

        UpdateStatusColor(data.UserStatus);
        
		BuildPreviousRolesList();
	}

	private void BuildPreviousRolesList()
	{
		//If they have one role, they did not switch roles.  Nothing to build or show.
		if (Data.Roles.Count < 2)
		{
			PreviousRolesPanel.SetActive(false);
			return;
		}

		string builtRoles = string.Empty;

		// Roles are joined in Data.Roles order, each wrapped in a TextMeshPro color tag. For
		// example, a red role A then role B gives "<color=#FF0000FF>A</color>,
		// <color=#...>B</color>", since ToHtmlStringRGBA returns eight hex digits without '#'.
		foreach (var roleID in Data.Roles)
		{
			var role = GlobalServiceLocator.GameRulesService.GetGameRules().Roles[roleID];
			string htmlColor = ColorUtility.ToHtmlStringRGBA(role.Color);
			// The first entry has no leading comma; later entries are appended after ", ".
			if (builtRoles.Length > 0)
			{
				builtRoles = string.Format("{0}, <color=#{1}>{2}</color>", builtRoles, htmlColor, role.Name);
			}
			else
			{
				builtRoles = string.Format("<color=#{0}>{1}</color>", htmlColor, role.Name);
			}
		}

		PreviousRolesList.SetText(builtRoles);
		PreviousRolesPanel.SetActive(true);
	}

	protected bool IsThisMe()
	{
		if(GlobalServiceLocator.UserService.UserInfo != null && GlobalServiceLocator.UserService.UserInfo.Username != null)
		{
			// Lowercasing both names makes the match case-insensitive, so "Bob" matches "bob".
			return Data.AccountName.ToLower() == GlobalServiceLocator.UserService.UserInfo.Username.ToLower();
		}

		// Returns false when the current user info or username is unavailable.
		Debug.LogWarning("Unable to determine if End Game Party Member is me. UserInfo or UserInfo.Username is null.");
		return false;
	}

	public virtual void HandleClickThisButton()
	{
		PlaySound("Sound/Common/ClickSound");
		RaiseOnItemActivated();
	}

	public virtual void HandleClickAddFriend()
	{
		string accountName = Data.AccountName;
		GlobalServiceLocator.FriendService.RequestShowAddFriend(accountName);
	}

	public void HandleClickReport()
	{
		PlaySound("Sound/Common/ClickSound");
		// Passes the whole member info to the game service, which handles showing the report UI.
		GlobalServiceLocator.GameService.RequestEndGameShowReportPlayer(Data);
	}
}
