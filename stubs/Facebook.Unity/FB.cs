// Stand-in for the Facebook SDK for Unity (sign-in and share): never logged in; a login
// answers cancelled. FB.Init marks the SDK initialized and calls back at once; there is no
// access token; a share answers cancelled; a token refresh answers with no token and an error.
// Callbacks run synchronously, inside the call that asks for them.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        /// True once Init has been called.
        public static bool IsInitialized { get; private set; }

        /// Never logged in.
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        /// The user "closes the dialog": the callback gets a cancelled result.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null) callback(new LoginResult());
        }

        public static void LogOut() { }

        /// Nothing is shared: the callback gets a cancelled result.
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            if (callback != null) callback(new ShareResult());
        }

        /// Nothing is posted: the callback gets a cancelled result.
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            if (callback != null) callback(new ShareResult());
        }

        public static class Mobile
        {
            /// There is no token to refresh: the callback gets no token and an error.
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                if (callback != null) callback(new AccessTokenRefreshResult());
            }
        }

        class ResultBase : IResult
        {
            public string Error { get; protected set; }
            public string RawResult { get; protected set; }
            public bool Cancelled { get; protected set; }
        }

        sealed class LoginResult : ResultBase, ILoginResult
        {
            public LoginResult() { Cancelled = true; RawResult = "{\"cancelled\":true}"; }
            public AccessToken AccessToken { get { return null; } }
        }

        sealed class ShareResult : ResultBase, IShareResult
        {
            public ShareResult() { Cancelled = true; RawResult = "{\"cancelled\":true}"; }
        }

        sealed class AccessTokenRefreshResult : ResultBase, IAccessTokenRefreshResult
        {
            public AccessTokenRefreshResult() { Error = "Not logged in to Facebook."; RawResult = ""; }
            public AccessToken AccessToken { get { return null; } }
        }
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IShareResult : IResult { }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// A sign-in token. The stand-in never holds one: CurrentAccessToken is always null.
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions ?? new string[0];
        }

        public static AccessToken CurrentAccessToken { get { return null; } }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class Utilities
    {
        /// "a,b,c" from a list of strings.
        public static string ToCommaSeparateList(this IEnumerable<string> list)
        {
            return list == null ? "" : string.Join(",", list);
        }
    }
}
