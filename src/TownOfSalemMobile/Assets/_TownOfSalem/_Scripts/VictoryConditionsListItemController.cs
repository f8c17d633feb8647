using UnityEngine;
using TMPro;

/// <summary>
/// List item representing a single Victory Condition in the Victory Conditions List
/// </summary>
public class VictoryConditionsListItemController : ListItem<string> {
    /// <summary>
    /// Label with Victory Condition name
    /// </summary>
    public TextMeshProUGUI NameLabel;

    private void Start() {
    }

    protected override void OnDataSet(string data) {
        // The string is shown as given, with no localization or formatting.
        NameLabel.SetText(data);
    }
}
