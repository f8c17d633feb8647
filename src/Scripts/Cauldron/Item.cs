/// Potion ids that the cauldron offers whether or not they are in its list.
public enum Item
{
    Half_Potion = 0
}
