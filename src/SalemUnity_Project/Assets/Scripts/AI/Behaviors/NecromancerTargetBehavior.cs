/// <summary>
/// Base rules, then either the user itself with the Necronomicon tag, or another player whose role
/// lacks RestfulDead and whose tags match Dead but none of Cleaned, Stoned or Rotten.
/// </summary>
public class NecromancerTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;

        return base.IsValidAbilityTarget(gameState, player, target) &&
            ((target != player && target.CurrentRole != null && !target.CurrentRole.Tags.IsSet(RoleTag.RestfulDead) &&
                target.Tags.Matches(new[] { PlayerTag.Dead }, null, new[] { PlayerTag.Cleaned, PlayerTag.Stoned, PlayerTag.Rotten })) || 
             (target == player && player.Tags.IsSet(PlayerTag.Necronomicon)));
    }
}
