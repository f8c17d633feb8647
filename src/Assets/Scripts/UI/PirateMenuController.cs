/*
 * Lets the player pick one of three choices, then sends the pick to the game service and destroys
 * the menu. It also closes itself on the game service's day event, which Start subscribes to and
 * OnDestroy removes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PirateMenuController : UIController
{
    public GameObject[] Options;
    public GameObject[] SelectedOptions;
    public GameObject[] Results;
    public GameObject[] ActiveResults;

    public Action<int> OnConfirmed = (a) => { };
    /// <summary>
    /// Stays 0 until HandleSelection runs, so confirming first sends 0.
    /// </summary>
    private int selection_;

    private void Start()
    {
        GlobalServiceLocator.GameService.OnDay += Close;
    }

    public void HandleSelection(int selection)
    {
        selection_ = selection;

        PlaySound("Sound/Common/ClickSound2");

        // Choices run from 1 to 3, so each array needs three elements; selection 2 shows element
        // 1's selected objects and the plain objects of elements 0 and 2.
        for (int i = 1; i <= 3; i++)
        {
            Options[i - 1].SetActive(!(i == selection));
            SelectedOptions[i - 1].SetActive(i == selection);
            Results[i - 1].SetActive(!(i == selection));
            ActiveResults[i - 1].SetActive(i == selection);
        }
    }
    public void HandleConfirm()
    {
        PlaySound("Sound/Common/ClickSound");
        GlobalServiceLocator.GameService.PirateSelection(selection_);

        OnConfirmed(selection_);

        Close();
    }

    private void Close(int dayNumber = default)
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        GlobalServiceLocator.GameService.OnDay -= Close;
    }
}
