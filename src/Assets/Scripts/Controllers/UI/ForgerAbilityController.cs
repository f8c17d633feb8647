/*
 * An animated dialog for editing one shared forged-will text. SetTarget fills the field from
 * ActiveGameState.ForgedWill and keeps the player, and Show plays the animator and then focuses
 * the field on non-mobile platforms. On desktop, Escape inside the field either takes focus back
 * after an edit or closes the dialog. Closing by button or Escape sends the field text to
 * GameService.SetForgedWill, raises the confirmed event with the kept player, posts a localized
 * chat notice and hides the dialog.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ForgerAbilityController : AuxAbilityMenuController {

    [Header("Dialog Controls")]
    public Button CloseButton;

    public TMP_InputField ForgedWillInput;

    public TextMeshProUGUI PlayerNameLabel;

    protected Animator animator_;

    private Player selectedPlayer_;
    private bool isChanged_;

    public bool IsChanged {
        get { return isChanged_; }
        set {
            isChanged_ = value;
        }
    }

    public bool IsShown {
        get { return isShown; }
    }

    void Awake() {
        animator_ = gameObject.GetComponent<Animator>();
    }

    public override void Show() {
        if (isShown == false) {
            isShown = true;
            IsChanged = false;

            // Show and Hide fire the same "Next" trigger, so the isShown checks make it fire only
            // once for each change of state.
            animator_.SetTrigger("Next");

            if (GlobalServiceLocator.ApplicationService.IsMobilePlatform == false) {
                StartCoroutine(PositionAndFocusInputCursor());
            }
        }
    }

    public void OnValueChanged(string value) {
        IsChanged = true;
    }

    void LateUpdate() {
        if (GlobalServiceLocator.ApplicationService.IsMobilePlatform == false) {
            if (Input.GetKeyDown(KeyCode.Escape) &&
                EventSystem.current.currentSelectedGameObject == ForgedWillInput.gameObject
               ) {
                // The first Escape after typing only clears the flag and puts focus back in the
                // field. A second Escape with no typing in between closes the dialog.
                if (isChanged_) {
                    IsChanged = false;
                    EventSystem.current.SetSelectedGameObject(ForgedWillInput.gameObject);
                    ForgedWillInput.ActivateInputField();
                } else {
                    Close();
                }
            }
        }
    }

    private IEnumerator PositionAndFocusInputCursor() {
        // Focus is taken half a second after the dialog opens.
        yield return new WaitForSeconds(0.5f);
        EventSystem.current.SetSelectedGameObject(ForgedWillInput.gameObject);
        ForgedWillInput.ActivateInputField();
        ForgedWillInput.Select();
        // The caret is moved to the end only after the frame in which the field was activated has
        // finished.
        yield return new WaitForEndOfFrame();
        ForgedWillInput.MoveTextEnd(false);
    }

    public override void Hide() {
        if (isShown) {
            animator_.SetTrigger("Next");
            isShown = false;
        }
    }

    public override void SetTarget(Player player) {
        PlayerNameLabel.SetText(player.Name);
        // The text comes from the game state, not from the player. The player is only kept so
        // Close can pass it to RaiseOnConfirmed.
        ForgedWillInput.text = ActiveGameState.ForgedWill;
        selectedPlayer_ = player;
    }

    public void HandleCloseClick() {
        PlaySound("Sound/Common/ClickSound");
        Close();
    }

    void Close() {
        // The text is saved on every close, whether or not IsChanged is set.
        GlobalServiceLocator.GameService.SetForgedWill(ForgedWillInput.text);
        RaiseOnConfirmed(selectedPlayer_);
        RaiseChatFeedback(l10n("GUI_FORGED_WILL_SAVED"), false);
        Hide();
    }
}
