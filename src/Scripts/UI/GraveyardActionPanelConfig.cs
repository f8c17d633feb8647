/*
 * Editor-created asset that holds a default graveyard action panel prefab and a list pairing role
 * ids with their own panel prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class GraveyardActionPanelConfig : ScriptableObject 
{
    public GraveyardActionPanelController ActionPanelDefaultPrefab;

    public List<ActionPanelItem> ActionPanelPrefabs;

    [System.Serializable]
    public class ActionPanelItem
    {
        public int RoleId;
        
        public GraveyardActionPanelController ActionPanelPrefab;
    }
}
