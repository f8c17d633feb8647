/*
 * Connects the base death-note logic to a text field and its buttons. The property setters keep
 * the controls consistent with each other. In read-only mode, only the plain close button can
 * appear and the field is locked. In editable mode, the save-close and discard buttons appear,
 * along with an unsaved label after edits. When editable on non-mobile platforms, Show focuses the
 * field after a delay. Escape in the field passes isChanged_ to Close, and the discard button
 * passes false.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class DeathNoteController : BaseDeathNoteController {
    public Button CloseWithSaveButton;
    public Button CloseWithoutSaveButton;

    public TMP_InputField DeathNoteInput;
    public GameObject UnsavedLabelGO;

    public override string Text {
        get {
            return DeathNoteInput.text;
        }
        set {
            DeathNoteInput.text = value;
        }
    }

    public override bool IsChanged {
        set {
            isChanged_ = value;

            if (UnsavedLabelGO != null) {
                // Both IsChanged and ReadOnly recompute the label, so it is right whichever of
                // them is set last.
                UnsavedLabelGO.SetActive(readOnly_ == false && isChanged_);
            }
        }
    }

    public override bool CloseEnabled {
        set {
            closeEnabled_ = value;

            if (CloseButton != null) {
                // Exactly one of the two close buttons shows when closing is enabled: CloseButton
                // if read-only, CloseWithSaveButton if editable.
                CloseButton.gameObject.SetActive(closeEnabled_ && readOnly_);
            }

            if (CloseWithSaveButton != null) {
                CloseWithSaveButton.gameObject.SetActive(closeEnabled_ && !readOnly_);
            }
        }
    }

    public override bool ReadOnly {
        set {
            readOnly_ = value;

            DeathNoteInput.readOnly = readOnly_;
            DeathNoteInput.interactable = !readOnly_;
            // The placeholder is hidden in read-only mode, so an empty note shows no prompt.
            DeathNoteInput.placeholder.gameObject.SetActive(!readOnly_);

            if (CloseWithoutSaveButton != null) {
                CloseWithoutSaveButton.gameObject.SetActive(!readOnly_);
            }

            if (UnsavedLabelGO != null) {
                UnsavedLabelGO.SetActive(readOnly_ == false && isChanged_);
            }
        }
    }

    void LateUpdate() {
        if (readOnly_ == false) {
            if (GlobalServiceLocator.ApplicationService.IsMobilePlatform == false) {
                if (Input.GetKeyDown(KeyCode.Escape) &&
                    EventSystem.current.currentSelectedGameObject == DeathNoteInput.gameObject
                   ) {
                    // Escape hands the base Close whether the text was edited.
                    Close(isChanged_);
                }
            }
        }
    }

    public override void Show() {
        base.Show();

        if (readOnly_ == false) {
            if (GlobalServiceLocator.ApplicationService.IsMobilePlatform == false) {
                StartCoroutine(PositionAndFocusInputCursor());
            }
        }
    }

    private IEnumerator PositionAndFocusInputCursor() {
        yield return new WaitForSeconds(0.5f);
        // The field is checked again after the half-second wait before it is focused.
        if (DeathNoteInput != null) {
            EventSystem.current.SetSelectedGameObject(DeathNoteInput.gameObject);
            DeathNoteInput.ActivateInputField();
            DeathNoteInput.Select();
            yield return new WaitForEndOfFrame();
            DeathNoteInput.MoveTextEnd(false);
        }
    }
    
    public void HandleClickCloseWithoutSave() {
        PlaySound("Sound/Common/ClickSound");
        // False is passed even if the text was edited.
        Close(false);
    }
}
