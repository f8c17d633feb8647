/*
 * Each frame, in a windowed non-mobile player, grows the window back to at least 800 by 600
 * pixels, raising only the dimension that is too small.
 */
using UnityEngine;

public class MinimumWindowSizer : MonoBehaviour
{
    int MinWidth = 800;
    int MinHeight = 600;

    void Update()
    {
        // Only resize the window while in windowed PC mode
        if (Application.isMobilePlatform || Screen.fullScreen) { return; }

        // If we are below the minimum dimension then force a resize
        if (Screen.width < MinWidth || Screen.height < MinHeight)
        {
            bool NeedsWidthResize = false;
            bool NeedsHeightResize = false;
            if (Screen.width < MinWidth)
            {
                NeedsWidthResize = true;
            }
            if (Screen.height < MinHeight)
            {
                NeedsHeightResize = true;
            }

            // Keeps whichever dimension is already large enough, e.g. a 1024 by 500 window becomes
            // 1024 by 600, still windowed.
            if (NeedsWidthResize && NeedsHeightResize)
            {
                Screen.SetResolution(MinWidth, MinHeight, false);
                return;
            }
            else if (NeedsWidthResize)
            {
                Screen.SetResolution(MinWidth, Screen.height, false);
                return;
            }
            else if (NeedsHeightResize)
            {
                Screen.SetResolution(Screen.width, MinHeight, false);
                return;
            }
        }
    }
}
