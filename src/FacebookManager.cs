/*
 * Wraps the Facebook SDK. It initializes or re-activates the SDK at start and on each resume. It
 * keeps the signed-in user id and token string from refreshes and logins, and forwards init, login
 * and hide-Unity events to static listeners. UserId and AccessToken stay empty strings until a
 * refresh or login callback fills them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Inspector;
using Facebook.Unity;

public class FacebookManager : Manager<FacebookManager>
{
    [HideInInspector]
    public static Action<ILoginResult> onLoginWithReadPermissionCallback;
    [HideInInspector]
    public static Action onInitCallback;
    [HideInInspector]
    public static Action<bool> onHideUnity;

    [Inspect("NeedReadPermission")]
    public List<string> readPermissions;
    public bool needReadPermission;

    public bool NeedReadPermission
    {
        get { return needReadPermission; }
    }

    #region Properties
    private string userId = string.Empty;
    private string userName = string.Empty;

    public string UserId
    {
        get { return userId; }
    }

    public string UserName
    {
        get { return userName; }
    }

    private string accessToken = string.Empty;

    public string AccessToken
    {
        get { return accessToken; }
    }

    private Texture2D profilePicture;
    private Coroutine textureLoadingCoroutine;

    /// <summary>
    /// Set for half a second after a resume, so a second resume inside that window does not run
    /// Init again.
    /// </summary>
    private bool isApplicationPauseInnactive = false;
    #endregion

    protected void Start()
    {
        Init();
    }

    protected void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            if (!isApplicationPauseInnactive)
            {
                StartCoroutine(ResetBoolApplicationPause());
                Init();
            }
        }
    }

    protected void OnDestroy()
    {
    }

    /// <summary>
    /// The first call initializes the SDK with the two callbacks below. Later calls only log an app
    /// activation and, if a session exists, refresh the token so UserId and AccessToken stay
    /// current.
    /// </summary>
    public void Init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();

            if (FB.IsLoggedIn)
            {
                FB.Mobile.RefreshCurrentAccessToken(OnRefreshCurrentAccessTokenCallback);
            }
        }
    }

    protected void OnInitCallback()
    {
        FB.ActivateApp();

        if (FB.IsLoggedIn)
        {
            FB.Mobile.RefreshCurrentAccessToken(OnRefreshCurrentAccessTokenCallback);
        }

        if (onInitCallback != null)
            onInitCallback();
    }

    public void RefreshToken()
    {
        if (FB.IsLoggedIn)
            FB.Mobile.RefreshCurrentAccessToken(OnRefreshCurrentAccessTokenCallback);
    }

    IEnumerator ResetBoolApplicationPause()
    {
        isApplicationPauseInnactive = true;
        yield return new WaitForSeconds(0.5f);
        isApplicationPauseInnactive = false;
    }

    protected void OnRefreshCurrentAccessTokenCallback(IAccessTokenRefreshResult result)
    {
        if (result != null && result.AccessToken != null)
        {
            userId = result.AccessToken.UserId;
            accessToken = result.AccessToken.TokenString;
        }
    }

    /// <summary>
    /// A non-null list replaces the inspector-set permissions for this and later logins. When
    /// needReadPermission is false, nothing is requested and the login callback never fires.
    /// </summary>
    public void Login(List<string> readPermission = null)
    {
        if (readPermission != null)
            readPermissions = readPermission;

        if (needReadPermission)
            FB.LogInWithReadPermissions(readPermissions, OnLoginWithReadPermissionCallback);
    }

    /// <summary>
    /// The stored id and token change only when the result carries a token. Listeners get the
    /// result either way, including cancelled or failed logins.
    /// </summary>
    protected void OnLoginWithReadPermissionCallback(ILoginResult result)
    {
        if (result != null && result.AccessToken != null)
        {
            userId = result.AccessToken.UserId;
            accessToken = result.AccessToken.TokenString;
        }

        if (onLoginWithReadPermissionCallback != null)
            onLoginWithReadPermissionCallback(result);
    }

    public void LogOut()
    {
        FB.LogOut();
    }

    public bool IsLoggedIn
    {
        get { return FB.IsLoggedIn; }
    }

    private void OnHideUnity(bool isAppShown)
    {
        if (onHideUnity != null)
            onHideUnity(isAppShown);
    }
}
