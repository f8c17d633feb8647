/*
 * Shows one panel at a time from PanelContainer's children, along with the header child at the
 * same index; the arrows step Index and OnEnable redraws.
 */
using TMPro;
using UnityEngine;

public class RoleDetailsPanelController : MonoBehaviour
{
    public RectTransform PanelContainer;
    public RectTransform HeaderContainer;
    public TextMeshProUGUI RoleNameLabel;
    public int Index;
    public bool Circular;

    private void OnEnable()
    {
        UpdatePanel();
    }

    public void PreviousPanel()
    {
        // At the first panel, going back wraps to the last only when Circular is set; otherwise
        // Index stays 0.
        if (Index == 0)
        {
            if (Circular)
            {
                Index = PanelContainer.childCount - 1;
            }
        }
        else
        {
            Index--;
        }

        UpdatePanel();
    }

    public void NextPanel()
    {
        // With four panels and Index 3, next goes to 0 if Circular and stays at 3 otherwise.
        if (Index + 1 > PanelContainer.childCount - 1)
        {
            if (Circular)
            {
                Index = 0;
            }
        }
        else
        {
            Index++;
        }

        UpdatePanel();
    }

    public void UpdatePanel()
    {
        for (var i = 0; i < PanelContainer.childCount; i++)
        {
            PanelContainer.GetChild(i).gameObject.SetActive(i == Index);
            // HeaderContainer needs at least as many children as PanelContainer.
            HeaderContainer.GetChild(i).gameObject.SetActive(i == Index);
        }
    }

    public void SetRole(Role role)
    {
        RoleNameLabel.SetText(role.Name);
        RoleNameLabel.color = role.Color;
    }
}
