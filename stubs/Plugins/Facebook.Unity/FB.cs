// Stand-in for the Facebook SDK's FB: signs in a local user with a generated token, no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        /// <summary>
        /// Logs in the local user (named after the account running the app) with a new token.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = "local-" + Environment.UserName;
            AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), userId);
            Debug.Log("Facebook login: user " + userId + ", token " + AccessToken.CurrentAccessToken.TokenString);
            if (callback != null)
            {
                callback(new Result(AccessToken.CurrentAccessToken, null));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                if (callback != null)
                {
                    callback(new Result(AccessToken.CurrentAccessToken, IsLoggedIn ? null : "No active session"));
                }
            }
        }
    }
}
