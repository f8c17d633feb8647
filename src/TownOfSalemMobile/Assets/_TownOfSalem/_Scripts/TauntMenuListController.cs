using UnityEngine;

/// <summary>
/// List of Taunts that can be chosen
/// </summary>
public class TauntMenuListController : SimpleListController<TauntItem> {
}
