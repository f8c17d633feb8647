/*
 * Wraps the Facebook Unity SDK behind the IFacebookService contract. The constructor starts SDK
 * initialization, and Login, Logout, ShareLink and ShareToFeed check the SDK state before calling
 * it. Results arrive later in the private callbacks, which log each outcome and turn it into one
 * of the base class's Raise calls, so callers learn outcomes only through the On... delegates. The
 * base IsInitialized flag becomes true only inside OnInitComplete, while the login and share
 * methods read FB.IsInitialized directly. A call made before initialization finishes fails through
 * the failure delegates instead of waiting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookService : IFacebookService
{
    /// <summary>
    /// Receives every outcome message, and the methods below use it without a null check, so it
    /// must be non-null.
    /// </summary>
    protected BMG.IServiceLogger logger;

    protected SharedInfoProfile profile;

    /// <summary>
    /// This is the read permission requested at login. Login also looks for it when deciding
    /// whether refreshing an existing token is enough.
    /// </summary>
    private const string PUBLIC_PROFILE = "public_profile";
    private const string PUBLISH_ACTIONS = "publish_actions";

    /// <summary>
    /// IsSupported is cleared here and this class never sets it to true. Initialize runs straight
    /// away, so SDK setup starts as soon as the service exists.
    /// </summary>
    public FacebookService(SharedInfoProfile profile, BMG.IServiceLogger logger)
    {
        this.logger = logger;
        this.profile = profile;
        this.IsSupported = false;
        Initialize();
    }

    /// <summary>
    /// FB.Init completes asynchronously, so IsInitialized is still false when the constructor
    /// returns. A later call, once the SDK is up, only signals an app activation, which is how
    /// OnHideUnity reuses this method on resume.
    /// </summary>
    private void Initialize()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    public override AccessToken GetAccessToken()
    {
        return AccessToken.CurrentAccessToken;
    }

    /// <summary>
    /// There are two paths. An existing session that holds public_profile is refreshed instead of
    /// prompting the user. Otherwise the SDK login dialog asks for public_profile. On both paths
    /// the outcome arrives later through callbacks.
    /// </summary>
    public override void Login()
    {
        // Fires the initialization-failed delegate and then the login-failed delegate, both with
        // the same message, so listeners that wait only on login still hear of the failure.
        if (!FB.IsInitialized)
        {
            logger.Log("Unable to login. Facebook is not initialized.");
            RaiseOnFacebookNotInitialized("Unable to login. Facebook is not initialized.");
            RaiseOnFacebookLoginFailed("Unable to login. Facebook is not initialized.");

            return;
        }

        // The granted permissions are joined into one comma-separated string and searched as text.
        // For example, a token holding email and public_profile gives "email,public_profile",
        // which matches.
        if(FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.ToCommaSeparateList().Contains(PUBLIC_PROFILE))
        {
            // This inline delegate handles the refresh result itself. A non-null token raises
            // refresh succeeded with the token string, then login succeeded. A null token raises
            // refresh failed, then login failed, both with the same message.
            FB.Mobile.RefreshCurrentAccessToken(delegate (IAccessTokenRefreshResult result)
                {
                    if(result.AccessToken != null)
                    {
                        RaiseOnFacebookRefreshAccessTokenSucceeded(result.AccessToken.TokenString);
                        
                        RaiseOnFacebookLoginSucceeded("Facebook login succeeded.");

                        return;
                    }

                    logger.Log("Facebook is initialized and logged in but unable to refresh Facebook access token.");
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        logger.Log(string.Format("Error: {0}", result.Error));
                    }

                    RaiseOnFacebookRefreshAccessTokenFailed("Facebook is initialized and logged in but unable to refresh Facebook access token.");
                    RaiseOnFacebookLoginFailed("Facebook is initialized and logged in but unable to refresh Facebook access token.");

                    return;
                }
            );
        }
        else
        {
            List<string> permissions = new List<string>();
            permissions.Add(PUBLIC_PROFILE);

            // The user is not logged in.
            // Call LogIn to prompt them to accept
            // the basic permissions that your app needs.
            logger.Log("Calling Facebook LogInWithReadPermissions");
            // OnLoginCallback decides the outcome, and no delegate is raised here.
            FB.LogInWithReadPermissions(permissions, OnLoginCallback);
        }
    }

    /// <summary>
    /// FB.LogOut is called only when the SDK is initialized and logged in. No delegate is raised on
    /// either path.
    /// </summary>
    public override void Logout()
    {
        if (!IsInitializedAndLoggedIn())
        {
            logger.Log("Facebook is already logged out.");
        }
        else
        {
            logger.Log("Calling Facebook LogOut");
            FB.LogOut();
        }
    }

    public override bool IsInitializedAndLoggedIn()
    {
        return FB.IsInitialized && FB.IsLoggedIn;
    }

    /// <summary>
    /// Title and description are sent as empty strings. A non-empty linkURL that is not an absolute
    /// URI makes the Uri constructor throw before the SDK is called.
    /// </summary>
    public override void ShareLink(string linkURL)
    {
        if (IsInitializedAndLoggedIn())
        {
            if (string.IsNullOrEmpty(linkURL))
            {
                string message = "Unable to share link to Facebook. linkURL was empty.";

                logger.Log(message);
                RaiseOnFacebookShareLinkFailed(message);
            }
            else
            {
                logger.Log("Calling Facebook ShareLink");
                FB.ShareLink(
                    contentURL: new Uri(linkURL),
                    contentTitle: "",
                    contentDescription: "",
                    callback: OnShareLinkCallback
                );
            }
        }
        else
        {
            logger.Log("Unable to share to Facebook. You are not logged into Facebook.");
            // When the user is not logged in, listeners get a fixed key string. The empty-URL
            // branch instead passes the full sentence that was logged.
            RaiseOnFacebookShareLinkFailed("GUI_FACEBOOK_NOT_LOGGED_IN");
        }
    }

    /// <summary>
    /// Runs the same checks as the one-argument overload and passes title and description through
    /// as given. An empty imageURL sends a null photo rather than building a Uri.
    /// </summary>
    public override void ShareLink(string linkURL, string linkTitle, string linkDescription, string imageURL)
    {
        if (IsInitializedAndLoggedIn())
        {
            if (string.IsNullOrEmpty(linkURL))
            {
                string message = "Unable to share link to Facebook. linkURL was empty.";

                logger.Log(message);
                RaiseOnFacebookShareLinkFailed(message);
            }
            else
            {
                logger.Log("Calling Facebook ShareLink for Photo");
                FB.ShareLink(
                    contentURL: new Uri(linkURL),
                    contentTitle: linkTitle,
                    contentDescription: linkDescription,
                    photoURL: string.IsNullOrEmpty(imageURL) ? null : new Uri(imageURL),
                    callback: OnShareLinkCallback
                );
            }
        }
        else
        {
            logger.Log("Unable to share to Facebook. You are not logged into Facebook.");
            RaiseOnFacebookShareLinkFailed("GUI_FACEBOOK_NOT_LOGGED_IN");
        }
    }

    /// <summary>
    /// Shares through the feed dialog to toId. Failures go to the share-feed delegates, not the
    /// share-link ones. As in ShareLink, an empty image URL becomes a null picture.
    /// </summary>
    public override void ShareToFeed(string toId, string linkURL, string linkTitle, string linkCaption, string linkDescription,
            string imageURL, string mediaSource)
    {
        if (IsInitializedAndLoggedIn())
        {
            if (string.IsNullOrEmpty(linkURL))
            {
                string message = "Unable to share feed to Facebook. linkURL was empty.";

                logger.Log(message);
                RaiseOnFacebookShareFeedFailed(message);
            }
            else
            {
                logger.Log("Calling Facebook FeedShare");
                FB.FeedShare(
                    toId: toId,
                    link: string.IsNullOrEmpty(linkURL) ? null : new Uri(linkURL),
                    linkName: linkTitle,
                    linkCaption: linkCaption,
                    linkDescription: linkDescription,
                    picture: string.IsNullOrEmpty(imageURL) ? null : new Uri(imageURL),
                    mediaSource: mediaSource,
                    callback: OnShareFeedCallback
                );
            }
        }
        else
        {
            logger.Log("Unable to share to Facebook. You are not logged into Facebook.");
            RaiseOnFacebookShareFeedFailed("GUI_FACEBOOK_NOT_LOGGED_IN");
        }
    }

    /// <summary>
    /// This is the callback given to FB.Init. On success it sets the base IsInitialized flag and
    /// logs the login state. On failure it only logs a warning and raises no delegate.
    /// </summary>
    private void OnInitComplete()
    {
        if (FB.IsInitialized)
        {
            IsInitialized = true;
            if (FB.IsLoggedIn)
            {
                logger.Log("Facebook is logged in.");
            }
            else
            {
                logger.Log("Facebook is not logged in.");
            }

            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            logger.LogWarning("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// The SDK calls this when its UI hides or shows the game. Hiding (false) does nothing. Showing
    /// again re-runs Initialize, which after a completed init only sends FB.ActivateApp.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (isGameShown)
        {
            logger.Log("Resuming application - initializing Facebook.");
            Initialize();
        }
    }

    /// <summary>
    /// Success is judged by FB.IsLoggedIn, not by fields on the result. On failure the listener
    /// gets result.Error when present, else RawResult. Cancelled picks the cancelled delegate over
    /// the failed one.
    /// </summary>
    private void OnLoginCallback(IResult result)
    {
        if (result == null)
        {
            logger.Log("Facebook login failed. Result was null.");
            RaiseOnFacebookLoginFailed("Facebook login failed. Result was null.");
        }
        else
        {
            if (FB.IsLoggedIn)
            {
                logger.Log(string.Format("Facebook login succeeded. Result: {0}", result.RawResult));
                RaiseOnFacebookLoginSucceeded(result.RawResult);
            }
            else
            {
                var message = string.IsNullOrEmpty(result.Error) ? result.RawResult : result.Error;

                if (result.Cancelled)
                {
                    logger.Log(string.Format("Facebook login cancelled. Result: {0}", message));
                    RaiseOnFacebookLoginCancelled(message);
                }
                else
                {
                    logger.Log(string.Format("Facebook login failed. Result: {0}", message));
                    RaiseOnFacebookLoginFailed(message);
                }
            }
        }
    }

    /// <summary>
    /// Error is checked before Cancelled, so a result with both counts as a failure. The
    /// placeholder texts in error and success only appear in log lines. Listeners get the raw Error
    /// or RawResult, which may be null or empty on cancel or success.
    /// </summary>
    private void OnShareLinkCallback(IResult result)
    {
        if (result == null)
        {
            logger.Log("Facebook share link failed. Result was null.");

            RaiseOnFacebookShareLinkFailed("Facebook share link failed. Result was null.");
        }
        else
        {
            var error = string.IsNullOrEmpty(result.Error) ? "No error data available." : result.Error;
            var success = string.IsNullOrEmpty(result.RawResult) ? "No result data available." : result.RawResult;

            if (!String.IsNullOrEmpty(result.Error))
            {
                logger.LogError(string.Format("Facebook share link failed. Error: {0}", error));
                RaiseOnFacebookShareLinkFailed(result.Error);
            }
            else if (result.Cancelled)
            {
                logger.Log(string.Format("Facebook share link cancelled. Result: {0}", success));
                RaiseOnFacebookShareLinkCancelled(result.RawResult);
            }
            else
            {
                logger.Log(string.Format("Facebook share link succeeded. Result: {0}", success));
                RaiseOnFacebookShareLinkSucceeded(result.RawResult);
            }
        }
    }

    /// <summary>
    /// Follows the same steps as OnShareLinkCallback, but with the share-feed delegates. An error
    /// wins over a cancel, and listeners receive the raw result fields.
    /// </summary>
    private void OnShareFeedCallback(IResult result)
    {
        if (result == null)
        {
            logger.Log("Facebook share feed failed. Result was null.");

            RaiseOnFacebookShareFeedFailed("Facebook share feed failed. Result was null.");
        }
        else
        {
            var error = string.IsNullOrEmpty(result.Error) ? "No error data available." : result.Error;
            var success = string.IsNullOrEmpty(result.RawResult) ? "No result data available." : result.RawResult;

            if (!String.IsNullOrEmpty(result.Error))
            {
                logger.LogError(string.Format("Facebook share feed failed. Error: {0}", error));
                RaiseOnFacebookShareFeedFailed(result.Error);
            }
            else if (result.Cancelled)
            {
                logger.Log(string.Format("Facebook share feed cancelled. Result: {0}", result.RawResult));
                RaiseOnFacebookShareFeedCancelled(result.RawResult);
            }
            else
            {
                logger.Log(string.Format("Facebook share feed succeeded. Result: {0}", success));
                RaiseOnFacebookShareFeedSucceeded(result.RawResult);
            }
        }
    }

    /// <summary>
    /// Handles an IAccessTokenRefreshResult with the same error-then-cancel order as the share
    /// callbacks. Unlike them, the cancelled branch passes the placeholder-substituted text, so
    /// that listener never receives an empty string.
    /// </summary>
    private void OnRefreshAccessTokenCallback(IAccessTokenRefreshResult result)
    {
        if (result == null)
        {
            logger.Log("Facebook refresh access token failed. Result was null.");

            RaiseOnFacebookRefreshAccessTokenFailed("Facebook refresh access token failed. Result was null.");
        }
        else
        {
            var error = string.IsNullOrEmpty(result.Error) ? "No error data available." : result.Error;
            var success = string.IsNullOrEmpty(result.RawResult) ? "No result data available." : result.RawResult;

            if (!String.IsNullOrEmpty(result.Error))
            {
                logger.LogError(string.Format("Facebook refresh access token failed. Error: {0}", error));
                RaiseOnFacebookRefreshAccessTokenFailed(result.Error);
            }
            else if (result.Cancelled)
            {
                logger.Log(string.Format("Facebook refresh access token cancelled. Result: {0}", success));
                RaiseOnFacebookRefreshAccessTokenCancelled(success);
            }
            else
            {
                logger.Log(string.Format("Facebook share feed succeeded. Result: {0}", success));
                RaiseOnFacebookShareFeedSucceeded(result.RawResult);
            }
        }
    }
}
