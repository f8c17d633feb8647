/*
 * Single-target ability button with a role icon, an ability name, a badge with the remaining uses
 * and a selection indicator. Enable and Disable switch the button's interactivity and the
 * animator's Enabled flag together, using the components fetched in Awake.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleTargetMenuController : MonoBehaviour
{
    public Image RoleIcon;
    public GameObject AbilityUseBadge;
    public TextMeshProUGUI AbilityUsesRemainingLabel;
    public TextMeshProUGUI AbilityNameLabel;
    public GameObject ActiveIndicator;

    /// <summary>
    /// Zero or less hides the badge, and a positive value shows it with the count. The backing
    /// field starts at -1 until set.
    /// </summary>
    public int AbilityUses
    {
        get { return abilityUses_; }
        set
        {
            abilityUses_ = value;
            if (abilityUses_ > 0)
            {
                AbilityUseBadge.SetActive(true);
                AbilityUsesRemainingLabel.SetText(abilityUses_.ToString());
            }
            else
            {
                AbilityUseBadge.SetActive(false);
            }
        }
    }

    Animator buttonAnimator_;
    Button button_;
    int abilityUses_ = -1;

    private void Awake()
    {
        buttonAnimator_ = GetComponent<Animator>();
        button_ = GetComponent<Button>();
    }

    IEnumerator Start()
    {

        yield return new WaitForServiceInitialization();
    }

    public void SetRoleIcon(Sprite icon)
    {
        RoleIcon.sprite = icon;
    }

    public void SetRoleVerb(string verb)
    {
        AbilityNameLabel.SetText(verb);
    }

    public void SetSelected(bool isSelected)
    {
        ActiveIndicator.SetActive(isSelected);
    }

    public void Enable()
    {
        if (buttonAnimator_ != null)
            buttonAnimator_.SetBool("Enabled", true);
        button_.interactable = true;
    }

    public void Disable()
    {
        // The animator flag is written only while this object itself is active. An inactive object
        // still gets its button disabled and its indicator hidden.
        if (gameObject.activeSelf && buttonAnimator_ != null)
            buttonAnimator_.SetBool("Enabled", false);
        ActiveIndicator.SetActive(false);

        button_.interactable = false;
    }
}
