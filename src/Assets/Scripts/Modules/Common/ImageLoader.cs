using UnityEngine;
using UnityEngine.UI;

/// An image that loads its sprite from a file of the assets.
[RequireComponent(typeof(Image))]
public class ImageLoader : UIController
{
    public void Load(string filename)
    {
        CreateSprite(filename).Then(sprite => { GetComponent<Image>().sprite = sprite; });
    }
}
