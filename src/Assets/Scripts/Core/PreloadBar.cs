/*
 * Drives an Image fill bar, either jumping straight to a value or easing toward it with SmoothStep
 * across frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreloadBar : MonoBehaviour
{
    // lerp speed multiplier
    [Range(0.1f, 10.0f)]
    public float lerpSpeed = 1f;

	[SerializeField]
	[Range(0.0f, 1.0f)]
	private float fillAmount = 0.85f;

	public Image fillImage;

    bool dirty_ = false;
    float startingFillAmount = 0f;
    float targetFillAmount = 0;
    float timeThisStep = 0;

	void Start()
	{
		UpdateFill(fillAmount);
	}

	// Update is called once per frame
	void Update ()
    {
        if (!dirty_) {
            return;
        }

        // Step time reaches 1 after 1/lerpSpeed seconds, when SmoothStep returns the target and
        // the dirty flag clears.
        timeThisStep += Time.deltaTime * lerpSpeed;

		fillAmount = Mathf.SmoothStep(startingFillAmount, targetFillAmount, timeThisStep);

        UpdateFill(fillAmount);

        if (fillAmount >= targetFillAmount) {
            dirty_ = false;
        }
    }

    public void SetProgress(float current, float max, bool shouldInterpolate = false)
    {
        if (shouldInterpolate) {
            if (current < max) {
					// Targets the next step, not the current one: current 2 of max 10 eases toward
					// 0.3. Calls with current at or above max do nothing.
					current++;
					timeThisStep = 0;
					startingFillAmount = fillAmount;
					targetFillAmount = current / max;
					dirty_ = true;
					UpdateFill(startingFillAmount);
            }
        } else {
            dirty_ = false;
            UpdateFill(current / max);
        }
    }

	void UpdateFill(float amt)
	{
		if (fillImage != null)
			fillImage.fillAmount = amt;
	}

	void OnValidate()
	{
		UpdateFill(fillAmount);
	}
}
