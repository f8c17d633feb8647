using UnityEngine;

/// <summary>
/// List of Victory Conditions
/// </summary>
public class VictoryConditionsListController : SimpleListController<string> {
}
