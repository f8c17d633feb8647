/// <summary>
/// Manages the burger menu for the user.
/// </summary>
public class BurgerMenuController : BaseBurgerMenuController
{
}
