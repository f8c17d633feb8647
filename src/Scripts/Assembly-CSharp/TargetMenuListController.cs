/// <summary>
/// A BaseTargetMenuListController with an empty constructor and nothing added.
/// </summary>
public class TargetMenuListController : BaseTargetMenuListController {

    public TargetMenuListController() {

    }
}
