#region
#endregion

/// <summary>
/// A list of LobbyUser items built on SimpleListController, with no added behaviour.
/// </summary>
public class UserListController : SimpleListController<LobbyUser> {
}
