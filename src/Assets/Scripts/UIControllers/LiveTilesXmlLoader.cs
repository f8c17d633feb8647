/*
 * Hosts an XmlAssetLoader that renders one live tile, and destroys its whole object through Remove
 * when the tile is replaced.
 */
using System;
using System.Collections;
using UnityEngine;

public class LiveTilesXmlLoader : UIController
{
	public XmlAssetLoader loader;

	private IEnumerator Start()
	{
		yield return new WaitForServiceInitialization();
	}

	public void Remove()
	{
		GameObject.Destroy(transform.gameObject);
	}

	/// <summary>
	/// OnLoad is replaced, so listeners from earlier loads are dropped. Once loaded plus failed
	/// assets reach the total, all assets are shown and laid out at scale 1. Returns the tile, or
	/// logs and returns null when the definition or tile is missing.
	/// </summary>
	public LiveTile LoadLiveTile(LiveTilesData liveTilesData, String liveTileDefinitionId, int liveTileIndex)
	{
		// build all assets then show them and position them
		loader.OnLoad = new XmlAssetLoader.AssetEvent();
		loader.OnLoad.AddListener(data =>
		{
			if (loader.LoadedCount + loader.FailedCount == loader.TotalCount)
			{
				loader.ShowAllAssets();
				loader.ScaleAndPositionElements(1f, false);
			}
		});
		
		var ltDefinition = liveTilesData.liveTileDefinitions.FindLast((f) => f.id == liveTileDefinitionId);
		if (ltDefinition != null)
		{
			var liveTile = ltDefinition.liveTiles[liveTileIndex];
			if (liveTile != null)
			{
				loader.Load(liveTile);
				return liveTile;
			}
			else
			{
				Debug.LogWarningFormat("Unable to retrieve Live Tile Id: {0}", liveTileIndex);
			}
		}
		else
		{
			Debug.LogWarningFormat("Unable to retrieve Live Tile Definition for Id: {0}", liveTileDefinitionId);
		}

		return null;
	}
}
