/*
 * Asset listing action panel prefabs by role id, plus one default prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class RoleActionPanelConfig : ScriptableObject
{
	public ActionPanelController ActionPanelDefaultPrefab;
	public List<ActionPanelItem> ActionPanelPrefabs;

	[Serializable]
	public class ActionPanelItem
	{
		public int RoleId;
		public ActionPanelController ActionPanelPrefab;
	}
}
