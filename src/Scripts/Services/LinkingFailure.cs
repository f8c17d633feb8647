/// <summary>
/// Why linking a Steam account failed (LinkingFailureMessage); shown as GUI_ERROR_STEAM_LINKING_{value}.
/// </summary>
public enum LinkingFailure
{
}
