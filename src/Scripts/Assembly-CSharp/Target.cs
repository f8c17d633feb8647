/// <summary>
/// Binds the player at a seat position in a game state and checks whether the local player chose
/// them as an ability target, in a given slot, or as vote target. A slot beyond the target count
/// gives false.
/// </summary>
public class Target
{
    public Player Player;
    public GameState GameState;

    public Target (GameState gameState, int Position)
    {
        GameState = gameState;
        Player = GameState.Players[Position];
    }

    public bool IsSelectedForAbility()
    {
        return GameState.Me.AbilityTargets.Contains(Player);
    }

    public bool IsSelectedForAbility(int targetId)
    {
        return GameState.Me.AbilityTargets.Count > targetId && GameState.Me.AbilityTargets[targetId] == Player;
    }

    public bool IsVotedAgainst()
    {
        return GameState.Me.VoteTarget == Player;
    }
}
