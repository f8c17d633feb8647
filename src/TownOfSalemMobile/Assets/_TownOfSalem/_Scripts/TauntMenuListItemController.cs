using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// List item representing a single Taunt in the Taunt Menu List
/// </summary>
public class TauntMenuListItemController : ListItem<TauntItem> {
    /// <summary>
    /// Preview of the Taunt message
    /// </summary>
    public ImageLoader TauntPreviewImage;

    /// <summary>
    /// Button representing Taunt that can be clicked
    /// </summary>
    public Button button;

    /// <summary>
    /// Label with Taunt name
    /// </summary>
    public TextMeshProUGUI NameLabel;

    /// <summary>
    /// Label indicating quantity of Taunts
    /// </summary>
    public TextMeshProUGUI QuantityLabel;

    private void Start() {
        // The button is optional; without it the item never raises activation.
        if (button != null) {
            button.onClick.AddListener(() =>
            {
                PlaySound("Sound/Common/ClickSound");
                this.RaiseOnItemActivated();
            });
        }
    }

    protected override void OnDataSet(TauntItem taunt) {
        // The preview sits in the taunt's own folder: a Path of "a/b" loads
        // "a/b/SmallPreview.png".
        TauntPreviewImage.Load(taunt.data.Path + "/SmallPreview.png");
        NameLabel.SetText(taunt.data.Name);
        QuantityLabel.SetText(taunt.quantity.ToString());
    }
}
