/// <summary>
/// Specializes the generic simple list controller for GameMode entries, adding no members of its
/// own.
/// </summary>
public class GameModeListController : SimpleListController<GameMode>
{
}
