/*
 * Coordinates a vertical stack of menu buttons so that one of them, the current button, is
 * expanded at a time. Clicking a different button shrinks the current one, expands the new one and
 * starts a size transition. Update runs that transition each frame, doubling the new button's
 * height, shrinking the previous one back and restacking positions. Clicking the expanded current
 * button raises onSelect with its type. OnCustomizationItemSelected applies a selection made in
 * the popup instantly, with no transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TMPro;
using System;

/// <summary>
/// Interactions between the CustomizationMenu's list of buttons and its corresponding selection popup. 
/// </summary>
public class CustomizationMenuListController : UIController
{
  [SerializeField]
  public OnSelectCustomizationListItemEvent onSelect;

  public CustomizationSelectionPopupController selectionPopupInstance;
  public List<CustomizationMenuButtonController> menuButtons;
  public float totalInterpTime = 0.4f;

  private CustomizationMenuButtonController currentButton_;
  private CustomizationMenuButtonController previousButton_;

  private Vector2 defaultSize_;
  private Vector2 bigSize_;

  private bool isDoingTransition_;
  private float currentInterpTime_;

  [Serializable]
  public class OnSelectCustomizationListItemEvent : UnityEvent<Customization.CustomizationType>
  {
  }

  private void Start()
  {
    // Both sizes come from the first button's image, so menuButtons must be non-empty and every
    // button is treated as sharing that size. Example: 100x40 gives a big size of 100x80.
    var firstButton = menuButtons[0].button;
    defaultSize_ = firstButton.image.rectTransform.sizeDelta;
    bigSize_ = new Vector2(defaultSize_.x, defaultSize_.y * 2);
  }

  private void StartTransition()
  {
    isDoingTransition_ = true;
    currentInterpTime_ = 0;
  }

  private void FinishTransition()
  {
    isDoingTransition_ = false;
  }

  private void Update()
  {
    if (isDoingTransition_)
    {
      currentInterpTime_ += Time.deltaTime;
      // Example: with totalInterpTime 0.4 and 0.1 seconds elapsed, t is 0.25 and the growing
      // height is 40 + 0.25 * 40 = 50. Lerp clamps t to 1, so the last frame lands on the exact
      // sizes.
      float t = currentInterpTime_ / totalInterpTime;
      Vector2 nextSize = Vector3.Lerp(defaultSize_, bigSize_, t);
      currentButton_.button.image.rectTransform.sizeDelta = nextSize;

      if (previousButton_)
      {
        nextSize = Vector3.Lerp(bigSize_, defaultSize_, t);
        previousButton_.button.image.rectTransform.sizeDelta = nextSize;
      }

      // The stack is rebuilt every frame because heights change and each button's position depends
      // on the one above it.
      SnapImagesTogether();

      if (currentInterpTime_ >= totalInterpTime)
      {
        FinishTransition();
      }
    }
  }

  public void HandleButtonClick(CustomizationMenuButtonController button)
  {
    // While a transition runs, clicks on other buttons are refused and focus is put back on the
    // current button.
    if (isDoingTransition_ &&
        button != currentButton_)
    {
      EventSystem.current.SetSelectedGameObject(currentButton_.gameObject);
      return;
    }

    PlaySound("Sound/Common/ClickSound");

    if (currentButton_ != null)
    {
      if (button != currentButton_)
      {
        currentButton_.Shrink();
        // The lookup by the outgoing button's type runs before currentButton_ is reassigned.
        previousButton_ = menuButtons.Find(a => a.type == currentButton_.type);
        currentButton_ = button;
        button.Expand();
        StartTransition();
      }
      else
      {
        // Store away which button was pressed so we remember it when the popup closes.
        if (button.IsExpanded && onSelect != null)
        {
          // IsExpanded only turns true when the button's fade ends, so clicks on the current
          // button during its grow do not select.
          Customization.CustomizationType selectedType = button.type;
          PlaySound("Sound/Common/ClickSound");
          onSelect.Invoke(selectedType);
        }
      }
    }
    else
    {
      if (!button.IsExpanded)
      {
        currentButton_ = button;
        button.Expand();
        StartTransition();
      }
    }

    EventSystem.current.SetSelectedGameObject(currentButton_.gameObject);
  }

  protected void SnapImagesTogether()
  {
    Button previousButton = null;
    Vector3 newPosition = new Vector3();
    foreach (var button in menuButtons)
    {
      var tempButton = button.button;
      if (previousButton != null)
      {
        newPosition.x = previousButton.image.rectTransform.localPosition.x;
        // Each button sits directly under the one before it, at the previous y minus that button's
        // scaled height. Example: a previous button at y 0 with height 80 and scale 1 puts the
        // next one at y -80. The first button is never moved.
        newPosition.y = previousButton.image.rectTransform.localPosition.y - previousButton.image.rectTransform.sizeDelta.y * previousButton.image.rectTransform.localScale.y;

        tempButton.image.rectTransform.localPosition = newPosition;
      }

      previousButton = tempButton;
    }
  }

  public void OnCustomizationItemSelected(Customization.CustomizationType type, int value)
  {
    FastSwitchButtons(type, value);
    // Sizes are set directly here, skipping the transition in Update.
    currentButton_.button.image.rectTransform.sizeDelta = bigSize_;
    if (previousButton_ != null && previousButton_.type != currentButton_.type)
    {
      previousButton_.button.image.rectTransform.sizeDelta = defaultSize_;
    }

    if (type == Customization.CustomizationType.Character)
    {
      var deathAnimButton = menuButtons.Find(a => a.type == Customization.CustomizationType.DeathAnimation);
      if (deathAnimButton != null)
      {
        // The death animation preview depends on the selected character, so it is rebuilt in its
        // collapsed, transparent form.
        deathAnimButton.Refresh(false);
      }
    }
  }

  private void FastSwitchButtons(Customization.CustomizationType type, int value)
  {
    var button = menuButtons.Find(a => a.type == type);
    if (button != null)
    {
      if (currentButton_ == null)
      {
        previousButton_ = null;
        currentButton_ = button;
        currentButton_.SetButtonSizeFast(true);
        currentButton_.Refresh(true);
      }
      else if (currentButton_ == button)
      {
        previousButton_ = menuButtons.Find(a => a.type == currentButton_.type);
        currentButton_.SetButtonSizeFast(true);
        currentButton_.Refresh(true);
        // This branch returns before restacking and before reselecting.
        return;
      }
      else
      {
        previousButton_ = menuButtons.Find(a => a.type == currentButton_.type);
        previousButton_.SetButtonSizeFast(false);
        currentButton_ = button;
        currentButton_.SetButtonSizeFast(true);
        currentButton_.Refresh(true);
      }

      SnapImagesTogether();
      EventSystem.current.SetSelectedGameObject(currentButton_.gameObject);
    }
  }
}
