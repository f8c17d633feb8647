/*
 * Plain runtime model for live tiles, mirroring the XML classes without serializer attributes,
 * plus the abstract service whose Load fills it from an XmlDocument and whose GetLiveTilesData
 * returns it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class LiveTileDefinition
{
    public string             id;
    public List<LiveTile>     liveTiles;
}

public class LiveTile : XmlAsset.AssetList
{
	public string id;
	public string Title;
	public string Type;
	public string Filter;
	public float Duration;
    public string Maintain;
    public string ExternalBackground;
}

public class LiveTilesData
{
    public List<LiveTileDefinition> liveTileDefinitions;
}

public abstract class ILiveTilesService : ILoaded<XmlDocument>
{
    public abstract void Load(XmlDocument xmlDoc);
    public abstract LiveTilesData GetLiveTilesData();
}
