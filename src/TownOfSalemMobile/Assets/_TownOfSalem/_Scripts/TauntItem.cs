/// A taunt the user can throw from the taunt menu: how many they own, the taunt, and at whom.
public class TauntItem
{
    /// <summary>
    /// A plain data holder with no checks on its fields.
    /// </summary>
    public int quantity;
    public TauntData data;
    public Player target;
}
