// Stand-in for the Facebook SDK's FB: signs in a local user, no network; the token ("fb:<user id>") names the user, and the
// replacement server takes it as that user's identity. The device console's `facebook NAME` switches the local user.
// As the SDK keeps its session on the device, the logged-in user is kept in the player's prefs until LogOut.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>The local social user that logs in (FACEBOOK_USER, default "local-" and the account running the app).</summary>
        public static string LocalUserId = Environment.GetEnvironmentVariable("FACEBOOK_USER") ?? "local-" + Environment.UserName;

        static FB()
        {
            DeviceConsole.Register("facebook", name => Console.WriteLine("social user: " + (LocalUserId = name.Length > 0 ? name : LocalUserId)));
        }

        const string SessionKey = "FB_SESSION_USER";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            string userId = PlayerPrefs.GetString(SessionKey);
            if (userId.Length > 0)
            {
                AccessToken.CurrentAccessToken = new AccessToken("fb:" + userId, userId);
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        /// <summary>Logs in the local user with its token.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = LocalUserId;
            AccessToken.CurrentAccessToken = new AccessToken("fb:" + userId, userId);
            KeepSession(userId);
            Debug.Log("Facebook login: user " + userId + ", token " + AccessToken.CurrentAccessToken.TokenString);
            if (callback != null)
            {
                callback(new Result(AccessToken.CurrentAccessToken, null));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            KeepSession(string.Empty);
        }

        static void KeepSession(string userId)
        {
            PlayerPrefs.SetString(SessionKey, userId);
            PlayerPrefs.Save();
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                // Without the device's network the refresh fails as the SDK's does: an error and no token.
                bool offline = Application.internetReachability == NetworkReachability.NotReachable;
                if (callback != null)
                {
                    callback(new Result(offline ? null : AccessToken.CurrentAccessToken, offline ? "Network error" : IsLoggedIn ? null : "No active session"));
                }
            }
        }
    }
}
