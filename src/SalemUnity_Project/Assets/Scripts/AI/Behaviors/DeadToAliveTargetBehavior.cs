/// <summary>
/// Only for a dead user whose ability count is nonzero; skips the base checks and needs a
/// post-death ability tag for the current night, day or expanded day phase, then accepts any
/// connected target lacking the Dead tag.
/// </summary>
public class DeadToAliveTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        if (player.IsAlive || player.AbilitiesRemaining == 0)
            return false;

        if (!((gameState.InNightAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.PostDeathNightAbility)) ||
              (gameState.InDayAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.PostDeathDayAbility)) ||
              (gameState.InDayExpandedAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.PostDeathDayExpandedAbility))))
            return false;

        return !target.Tags.IsSet(PlayerTag.Dead) && target.IsConnected;
    }
}
