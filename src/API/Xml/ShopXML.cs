/*
 * Maps a shop XML document onto plain classes through XmlSerializer: Load turns an XmlDocument
 * whose root element is Shop into a Shop object holding promotion ids, one wrapper per item
 * category and a list of layout categories. Each wrapper holds an array of a ShopItem subclass, so
 * every item kind shares ShopItem's pricing, product id and flag fields and adds only its own file
 * names or extra settings. Elements missing from the XML leave references null and value members
 * at their defaults, except where an initializer sets another default.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Load is static, so reading a shop needs no component instance even though the class derives from
/// MonoBehaviour.
/// </summary>
public class ShopXML : MonoBehaviour
{
	/// <summary>
	/// A new XmlSerializer is built on each call, and the XmlNodeReader walks the in-memory
	/// document; malformed content makes Deserialize throw InvalidOperationException, and the as
	/// cast yields null only if the result is not a Shop.
	/// </summary>
	public static ShopXML.Shop Load(XmlDocument doc)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(ShopXML.Shop));
		using (XmlReader reader = new XmlNodeReader(doc))
		{
			return serializer.Deserialize(reader) as ShopXML.Shop;
		}
	}

	[XmlRoot("Shop")]
	public class Shop
	{
		/// <summary>
		/// Read from &lt;Promotions&gt;&lt;Promotion&gt;id&lt;/Promotion&gt;...&lt;/Promotions&gt;;
		/// two Promotion children give a two-element array, and a missing Promotions element leaves
		/// the field null.
		/// </summary>
		[XmlArray("Promotions")]
		[XmlArrayItem("Promotion")]
		public string[] PromotionIds;

		[XmlElement("ShopHouses")]
		public ShopXML.ShopHouses shopHouses { get; set; }
		
		[XmlElement("ShopCharacters")]
		public ShopXML.ShopCharacters shopCharacters { get; set; }

		[XmlElement("ShopBackgrounds")]
		public ShopXML.ShopBackgrounds shopBackgrounds { get; set; }
		
		[XmlElement("ShopPacks")]
		public ShopXML.ShopPacks shopPacks { get; set; }

		[XmlElement("ShopPets")]
		public ShopXML.ShopPets shopPets { get; set; }
		
		[XmlElement("ShopLobbyIcons")]
		public ShopXML.ShopLobbyIcons shopLobbyIcons { get; set; }
		
		[XmlElement("ShopDeathAnimations")]
		public ShopXML.ShopDeathAnimations shopDeathAnimations { get; set; }
		
		[XmlElement("ShopScrolls")]
		public ShopXML.ShopScrolls shopScrolls { get; set; }

		[XmlElement("ShopAccountItems")]
		public ShopXML.ShopAccountItems shopAccountItems { get; set; }

		[XmlElement("ShopTaunts")]
		public ShopXML.ShopTaunts shopTaunts { get; set; }

		[XmlElement("ShopPotions")]
		public ShopXML.ShopPotions shopPotions { get; set; }

		[XmlElement("ShopCurrencyItems")]
		public ShopXML.ShopCurrencyItems shopCurrencyItems { get; set; }

		/// <summary>
		/// Read from &lt;Categories&gt;&lt;Category .../&gt;&lt;/Categories&gt;; ShopCategory takes
		/// type, hideOnIOS, columns and rows as attributes, but Name and MaxQuantity as child
		/// elements.
		/// </summary>
		[XmlArray("Categories")]
		[XmlArrayItem("Category")]
		public List<ShopXML.ShopCategory> categories { get; set; }
	}

    public class ShopCategory
    {
		[XmlAttribute("type")]
		public int Type;

		[XmlAttribute("hideOnIOS")]
		public bool HideOnIOS;
		
		
		[XmlElement("Name")]
		public string Name;

		[XmlElement("MaxQuantity")]
		public int MaxQuantity;

		[XmlAttribute("columns")]
		public int Columns;

		[XmlAttribute("rows")]
		public int Rows;

		[XmlElement("ManualSort")]
		public bool ManualSort {
			get { return manualSort_; }
			set { manualSort_ = value; }
		}
		private bool manualSort_;
		
		/// <summary>
		/// Stays 1 when the XML has no ItemScale value, because XmlSerializer only assigns members
		/// whose elements are present.
		/// </summary>
		public float ItemScale = 1f;

		[XmlElement("ItemScale")]
		float itemScale_
		{
			get { return ItemScale; }
			set { ItemScale = value; }
		}
		
		[XmlElement("FitBehavior")]
		public int FitBehavior { get; set; }

		[XmlElement("PreviewFitBehavior")]
		public int PreviewFitBehavior { get; set; }
    }
    
    /// <summary>
    /// Common fields of every purchasable item; an absent numeric element reads as 0, an absent
    /// string as null and an absent bool as false, except ApplyXmlSizeAndPositioning.
    /// </summary>
    public class ShopItem
    {
	    [XmlElement("Name")]
	    public string Name { get; set; }

	    [XmlElement("id")]
	    public int id { get; set; }
	    
	    [XmlElement("ManualSortId")]
	    public int ManualSortId { get; set; }
	    
	    [XmlElement("FreeCurrency")]
	    public int FreeCurrency { get; set; }
	    
	    [XmlElement("PaidCurrency")]
	    public int PaidCurrency { get; set; }

	    [XmlElement("PaidProductId")]
	    public string PaidProductId { get; set; }
	    
	    [XmlElement("FreeProductId")]
	    public string FreeProductId { get; set; }

	    [XmlElement("USD")]
	    public float USD { get; set; }

	    [XmlElement("USDProductId")]
	    public string USDProductId { get; set; }

	    [XmlElement("OnSale")]
	    public bool OnSale { get; set; }

	    [XmlElement("Consumable")]
	    public bool Consumable;

	    [XmlElement("IsReferAFriend")]
	    public bool IsReferAFriend { get; set; }

	    [XmlElement("ReferralsNeeded")]
	    public int ReferralsNeeded { get; set; }

	    [XmlElement("IsPack")]
	    public bool IsPack { get; set; }
	    
	    [XmlElement("PackId")]
	    public int PackId { get; set; }
	    
	    [XmlElement("PromotionalItemType")]
	    public int PromotionalItemType { get; set; }

	    [XmlElement(ElementName = "XmlAssetList")]
	    public XmlAsset.AssetList XmlAssetList { get; set; }

	    /// <summary>
	    /// Backed by a field initialized to true, so items without this element still apply the XML
	    /// size and positioning.
	    /// </summary>
	    [XmlElement(ElementName = "ApplyXmlSizeAndPositioning")]
	    public bool ApplyXmlSizeAndPositioning
	    {
		    get { return applyXmlSizeAndPositioning_; }
		    set { applyXmlSizeAndPositioning_ = value; }
	    }

	    private bool isHorizontalLayout_;
	    [XmlElement(ElementName = "IsHorizontalLayout")]
	    public bool IsHorizontalLayout
	    {
		    get { return isHorizontalLayout_; }
		    set { isHorizontalLayout_ = value; }
	    }

	    private bool applyXmlSizeAndPositioning_ = true;
    }


    /// <summary>
    /// Adds no members; its XmlRoot lets an asset list be deserialized directly from a document
    /// whose root element is Assets.
    /// </summary>
    [XmlRoot(ElementName = "Assets")]
    public class XmlAssetList : XmlAsset.AssetList
    {
    }

    public class ShopHouses
    {
	    /// <summary>
	    /// XmlElement on an array drops the inner wrapper: houses appear as repeated &lt;House&gt;
	    /// children directly under &lt;ShopHouses&gt;, so three House elements give Houses a length
	    /// of 3; every wrapper class below follows the same pattern.
	    /// </summary>
	    [XmlElement(ElementName = "House", Type = typeof(ShopXML.House))]
	    public ShopXML.House[] Houses { get; set; }
    }
    

    /// <summary>
    /// Same shape as House: a day file and a night file on top of the shared item fields.
    /// </summary>
    public class Background : ShopXML.ShopItem
    {
	    [XmlElement("DayFile")]
	    public string DayFile { get; set; }

	    [XmlElement("NightFile")]
	    public string NightFile { get; set; }
    }

    public class ShopCharacters
    {
	    [XmlElement(ElementName = "Character", Type = typeof(ShopXML.Character))]
	    public ShopXML.Character[] Characters { get; set; }
    }
    
    public class Character : ShopXML.ShopItem
    {
	    [XmlElement("File")]
	    public string File { get; set; }
    }

    public class ShopBackgrounds
    {
	    [XmlElement(ElementName = "Background", Type = typeof(ShopXML.Background))]
	    public ShopXML.Background[] Backgrounds { get; set; }
    }


    public class House : ShopXML.ShopItem
    {
	    [XmlElement("DayFile")]
	    public string DayFile { get; set; }

	    [XmlElement("NightFile")]
	    public string NightFile { get; set; }
    }

    public class ShopPacks
    {
	    [XmlElement(ElementName = "Pack", Type = typeof(ShopXML.Pack))]
	    public ShopXML.Pack[] Packs { get; set; }
    }

    public class Pack : ShopXML.ShopItem
    {
	    // Empty, we start with a basic shop item that will do
    }

    public class ShopPets
    {
	    [XmlElement(ElementName = "Pet", Type = typeof(ShopXML.Pet))]
	    public ShopXML.Pet[] Pets { get; set; }
    }

    public class Pet : ShopXML.ShopItem
    {
	    [XmlElement("File")]
	    public string File { get; set; }
    }

    public class ShopLobbyIcons
    {
	    [XmlElement(ElementName = "LobbyIcon", Type = typeof(ShopXML.LobbyIcon))]
	    public ShopXML.LobbyIcon[] LobbyIcons { get; set; }
    }

    public class LobbyIcon : ShopXML.ShopItem
    {
	    [XmlElement("File")]
	    public string File { get; set; }

    }

    public class ShopDeathAnimations
    {
	    [XmlElement(ElementName = "DeathAnimation", Type = typeof(ShopXML.DeathAnimation))]
	    public ShopXML.DeathAnimation[] DeathAnimations { get; set; }
    }

    public class DeathAnimation : ShopXML.ShopItem
    {
	    [XmlElement("File")]
	    public string File { get; set; }

	    [XmlElement("DeathAnimationName")]
	    public string DeathAnimationName { get; set; }
    }


    public class ShopScrolls
    {
	    [XmlElement(ElementName = "Scroll", Type = typeof(ShopXML.Scroll))]
	    public ShopXML.Scroll[] Scrolls { get; set; }
    }

    public class Scroll : ShopXML.ShopItem
    {
	    [XmlElement("File")]
	    public string File { get; set; }

	    [XmlElement("Description")]
	    public string Description { get; set; }

	    [XmlElement("PermissionLevel")]
	    public int PermissionLevel { get; set; }
    }

    public class ShopAccountItems
    {
	    [XmlElement(ElementName = "AccountItem", Type = typeof(ShopXML.AccountItem))]
	    public ShopXML.AccountItem[] AccountItems { get; set; }
    }

    public class AccountItem : ShopXML.ShopItem
    {
	    /// <summary>
	    /// Only account items and currency items carry this flag.
	    /// </summary>
	    [XmlElement("AvailableOnSteam")]
	    public bool AvailableOnSteam { get; set; }
    }

    public class ShopTaunts
    {
	    [XmlElement(ElementName = "Taunt", Type = typeof(ShopXML.Taunt))]
	    public ShopXML.Taunt[] Taunts { get; set; }
    }

    public class Taunt : ShopXML.ShopItem
    {
	    [XmlElement("File")]
	    public string File { get; set; }

	    [XmlElement("TargetAllowed")]
	    public bool TargetAllowed { get; set; }
    }


    public class ShopPotions
    {
	    /// <summary>
	    /// Child elements must be named ShopPotion rather than Potion, unlike the type name.
	    /// </summary>
	    [XmlElement(ElementName = "ShopPotion", Type = typeof(ShopXML.Potion))]
	    public ShopXML.Potion[] Potions { get; set; }
    }

    public class Potion : ShopXML.ShopItem
    {
	    [XmlElement("File")]
	    public string File { get; set; }
    }

    public class ShopCurrencyItems
    {
	    /// <summary>
	    /// Likewise, the children here are ShopCurrencyItem elements.
	    /// </summary>
	    [XmlElement(ElementName = "ShopCurrencyItem", Type = typeof(ShopXML.CurrencyItem))]
	    public ShopXML.CurrencyItem[] CurrencyItems { get; set; }
    }

    public class CurrencyItem : ShopXML.ShopItem
    {
	    [XmlElement("PaidCurrencyValue")]
	    public int PaidCurrencyValue { get; set; }

	    [XmlElement("AvailableOnSteam")]
	    public bool AvailableOnSteam { get; set; }
    }
}
