using UnityEngine;

public class HomeViewController : UIController
{
    void Start()
    {

    }

    /// <summary>
    /// in order to prevent execution when the object is hidden, sets the GameObject's active state
    /// using SetActive.
    /// </summary>
    /// <param name="show">Whether to show the GameObject or not.</param>
    public virtual void SetActive(bool show)
    {
        // Inactive objects get no Update calls, so hidden views do no per-frame work.
        gameObject.SetActive(show);
    }
}
