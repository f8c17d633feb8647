/*
 * Shows a character or pet animation on the end-game screen inside a background rectangle. LoadLwf
 * destroys any animation this renderer made before and builds a new canvas LWF object from either
 * the pose file or the preview file. It fits the object to backgroundTransform, stops it from
 * taking pointer input, and activates it only once its loader's promise resolves.
 */
using UnityEngine;

public class EndGameLwfRendererController : UIController
{
    ////////////////////////// PUBLIC ///////////////////////////
    public RectTransform backgroundTransform;

    ////////////////////////// PRIVATE //////////////////////////
    private GameObject lwfObject;

    // Use this for initialization
    void Start()
    {
    }

    ////////////////////////// PUBLIC ///////////////////////////

    public void LoadLwf(string lwfFileName, string lwfPreviewFileName, bool showDeathPose = false)
    {
        if (backgroundTransform == null)
        {
            Debug.LogWarning("backgroundTransform in EndGameLwfRenderer is null. You need to set the backgroundTransform in the Editor.");
        }

        // Don't load new lwf until old one is unloaded
        if (lwfObject != null)
        {
            // Destroying first keeps one animation per renderer, so a second call replaces the
            // first instead of stacking on it.
            Destroy(lwfObject);
        }

        // showDeathPose true picks lwfFileName, and false picks lwfPreviewFileName.
        lwfObject = CreateCanvasSalemLWF((showDeathPose)
                       ? lwfFileName
                       : lwfPreviewFileName,
                       backgroundTransform,
                       false,
                       true);

        SalemLWF lwf = lwfObject.GetComponent<SalemLWF>();

        if (lwf != null)
        {
            lwf.FitToTransform = backgroundTransform;
            lwf.FitToTransformBehavior = SalemLWF.FitBehavior.Fit;

            // The added CanvasGroup turns off raycast blocking and interaction, so clicks pass
            // through the animation to the UI beneath it.
            CanvasGroup interactableCanvasGroup = lwfObject.AddComponent<CanvasGroup>();
            interactableCanvasGroup.blocksRaycasts = false;
            interactableCanvasGroup.interactable = false;

            // Activation happens only in the promise callback, after the loader reports
            // completion.
            lwfObject.GetComponent<LWFLoader>().GetPromise().Then(() =>
            {
                lwfObject.SetActive(true);
            });
        }
    }

    ////////////////////////// CALLBACKS ///////////////////////////

    // Update is called once per frame
    void Update()
    {
    }
}
