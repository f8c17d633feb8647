/// The kind of death note a role writes (GameRules.xml Role/DeathNote@type).
public enum DeathNoteType
{
    Default,
    Jailor
}
