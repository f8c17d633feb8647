/// A role's defense (GameRules.xml Role/Defense, read from its number).
public enum DefenseType
{
    None,
    Basic,
    Powerful,
    Invincible
}
