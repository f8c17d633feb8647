/*
 * Fetches game assets (textures, raw bytes, text, audio clips and LWF texture/data pairs) from a
 * bundled local folder, an on-disk cache or the web under the profile's asset URL, and returns
 * each one as an RSG promise. Initialize must run first as a coroutine. It compares the local and
 * remote manifest info hashes, refreshes the local manifest when they differ, and loads both the
 * manifest and the record of cached file hashes. GetFile reads a file from disk when its cached
 * hash matches the manifest and otherwise downloads it and writes it to the cache. Textures and
 * bytes also share in-memory weak caches and per-file queues, so concurrent requests for one file
 * start a single download.
 */
using UnityEngine;
using UnityEngine.Networking;
using RSG;
using System;
using System.IO;
using System.Collections;
using BMG;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;

public class AssetService : IAssetService
{
    /* Logger */
    private IServiceLogger Logger;

    /* Asset Data */
    [System.Serializable]
    public class ManifestInfo
    {
        /// <summary>
        /// Parsed from the info file with JsonUtility; Initialize compares this value between the
        /// local and remote copies to decide whether the full manifest must be downloaded again.
        /// </summary>
        public string hash;
    }

    /// <summary>
    /// Used with JsonUtility for both the asset manifest and the cache record file; JsonUtility
    /// needs the Serializable attribute and a public list field to read and write the entries.
    /// </summary>
    [System.Serializable]
    public class Manifest
    {
        public List<ManifestEntry> files = new List<ManifestEntry>();
    }

    [System.Serializable]
    public class ManifestEntry
    {
        public string filename;
        public string hash;

        public ManifestEntry(string filename, string hash)
        {
            this.filename = filename;
            this.hash = hash;
        }
    }

    /// <summary>
    /// Filename-to-entry map loaded from the locally stored copy of the server manifest. Its hash
    /// for a file is what the cache must match, and GetFile never writes a file to the cache when
    /// that file is absent from this map.
    /// </summary>
    private Dictionary<string, ManifestEntry> remoteManifestData_ = new Dictionary<string, ManifestEntry>();
    /// <summary>
    /// Filename-to-hash record of files already written to the cache directory, persisted to
    /// AssetCache.dat by SetCacheData.
    /// </summary>
    private Dictionary<string, ManifestEntry> localCacheData_ = new Dictionary<string, ManifestEntry>();

    /// <summary>
    /// Processors turn a finished DownloadHandler into the requested type; the texture and audio
    /// processors cast, so each must be paired with a handler of that class, as the Get methods do.
    /// </summary>
    private Func<DownloadHandler, Texture2D> Texture2DProcessor = (handler) => { return ((DownloadHandlerTexture)handler).texture; };
    private Func<DownloadHandler, byte[]> BytesProcessor = (handler) => { return handler.data; };
    private Func<DownloadHandler, string> TextProcessor = (handler) => { return handler.text; };
    private Func<DownloadHandler, AudioClip> AudioClipProcessor = (handler) => { return ((DownloadHandlerAudioClip)handler).audioClip; };

    /// <summary>
    /// Weak references keep a texture cached only while something else holds it; once it is
    /// collected the entry counts as a miss and the next download refills it.
    /// </summary>
    private Dictionary<string, WeakReference> textureCache_ = new Dictionary<string, WeakReference>();
    /// <summary>
    /// Promises waiting on an in-flight texture download, keyed by filename; the presence of a key
    /// marks a download as running.
    /// </summary>
    private Dictionary<string, List<Promise<Texture2D>>> textureQueue_ = new Dictionary<string, List<Promise<Texture2D>>>();

    private Dictionary<string, WeakReference> dataCache_ = new Dictionary<string, WeakReference>();
    private Dictionary<string, List<Promise<byte[]>>> dataQueue_ = new Dictionary<string, List<Promise<byte[]>>>();

    /// <summary>
    /// MonoBehaviour that started each in-flight download, held weakly so the service does not keep
    /// it alive; texture and byte requests share this map, keyed by filename.
    /// </summary>
    private Dictionary<string, WeakReference> contextReference_ = new Dictionary<string, WeakReference>();

    private SharedInfoProfile profile_;
    private PlatformConfig platformConfig_;
    /// <summary>
    /// Both the constructor and UpdateProfileRuntime end this with exactly one slash, so filenames
    /// are appended directly.
    /// </summary>
    private string assetRoot_;

    private const string MANIFEST_DATA_FILE = "AssetManifest.dat";
    private const string MANIFEST_INFO_FILE = "AssetManifest.info";
    private const string CACHE_DATA_FILE = "AssetCache.dat";

    public AssetService(SharedInfoProfile profile, PlatformConfig platformConfig, IServiceLogger logger)
    {
        Debug.Log("Constructing AssetService...");
        Logger = logger;
        profile_ = profile;
        platformConfig_ = platformConfig;
        // TrimEnd removes every trailing slash before one is added, so 'cdn/assets', 'cdn/assets/'
        // and 'cdn/assets//' all become 'cdn/assets/'.
        assetRoot_ = profile.AssetURL.TrimEnd('/') + "/";
        logger.IsEnabled = profile.AssetDebugEnabled;
    }

    public override IEnumerator Initialize()
    {
        // On Steam no manifest or cache record is loaded. With an empty manifest IsFreshlyCached
        // is false and GetFile never writes to the cache, so unless LocalAssetsOnly is set every
        // asset comes from the web.
        if (platformConfig_.Platform == Client.Platform.STEAM)
        {
            yield break;
        }

        string remoteInfoHash = null;
        string remoteInfoText = null;
        string localInfoHash = null;
        string localManifestInfoFile = Path.Combine(platformConfig_.AssetCacheDirectory, MANIFEST_INFO_FILE);
        string localManifestInfoURL = "file://" + platformConfig_.AssetCacheDirectory.TrimEnd(Path.PathSeparator) + "/" + MANIFEST_INFO_FILE;
        string remoteManifestInfoURL = assetRoot_.TrimEnd('/') + "/" + MANIFEST_INFO_FILE;
        string localManifestFile = Path.Combine(platformConfig_.AssetCacheDirectory, MANIFEST_DATA_FILE);
        string localManifestURL = "file://" + platformConfig_.AssetCacheDirectory.TrimEnd(Path.PathSeparator) + "/" + MANIFEST_DATA_FILE;
        string remoteManifestURL = (assetRoot_.TrimEnd('/') + "/" + MANIFEST_DATA_FILE);
        string localCacheFile = Path.Combine(platformConfig_.AssetCacheDirectory, CACHE_DATA_FILE);
        string localCacheURL = "file://" + localCacheFile;

        // A missing local info file leaves localInfoHash null, which forces the manifest download
        // below.
        if (File.Exists(localManifestInfoFile))
        {
            yield return LoadTextFile(localManifestInfoURL, (text) => 
            {
                if (!string.IsNullOrEmpty(text))
                {
                    ManifestInfo info = JsonUtility.FromJson<ManifestInfo>(text);
                    localInfoHash = info.hash;
                    Logger.LogFormat("Local {0} Loaded from {1}. Hash = {2} .", MANIFEST_INFO_FILE, localManifestInfoURL, localInfoHash);
                }
            });
        }
        else
        {
            Logger.LogFormat("Local {0} does not exist.", MANIFEST_INFO_FILE);
        }

        // If the remote info cannot be read, remoteInfoHash stays null and the manifest download
        // is still attempted.
        yield return LoadTextFile(remoteManifestInfoURL, (text) => 
        {
            if (!string.IsNullOrEmpty(text))
            {
                remoteInfoText = text;
                ManifestInfo info = JsonUtility.FromJson<ManifestInfo>(text);
                remoteInfoHash = info.hash;
                Logger.LogFormat("Remote {0} Loaded from <b>{1}</b>. Hash = <b>{2}</b>.", MANIFEST_INFO_FILE, remoteManifestInfoURL, remoteInfoHash);
            }
            else
            {
                Logger.LogFormat("<color=red>Failed</color> to load {0} from <b>{1}</b>.", MANIFEST_INFO_FILE, remoteManifestInfoURL);
            }
        });

        // Download when either hash is unknown or the two differ; equal hashes mean the local
        // manifest already matches the server.
        if (string.IsNullOrEmpty(remoteInfoHash) || string.IsNullOrEmpty(localInfoHash) || localInfoHash != remoteInfoHash)
        {
            // The new info text is saved only after the manifest itself was saved, so a failed
            // manifest download keeps the old info hash and the next Initialize tries again.
            yield return DownloadFile(remoteManifestURL, localManifestFile, () =>
            {
                if (!string.IsNullOrEmpty(remoteInfoText))
                {
                    SaveFile(localManifestInfoFile, Encoding.UTF8.GetBytes(remoteInfoText));
                }
            });
            Logger.LogFormat("Manifest download required. Downloaded <b>{0}</b>", remoteManifestURL);
        }

        // The manifest is always read from the local copy, so a previously saved manifest is still
        // used when the download above failed.
        yield return LoadTextFile(localManifestURL, (text) => 
        {
            if (!string.IsNullOrEmpty(text))
            {
                Logger.LogFormat("Loaded AssetManifest from <b>{0}</b>", localManifestURL);
                Manifest manifest = JsonUtility.FromJson<Manifest>(text);
                foreach (ManifestEntry entry in manifest.files)
                {
                    // Dictionary.Add throws if the manifest lists a filename twice.
                    remoteManifestData_.Add(entry.filename, entry);
                }
            }
            else
            {
                Logger.LogFormat("<color=red>Failed</color> to load AssetManifest from <b>{0}</b>", localManifestURL);
            }
        });

        // Without AssetCache.dat the cache record stays empty, so every file counts as stale and
        // is downloaded again.
        if (File.Exists(localCacheFile))
        {
            yield return LoadTextFile(localCacheURL, (text) => 
            {
                Logger.LogFormat("Loaded AssetCache data from <b>{0}</b>", localCacheURL);
                Manifest manifest = JsonUtility.FromJson<Manifest>(text);
                foreach (ManifestEntry entry in manifest.files)
                {
                    localCacheData_.Add(entry.filename, entry);
                }
            });
        }
        else
        {
            Logger.LogFormat("No local {0} file found in {1}. Starting fresh", CACHE_DATA_FILE, localCacheFile);
        }
    }

    /// <summary>
    /// Drops manifests, cached references, queues and context references; after this nothing is
    /// read from or written to the disk cache until Initialize runs again.
    /// </summary>
    public override void Reset()
    {
        remoteManifestData_.Clear();
        localCacheData_.Clear();
        textureCache_ = new Dictionary<string, WeakReference>();
        textureQueue_ = new Dictionary<string, List<Promise<Texture2D>>>();
        dataCache_.Clear();
        dataQueue_.Clear();
        contextReference_.Clear();
    }

    /// <summary>
    /// Swaps the profile at runtime and normalises the asset root as the constructor does;
    /// manifests and cache records already loaded are kept.
    /// </summary>
    public override void UpdateProfileRuntime(SharedInfoProfile profile)
    {
        Debug.Log("Updating AssetService profile...");
        profile_ = profile;
        assetRoot_ = profile.AssetURL.TrimEnd('/') + "/";
        Logger.IsEnabled = profile.AssetDebugEnabled;
    }

    /// <summary>
    /// There are three outcomes. The weak cache answers when the texture is still alive. The caller
    /// joins an existing download when the MonoBehaviour that started it still exists. Otherwise a
    /// new download coroutine starts on context. The private download promise resolves once and
    /// passes the texture to every queued caller promise.
    /// </summary>
    public override Promise<Texture2D> GetTexture2D(string filename, MonoBehaviour context)
    {
        Promise<Texture2D> result = new Promise<Texture2D>();
        Promise<Texture2D> download = new Promise<Texture2D>();

        // A live cached texture is kept; only a missing or collected entry is written.
        download.Then(tex => {
                if (!textureCache_.ContainsKey(filename))
                {
                    textureCache_.Add(filename, new WeakReference(tex));
                }
                else if (!textureCache_[filename].IsAlive)
                {
                    textureCache_[filename] = new WeakReference(tex);
                }
                if (textureQueue_.ContainsKey(filename))
                {
                    foreach (Promise<Texture2D> p in textureQueue_[filename])
                    {
                        p.Resolve(tex);
                    }
                    textureQueue_.Remove(filename);
                    contextReference_.Remove(filename);
                }
            })
            .Catch(e => {
                // Each waiter gets its own exception wrapping the download error, and the queue
                // and context entry are cleared so the next request starts over.
                if (textureQueue_.ContainsKey(filename))
                {
                    foreach (Promise<Texture2D> p in textureQueue_[filename])
                    {
                        p.Reject(new Exception(string.Format("Failed to load texture {0} ({1})", filename, e.Message)));
                    }
                    textureQueue_.Remove(filename);
                    contextReference_.Remove(filename);
                }
            });

        if (!string.IsNullOrEmpty(filename))
        {
            if (IsTextureCached(filename))
            {
                Logger.LogFormat("Cache hit! {0}", filename);
                result.Resolve((Texture2D)textureCache_[filename].Target);
            }
            else if (textureQueue_.ContainsKey(filename) &&
                contextReference_.ContainsKey(filename) &&
                contextReference_[filename].IsAlive &&
                contextReference_[filename].Target != null &&
                !contextReference_[filename].Target.Equals(null))
            {
                // Reached when a download for this file is running and its context still exists;
                // Unity's Equals(null) is true for a destroyed MonoBehaviour, so a destroyed
                // context fails this check.
                textureQueue_[filename].Add(result);
            }
            else
            {
                // A coroutine stops when its MonoBehaviour is destroyed, so a download started
                // from a dead context would never finish; a fresh queue and download are started
                // on the caller's context instead.
                textureQueue_[filename] = new List<Promise<Texture2D>>();
                textureQueue_[filename].Add(result);
                contextReference_[filename] = new WeakReference(context);
                context.StartCoroutine(GetFile<Texture2D>(filename, download, new DownloadHandlerTexture(), Texture2DProcessor));
            }
        }
        else
        {
            // An empty or null filename rejects at once without touching any queue.
            result.Reject(new ArgumentNullException("filename", "Filename cannot be empty"));
        }

        return result;
    }

    
    /// <summary>
    /// Loads a platform-specific compressed texture as raw bytes and builds the Texture2D with
    /// CompressedTextureBuilder. It shares the texture cache and queues with GetTexture2D, keyed by
    /// the rewritten filename.
    /// </summary>
    public override Promise<Texture2D> GetNativeTexture2D(string filename, MonoBehaviour context)
    {
        // Return a normal texture if the platform does not have a native texture extension
        if (string.IsNullOrEmpty(platformConfig_.NativeTextureExtension))
        {
            return GetTexture2D(filename, context);
        }

        // Replace the existing file extension with the given one.
        int dotIndex = filename.LastIndexOf('.');
        // The extension must carry its own leading dot: with an extension E, 'ui/icon.png' becomes
        // 'ui/icon' + E; a name with no dot is kept unchanged.
        if (dotIndex >= 0)
        {
            filename = filename.Substring(0, dotIndex) + platformConfig_.NativeTextureExtension;
        }
        
        Promise<Texture2D> result = new Promise<Texture2D>();
        Promise<byte[]> download = new Promise<byte[]>();

        download.Then(bytes => {
                // The bytes are built into a texture before caching, so the cache holds the
                // texture rather than the raw download.
                var tex = CompressedTextureBuilder.GetTexture2D(bytes, platformConfig_.NativeTextureExtension);
                if (!textureCache_.ContainsKey(filename))
                {
                    textureCache_.Add(filename, new WeakReference(tex));
                }
                else if (!textureCache_[filename].IsAlive)
                {
                    textureCache_[filename] = new WeakReference(tex);
                }
                if (textureQueue_.ContainsKey(filename))
                {
                    foreach (Promise<Texture2D> p in textureQueue_[filename])
                    {
                        p.Resolve(tex);
                    }
                    textureQueue_.Remove(filename);
                    contextReference_.Remove(filename);
                }
            })
            .Catch(e => {
                if (textureQueue_.ContainsKey(filename))
                {
                    foreach (Promise<Texture2D> p in textureQueue_[filename])
                    {
                        p.Reject(new Exception(string.Format("Failed to load native texture {0} ({1})", filename, e.Message)));
                    }
                    textureQueue_.Remove(filename);
                    contextReference_.Remove(filename);
                }
            });

        if (!string.IsNullOrEmpty(filename))
        {
            if (IsTextureCached(filename))
            {
                Logger.LogFormat("Cache hit! {0}", filename);
                result.Resolve((Texture2D)textureCache_[filename].Target);
            }
            else if (textureQueue_.ContainsKey(filename) &&
                contextReference_.ContainsKey(filename) &&
                contextReference_[filename].IsAlive &&
                contextReference_[filename].Target != null &&
                !contextReference_[filename].Target.Equals(null))
            {
                textureQueue_[filename].Add(result);
            }
            else
            {
                textureQueue_[filename] = new List<Promise<Texture2D>>();
                textureQueue_[filename].Add(result);
                contextReference_[filename] = new WeakReference(context);
                // A plain byte buffer handler is used because CompressedTextureBuilder, not
                // DownloadHandlerTexture, decodes the native format.
                context.StartCoroutine(GetFile<byte[]>(filename, download, new DownloadHandlerBuffer(), BytesProcessor));
            }
        }
        else
        {
            result.Reject(new ArgumentNullException("filename", "Filename cannot be empty"));
        }

        return result;
    }

    /// <summary>
    /// Follows the same cache, queue and context steps as GetTexture2D, but over byte arrays in
    /// dataCache_ and dataQueue_.
    /// </summary>
    public override Promise<byte[]> GetBytes(string filename, MonoBehaviour context)
    {
        Promise<byte[]> result = new Promise<byte[]>();
        Promise<byte[]> download = new Promise<byte[]>();

        download.Then(data => {
                if (!dataCache_.ContainsKey(filename))
                {
                    dataCache_.Add(filename, new WeakReference(data));
                }
                else if (!dataCache_[filename].IsAlive)
                {
                    dataCache_[filename] = new WeakReference(data);
                }
                if (dataQueue_.ContainsKey(filename))
                {
                    foreach (Promise<byte[]> p in dataQueue_[filename])
                    {
                        p.Resolve(data);
                    }
                    dataQueue_.Remove(filename);
                }
                contextReference_.Remove(filename);
            })
            .Catch(e => {
                if (dataQueue_.ContainsKey(filename))
                {
                    foreach (Promise<byte[]> p in dataQueue_[filename])
                    {
                        p.Reject(new Exception(string.Format("Failed to load bytes {0} ({1})", filename, e.Message)));
                    }
                    dataQueue_.Remove(filename);
                    contextReference_.Remove(filename);
                }
            });

        if (!string.IsNullOrEmpty(filename))
        {
            if (IsDataCached(filename))
            {
                Logger.LogFormat("Cache hit! {0}", filename);
                result.Resolve((byte[])dataCache_[filename].Target);
            }
            else if (dataQueue_.ContainsKey(filename) &&
                contextReference_.ContainsKey(filename) &&
                contextReference_[filename].IsAlive &&
                contextReference_[filename].Target != null &&
                !contextReference_[filename].Target.Equals(null))
            {
                dataQueue_[filename].Add(result);
            }
            else
            {
                dataQueue_[filename] = new List<Promise<byte[]>>();
                dataQueue_[filename].Add(result);
                contextReference_[filename] = new WeakReference(context);
                context.StartCoroutine(GetFile<byte[]>(filename, download, new DownloadHandlerBuffer(), BytesProcessor));
            }
        }
        else
        {
            result.Reject(new ArgumentNullException("filename", "Filename cannot be empty"));
        }

        return result;
    }

    /// <summary>
    /// There is no in-memory cache or queue here: each call starts its own GetFile coroutine on
    /// context.
    /// </summary>
    public override Promise<string> GetText(string filename, MonoBehaviour context)
    {        
        Promise<string> result = new Promise<string>();

        context.StartCoroutine(GetFile<string>(filename, result, new DownloadHandlerBuffer(), TextProcessor));

        return result;
    }

    /// <summary>
    /// Appends the extension for the platform's audio type before fetching, so 'bgm/title' with
    /// MPEG becomes 'bgm/title.mp3'; an unsupported type is logged and the name is fetched with no
    /// extension.
    /// </summary>
    public override Promise<AudioClip> GetAudioClip(string filename, MonoBehaviour context)
    {
        Promise<AudioClip> result = new Promise<AudioClip>();

        string webUrl = assetRoot_ + filename;
        string ext = "";
        switch (platformConfig_.AudioType)
        {
            case AudioType.MPEG:
                ext += ".mp3";
                break;
            case AudioType.WAV:
                ext += ".wav";
                break;
            default:
                Logger.LogFormat("Unsupported AudioType : {0}", platformConfig_.AudioType);
                break;
        }

        // DownloadHandlerAudioClip needs a URL and an audio type to decode, so it is built from
        // the web URL plus the same extension.
        context.StartCoroutine(GetFile(filename + ext, result, new DownloadHandlerAudioClip(webUrl + ext, platformConfig_.AudioType), AudioClipProcessor));

        return result;
    }

    /// <summary>
    /// 'stage/boss' loads 'stage/boss.png' as the texture and 'stage/boss.bytes' as the data, and
    /// the promise resolves only once both have arrived.
    /// </summary>
    public override Promise<LWFData> GetLWFData(string lwfname, MonoBehaviour context)
    {
        Promise<LWFData> result = new Promise<LWFData>();
        DownloadLWFData(lwfname + ".png", lwfname + ".bytes", result, context);
        return result;
    }

    public bool IsTextureCached(string filename)
    {
        // After the cast, != null uses Unity's Object comparison, so a destroyed texture counts as
        // not cached, the same as a collected one.
        return textureCache_.ContainsKey(filename) && textureCache_[filename].IsAlive && (Texture2D)textureCache_[filename].Target != null;
    }

    public bool IsDataCached(string filename)
    {
        // A byte array has no destroyed state, so this is false only when the entry is missing or
        // collected.
        return dataCache_.ContainsKey(filename) && dataCache_[filename].IsAlive && (byte[])dataCache_[filename].Target != null;
    }

    /// <summary>
    /// Forgets the cached reference only; the texture itself and any running download are
    /// untouched.
    /// </summary>
    public void RemoveFromTextureCache(string filename)
    {
        if (textureCache_.ContainsKey(filename))
        {
            textureCache_.Remove(filename);
        }
    }
    
    /// <summary>
    /// Every waiting caller is rejected, but download coroutines already started are not stopped,
    /// and when one finishes it still caches its texture.
    /// </summary>
    public override void PurgeTextureCache()
    {
        textureCache_.Clear();
        foreach (var pending in textureQueue_)
        {
            foreach (Promise<Texture2D> p in pending.Value)
            {
                p.Reject(new Exception(string.Format("Texture cache purged while loading {0}", pending.Key)));
            }
        }
        textureQueue_.Clear();
    }

    /// <summary>
    /// Chains the two requests, texture first and then bytes, into one LWFData. A failure in either
    /// rejects the promise with a message naming the texture URL.
    /// </summary>
    protected void DownloadLWFData(string textureUrl, string dataUrl, Promise<LWFData> promise, MonoBehaviour context)
    {
        LWFData lwfData = new LWFData();

        GetTexture2D(textureUrl, context)
            .Then(texture => {
                lwfData.Texture = texture;
                return GetBytes(dataUrl, context);
            })
            .Then(data => {
                lwfData.Data = data;
                promise.Resolve(lwfData);
            })
            .Catch(e => {
                promise.Reject(new Exception(string.Format("File not found: {0}", textureUrl)));
            });
    }

    /// <summary>
    /// Caching must be enabled, both maps must list the file with the same hash, and the file must
    /// exist on disk. For example, a cached hash equal to the manifest hash reads the disk copy,
    /// while a manifest update to a new hash makes GetFile download the file again.
    /// </summary>
    protected bool IsFreshlyCached(string filename)
    {
        string absolutePath = Path.Combine(platformConfig_.AssetCacheDirectory, filename);
        return (
            profile_.AssetCacheEnabled && 
            localCacheData_.ContainsKey(filename) && 
            remoteManifestData_.ContainsKey(filename) && 
            localCacheData_[filename].hash == remoteManifestData_[filename].hash && 
            File.Exists(absolutePath)
        );
    }

    /// <summary>
    /// Picks one of three sources in order. When LocalAssetsOnly is set it uses the bundled
    /// WebAssets folder. When IsFreshlyCached holds it uses the disk cache. Otherwise it downloads
    /// from the web. Each branch resolves the promise with the processed result or rejects it.
    /// </summary>
    protected IEnumerator GetFile<TType>(string filename, Promise<TType> promise, DownloadHandler handler, Func<DownloadHandler, TType> processor)
    {
        string webUrl = assetRoot_ + filename;
        string absolutePath = Path.Combine(platformConfig_.AssetCacheDirectory, filename);
        string localUrl = "file://" + platformConfig_.AssetCacheDirectory.TrimEnd(new char[] { '/', '\\' }) + "/" + filename;

        if (platformConfig_.LocalAssetsOnly)
        {
            string localAssetUrl = string.Empty;
            localAssetUrl = "file://" + platformConfig_.LocalAssetDirectory.TrimEnd(Path.PathSeparator) + "WebAssets/" + filename;
            Logger.LogFormat("[<color=purple>StreamingAsset</color>] <b>{0}</b>", localAssetUrl);
            yield return LoadFile<TType>(localAssetUrl, handler, processor, (obj) => { promise.Resolve(obj); });
            // LoadFile calls back only on success, so a promise still pending here means the load
            // failed.
            if (promise.CurState == PromiseState.Pending)
                promise.Reject(new Exception(string.Format("File not found: {0}", localAssetUrl)));
        }
        else if (IsFreshlyCached(filename))
        {            
            Logger.LogFormat("[<color=olive>Cache</color>] <b>{0}</b>", localUrl);
            yield return LoadFile<TType>(localUrl, handler, processor, (obj) => { promise.Resolve(obj); });
            // As above, a still-pending promise means the cached file could not be read.
            if (promise.CurState == PromiseState.Pending)
                promise.Reject(new Exception(string.Format("File not found: {0}", localUrl)));
        }
        else
        {
            using (UnityWebRequest www = UnityWebRequest.Get(webUrl))
            {
                www.downloadHandler = handler;
                yield return www.SendWebRequest();

                if (www.isNetworkError)
                {
                    promise.Reject(new Exception(string.Format("Network Error: \"{0}\" while trying to download {1}.", www.error, www.url)));
                }
                else if (www.responseCode == 200)
                {
                    Logger.LogFormat("[<color=green>Web</color>]<b>{0}</b> (Caching as <b>{1}</b>)", webUrl, absolutePath);

                    // Only files listed in the manifest are written to disk, and their cache
                    // record takes the manifest hash, not a hash of the received data.
                    if (remoteManifestData_.ContainsKey(filename))
                    {
                        // The file is saved before the processor runs, so a texture or clip that
                        // then fails to decode is still stored and recorded.
                        SaveFile(absolutePath, handler.data);
                        SetCacheData(filename, remoteManifestData_[filename].hash);
                    }

                    if (promise.CurState == PromiseState.Pending)
                    {
                        try
                        {
                            // A processor exception, such as a failed cast or decode, rejects the
                            // promise instead of escaping the coroutine.
                            promise.Resolve(processor(www.downloadHandler));
                        }
                        catch
                        {
                            promise.Reject(new Exception(string.Format("[Download <color=red>Failed</color>] <b>{0}</b> (Code <b>{1}</b>)", www.url, www.responseCode)));
                        }
                    }
                }
                else
                {
                    // Any status other than 200 that is not a network error is treated as a failed
                    // download.
                    promise.Reject(new Exception(string.Format("[Download <color=red>Failed</color>] <b>{0}</b> (Code <b>{1}</b>)", www.url, www.responseCode)));
                }
            }
        }
    }

    protected IEnumerator LoadFile<TType>(string url, DownloadHandler handler, Func<DownloadHandler, TType> processor, Action<TType> callback)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.downloadHandler = handler;
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Logger.LogFormat("{0} error attempting to download {1}", www.error, url);
            }
            else
            {
                callback(processor(www.downloadHandler));
            }
        }
    }

    /// <summary>
    /// Reads a URL as text through LoadFile; callback is skipped on error.
    /// </summary>
    protected IEnumerator LoadTextFile(string fileUrl, Action<string> callback)
    {
        yield return LoadFile(fileUrl, new DownloadHandlerBuffer(), TextProcessor, callback);
    }

    /// <summary>
    /// Downloads remoteURL into localFilename and then runs onSaved; when the load fails, neither
    /// happens.
    /// </summary>
    protected IEnumerator DownloadFile(string remoteURL, string localFilename, Action onSaved = null)
    {
        yield return LoadFile(remoteURL, new DownloadHandlerBuffer(), BytesProcessor, (data) =>
        {
            SaveFile(localFilename, data);
            if (onSaved != null)
            {
                onSaved();
            }
        });
    }

    /// <summary>
    /// Updates or adds the file's record, then rewrites the whole AssetCache.dat from every record,
    /// so each cached download rewrites the full record file.
    /// </summary>
    protected void SetCacheData(string filename, string hash)
    {
        if (localCacheData_.ContainsKey(filename))
        {
            localCacheData_[filename].hash = hash;
        }
        else
        {
            localCacheData_.Add(filename, new ManifestEntry(filename, hash));
        }        

        Manifest data = new Manifest();
        foreach (var entry in localCacheData_.Values)
        {
            data.files.Add(entry);
        }

        SaveFile(Path.Combine(platformConfig_.AssetCacheDirectory, CACHE_DATA_FILE), Encoding.UTF8.GetBytes(JsonUtility.ToJson(data)));
    }

    /// <summary>
    /// Seconds since the Unix epoch in UTC, truncated to a uint.
    /// </summary>
    protected uint GetUnixtime()
    {
        TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        return (uint)span.TotalSeconds;
    }

    /// <summary>
    /// Creates missing parent folders, then overwrites any existing file at the path.
    /// </summary>
    protected void SaveFile(string filename, byte[] data)
    {
        string dir = Path.GetDirectoryName(filename);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllBytes(filename, data);
    }
}
