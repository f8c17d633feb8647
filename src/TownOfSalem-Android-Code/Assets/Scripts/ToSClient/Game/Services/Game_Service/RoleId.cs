/// The ids of the roles the code names (GameRules.xml Roles/Role@id; CustomGameSetup.Role has the full list).
public static class RoleId
{
    public const int Mayor = 6;
    public const int Medium = 7;
    public const int Disguiser = 18;
    public const int Janitor = 22;
    public const int Arsonist = 25;
    public const int Jester = 27;
    public const int Survivor = 29;
    public const int Vampire = 30;
    public const int Witch = 32;
    public const int Trapper = 48;
    public const int Hypnotist = 50;
    public const int Guardian_Angel = 54;
    public const int Pirate = 55;
    public const int PotionMaster = 57;
    public const int HexMaster = 58;
    public const int Poisoner = 60;
    public const int Cleaned = Role.ID.Cleaned;
    public const int Stoned = Role.ID.Stoned;
}
