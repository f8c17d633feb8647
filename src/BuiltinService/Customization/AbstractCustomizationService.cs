/*
 * Describes the customization catalogue: a shared base record with the fields every item kind
 * carries, one subclass per kind adding its own preview or file fields, and an abstract service
 * that loads the catalogue from XML and hands out entries. Callers either ask for the typed record
 * of one kind or go through GetCommonData with a UserItemType to get the shared base view.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Holds the fields common to every kind, so code that only needs the name, files or shop category
/// can work with this base type without knowing the kind.
/// </summary>
public abstract class ICustomizationData {
    public PreviewType previewType { get; set; }
    public int id { get; set; }
    public string Name { get; set; }
    public string PreviewFile { get; set; }
    public string TileFile { get; set; }
    public string TileToggleFile { get; set; }
    public UserItemType CustomizationUserItemType { get; set; }
    public Shop.CategoryType ShopCategoryType { get; set; }
}

public class CustomizationHouseData : ICustomizationData {
    public float PreviewOffsetX;
    public float PreviewOffsetY;
    public float ScaleX;
    public float ScaleY;
}

public class CustomizationCharacterData : ICustomizationData {
    public string File;
    public string DeathPoseFile;
    public float PreviewOffsetX;
    public float PreviewOffsetY;
    public float ScaleX;
    public float ScaleY;
}

public class CustomizationBackgroundData : ICustomizationData {
    public string DayFile;
    public string NightFile;
    public bool IsMapPack;
}

public class CustomizationPetData : ICustomizationData {
    public string MourningPoseFile;
    public bool UseEndGameMourningPose;
    public float PreviewOffsetX;
    public float PreviewOffsetY;
    public float ScaleX;
    public float ScaleY;
}

public class CustomizationDeathAnimationData : ICustomizationData {
    public string DeathAnimationName;

    public float PreviewOffsetX;
    public float PreviewOffsetY;
    public float ScaleX;
    public float ScaleY;
}

/// <summary>
/// Adds nothing to the base; the separate type only lets the service return a distinct record per
/// item kind.
/// </summary>
public class CustomizationLobbyIconData : ICustomizationData { }

public class CustomizationScrollData : ICustomizationData {
    public int Role;
    public int Odds;
}

public class CustomizationTauntData : ICustomizationData { }

public class CustomizationTicketData : ICustomizationData { }

public abstract class ICustomizationService : ILoaded<XmlDocument> {
    public abstract void Load(XmlDocument doc);
    public abstract int GetCount(UserItemType type);

    public abstract CustomizationHouseData GetHouseData(int id);
    public abstract CustomizationCharacterData GetCharacterData(int id);
    public abstract CustomizationBackgroundData GetBackgroundData(int id);
    public abstract CustomizationPetData GetPetData(int id);
    /// <summary>
    /// The only lookup that takes a second id, the character's, alongside the item id.
    /// </summary>
    public abstract CustomizationDeathAnimationData GetDeathAnimationData(int animId, int characterId);
    public abstract CustomizationLobbyIconData GetLobbyIconData(int id);
    public abstract CustomizationScrollData GetScrollData(int id);
    public abstract CustomizationTauntData GetTauntData(int id);
    public abstract CustomizationTicketData GetTicketData(int id);

    public abstract ICustomizationData GetCommonData(UserItemType itemType, int id);
    /// <summary>
    /// Returns every entry of one kind at once, keyed by an int, instead of a single record.
    /// </summary>
    public abstract Dictionary<int, ICustomizationData> GetCommonData(UserItemType itemType);
}
