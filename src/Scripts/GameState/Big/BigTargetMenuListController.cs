/// <summary>
/// Adds nothing to the base target menu list; all behaviour is inherited.
/// </summary>
public class BigTargetMenuListController : BaseTargetMenuListController
{
    
}
