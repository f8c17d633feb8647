/*
 * One row in the hypnotist choice list. It shows the choice's label, swaps its background sprite
 * when selected, and on click plays a sound and raises item activation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class HypnotistChoiceListItem : ListItem<HypnotistChoice>
{
    public Button ActivationButton;
    public Sprite DeselectdImage;
    public Sprite SelectedImage;

    public TextMeshProUGUI ChoiceDescriptionLabel;
          
    void Start()
    {        
        // A row without a button still displays but cannot be activated by click.
        if (ActivationButton != null) {
            ActivationButton.onClick.AddListener(delegate () {
                PlaySound("Sound/Common/ClickSound");
                RaiseOnItemActivated();   
            });
        }
    }

    protected override void OnDataSet(HypnotistChoice choice)
    {   
        ChoiceDescriptionLabel.SetText (choice.Label);
    }

    protected override void OnSelectedStateChanged()
    {
        if (Selected)
        {
            // Needs an Image component on the same object.
            GetComponent<Image>().sprite = SelectedImage;
        }
        else
        {
            GetComponent<Image>().sprite = DeselectdImage;
        }
    }
}
