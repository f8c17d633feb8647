/// <summary>
/// A dead user may, at night, pick a connected player whose Position is in its NonInnocentVoters.
/// </summary>
public class JesterTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;

        return !player.IsAlive && target.IsConnected &&
            player.NonInnocentVoters.Contains(target.Position) && gameState.InNightAbilityPhase();
    }
}
