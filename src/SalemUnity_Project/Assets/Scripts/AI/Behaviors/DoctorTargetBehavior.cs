/// <summary>
/// Skips the base rules: a living, unblocked user at night may pick any connected target without
/// the Dead or Revealed tag, and may pick itself only while abilities remain above zero.
/// </summary>
public class DoctorTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;

        if (!player.IsAlive || player.Tags.IsSet(PlayerTag.RoleBlocked) || !gameState.InNightAbilityPhase())
            return false;

        if (target == player && player.AbilitiesRemaining <= 0)
            return false;

        if (target.Tags.IsSet(PlayerTag.Revealed) || target.Tags.IsSet(PlayerTag.Dead) || !target.IsConnected)
            return false;

        return true;
    }
}
