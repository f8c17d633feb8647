/// <summary>
/// Concrete end-game scene controller; all behaviour comes from BaseEndGameSceneController.
/// </summary>
public class EndGameSceneController : BaseEndGameSceneController
{
}
