/*
 * Abstract base for the asset service. Subclasses implement start-up as an enumerator, a reset,
 * and asynchronous loaders that resolve a promise with a texture, bytes, text, audio clip or LWF
 * data for a file name, each given a MonoBehaviour context. Bundle download progress is reported
 * through the events, which start with empty handlers and are fired by subclasses through the
 * protected Raise methods.
 */
using System;
using System.Collections;
using RSG;
using UnityEngine;

public abstract class IAssetService
{
    public event System.Action OnInitialized = () => { };
    public event System.Action<string, float> OnAssetBundleDownloadProgress = (a, b) => { };
    public event System.Action<string> OnAssetBundleDownloadCompleted = (a) => { };
    public event System.Action OnAssetBundleQueueCompleted = () => { };

    /// <summary>
    /// The setter is public, so any caller can change this flag, not only the subclass.
    /// </summary>
    public bool isReady { get; set; }

    public abstract IEnumerator Initialize();
    public abstract void Reset();
    public abstract void UpdateProfileRuntime(SharedInfoProfile profile);

    public abstract Promise<Texture2D> GetTexture2D(string filename, MonoBehaviour context);
    public abstract Promise<Texture2D> GetNativeTexture2D(string filename, MonoBehaviour context);
    public abstract Promise<byte[]> GetBytes(string filename, MonoBehaviour context);
    public abstract Promise<string> GetText(string filename, MonoBehaviour context);
    public abstract Promise<AudioClip> GetAudioClip(string filename, MonoBehaviour context);
    public abstract Promise<LWFData> GetLWFData(string lwfname, MonoBehaviour context);
    public abstract void PurgeTextureCache();

    protected void RaiseOnInitialized()
    {
        OnInitialized();
    }

    protected void RaiseOnAssetBundleDownloadProgress(string bundleName, float progress)
    {
        OnAssetBundleDownloadProgress(bundleName, progress);
    }

    protected void RaiseOnAssetBundleDownloadCompleted(string bundleName)
    {
        OnAssetBundleDownloadCompleted(bundleName);
    }

    protected void RaiseOnAssetBundleQueueCompleted()
    {
        OnAssetBundleQueueCompleted();
    }
}
