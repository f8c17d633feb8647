public class NecroSecondaryTargetBehavior : TargetBehavior
{
    public override bool IsValidAbilityTarget(GameState gameState, Player player, Player target)
    {
        if (gameState == null || player == null || target == null)
            return false;

        bool targetValid = base.IsValidAbilityTarget(gameState, player, target);
        bool targetAlive = target.IsAlive;
        bool targetNotNecro = false;

        // The first and last branches apply the same rule, so only SafeZombieForTeammates lifts
        // it. The branch reads gameState.Me, not the player argument.
        if (gameState.Me.IsGhouling)
        {//If I'm ghouling, you can't target a necro
            targetNotNecro = target.CurrentRole == null || target.CurrentRole.Faction != Faction.Necromancer;
        }
        else if (gameState.Me.SafeZombieForTeammates)
        {
            //If I can't become a necro, I can target a necro
            //( They will be scared, but not ghouled)
            targetNotNecro = true;
        }
        else
        {//If I'm not ghouling, and I can witch, you can't target a necro
            targetNotNecro = target.CurrentRole == null || target.CurrentRole.Faction != Faction.Necromancer;
        }

        return targetValid && targetAlive && targetNotNecro;
    }
}
