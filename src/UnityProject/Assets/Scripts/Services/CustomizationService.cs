/*
 * Turns the parsed customization XML into lookup tables per item type and answers id lookups
 * against them. Load parses the document through CustomizationXML.Load, clears the shared
 * commonData_ table, then runs one loader per item type. Each loader adds its own inner dictionary
 * keyed by the XML id and fills it with a data object whose file paths are built from the XML
 * fields. The Get methods read only from commonData_, so Load must run first. Apart from
 * GetLobbyIconData, they index the outer dictionary directly, which throws KeyNotFoundException
 * for a type not yet loaded. GetDeathAnimationData also reads the character table to finish the
 * animation's paths.
 */
using Shop;
using System.Collections.Generic;
using System.Xml;

public class CustomizationService : ICustomizationService
{
	/// <summary>
	/// The outer key is the item type and the inner key is the id from the XML. Each inner
	/// dictionary holds only the data class its loader creates, which is what lets the typed
	/// getters cast their results.
	/// </summary>
	private Dictionary<UserItemType, Dictionary<int, ICustomizationData>> commonData_ = new Dictionary<UserItemType, Dictionary<int, ICustomizationData>>();

	public override void Load(XmlDocument doc)
	{
		CustomizationXML.Customizations customizations = CustomizationXML.Load(doc);
		// Clearing first is required: every loader calls Add for its type key, which throws
		// ArgumentException if the key is already there, so a second Load would fail without this.
		// Every section element must be present in the XML, because each section property is
		// dereferenced without a null check. If a loader throws, the types loaded before it stay
		// in the table.
		this.commonData_.Clear();
		this.LoadCharacterData(customizations.customizationCharacters.character);
		this.LoadPetData(customizations.customizationPets.pet);
		this.LoadBackgroundData(customizations.customizationBackgrounds.background);
		this.LoadHouseData(customizations.customizationHouses.house);
		this.LoadDeathAnimationData(customizations.customizationDeathAnimations.deathAnimation);
		this.LoadLobbyIconData(customizations.customizationLobbyIcons.lobbyicon);
		this.LoadScrollData(customizations.customizationScrolls.scroll);
		this.LoadTauntData(customizations.customizationTaunts.taunt);
		this.LoadTicketData(customizations.customizationTickets.ticket);
	}

	private void LoadCharacterData(CustomizationXML.Character[] characters)
	{
		// Ids must be unique within the section, since a repeated id makes Add throw
		// ArgumentException and stops the whole Load.
		this.commonData_.Add(UserItemType.Character, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.Character character in characters)
		{
			CustomizationCharacterData customizationCharacterData = new CustomizationCharacterData();
			customizationCharacterData.previewType = PreviewType.Lwf;
			customizationCharacterData.id = character.id;
			customizationCharacterData.Name = character.Name;
			// File is kept as given because GetDeathAnimationData later joins it with a death
			// animation name.
			customizationCharacterData.File = character.File;
			// These paths are derived from File: for a File of Hero, the tile and preview become
			// Hero/TopIdle and the death pose becomes Hero/Dead.
			customizationCharacterData.TileFile = character.File + "/TopIdle";
			customizationCharacterData.PreviewFile = character.File + "/TopIdle";
			customizationCharacterData.DeathPoseFile = character.File + "/Dead";
			customizationCharacterData.PreviewOffsetX = character.PreviewOffsetX;
			customizationCharacterData.PreviewOffsetY = character.PreviewOffsetY;
			customizationCharacterData.ScaleX = character.ScaleX;
			customizationCharacterData.ScaleY = character.ScaleY;
			customizationCharacterData.CustomizationUserItemType = UserItemType.Character;
			customizationCharacterData.ShopCategoryType = Shop.CategoryType.Character;
			this.commonData_[UserItemType.Character].Add(customizationCharacterData.id, customizationCharacterData);
		}
	}

	private void LoadPetData(CustomizationXML.Pet[] pets)
	{
		this.commonData_.Add(UserItemType.Pet, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.Pet pet in pets)
		{
			CustomizationPetData customizationPetData = new CustomizationPetData();
			customizationPetData.previewType = PreviewType.Lwf;
			customizationPetData.id = pet.id;
			customizationPetData.Name = pet.Name;
			// Unlike characters, the pet's File itself is not stored, only paths built from it. A
			// File of Cat yields Cat/TopIdle for tile and preview and Cat/Hanging for the mourning
			// pose.
			customizationPetData.TileFile = pet.File + "/TopIdle";
			customizationPetData.PreviewFile = pet.File + "/TopIdle";
			customizationPetData.MourningPoseFile = pet.File + "/Hanging";
			customizationPetData.UseEndGameMourningPose = pet.UseEndGameMourningPose;
			customizationPetData.PreviewOffsetX = pet.PreviewOffsetX;
			customizationPetData.PreviewOffsetY = pet.PreviewOffsetY;
			customizationPetData.ScaleX = pet.ScaleX;
			customizationPetData.ScaleY = pet.ScaleY;
			customizationPetData.CustomizationUserItemType = UserItemType.Pet;
			customizationPetData.ShopCategoryType = Shop.CategoryType.Pet;
			this.commonData_[UserItemType.Pet].Add(customizationPetData.id, customizationPetData);
		}
	}

	private void LoadBackgroundData(CustomizationXML.Background[] backgrounds)
	{
		this.commonData_.Add(UserItemType.Background, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.Background background in backgrounds)
		{
			CustomizationBackgroundData customizationBackgroundData = new CustomizationBackgroundData();
			customizationBackgroundData.previewType = PreviewType.Image;
			customizationBackgroundData.id = background.id;
			customizationBackgroundData.Name = background.Name;
			// DayFile becomes the main tile and NightFile the alternate tile, while the preview
			// comes from its own element rather than from either of them.
			customizationBackgroundData.TileFile = background.DayFile;
			customizationBackgroundData.TileToggleFile = background.NightFile;
			customizationBackgroundData.PreviewFile = background.PreviewFile;
			customizationBackgroundData.CustomizationUserItemType = UserItemType.Background;
			customizationBackgroundData.ShopCategoryType = Shop.CategoryType.Background;
			this.commonData_[UserItemType.Background].Add(customizationBackgroundData.id, customizationBackgroundData);
		}
	}

	private void LoadHouseData(CustomizationXML.House[] houses)
	{
		this.commonData_.Add(UserItemType.House, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.House house in houses)
		{
			CustomizationHouseData customizationHouseData = new CustomizationHouseData();
			customizationHouseData.previewType = PreviewType.Image;
			customizationHouseData.id = house.id;
			customizationHouseData.Name = house.Name;
			customizationHouseData.PreviewOffsetX = house.PreviewOffsetX;
			customizationHouseData.PreviewOffsetY = house.PreviewOffsetY;
			customizationHouseData.ScaleX = house.ScaleX;
			customizationHouseData.ScaleY = house.ScaleY;
			// This uses the same day and night tile pairing as backgrounds, in addition to the
			// offsets and scales copied above.
			customizationHouseData.TileFile = house.DayFile;
			customizationHouseData.TileToggleFile = house.NightFile;
			customizationHouseData.PreviewFile = house.PreviewFile;
			customizationHouseData.CustomizationUserItemType = UserItemType.House;
			customizationHouseData.ShopCategoryType = Shop.CategoryType.House;
			this.commonData_[UserItemType.House].Add(customizationHouseData.id, customizationHouseData);
		}
	}

	private void LoadDeathAnimationData(CustomizationXML.DeathAnimation[] deathAnimations)
	{
		this.commonData_.Add(UserItemType.DeathAnimation, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.DeathAnimation deathAnimation in deathAnimations)
		{
			CustomizationDeathAnimationData customizationDeathAnimationData = new CustomizationDeathAnimationData();
			customizationDeathAnimationData.previewType = PreviewType.Lwf;
			customizationDeathAnimationData.id = deathAnimation.id;
			customizationDeathAnimationData.Name = deathAnimation.Name;
			// No tile or preview path is set here. GetDeathAnimationData fills both on each
			// lookup, because the path depends on which character is asked for.
			customizationDeathAnimationData.DeathAnimationName = deathAnimation.DeathAnimationName;
			customizationDeathAnimationData.ScaleX = deathAnimation.ScaleX;
			customizationDeathAnimationData.ScaleY = deathAnimation.ScaleY;
			customizationDeathAnimationData.CustomizationUserItemType = UserItemType.DeathAnimation;
			customizationDeathAnimationData.ShopCategoryType = Shop.CategoryType.DeathAnimation;
			this.commonData_[UserItemType.DeathAnimation].Add(customizationDeathAnimationData.id, customizationDeathAnimationData);
		}
	}

	private void LoadLobbyIconData(CustomizationXML.LobbyIcon[] lobbyIcons)
	{
		this.commonData_.Add(UserItemType.LobbyIcon, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.LobbyIcon lobbyIcon in lobbyIcons)
		{
			CustomizationLobbyIconData customizationLobbyIconData = new CustomizationLobbyIconData();
			customizationLobbyIconData.previewType = PreviewType.Image;
			customizationLobbyIconData.id = lobbyIcon.id;
			customizationLobbyIconData.Name = lobbyIcon.Name;
			// The chained assignment gives the tile and the preview the same file.
			customizationLobbyIconData.TileFile = (customizationLobbyIconData.PreviewFile = lobbyIcon.File);
			customizationLobbyIconData.CustomizationUserItemType = UserItemType.LobbyIcon;
			customizationLobbyIconData.ShopCategoryType = Shop.CategoryType.LobbyIcon;
			this.commonData_[UserItemType.LobbyIcon].Add(customizationLobbyIconData.id, customizationLobbyIconData);
		}
	}

	private void LoadScrollData(CustomizationXML.Scroll[] scrolls)
	{
		this.commonData_.Add(UserItemType.Scroll, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.Scroll scroll in scrolls)
		{
			CustomizationScrollData customizationScrollData = new CustomizationScrollData();
			customizationScrollData.previewType = PreviewType.Image;
			customizationScrollData.id = scroll.id;
			customizationScrollData.Name = scroll.Name;
			// Role and Odds are copied as plain integers with no range check.
			customizationScrollData.Role = scroll.Role;
			customizationScrollData.Odds = scroll.Odds;
			customizationScrollData.TileFile = scroll.File;
			customizationScrollData.PreviewFile = scroll.File;
			customizationScrollData.CustomizationUserItemType = UserItemType.Scroll;
			customizationScrollData.ShopCategoryType = Shop.CategoryType.Scroll;
			this.commonData_[UserItemType.Scroll].Add(customizationScrollData.id, customizationScrollData);
		}
	}

	private void LoadTauntData(CustomizationXML.Taunt[] taunts)
	{
		this.commonData_.Add(UserItemType.Taunt, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.Taunt taunt in taunts)
		{
			CustomizationTauntData customizationTauntData = new CustomizationTauntData();
			customizationTauntData.previewType = PreviewType.Image;
			customizationTauntData.id = taunt.id;
			customizationTauntData.Name = taunt.Name;
			customizationTauntData.TileFile = taunt.File;
			customizationTauntData.PreviewFile = taunt.File;
			customizationTauntData.CustomizationUserItemType = UserItemType.Taunt;
			customizationTauntData.ShopCategoryType = Shop.CategoryType.Taunt;
			this.commonData_[UserItemType.Taunt].Add(customizationTauntData.id, customizationTauntData);
		}
	}

	private void LoadTicketData(CustomizationXML.Ticket[] tickets)
	{
		// Ticket ids are stored as given, but GetTicketData never looks up an id below 1.
		this.commonData_.Add(UserItemType.Ticket, new Dictionary<int, ICustomizationData>());
		foreach (CustomizationXML.Ticket ticket in tickets)
		{
			CustomizationTicketData customizationTicketData = new CustomizationTicketData();
			customizationTicketData.previewType = PreviewType.Image;
			customizationTicketData.id = ticket.id;
			customizationTicketData.Name = ticket.Name;
			customizationTicketData.TileFile = ticket.File;
			customizationTicketData.PreviewFile = ticket.File;
			customizationTicketData.CustomizationUserItemType = UserItemType.Ticket;
			this.commonData_[UserItemType.Ticket].Add(customizationTicketData.id, customizationTicketData);
		}
	}

	public override int GetCount(UserItemType type)
	{
		// This returns the number of ids loaded for the type, and it relies on Load having added
		// the type key.
		if (this.commonData_[type] != null)
		{
			return this.commonData_[type].Count;
		}
		return 0;
	}

	public override CustomizationCharacterData GetCharacterData(int id)
	{
		// Every negative id except -3 is clamped to 0, so -1 looks up id 0 while -3 is looked up
		// as is. Ids of zero and above are never changed.
		if (id != -3 && id < 0)
		{
			id = 0;
		}
		// The cast holds for a null result and for any entry, since LoadCharacterData stores only
		// CustomizationCharacterData.
		return (CustomizationCharacterData)this.commonData_[UserItemType.Character].GetValue(id, null);
	}

	public override CustomizationBackgroundData GetBackgroundData(int id)
	{
		// All negative ids fall back to 0 here, -3 included.
		if (id < 0)
		{
			id = 0;
		}
		return (CustomizationBackgroundData)this.commonData_[UserItemType.Background].GetValue(id, null);
	}

	public override CustomizationHouseData GetHouseData(int id)
	{
		// The rule is the same as in GetCharacterData: -3 passes through, and other negatives
		// become 0.
		if (id != -3 && id < 0)
		{
			id = 0;
		}
		return (CustomizationHouseData)this.commonData_[UserItemType.House].GetValue(id, null);
	}

	public override CustomizationPetData GetPetData(int id)
	{
		// Both -3 and -2 pass through unchanged; any other negative, such as -1, becomes 0.
		if (id != -3 && id != -2 && id < 0)
		{
			id = 0;
		}
		return (CustomizationPetData)this.commonData_[UserItemType.Pet].GetValue(id, null);
	}

	public override CustomizationDeathAnimationData GetDeathAnimationData(int animId, int characterId)
	{
		// Both ids are clamped independently, so (-1, -5) looks up animation 0 for character 0.
		if (animId < 0)
		{
			animId = 0;
		}
		if (characterId < 0)
		{
			characterId = 0;
		}
		CustomizationDeathAnimationData customizationDeathAnimationData = (CustomizationDeathAnimationData)this.commonData_[UserItemType.DeathAnimation].GetValue(animId, null);
		if (customizationDeathAnimationData != null)
		{
			// The paths are rebuilt only when both records exist. Otherwise the animation keeps
			// whatever paths an earlier call set, or none after Load.
			CustomizationCharacterData customizationCharacterData = (CustomizationCharacterData)this.commonData_[UserItemType.Character].GetValue(characterId, null);
			if (customizationCharacterData != null)
			{
				// This writes into the object held in commonData_, so every holder of that
				// animation sees the paths of the most recent character asked for. With File Hero
				// and DeathAnimationName Burn, both paths become Hero/Burn.
				customizationDeathAnimationData.TileFile = (customizationDeathAnimationData.PreviewFile = customizationCharacterData.File + "/" + customizationDeathAnimationData.DeathAnimationName);
			}
		}
		return customizationDeathAnimationData;
	}

	public override CustomizationLobbyIconData GetLobbyIconData(int id)
	{
		// Unlike the other getters, this one checks the table and the type key first. It returns
		// null instead of throwing when lobby icons were not loaded.
		if (this.commonData_ == null)
		{
			return null;
		}
		if (id < 0)
		{
			id = 0;
		}
		if (!this.commonData_.ContainsKey(UserItemType.LobbyIcon))
		{
			return null;
		}
		return (CustomizationLobbyIconData)this.commonData_[UserItemType.LobbyIcon].GetValue(id, null);
	}

	public override CustomizationScrollData GetScrollData(int id)
	{
		// Only -2 survives as a negative id; every other negative becomes 0.
		if (id < 0 && id != -2)
		{
			id = 0;
		}
		return (CustomizationScrollData)this.commonData_[UserItemType.Scroll].GetValue(id, null);
	}

	public override CustomizationTauntData GetTauntData(int id)
	{
		// All negative ids map to 0.
		if (id < 0)
		{
			id = 0;
		}
		return (CustomizationTauntData)this.commonData_[UserItemType.Taunt].GetValue(id, null);
	}

	public override CustomizationTicketData GetTicketData(int id)
	{
		// This clamps to 1 rather than 0, so 0 and -5 both look up ticket 1.
		if (id < 1)
		{
			id = 1;
		}
		return (CustomizationTicketData)this.commonData_[UserItemType.Ticket].GetValue(id, null);
	}

	public override ICustomizationData GetCommonData(UserItemType itemType, int id)
	{
		// Both levels are indexed directly, so an id not in the table throws KeyNotFoundException
		// instead of returning null. No negative id is clamped the way the typed getters do it.
		return this.commonData_[itemType][id];
	}

	public override Dictionary<int, ICustomizationData> GetCommonData(UserItemType itemType)
	{
		// This returns the stored inner dictionary itself, so changes a caller makes to it change
		// what every getter sees. A later Load clears the outer table, but the caller still holds
		// the old inner dictionary.
		return this.commonData_[itemType];
	}
}
