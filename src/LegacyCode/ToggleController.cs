/*
 * Animates a sliding on/off switch. Switching sets a flag, and Update then calls Toggle each frame
 * with the current state, which lerps colors, icon alphas and handle position from that state
 * toward the opposite one. Every lerp advances a shared static t; once t passes 1, StopSwitching
 * flips isOn, resets t and raises OnToggleValueChanged. Start and Initialize instead set the final
 * look at once without raising the event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ToggleController : UIController
{
    public Action<bool> OnToggleValueChanged = delegate { };
    public bool isOn;
    public Color onColorBg;
    public Color offColorBg;
    public Color onColorHandle;
    public Color offColorHandle;
    public Image toggleBgImage;
    public Image toggleHandleImage;
    public RectTransform toggle;
    public Text toggleOnLabel;
    public Text toggleOffLabel;
    public GameObject handle;
    public RectTransform handleTransform;
    private float handleSize;
    private float onPosX;
    private float offPosX;
    public float handleOffset;
    public GameObject onIcon;
    public GameObject offIcon;
    public float speed;
    /// <summary>
    /// Static, so every ToggleController shares one progress value; each Toggle call adds
    /// speed*deltaTime to it five times.
    /// </summary>
    private static float t;
    private bool switching;

    void Awake()
    {
        handleSize = handleTransform.sizeDelta.x;
        float toggleSize = toggle.sizeDelta.x;
        // Handle centre at the track edge minus the offset: a 100-wide track, a 40-wide handle and
        // offset 5 give onPosX 25 and offPosX -25.
        onPosX = toggleSize / 2f - handleSize / 2f - handleOffset;
        offPosX = onPosX * -1;
    }

    void Start()
    {
        toggleOnLabel.text = l10n("GUI_ON");
        toggleOffLabel.text = l10n("GUI_OFF");
        if (isOn)
        {
            toggleBgImage.color = onColorBg;
            toggleHandleImage.color = onColorHandle;
            handleTransform.localPosition = new Vector3(onPosX, 0f, 0f);
            onIcon.gameObject.SetActive(true);
            offIcon.gameObject.SetActive(false);
        }
        else
        {
            toggleBgImage.color = offColorBg;
            toggleHandleImage.color = offColorHandle;
            handleTransform.localPosition = new Vector3(offPosX, 0f, 0f);
            onIcon.gameObject.SetActive(false);
            offIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Snaps visuals to show without animation and without raising OnToggleValueChanged; does
    /// nothing when the state already matches.
    /// </summary>
    public void Initialize(bool show)
    {
        if (isOn != show)
        {
            isOn = show;
            if (isOn)
            {
                toggleBgImage.color = onColorBg;
                toggleHandleImage.color = onColorHandle;
                handleTransform.localPosition = new Vector3(onPosX, 0f, 0f);
                onIcon.gameObject.SetActive(true);
                offIcon.gameObject.SetActive(false);
            }
            else
            {
                toggleBgImage.color = offColorBg;
                toggleHandleImage.color = offColorHandle;
                handleTransform.localPosition = new Vector3(offPosX, 0f, 0f);
                onIcon.gameObject.SetActive(false);
                offIcon.gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
        if (switching)
        {
            // Passes the current state; Toggle animates away from it, and isOn changes only when
            // the animation ends.
            Toggle(isOn);
        }
    }

    void RaiseOnToggleValueChanged()
    {
        OnToggleValueChanged(isOn);
    }

    public void Switching()
    {
        switching = true;
    }

    public void Toggle(bool toggleStatus)
    {
        // Both icons are activated so they can cross-fade; each needs a CanvasGroup, or
        // Transparency throws.
        if (!onIcon.activeSelf || !onIcon.activeInHierarchy || !offIcon.activeSelf || !offIcon.activeInHierarchy)
        {
            onIcon.SetActive(true);
            offIcon.SetActive(true);
        }

        if (toggleStatus)
        {
            toggleBgImage.color = SmoothColor(onColorBg, offColorBg);
            toggleHandleImage.color = SmoothColor(onColorHandle, offColorHandle);

            Transparency(onIcon, 1f, 0f);
            Transparency(offIcon, 0f, 1f);

            handleTransform.localPosition = SmoothMove(handle, onPosX, offPosX);
        }
        else
        {
            toggleBgImage.color = SmoothColor(offColorBg, onColorBg);
            toggleHandleImage.color = SmoothColor(offColorHandle, onColorHandle);

            Transparency(onIcon, 0f, 1f);
            Transparency(offIcon, 1f, 0f);

            handleTransform.localPosition = SmoothMove(handle, offPosX, onPosX);
        }
    }

    private Vector3 SmoothMove(GameObject toggleHandle, float startPosX, float endPosX)
    {
        // StopSwitching runs here, after the fifth increment of the frame. With speed 3 and
        // deltaTime 0.02, t grows 0.3 per frame: 0.9 after three frames and 1.2 in the fourth,
        // which ends the animation.
        Vector3 position = new Vector3(Mathf.Lerp(startPosX, endPosX, t += speed * Time.deltaTime), 0f, 0f);

        StopSwitching();

        return position;
    }

    private Color SmoothColor(Color startCol, Color endCol)
    {
        return Color.Lerp(startCol, endCol, t += speed * Time.deltaTime);
    }

    private CanvasGroup Transparency(GameObject alphaObj, float startAlpha, float endAlpha)
    {
        CanvasGroup component = alphaObj.gameObject.GetComponent<CanvasGroup>();
        component.alpha = Mathf.Lerp(startAlpha, endAlpha, t += speed * Time.deltaTime);

        return component;
    }

    /// <summary>
    /// Acts only once t exceeds 1: it clears switching, resets t, inverts isOn and raises the event
    /// with the new value.
    /// </summary>
    void StopSwitching()
    {
        bool a = true;

        if (t > 1.0f)
        {
            switching = false;
            t = 0.0f;

            if (isOn)
            {
                if (isOn == a)
                {
                    isOn = false;
                    RaiseOnToggleValueChanged();
                }
            }
            else
            {
                isOn = true;
                RaiseOnToggleValueChanged();
            }
        }
    }
}
