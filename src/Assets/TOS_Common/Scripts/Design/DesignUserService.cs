/*
 * Seeds the user service from a design-mode attributes asset rather than from server data. The
 * constructor loads the asset, copies each selected item into both Selections and RemoteSelections
 * so the local and remote views start equal, and marks each listed owned item in the matching
 * Inventory table through CopyOwnedAttributes.
 */
using System.Collections.Generic;

public class DesignUserService : UserService
{
    public DesignUserService(INetworkService networkService,
        SharedInfoProfile profile, BMG.IServiceLogger logger, PlatformConfig platformConfig) : base(networkService, profile, logger, platformConfig)
    {
        // Resources.Load returns null when no asset of this type exists at this path, and the
        // first attribute read below would then throw.
        DesignModeUserAttributes attributes = UnityEngine.Resources.Load<DesignModeUserAttributes>("Design/DesignUserAttributes");

        // Copy selections to User Service
        Selections.character = attributes.selectedCharacter;
        RemoteSelections.character = attributes.selectedCharacter;
        CopyOwnedAttributes(UserItemType.Character, attributes.charactersOwned);

        Selections.pet = attributes.selectedPet;
        RemoteSelections.pet = attributes.selectedPet;
        CopyOwnedAttributes(UserItemType.Pet, attributes.petsOwned);

        Selections.house = attributes.selectedHouse;
        RemoteSelections.house = attributes.selectedHouse;
        CopyOwnedAttributes(UserItemType.House, attributes.housesOwned);

        Selections.deathAnimation = attributes.selectedDeathAnimation;
        RemoteSelections.deathAnimation = attributes.selectedDeathAnimation;
        CopyOwnedAttributes(UserItemType.DeathAnimation, attributes.deathAnimationsOwned);

        Selections.lobbyIcon = attributes.selectedLobbyIcon;
        RemoteSelections.lobbyIcon = attributes.selectedLobbyIcon;
        CopyOwnedAttributes(UserItemType.LobbyIcon, attributes.lobbyIconsOwned);

        Selections.background = attributes.selectedBackground;
        RemoteSelections.background = attributes.selectedBackground;
        CopyOwnedAttributes(UserItemType.Background, attributes.backgroundsOwned);
    }

    /// <summary>
    /// Sets the count of each listed id to 1, overwriting any earlier count; a repeated id, as in
    /// {4, 7, 4}, still leaves 4 at 1, and an empty list changes nothing.
    /// </summary>
    protected void CopyOwnedAttributes(UserItemType type, List<int> list)
    {
        Dictionary<int, int> inventory = Inventory[type];

        for (int i = 0; i < list.Count; i++)
        {
            inventory[list[i]] = 1;
        }
    }

}
