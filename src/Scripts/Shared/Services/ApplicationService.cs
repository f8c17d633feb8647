/*
 * Switches Unity scenes by Scene key and turns network messages into application events. Requests
 * are first redirected to a Big counterpart through bigSceneMapper_, then looked up in sceneList_
 * for the Unity scene name. Async loads run on ApplicationServiceCoroutineRunner, which survives
 * the scene being replaced, and currentScene_ changes only after the load finishes, just before
 * OnSceneLoaded is raised. The constructor subscribes to special-event, return-to-home and
 * disconnect messages and to the network service's disconnect events, forwarding each as a Raise
 * call. Preload progress is derived from preloadBundles_ and the preloadQueueRemaining_ counter.
 */
using System.Collections;
using System.Collections.Generic;

using Server;

using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationService : IApplicationService
{
    protected IAssetService assetService_;
    protected INetworkService networkService_;
    protected const string res = "res/";
    protected const string xmlBundleName = "xmldata/main.unity3d";
    protected const string xmlBundleLocalizationName = "xmldata/localization.unity3d";
    protected const string xmlContext = "xml";
    protected SharedInfoProfile profile_;
    protected int preloadQueueTotal_ = 0;
    protected int preloadQueueRemaining_ = 0;
    protected List<SpecialEvent> specialEvents_ = new List<SpecialEvent>();
    protected Scene currentScene_;
    protected List<string> preloadBundles_ = new List<string>();

    /// <summary>
    /// Maps each Scene key to the Unity scene name passed to SceneManager; unlisted keys cannot be
    /// shown, added or unloaded.
    /// </summary>
    protected Dictionary<Scene, string> sceneList_ = new Dictionary<Scene, string>
    {
        { Scene.Reload, "Reload" },
        { Scene.Loading, "Loading" },
        { Scene.Login, "Login" },
        { Scene.BigLogin, "BigLogin" },
        { Scene.Home, "Home" },
        { Scene.BigHome, "BigHome" },
        { Scene.Lobby, "Lobby" },
        { Scene.BigLobby, "BigLobby" },
        { Scene.PreGame, "PreGame" },
        { Scene.BigPreGame, "BigPreGame" },
        { Scene.Game, "Game" },
        { Scene.BigGame, "BigGame" },
        { Scene.EndGame, "EndGame" },
        { Scene.BigEndGame, "BigEndGame" },
    };

    /// <summary>
    /// GetBigSceneIfNeeded swaps each scene listed here for its Big version.
    /// </summary>
    protected Dictionary<Scene, Scene> bigSceneMapper_ = new Dictionary<Scene, Scene>
    {
        { Scene.Login, Scene.BigLogin },
        { Scene.Home, Scene.BigHome },
        { Scene.Lobby, Scene.BigLobby },
        { Scene.PreGame, Scene.BigPreGame },
        { Scene.Game, Scene.BigGame },
        { Scene.EndGame, Scene.BigEndGame },
    };

    public ApplicationService(SharedInfoProfile profile, IAssetService assetService, INetworkService networkService)
    {
        IsServiceInitializationComplete = false;
        IsSpecialEventsReceived = false;

        assetService_ = assetService;
        networkService_ = networkService;
        profile_ = profile;

        // These handlers stay registered for the service's lifetime, and nothing here removes
        // them.
        networkService_.RegisterCallback(MessageType.ActiveSpecialEvents, HandleOnActiveSpecialEvents);
        networkService_.RegisterCallback(MessageType.ReturnToHome, HandleReturnToHome);
        networkService_.RegisterCallback(MessageType.Disconnected, HandleDisconnectMessage);
        networkService_.OnDisconnected += HandleServerOnDisconnected;
        networkService_.OnClientConnectionLost += HandleOnClientConnectionLost;
    }

    public override void ShowScene(Scene scene, bool runAsync = true)
    {
        scene = GetBigSceneIfNeeded(scene);
        // A request for the scene that is already current does nothing, not even raising
        // OnSceneLoaded.
        if (sceneList_.ContainsKey(scene) && scene != currentScene_)
        {
            Debug.LogFormat("Switching to {0} Scene", scene);
            if (runAsync)
            {
                ApplicationServiceCoroutineRunner.RunCoroutine(LoadNewSceneAsync(scene));
            }
            else
            {
                SceneManager.LoadScene(sceneList_[scene]);
                // On the synchronous path, currentScene_ and the event are updated right after
                // LoadScene returns.
                currentScene_ = scene;
                Debug.LogFormat("Switched to {0} Scene", scene);
                RaiseOnSceneLoaded(scene);
            }
        }
        else
        {
            if (!sceneList_.ContainsKey(scene))
            {
                Debug.LogFormat("{0} is not defined in sceneList_. Cannot show scene.", scene);
                // Unknown scenes still raise OnSceneLoaded, so listeners hear back even though
                // nothing loaded.
                RaiseOnSceneLoaded(scene);
            }
        }

    }

    public override void ShowSceneAdditive(Scene scene)
    {
        scene = GetBigSceneIfNeeded(scene);
        if (sceneList_.ContainsKey(scene) && scene != currentScene_)
        {
            Debug.LogFormat("Additive {0} Scene", scene);

            ApplicationServiceCoroutineRunner.RunCoroutine(LoadNewSceneAsyncAdditive(scene));
        }
        else
        {
            if (scene == currentScene_)
            {
                Debug.LogFormat("{0} is already loaded.", scene);
            }
            else
            {
                Debug.LogFormat("{0} is not defined in sceneList_. Cannot show scene additively.", scene);
            }
            // Unlike ShowScene, this raises OnSceneLoaded even when the scene is already current.
            RaiseOnSceneLoaded(scene);
        }
    }

    public override void UnloadScene(Scene scene)
    {
        scene = GetBigSceneIfNeeded(scene);
        // The current scene is never unloaded here; unknown keys are only logged.
        if (sceneList_.ContainsKey(scene) && scene != currentScene_)
        {
            Debug.LogFormat("Unloading {0} Scene", scene);
            
            SceneManager.UnloadSceneAsync(sceneList_[scene]);
        }
        else
        {
            Debug.LogFormat("{0} is not defined in sceneList_. Cannot unload scene.", scene);
        }
    }

    private Scene GetBigSceneIfNeeded(Scene scene)
    {
        // Example: ShowScene(Lobby) while Home is current returns BigLobby. Once BigLobby is
        // current, Lobby still maps to BigLobby, and the caller then skips it as already current.
        if (bigSceneMapper_.ContainsKey(scene) && scene != currentScene_ && scene != bigSceneMapper_[scene])
        {
            scene = bigSceneMapper_[scene];
        }
        return scene;
    }

    IEnumerator LoadNewSceneAsync(Scene scene)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneList_[scene]);

        // Polls once per frame until the load is done, and currentScene_ keeps its old value until
        // then.
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        Debug.LogFormat("Switched to {0} Scene", scene);
        currentScene_ = scene;

        RaiseOnSceneLoaded(scene);
    }

    IEnumerator LoadNewSceneAsyncAdditive(Scene scene)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneList_[scene], LoadSceneMode.Additive);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        Debug.LogFormat("Switched additively to scene {0} Scene", scene);
        // After an additive load, the added scene becomes currentScene_, so later requests treat
        // it as current.
        currentScene_ = scene;

        RaiseOnSceneLoaded(scene);
    }

    public override Scene CurrentScene
    {
        get
        {
            return currentScene_;
        }
    }

    public override bool IsMobilePlatform
    {
        get
        {
            return Application.isMobilePlatform;
        }
    }

    public override void SetServiceInitializationComplete(bool isInitialized)
    {
        IsServiceInitializationComplete = true;
        RaiseOnServicesInitalized();
    }

    public override List<SpecialEvent> GetSpecialEvents()
    {
        return specialEvents_;
    }

    void HandleAssetBundleQueueProgress(string bundleName, float progress)
    {
        // Fraction = (finished bundles + current bundle's progress) / total. With 4 bundles, 1
        // remaining and progress 0.5, this gives (3 + 0.5) / 4 = 0.875. With none remaining, the
        // partial progress is dropped, giving 4 / 4 = 1.
        RaiseOnPreloadProgress(bundleName, ((float)(preloadBundles_.Count - preloadQueueRemaining_) + (preloadQueueRemaining_ > 0 ? progress : 0)) / preloadBundles_.Count);
    }

    void HandleAssetBundleQueueCompleted()
    {
        Debug.Log("Preloading Completed");
        RaiseOnPreloadCompleted();
    }

    void HandleAssetBundleDownloadCompleted(string bundleName)
    {
        // Each finished download lowers the remaining count that the progress fraction uses.
        preloadQueueRemaining_--;
    }

    private void HandleOnActiveSpecialEvents(BaseMessage msg)
    {
        var special = (ActiveSpecialEventsMessage)msg;

        // Clearing empties the list that any earlier GetSpecialEvents caller still holds, before
        // the field switches to the message's list.
        specialEvents_.Clear();
        specialEvents_ = special.specialEvents;
        IsSpecialEventsReceived = true;
        RaiseOnActiveSpecialEvents(specialEvents_);
    }

    private void HandleReturnToHome(BaseMessage msg)
    {
        RaiseOnReturnToHome();
    }

    private void HandleDisconnectMessage(BaseMessage msg)
    {
        var message = (DisconnectMessage)msg;

        // A positive reason gets its own key, e.g. Reason 3 gives "GUI_DISCONNECTED_3"; zero or
        // below uses the generic key.
        if (message.Reason > 0)
        {
            LoginMessagel10nKey = "GUI_DISCONNECTED_" + message.Reason;
        }
        else
        {
            LoginMessagel10nKey = "GUI_DISCONNECTED";
        }

        // The key is stored before disconnecting and raising OnDisconnected, so handlers of that
        // event can already read it.
        networkService_.Disconnect();

        RaiseOnDisconnected();
    }

    private void HandleServerOnDisconnected(DisconnectReason reason, string description, string trace)
    {
        RaiseOnDisconnected();
    }

    void HandleOnClientConnectionLost()
    {
        RaiseOnClientConnectionLost();
    }


    private float GetDPI()
    {
        return Screen.dpi;
    }
}
