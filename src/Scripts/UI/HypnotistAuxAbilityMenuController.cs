/*
 * Lets the player pick one of a configured set of numbered choices for a target and send it to the
 * game service. Start fills the choice list once services are ready. SetTarget must supply the
 * player before HandleOkay, and either HandleOkay or HandleClose ends the menu by hiding it.
 */
using System.Collections;

public class HypnotistAuxAbilityMenuController : AuxAbilityMenuController 
{  
    public int[] Choices;

    public HypnotistChoiceListController ChoiceContainer;
    public HypnotistChoiceListItem ChoicePrefab;

    private Player m_selectedTarget;

    private IEnumerator Start() {
        // Localization is used below, so the services must be initialized first.
        yield return new WaitForServiceInitialization();

        foreach (int choice in Choices) {
            // Each label uses the key GAME_ plus the number, so choice 3 reads key GAME_3.
            ChoiceContainer.AddItem (new HypnotistChoice (choice,
                                                 l10n ("GAME_" + choice.ToString ())));
        }
    }

    public override void Show() {
        base.Show();  
        
        if( !GlobalServiceLocator.ApplicationService.IsMobilePlatform ){
            SizeMenuForBigScreen();
        }

    }        

    public void HandleClose()
    {
        RaiseOnCanceled();
        Hide();
    }

    public void HandleOkay()
    {
        // Only the first selected choice is sent. With nothing selected, the menu just hides
        // without confirming or cancelling.
        if (ChoiceContainer.SelectedIndexes.Count > 0) {
            int id = ChoiceContainer.GetSelectionData()[0].Value;

            UnityEngine.Debug.LogFormat("HypnotistAuxAbilityMenuController:Sending Choice ID: {0} target position: {1}", id, m_selectedTarget.Position); 

            GlobalServiceLocator.GameService.HypnotistSelection(id);
            GlobalServiceLocator.GameService.SetFactionTarget(m_selectedTarget.Position, 1);
            GlobalServiceLocator.GameService.SetNightTarget(m_selectedTarget.Position);
            RaiseOnConfirmed(m_selectedTarget);
        }

        Hide();
    }

    public override void SetTarget(Player player) {
        m_selectedTarget = player;
    }
}
