/*
 * Fills a scrolling list with localized text blocks, one item per key in textPartEntryNames in
 * array order. It fills on the first enable with an empty list, then scrolls to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LongTextController : UIController
{
    public LongTextListController longTextListController;
    public Scrollbar scrollbar;

    public string[] textPartEntryNames;


    private void OnEnable()
    {
        if (longTextListController.Count < 1)
        {
            // Fills only when the list is empty, so later enables keep the existing items.
            // RefreshList itself appends without clearing, so calling it twice duplicates every
            // block.
            RefreshList();
        }
    }

    public void RefreshList()
    {
        // Add items to the list.
        Debug.LogFormat("Populating Long Text Controller.");

        List<string> parts = new List<string>();
        foreach (string textEntryName in textPartEntryNames)
        {
            string entry = l10n(textEntryName);
            parts.Add(entry);
        }

        foreach (string part in parts)
        {
            longTextListController.AddItem(part);
        }

        StartCoroutine(ScrollToTop());
    }

    public void Clear()
    {
        longTextListController.Clear();
    }

    IEnumerator ScrollToTop()
    {
        // Waiting for the end of the frame lets the new items lay out before the scrollbar moves.
        // A value of 1 is the top for a bottom-to-top scrollbar.
        yield return new WaitForEndOfFrame();
        scrollbar.value = 1f;
    }
}
