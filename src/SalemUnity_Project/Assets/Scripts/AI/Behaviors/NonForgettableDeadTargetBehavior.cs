/// <summary>
/// Base rules, then a dead target whose role lacks Forgettable; a target with no role is rejected
/// up front.
/// </summary>
public class NonForgettableDeadTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null || target.CurrentRole == null)
            return false;

        return base.IsValidAbilityTarget(gameState, player, target) && !target.IsAlive &&
            !target.CurrentRole.Tags.IsSet(RoleTag.Forgettable);
    }
}
