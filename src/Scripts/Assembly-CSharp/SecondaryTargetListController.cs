/// <summary>
/// A SimpleListController of Player entries that adds no behavior.
/// </summary>
public class SecondaryTargetListController : SimpleListController<Player>
{

    public SecondaryTargetListController()
    {

    }
}
