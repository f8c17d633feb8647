using UnityEngine;

/// A background that shows its images one at a time, in a loop.
public class ImageLooper : MonoBehaviour
{
    public GameObject[] Images = new GameObject[0];
    public float SecondsPerImage = 5f;

    private int current_;
    private float shownFor_;

    public void ShowSpecificImage(int index)
    {
        if (Images.Length == 0)
            return;
        // Wraps with modulo: with 3 images, index 3 shows image 0. Also restarts the timer.
        current_ = index % Images.Length;
        shownFor_ = 0f;
        for (int i = 0; i < Images.Length; i++)
            Images[i].SetActive(i == current_);
    }

    void Update()
    {
        shownFor_ += Time.deltaTime;
        if (shownFor_ >= SecondsPerImage)
            ShowSpecificImage(current_ + 1);
    }
}
