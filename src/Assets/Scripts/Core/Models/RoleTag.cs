/// What a role can do and how it behaves (GameRules.xml Role/Tags/Tag).
public enum RoleTag
{
    DayAbility,
    DayExpandedAbility,
    NightAbility,
    NightAbilityIsSilent,
    Forgettable,
    RestfulDead,
    GoalTargetIsFixedTarget,
    IndependentWinCondition,
    RoleblockImmune,
    DeferredAbilityUse,
    SafeZombie,
    ClientSideTargetTracking,
    PostDeathDayAbility,
    PostDeathDayExpandedAbility,
    PostDeathNightAbility
}
