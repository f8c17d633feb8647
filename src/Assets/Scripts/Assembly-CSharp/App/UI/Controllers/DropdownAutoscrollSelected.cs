/*
 * On start, scrolls the dropdown's option list so the selected option is in view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class DropdownAutoscrollSelected : MonoBehaviour
{
    void Start()
    {
        ScrollToSelectedItem();
    }

    void ScrollToSelectedItem()
    {
        ScrollRect sr = GetComponent<ScrollRect>();
        Dropdown dropdown = GetComponentInParent<Dropdown>();

        if (sr != null && dropdown != null)
        {
            int selectedIndex = -1;
            List<Dropdown.OptionData> options = dropdown.options;

            if (options != null && options.Count > 0)
            {
                selectedIndex = dropdown.value;
                if (selectedIndex > -1)
                {
                    // Maps the index onto the vertical range, with the top at 1 and the bottom at
                    // 0: with 5 options, index 0 gives 1, index 2 gives 1 - 2/4 = 0.5 and index 4
                    // gives 0.
                    Vector2 normalizedPosition = new Vector2(0, 1 - (selectedIndex / (float)(options.Count - 1)));
                    sr.normalizedPosition = normalizedPosition;
                }
            }
        }
    }
}
