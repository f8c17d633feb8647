/*
 * Shows a death reveal card. Callers fill the how, name, extra text and extra icons, call Show to
 * start the animation, and later call ShowRole to reveal the role picture or an unknown-role
 * image. Reset hides the extra icons and clears the text between uses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using TMPro;
using UnityEngine.Events;

public class WhoDiedAndHowController : MonoBehaviour {

  private Animator animator_;
  public TextMeshProUGUI HowLabel;
  public TextMeshProUGUI NameLabel;
  public TextMeshProUGUI RoleLabel;
  public TextMeshProUGUI AdditionalLabel;
  public Image RoleImage;
  public Role Role;

  public UnityEvent OnAnimationFinished = new UnityEvent();

  public SpriteAtlas RoleAtlas;
  public Sprite UnknownRole;
  public Image[] RoleIcons;

  void Awake() {
    animator_ = GetComponent<Animator>();
  }

  /// <summary>
  /// Hides every extra icon, so after a later fill only the icons set through SetAdditionalIcon are
  /// shown.
  /// </summary>
  public void Reset() {
    foreach(var image in RoleIcons) {
      image.gameObject.SetActive(false);
      AdditionalLabel.SetText("");
      HowLabel.SetText("");
    }
  }

  public void Show() {
    gameObject.SetActive(true);
    
    animator_.SetTrigger("WhoDied_Next");
  }

  public void SetHow(string how) {
    HowLabel.SetText(how);
  }

  public void SetAdditionalText(string additional) {
    AdditionalLabel.SetText(additional);
  }

  /// <summary>
  /// The index must be within RoleIcons; each call shows that slot and sets its sprite.
  /// </summary>
  public void SetAdditionalIcon(int index, Sprite sprite) {
    RoleIcons[index].gameObject.SetActive(true);
    RoleIcons[index].sprite = sprite;
  }

  /// <summary>
  /// Role must be set before this call. If the role is known but has no "main" icon, the image
  /// keeps its previous sprite, and the reveal trigger still fires.
  /// </summary>
  public void ShowRole(bool isRoleKnown) {
    if (isRoleKnown) {
      if (Role.Icons.ContainsKey("main")) {
        RoleImage.sprite = RoleAtlas.GetSprite(Role.Icons["main"]);
      }
    }
    else {
      RoleImage.sprite = UnknownRole;
    }

    animator_.SetTrigger("RoleReveal_Next");
  }

  /// <summary>
  /// Passes the end of the animation on to listeners of OnAnimationFinished.
  /// </summary>
  private void OnAnimationCompleted() {
    OnAnimationFinished.Invoke();
  }
}
