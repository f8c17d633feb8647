/// <summary>
/// List controller for hypnotist choices, adding nothing to its generic base.
/// </summary>
public class HypnotistChoiceListController : SimpleListController<HypnotistChoice>
{
}
