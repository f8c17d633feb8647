using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScrollingTextController : UIController
{
    public TextMeshProUGUI scrollingText;
    public RectTransform scrollbar;

    // Start is called before the first frame update
    void Start()
    {
        // Forces the scrollbar width to 20 units, measured against its current anchors.
        scrollbar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 20);
    }
}
