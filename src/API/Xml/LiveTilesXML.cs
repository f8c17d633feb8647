/*
 * XmlSerializer mapping for the live-tiles document: a LiveTiles root holds repeated
 * LiveTileDefinition elements with an id attribute, and each of those holds repeated LiveTile
 * elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class LiveTilesXML
{
	[XmlRootAttribute(ElementName = "LiveTile")]
	public class LiveTile : XmlAsset.AssetList {
		[XmlAttributeAttribute(AttributeName="id")]
		public string id;
		[XmlElementAttribute(ElementName = "Title")]
		public string Title;
		[XmlElementAttribute(ElementName = "Type")]
		public string Type;
		[XmlElementAttribute(ElementName="Filter")]
		public string Filter ;
		/// <summary>
		/// Parsed as a float; when the element is absent the field keeps its default of 0.
		/// </summary>
		[XmlElementAttribute(ElementName="Duration")]
		public float Duration;
		[XmlElementAttribute(ElementName="Maintain")]
		public string Maintain;
		[XmlAttributeAttribute(AttributeName="externalBackground")]
		public string ExternalBackground;
	}

	[XmlRootAttribute(ElementName = "LiveTileDefinition")]
	public class LiveTileDefinition
	{
		[XmlAttributeAttribute(AttributeName="id")]
		public string Id { get; set; }

		/// <summary>
		/// With no XmlArray wrapper, each LiveTile is a direct child element, repeated as often as
		/// needed.
		/// </summary>
		[XmlElementAttribute(ElementName = "LiveTile")]
		public List<LiveTile> LiveTiles { get; set; }
	}

	[XmlRootAttribute(ElementName = "LiveTiles")]
	public class LiveTiles
	{
		[XmlElement(ElementName = "LiveTileDefinition")]
        public List<LiveTileDefinition> LiveTileDefinitions { get; set; }
	}
}
