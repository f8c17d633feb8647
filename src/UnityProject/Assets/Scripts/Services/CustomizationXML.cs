/*
 * Maps the customization XML onto nested plain classes and deserializes it with XmlSerializer. The
 * root element must be named Customization. Under it, one wrapper element per item type holds
 * repeated item elements, and each item's child elements fill the properties whose XmlElement
 * names match exactly, case included. Load wraps an already parsed XmlDocument in an XmlNodeReader
 * and returns the resulting Customizations, which CustomizationService turns into its lookup
 * tables. The enclosing class derives from MonoBehaviour, but Load is static and needs no
 * instance.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class CustomizationXML : MonoBehaviour
{
	/// <summary>
	/// XmlRoot names the document element, and a document whose root has any other name makes
	/// Deserialize throw InvalidOperationException. A wrapper element that is absent leaves its
	/// property null.
	/// </summary>
	[XmlRoot("Customization")]
	public class Customizations
	{
		[XmlElement("CustomizationHouses")]
		public CustomizationXML.CustomizationHouses customizationHouses
		{
			get;
			set;
		}

		[XmlElement("CustomizationCharacters")]
		public CustomizationXML.CustomizationCharacters customizationCharacters
		{
			get;
			set;
		}

		[XmlElement("CustomizationBackgrounds")]
		public CustomizationXML.CustomizationBackgrounds customizationBackgrounds
		{
			get;
			set;
		}

		[XmlElement("CustomizationMapPacks")]
		public CustomizationXML.CustomizationMapPacks customizationMapPacks
		{
			get;
			set;
		}

		[XmlElement("CustomizationPets")]
		public CustomizationXML.CustomizationPets customizationPets
		{
			get;
			set;
		}

		[XmlElement("CustomizationDeathAnimations")]
		public CustomizationXML.CustomizationDeathAnimations customizationDeathAnimations
		{
			get;
			set;
		}

		[XmlElement("CustomizationLobbyIcons")]
		public CustomizationXML.CustomizationLobbyIcons customizationLobbyIcons
		{
			get;
			set;
		}

		[XmlElement("CustomizationScrolls")]
		public CustomizationXML.CustomizationScrolls customizationScrolls
		{
			get;
			set;
		}

		[XmlElement("CustomizationTaunts")]
		public CustomizationXML.CustomizationTaunts customizationTaunts
		{
			get;
			set;
		}

		[XmlElement("CustomizationTickets")]
		public CustomizationXML.CustomizationTickets customizationTickets
		{
			get;
			set;
		}
	}

	public class CustomizationHouses
	{
		/// <summary>
		/// XmlElement on an array property means the House elements sit directly inside
		/// CustomizationHouses with no extra list element. For example, CustomizationHouses
		/// containing two House elements gives a two-entry array in document order.
		/// </summary>
		[XmlElement("House")]
		public CustomizationXML.House[] house
		{
			get;
			set;
		}
	}

	public class House
	{
		[XmlElement("DayFile")]
		public string DayFile
		{
			get;
			set;
		}

		[XmlElement("NightFile")]
		public string NightFile
		{
			get;
			set;
		}

		[XmlElement("PreviewFile")]
		public string PreviewFile
		{
			get;
			set;
		}

		/// <summary>
		/// The id element is lowercase in every item type, unlike the other element names. A
		/// missing id leaves 0, and text that is not an integer makes Deserialize throw.
		/// </summary>
		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Float elements are read in XML number format, with a dot as the decimal separator
		/// regardless of the device culture; a missing element gives 0.
		/// </summary>
		[XmlElement("PreviewOffsetX")]
		public float PreviewOffsetX
		{
			get;
			set;
		}

		[XmlElement("PreviewOffsetY")]
		public float PreviewOffsetY
		{
			get;
			set;
		}

		[XmlElement("ScaleX")]
		public float ScaleX
		{
			get;
			set;
		}

		[XmlElement("ScaleY")]
		public float ScaleY
		{
			get;
			set;
		}

		[XmlElement("TileX")]
		public float TileX
		{
			get;
			set;
		}

		[XmlElement("TileY")]
		public float TileY
		{
			get;
			set;
		}

		[XmlElement("TileScaleX")]
		public float TileScaleX
		{
			get;
			set;
		}

		[XmlElement("TileScaleY")]
		public float TileScaleY
		{
			get;
			set;
		}
	}

	public class CustomizationCharacters
	{
		[XmlElement("Character")]
		public CustomizationXML.Character[] character
		{
			get;
			set;
		}
	}

	public class Character
	{
		/// <summary>
		/// File is a base path that CustomizationService extends with suffixes such as /TopIdle and
		/// /Dead.
		/// </summary>
		[XmlElement("File")]
		public string File
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}

		[XmlElement("PreviewOffsetX")]
		public float PreviewOffsetX
		{
			get;
			set;
		}

		[XmlElement("PreviewOffsetY")]
		public float PreviewOffsetY
		{
			get;
			set;
		}

		[XmlElement("ScaleX")]
		public float ScaleX
		{
			get;
			set;
		}

		[XmlElement("ScaleY")]
		public float ScaleY
		{
			get;
			set;
		}

		[XmlElement("TileX")]
		public float TileX
		{
			get;
			set;
		}

		[XmlElement("TileY")]
		public float TileY
		{
			get;
			set;
		}

		[XmlElement("TileScaleX")]
		public float TileScaleX
		{
			get;
			set;
		}

		[XmlElement("TileScaleY")]
		public float TileScaleY
		{
			get;
			set;
		}
	}

	public class CustomizationBackgrounds
	{
		[XmlElement("Background")]
		public CustomizationXML.Background[] background
		{
			get;
			set;
		}
	}

	public class Background
	{
		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}

		[XmlElement("DayFile")]
		public string DayFile
		{
			get;
			set;
		}

		[XmlElement("NightFile")]
		public string NightFile
		{
			get;
			set;
		}

		[XmlElement("PreviewFile")]
		public string PreviewFile
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		/// <summary>
		/// IsMapPack is an int element, so it is read as a number, not as true or false.
		/// </summary>
		[XmlElement("IsMapPack")]
		public int IsMapPack
		{
			get;
			set;
		}
	}

	public class CustomizationMapPacks
	{
		[XmlElement("MapPack")]
		public CustomizationXML.MapPack[] mapPack
		{
			get;
			set;
		}
	}

	public class MapPack
	{
		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}
	}

	public class CustomizationPets
	{
		[XmlElement("Pet")]
		public CustomizationXML.Pet[] pet
		{
			get;
			set;
		}
	}

	public class Pet
	{
		/// <summary>
		/// The property below stores into this field, so a missing UseEndGameMourningPose element
		/// leaves it false.
		/// </summary>
		private bool useEndGameMourningPose_;

		[XmlElement("File")]
		public string File
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// The value is read as an XML boolean, so true, false, 1 and 0 are accepted, and any other
		/// text makes Deserialize throw.
		/// </summary>
		[XmlElement("UseEndGameMourningPose")]
		public bool UseEndGameMourningPose
		{
			get
			{
				return this.useEndGameMourningPose_;
			}
			set
			{
				this.useEndGameMourningPose_ = value;
			}
		}

		[XmlElement("PreviewOffsetX")]
		public float PreviewOffsetX
		{
			get;
			set;
		}

		[XmlElement("PreviewOffsetY")]
		public float PreviewOffsetY
		{
			get;
			set;
		}

		[XmlElement("ScaleX")]
		public float ScaleX
		{
			get;
			set;
		}

		[XmlElement("ScaleY")]
		public float ScaleY
		{
			get;
			set;
		}

		[XmlElement("TileX")]
		public float TileX
		{
			get;
			set;
		}

		[XmlElement("TileY")]
		public float TileY
		{
			get;
			set;
		}

		[XmlElement("TileScaleX")]
		public float TileScaleX
		{
			get;
			set;
		}

		[XmlElement("TileScaleY")]
		public float TileScaleY
		{
			get;
			set;
		}
	}

	public class CustomizationDeathAnimations
	{
		[XmlElement("DeathAnimation")]
		public CustomizationXML.DeathAnimation[] deathAnimation
		{
			get;
			set;
		}
	}

	public class DeathAnimation
	{
		/// <summary>
		/// CustomizationService joins this name after a character's File with a slash, so it names
		/// a path segment rather than a complete path.
		/// </summary>
		[XmlElement("DeathAnimationName")]
		public string DeathAnimationName
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}

		[XmlElement("PreviewOffsetX")]
		public float PreviewOffsetX
		{
			get;
			set;
		}

		[XmlElement("PreviewOffsetY")]
		public float PreviewOffsetY
		{
			get;
			set;
		}

		[XmlElement("ScaleX")]
		public float ScaleX
		{
			get;
			set;
		}

		[XmlElement("ScaleY")]
		public float ScaleY
		{
			get;
			set;
		}

		[XmlElement("TileX")]
		public float TileX
		{
			get;
			set;
		}

		[XmlElement("TileY")]
		public float TileY
		{
			get;
			set;
		}

		[XmlElement("TileScaleX")]
		public float TileScaleX
		{
			get;
			set;
		}

		[XmlElement("TileScaleY")]
		public float TileScaleY
		{
			get;
			set;
		}
	}

	public class CustomizationLobbyIcons
	{
		/// <summary>
		/// The property is named lobbyicon, but the element it reads is LobbyIcon; only the
		/// XmlElement name matters.
		/// </summary>
		[XmlElement("LobbyIcon")]
		public CustomizationXML.LobbyIcon[] lobbyicon
		{
			get;
			set;
		}
	}

	public class LobbyIcon
	{
		[XmlElement("File")]
		public string File
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}
	}

	public class CustomizationScrolls
	{
		[XmlElement("Scroll")]
		public CustomizationXML.Scroll[] scroll
		{
			get;
			set;
		}
	}

	public class Scroll
	{
		[XmlElement("File")]
		public string File
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Role and Odds are plain integers, and a missing element gives 0.
		/// </summary>
		[XmlElement("Role")]
		public int Role
		{
			get;
			set;
		}

		[XmlElement("Odds")]
		public int Odds
		{
			get;
			set;
		}
	}

	public class CustomizationTaunts
	{
		[XmlElement("Taunt")]
		public CustomizationXML.Taunt[] taunt
		{
			get;
			set;
		}
	}

	public class Taunt
	{
		[XmlElement("File")]
		public string File
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}
	}

	public class CustomizationTickets
	{
		[XmlElement("Ticket")]
		public CustomizationXML.Ticket[] ticket
		{
			get;
			set;
		}
	}

	public class Ticket
	{
		[XmlElement("File")]
		public string File
		{
			get;
			set;
		}

		[XmlElement("id")]
		public int id
		{
			get;
			set;
		}

		[XmlElement("Name")]
		public string Name
		{
			get;
			set;
		}
	}

	public static CustomizationXML.Customizations Load(XmlDocument doc)
	{
		// The serializer is built for the root type, and the nested classes it reaches through
		// properties are included automatically.
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(CustomizationXML.Customizations));
		// The reader walks the in-memory document rather than reparsing text, and using disposes
		// it once Deserialize returns or throws.
		using (XmlReader xmlReader = new XmlNodeReader(doc))
		{
			// Any failure to map the XML surfaces here as InvalidOperationException, with the
			// underlying XML problem as its inner exception.
			return xmlSerializer.Deserialize(xmlReader) as CustomizationXML.Customizations;
		}
	}
}
