/*
 * Replaces the SalemLWF component on this object with a new one, fetches its data asynchronously,
 * and reports through a promise that resolves after LoadLWF runs or rejects if the fetch or the
 * load throws.
 */
using RSG;
using LWF;

using UnityEngine;
using UnityEngine.Networking;

public class LWFLoader : UIController
{
    [HideInInspector]
    public SalemLWF LWF;
    Promise promise_;

    public Promise GetPromise()
    {
        return promise_;
    }

	public void Load(string lwfname, LWFObject.RendererType rendererType=LWFObject.RendererType.UIVertex, bool useStencilShader = false, bool isRaycastTarget=true, bool autoPlay=true)
    {
        StopAllCoroutines();

        // A new promise is made on every call, so GetPromise must be read after Load to get the
        // one for this load.
        promise_ = new Promise();

        if (LWF != null)
        {
            Destroy(LWF);
        }

        LWF = gameObject.AddComponent<SalemLWF>();
        LWF.rendererType = rendererType;

        GetLWFData(lwfname)
            .Then((lwfData) =>
            {
                LWF.LoadLWF(lwfname, lwfData, useStencilShader, isRaycastTarget, autoPlay);
                promise_.Resolve();
            })
            .Catch((ex) =>
            {
                promise_.Reject(ex);
            });
    }
}
