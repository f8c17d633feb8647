/*
 * Turns a live-tiles XML document into the plain LiveTilesData model. Load deserializes the
 * document into the LiveTilesXML classes, then copies each non-null definition and tile field by
 * field into new objects. GetLiveTilesData hands back the result and returns null until Load has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using ApiExt = ExtensionMethods;

public class LiveTilesService : ILiveTilesService
{
    private LiveTilesXML.LiveTiles liveTilesXml_;
    private LiveTilesData          liveTilesData_;


    public LiveTilesService()
    {
    }

    #region ILoaded<T> Methods

    /// <summary>
    /// Each call rebuilds both fields from scratch, so a second Load replaces the earlier data
    /// instead of merging with it.
    /// </summary>
    public override void Load(XmlDocument xmlDoc)
    {
        liveTilesXml_ = ApiExt.Deserialize<LiveTilesXML.LiveTiles>(xmlDoc);

        liveTilesData_ = new LiveTilesData();
        liveTilesData_.liveTileDefinitions = new List<LiveTileDefinition>();

        List<LiveTileDefinition> liveTileDefinitions = liveTilesData_.liveTileDefinitions;

        foreach(LiveTilesXML.LiveTileDefinition xmlLiveTileDefinition in liveTilesXml_.LiveTileDefinitions)
        {
            // Null entries are skipped; definitions and tiles otherwise keep their document order.
            if(xmlLiveTileDefinition != null)
            {
                LiveTileDefinition liveTileDefinition = new LiveTileDefinition();
                liveTileDefinition.id = xmlLiveTileDefinition.Id;
                liveTileDefinition.liveTiles = new List<LiveTile>();

                List<LiveTile> liveTilesList = liveTileDefinition.liveTiles;
                foreach(LiveTilesXML.LiveTile xmlLivetile in xmlLiveTileDefinition.LiveTiles)
                {
                    if(xmlLivetile != null)
                    {
                        LiveTile liveTile = new LiveTile();
                        liveTile.id     = xmlLivetile.id;
                        liveTile.Title  = xmlLivetile.Title;
                        liveTile.Type   = xmlLivetile.Type;
                        liveTile.Filter = xmlLivetile.Filter;
                        liveTile.Duration = xmlLivetile.Duration;
                        liveTile.Maintain = xmlLivetile.Maintain;
                        liveTile.ExternalBackground  = xmlLivetile.ExternalBackground;
                        // Assets comes from the XmlAsset.AssetList base that both tile classes
                        // share.
                        liveTile.Assets = xmlLivetile.Assets;

                        liveTilesList.Add(liveTile);
                    }
                }

                liveTileDefinitions.Add(liveTileDefinition);
            }
        }
    }

    #endregion ILoaded<T> Methods

    /// <summary>
    /// Returns the stored object itself, not a copy, so callers share it and can change it.
    /// </summary>
    public override LiveTilesData GetLiveTilesData()
    {
        return liveTilesData_;
    }
}
