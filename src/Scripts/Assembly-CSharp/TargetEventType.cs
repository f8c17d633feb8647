/// What a click on a player's action panel asks for (TargetEvent).
public enum TargetEventType
{
    /// <summary>
    /// Values number from 0 in this order, so inserting one shifts every value after it.
    /// </summary>
    Ability,
    CancelAbility,
    Vote,
    CancelVote,
    LastWill,
    DeathNote,
    Taunt,
    Whisper,
    Report,
    Ignore,
    Unignore
}
