/*
 * Shows the local player's character and pet animations when the end-game view switches to game
 * results. It subscribes to the scene controller's view-change event on enable and unsubscribes on
 * disable or destroy. For a dead player it picks death or mourning poses. It hides the pet panel
 * when there is no pet or pets are hidden.
 */
using System.Collections;
using UnityEngine;

public class EndGameSkinsController : UIController
{
    public BaseEndGameSceneController baseEndGameSceneController;
    public GameObject characterPanel;
    public GameObject petPanel;

    public EndGameLwfRendererController lwfCharacterRenderer;
    public EndGameLwfRendererController lwfPetRenderer;
    
    // Use this for initialization
    IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();
    }

    void OnEnable()
    {
        // The handler is added in OnEnable, so this object does not receive view changes raised
        // while it is disabled.
        baseEndGameSceneController.OnEndGameViewChanged += HandleOnEndGameViewChanged;
    }

    void OnDisable()
    {
        RemoveListeners();
    }

    void OnDestroy()
    {
        RemoveListeners();
    }

    private void RemoveListeners()
    {
        baseEndGameSceneController.OnEndGameViewChanged -= HandleOnEndGameViewChanged;
    }

    private void HandleOnEndGameViewChanged(EndGameView view)
    {
        switch (view)
        {
            // Only GameResults loads animations, and other views leave them as they are.
            case EndGameView.GameResults:
                DisplayCharacterAndPet();
                break;
            default:
                break;
        }
    }

    private void DisplayCharacterAndPet()
    { 
        int myCharacterId = GlobalServiceLocator.GameService.ActiveGameState.Me.CharacterId;
        CustomizationCharacterData myCharacterData = GlobalServiceLocator.CustomizationService.GetCharacterData(myCharacterId);
        Debug.LogFormat("End Game Screen loading '{0}'", myCharacterData.PreviewFile);

        bool isAlive = GlobalServiceLocator.GameService.ActiveGameState.Me.IsAlive;
        // The last argument is !isAlive, so a dead player shows DeathPoseFile and a living one
        // shows PreviewFile.
        lwfCharacterRenderer.LoadLwf(myCharacterData.DeathPoseFile, myCharacterData.PreviewFile, !isAlive);

        bool hidePets = GlobalServiceLocator.UserService.Settings.HidePetsEnabled;
        
        int petId = GlobalServiceLocator.GameService.ActiveGameState.Me.PetId;
        // A petId of -1 or lower means no pet, while 0 and above load pet data unless pets are
        // hidden.
        if (petId > -1 && !hidePets)
        {
            CustomizationPetData myPetData = GlobalServiceLocator.CustomizationService.GetPetData(petId);
            Debug.LogFormat("End Game Screen loading '{0}'", myPetData.PreviewFile);
            // Mourning is used only when the player is dead and the pet data sets
            // UseEndGameMourningPose; otherwise the pet shows its preview.
            bool petShouldGoToMourning = (!isAlive && myPetData.UseEndGameMourningPose);
            lwfPetRenderer.LoadLwf(myPetData.MourningPoseFile, myPetData.PreviewFile, petShouldGoToMourning);
        }
        else
        {
            petPanel.SetActive(false);
        }
    }
}
