/// <summary>
/// Skips the base checks: an unblocked, living user may pick any living target in a night or day
/// phase its role acts in, but may pick itself only while its ability count is nonzero.
/// </summary>
public class AnyAliveLimitedSelfTargetBehavior : TargetBehavior 
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || player.CurrentRole == null)
            return false;

        if (player.Tags.IsSet(PlayerTag.RoleBlocked) || !player.IsAlive || !target.IsAlive || (player == target && player.AbilitiesRemaining == 0))
            return false;

        return (gameState.InNightAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.NightAbility)) ||
               (gameState.InDayAbilityPhase() && player.CurrentRole.Tags.IsSet(RoleTag.DayAbility));
    }
}
