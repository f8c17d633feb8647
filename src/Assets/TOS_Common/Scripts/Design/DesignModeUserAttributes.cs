using System.Collections.Generic;
using UnityEngine;

/// The user that design mode plays as: the customizations selected and owned, in place of the server's.
[CreateAssetMenu(fileName = "DesignUserAttributes", menuName = "Design/Design Mode User Attributes")]
public class DesignModeUserAttributes : ScriptableObject
{
    public int selectedCharacter;
    public List<int> charactersOwned = new List<int>();
    public int selectedPet;
    public List<int> petsOwned = new List<int>();
    public int selectedHouse;
    public List<int> housesOwned = new List<int>();
    public int selectedDeathAnimation;
    public List<int> deathAnimationsOwned = new List<int>();
    public int selectedLobbyIcon;
    public List<int> lobbyIconsOwned = new List<int>();
    public int selectedBackground;
    public List<int> backgroundsOwned = new List<int>();
}
