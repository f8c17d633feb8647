/*
 * Carries the cauldron scene objects and loaders that the view controller assembles and hands to
 * its state machine; being a struct, each assignment makes a separate copy.
 */
using UnityEngine;

public struct CauldronStateContext
{
	public RectTransform Background { get; set; }
	public CauldronXml.CauldronTiles Tiles { get; set; }

	public GameObject Witch { get; set; }
	public XmlAssetLoader XmlAssetLoaderWitch { get; set; }
	/// <summary>
	/// Looked up on each access.
	/// </summary>
	public SalemLWF WitchLwf { get { return Witch.GetComponentInChildren<SalemLWF>(); } }

	public GameObject PresummonDazzle { get; set; }
  public GameObject MPAwardLabel { get; set; }
	public XmlAssetLoader XmlAssetLoaderPresummonDazzle { get; set; }
	public SalemLWF PresummonDazzleLwf { get { return PresummonDazzle.GetComponentInChildren<SalemLWF>(); } }

	public CauldronAwardDisplayController AwardDisplayControllerClone { get; set; }
}
