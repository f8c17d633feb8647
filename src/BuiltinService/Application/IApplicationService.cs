/*
 * Abstract base for the application-level service. It declares scene control, platform checks and
 * special-event queries for subclasses to implement. It also owns the events that other code
 * listens to for preload progress, service start-up, disconnects, special events, return home and
 * scene loads. Subclasses fire those events only through the protected Raise methods, because C#
 * lets only the declaring class invoke an event.
 */
using System;
using System.Collections.Generic;

public delegate void VersionCheckCallback(VersionInfo versionInfo);

public abstract class IApplicationService
{
    /// <summary>
    /// Each event starts with an empty handler, so the Raise methods below can call it directly
    /// even when nothing has subscribed.
    /// </summary>
    public event Action<int> OnPreloadStarted = (a) => { };
    public event Action<string, float> OnPreloadProgress = (a, b) => { };
    public event Action OnPreloadCompleted = () => { };
    public event Action OnServicesInitialized = () => { };
    public event Action OnDisconnected = () => { };
    public event Action OnClientConnectionLost = () => { };
    public event Action<List<SpecialEvent>> OnActiveSpecialEvents = (a) => { };
    public event Action OnReturnToHome = () => { };
    public event Action<Scene> OnSceneLoaded = (a) => { };

    public string LoginMessagel10nKey { get; set; }
    public string LoginMessageDescription { get; set; }
    public VersionInfo VersionInfo;
    public bool AutoBugReportEnabled = false;

    /// <summary>
    /// Anyone can read these flags, but only this class or a subclass can set them.
    /// </summary>
    public bool IsServiceInitializationComplete { get; protected set; }
    public bool IsSpecialEventsReceived { get; protected set; }

    public abstract Scene CurrentScene { get; }
    public abstract bool IsMobilePlatform { get; }

    public abstract void SetServiceInitializationComplete(bool isInitialized);
    public abstract List<SpecialEvent> GetSpecialEvents();

    public abstract void ShowScene(Scene scene, bool runAsync = true);
    public abstract void ShowSceneAdditive(Scene scene);
    public abstract void UnloadScene(Scene scene);

    /// <summary>
    /// Passes the count straight to every OnPreloadStarted subscriber.
    /// </summary>
    protected void RaiseOnPreloadStarted(int count)
    {
        OnPreloadStarted(count);
    }

    protected void RaiseOnPreloadProgress(string file, float progress)
    {
        OnPreloadProgress(file, progress);
    }

    protected void RaiseOnPreloadCompleted()
    {
        OnPreloadCompleted();
    }

    protected void RaiseOnServicesInitalized()
    {
        OnServicesInitialized();
    }

    protected void RaiseOnDisconnected()
    {
        OnDisconnected();
    }

    protected void RaiseOnClientConnectionLost()
    {
        OnClientConnectionLost();
    }

    protected void RaiseOnActiveSpecialEvents(List<SpecialEvent> specialEvents)
    {
        OnActiveSpecialEvents(specialEvents);
    }

    protected void RaiseOnReturnToHome()
    {
        OnReturnToHome();
    }

    protected void RaiseOnSceneLoaded(Scene scene)
    {
        OnSceneLoaded(scene);
    }
}
