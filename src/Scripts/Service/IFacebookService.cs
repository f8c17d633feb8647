/*
 * Defines the Facebook operations a service must provide and the string-carrying delegates through
 * which it reports outcomes. Implementations call the protected Raise methods, and each one
 * invokes one public delegate. Callers subscribe to those delegates rather than reading return
 * values. Every delegate starts as an empty lambda, so raising with no subscribers does nothing
 * instead of throwing, as long as nobody assigns null to the field.
 */
using System;
using Facebook.Unity;

public abstract class IFacebookService
{
    /// <summary>
    /// Indicates whether the service has been initialized.
    /// </summary>
    public bool IsInitialized;

    /// <summary>
    /// Indicates whether this instance is supported.
    /// </summary>
    public bool IsSupported;

    /// <summary>
    /// Login, Logout and the share methods return nothing. Their results come only through the
    /// delegates below, often after the call has already returned.
    /// </summary>
    public abstract AccessToken GetAccessToken();
    public abstract void Login ();
    public abstract void Logout ();
    public abstract bool IsInitializedAndLoggedIn ();
    public abstract void ShareLink(string linkURL);
    public abstract void ShareLink(string linkURL, string linkTitle, string linkDescription, string imageURL);
    public abstract void ShareToFeed(string toId, string linkURL, string linkTitle, string linkCaption,
    string linkDescription, string imageURL, string mediaSource);

    /// <summary>
    /// These are public fields, not events, so assigning with = replaces the empty default and
    /// drops other subscribers, while += adds to it. OnFacebookInitializationFailed is raised by
    /// RaiseOnFacebookNotInitialized.
    /// </summary>
    public Action<string> OnFacebookInitializationFailed = delegate(string a) {};
    public Action<string> OnFacebookLoginFailed = delegate(string a) {};
    public Action<string> OnFacebookLoginCancelled = delegate(string a) {};
    public Action<string> OnFacebookLoginSucceeded = delegate(string a) {};

    public Action<string> OnFacebookShareLinkFailed = delegate(string a) {};
    public Action<string> OnFacebookShareLinkCancelled = delegate(string a) {};
    public Action<string> OnFacebookShareLinkSucceeded = delegate(string a) {};

    public Action<string> OnFacebookShareFeedFailed = delegate(string a) {};
    public Action<string> OnFacebookShareFeedCancelled = delegate(string a) {};
    public Action<string> OnFacebookShareFeedSucceeded = delegate(string a) {};

    /// <summary>
    /// The string each delegate receives is chosen by the implementation: a log sentence, a raw SDK
    /// result, an error text or a token string.
    /// </summary>
    public Action<string> OnFacebookRefreshAccessTokenFailed = delegate(string a) {};
    public Action<string> OnFacebookRefreshAccessTokenCancelled = delegate(string a) {};
    public Action<string> OnFacebookRefreshAccessTokenSucceeded = delegate(string a) {};

    /// <summary>
    /// The Raise methods add nothing around the invocation, so an exception thrown by a subscriber
    /// propagates back into the caller.
    /// </summary>
    protected void RaiseOnFacebookNotInitialized(string data)
    {
        OnFacebookInitializationFailed(data);
    }

    protected void RaiseOnFacebookLoginFailed(string data)
    {
        OnFacebookLoginFailed(data);
    }

    protected void RaiseOnFacebookLoginCancelled(string data)
    {
        OnFacebookLoginCancelled(data);
    }

    protected void RaiseOnFacebookLoginSucceeded(string data)
    {
        OnFacebookLoginSucceeded(data);
    }

    protected void RaiseOnFacebookShareLinkFailed(string data)
    {
        OnFacebookShareLinkFailed(data);
    }

    protected void RaiseOnFacebookShareLinkCancelled(string data)
    {
        OnFacebookShareLinkCancelled(data);
    }

    protected void RaiseOnFacebookShareLinkSucceeded(string data)
    {
        OnFacebookShareLinkSucceeded(data);
    }

    protected void RaiseOnFacebookShareFeedFailed(string data)
    {
        OnFacebookShareFeedFailed(data);
    }

    protected void RaiseOnFacebookShareFeedCancelled(string data)
    {
        OnFacebookShareFeedCancelled(data);
    }

    protected void RaiseOnFacebookShareFeedSucceeded(string data)
    {
        OnFacebookShareFeedSucceeded(data);
    }

    protected void RaiseOnFacebookRefreshAccessTokenFailed(string data)
    {
        OnFacebookRefreshAccessTokenFailed(data);
    }

    protected void RaiseOnFacebookRefreshAccessTokenCancelled(string data)
    {
        OnFacebookRefreshAccessTokenCancelled(data);
    }

    protected void RaiseOnFacebookRefreshAccessTokenSucceeded(string data)
    {
        OnFacebookRefreshAccessTokenSucceeded(data);
    }
}
