/// <summary>
/// Pairs an integer choice value with its display label.
/// </summary>
public class HypnotistChoice
{
    public int Value;
    public string Label;

    public HypnotistChoice (int value, string label) {
        Value = value;
        Label = label;
    }
}
