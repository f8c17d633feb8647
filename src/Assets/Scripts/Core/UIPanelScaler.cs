using UnityEngine;

/// Make sure a panel is always inscribed inside a target canvas bounds.
/// Useful for ensuring certain maintainable AR aspect ratios
[ExecuteInEditMode]
public class UIPanelScaler : MonoBehaviour
{
    public enum FitBehavior {
        Fit,
        Fill,
        Stretch
    }

    public FitBehavior fitBehavior = FitBehavior.Fit;
    public RectTransform rect;
    public RectTransform targetRect;

    private Vector2 screenSize;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // screenSize starts at 0x0, so the first Update always scales.
        if (Screen.width != screenSize.x || Screen.height != screenSize.y) {
            screenSize.x = Screen.width;
            screenSize.y = Screen.height;
            this.OnDirty();
        }
    }

    void OnValidate ()
    {
        if (rect != null && targetRect != null) {
            OnDirty();
        }
    }

    void OnDirty()
    {
        // With target 1920x1080 and rect 800x600, the ratios are 2.4 and 1.8. Fit takes 1.8 to
        // stay inside, Fill takes 2.4 to cover, and Stretch keeps both.
        float modX = targetRect.rect.width / rect.rect.width;
        float modY = targetRect.rect.height / rect.rect.height;

        if (fitBehavior == FitBehavior.Fit) {
            modX = modY = Mathf.Min(modX, modY);
        }
        else if (this.fitBehavior == FitBehavior.Fill) {
            modX = modY = Mathf.Max(modX, modY);
        }

        rect.localScale = new Vector3(modX, modY);
    }
}
