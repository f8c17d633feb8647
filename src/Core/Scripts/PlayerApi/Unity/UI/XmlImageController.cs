using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// An image of an XML asset that has several states: it shows its over and down images under the
/// pointer and raises OnActivate with the asset's event when clicked.
public class XmlImageController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public XmlAsset.ImageAsset ImageAsset;
    public Sprite OverImage;
    public Sprite DownImage;
    public Sprite DisabledImage;

    public event Action<XmlAsset.Asset, XmlAsset.Event> OnActivate = delegate { };

    private Image image_;
    private Sprite defaultImage_;
    private bool over_;

    private void Awake()
    {
        image_ = GetComponent<Image>();
        defaultImage_ = image_.sprite;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        over_ = true;
        Show(OverImage);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        over_ = false;
        Show(null);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Show(DownImage);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Show(over_ ? OverImage : null);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnActivate(ImageAsset, ImageAsset.assetEvent);
    }

    private void Show(Sprite sprite)
    {
        image_.sprite = sprite != null ? sprite : defaultImage_;
    }
}
