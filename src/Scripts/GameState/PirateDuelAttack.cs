/// The Pirate's weapon in a duel, numbered 1-3 as the pirate menu numbers its options.
public enum PirateDuelAttack
{
}
