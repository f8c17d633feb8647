/// The ids of the factions the code names (GameRules.xml Factions/Faction@id; Role.Faction).
public static class Faction
{
    public const int Mafia = 2;
    public const int Coven = 3;
    public const int Vampire = 4;
    public const int Neutral = 5;
    public const int Necromancer = 6;
}
