/*
 * Declares the XmlSerializer mapping for the cauldron tile layout: a CauldronTiles root holds a
 * list of CauldronTileDefinition entries, each with id and filter attributes and one CauldronTile
 * child. CauldronService.Load deserializes the cauldron XML into these types.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class CauldronXml
{
    #region Cauldron
    [XmlRoot(ElementName = "CauldronTile")]
    public class CauldronTile : XmlAsset.AssetList
    {
        /// <summary>
        /// Type, position and scale are kept as raw strings, so any code that uses them must parse
        /// the text itself.
        /// </summary>
        [XmlElement(ElementName = "Type")]
        public string Type { get; set; }
        [XmlElement(ElementName = "X")]
        public string X { get; set; }
        [XmlElement(ElementName = "Y")]
        public string Y { get; set; }
        [XmlElement(ElementName = "ScaleX")]
        public string ScaleX { get; set; }
        [XmlElement(ElementName = "ScaleY")]
        public string ScaleY { get; set; }
    }

    [XmlRoot(ElementName = "CauldronTileDefinition")]
    public class CauldronTileDefinition
    {
        [XmlElement(ElementName = "CauldronTile")]
        public CauldronTile CauldronTile { get; set; }
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "filter")]
        public string Filter { get; set; }
    }

    [XmlRoot(ElementName = "CauldronTiles")]
    public class CauldronTiles
    {
        [XmlElement(ElementName = "CauldronTileDefinition")]
        public List<CauldronTileDefinition> CauldronTileDefinition { get; set; }
    }
    #endregion
}
