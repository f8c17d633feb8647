/*
 * A list of Role items built on SimpleListController, with no added behaviour.
 */
#region
#endregion

public class RoleListController : SimpleListController<Role> {
}
