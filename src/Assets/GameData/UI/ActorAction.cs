/// What an actor can be told to do (LWFActorController.DoAction).
public enum ActorAction
{
    Execute,
    ExecuteIdle,
    ShowCorpse,
    WalkFromCenter,
    WalkFromHouse,
    WalkToCenter,
    WalkToHouse
}
