/// The dueled player's defense, numbered 1-3 as the pirate menu numbers its options.
public enum PirateDuelDefense
{
}
