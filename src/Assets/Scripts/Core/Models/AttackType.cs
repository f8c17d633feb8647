/// A role's attack strength (GameRules.xml Role/Attack, read from its number).
public enum AttackType
{
    None,
    Basic,
    Powerful,
    Unstoppabled,
    Astral
}
