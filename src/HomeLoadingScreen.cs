/*
 * Loading view that, during Load, starts the requests chosen by its loading type and opens the
 * next main screen once all of them have answered. Each request adds a named entry to loadLocks
 * and its handler removes it, while DownloadData polls every frame until the list is empty. The
 * processing modal is kept hidden from Init until the target screen reports it has been shown; the
 * loading manager is then told to end loading.
 */
using System.Collections;
using System.Collections.Generic;
using UI;

/// <summary>
/// Loading screen information class containing the different types of loading that are possible
/// </summary>
public class HomeLoadingScreenInfo : IViewInfo
{
	/// <summary>
	/// NONE starts no request and opens no screen. MAIN_FLOW waits for profile, access token and
	/// promo before HomeScreen. ONBOARDING waits only for the access token before OnboardingScreen.
	/// </summary>
	public enum EHomeLoading
	{
		NONE = 0,
		MAIN_FLOW = 1,
		ONBOARDING = 2,
	}

	private EHomeLoading loadingType;

	public HomeLoadingScreenInfo(EHomeLoading loadingType)
	{
		this.loadingType = loadingType;
	}

	public EHomeLoading LoadingType { get { return loadingType; } }
}

/// <summary>
/// Implementation of Home Loading screen, handling the auto-login
/// </summary>
public class HomeLoadingScreen : View 
{
	private HomeLoadingScreenInfo viewInfo = null;
	private System.Type screenToGo = null;
	/// <summary>
	/// Names of requests still pending; Remove drops one matching entry and does nothing if the
	/// name is absent.
	/// </summary>
	private List<string> loadLocks = new List<string>();

    public override void Init(IViewInfo info)
	{
		viewInfo = info as HomeLoadingScreenInfo;
		ProcessingModal.PreventDisplay = true;
		OnCloseView += OnClose;
	}

	void OnClose(string tag, float time)
	{
		OnCloseView -= OnClose;
	}

	IEnumerator DownloadData()
	{
		switch (viewInfo.LoadingType)
		{
			case HomeLoadingScreenInfo.EHomeLoading.NONE:
				yield break;
			case HomeLoadingScreenInfo.EHomeLoading.MAIN_FLOW:
				screenToGo = typeof(HomeScreen);
				loadLocks.Add("GetProfile");
				loadLocks.Add("GetAccessToken");
				loadLocks.Add("GetPromo");
				AccountManager.OnGetProfileInfo += AttemptGetProfile;
				Manager<AccountManager>.Instance.GetProfileInfo(10f);
				WebCallManager.OnGetAccessToken += AttemptGetAccessToken;
				Manager<WebCallManager>.Instance.GetAccessToken(10f, true);
				PromoManager.OnGetPromo += OnGetPromo;
				Manager<PromoManager>.Instance.GetPromo(10f);
				break;
			case HomeLoadingScreenInfo.EHomeLoading.ONBOARDING:
				screenToGo = typeof(OnboardingScreen);
				loadLocks.Add("GetAccessToken");
				WebCallManager.OnGetAccessToken += AttemptGetAccessToken;
				Manager<WebCallManager>.Instance.GetAccessToken(10f, true);
				break;
		}

		// Checked once per frame, so the screen stays here until every lock is released.
		while (loadLocks.Count > 0)
		{
			yield return new UnityEngine.WaitForEndOfFrame();
		}

		// Subscribes before showing so the shown notification is caught. The destination is read
		// from screenToGo, which AttemptGetProfile may already have switched to SignInScreen.
		UIManager.OnShowedView += OnShowedView;
		UIManager.ShowView(screenToGo, ViewLayers.Main);
	}

	public override IEnumerator Load()
	{
		yield return StartCoroutine(DownloadData());
	}

	void OnShowedView(IView view, IViewInfo info)
	{
		// Compares with the current screenToGo, so notifications for any other view are ignored
		// and the handler stays attached until the target appears.
		if (view.GetType() == screenToGo)
		{
			UIManager.OnShowedView -= OnShowedView;
			ProcessingModal.PreventDisplay = false;
			Manager<LoadingScreenManager>.Instance.EndLoading();
		}
	}

	private void AttemptGetProfile(ProfileInfo profile, string error)
	{
		AccountManager.OnGetProfileInfo -= AttemptGetProfile;
		if (string.IsNullOrEmpty(error))
		{
			// A successful call that returns a null profile is treated like an error: stored
			// tokens and the cached profile are cleared, and the flow goes to SignInScreen.
			if (profile != null)
			{
				Manager<ProfileInfoManager>.Instance.cachedProfile = profile;
				Manager<ProfileInfoManager>.Instance.SaveCachedProfile();
			}
			else
			{
				Preference.ActiveProfile.DeleteKey("ACCOUNT_REFRESH_TOKEN");
				Preference.ActiveProfile.DeleteKey("ACCOUNT_TOKEN");
				Manager<ProfileInfoManager>.Instance.ClearCachedProfile();
				screenToGo = typeof(SignInScreen);
			}
		}
		else
		{
			//Token has been updated or expired
			Preference.ActiveProfile.DeleteKey("ACCOUNT_REFRESH_TOKEN");
			Preference.ActiveProfile.DeleteKey("ACCOUNT_TOKEN");
			Manager<ProfileInfoManager>.Instance.ClearCachedProfile();
			screenToGo = typeof(SignInScreen);
		}

		// Released on success and failure alike, so the profile outcome only changes the
		// destination and never blocks loading.
		loadLocks.Remove("GetProfile");
	}

	private void AttemptGetAccessToken(string error)
	{
		WebCallManager.OnGetAccessToken -= AttemptGetAccessToken;
		if (string.IsNullOrEmpty(error))
		{
			loadLocks.Remove("GetAccessToken");
		}
		else
		{
			// On error the lock stays held and the network screen is shown. Its reconnect callback
			// re-attaches this handler and retries with the second argument false, so loading
			// continues only after a retry succeeds.
			NetworkUnavailableScreen.OnReconnect += () =>
			{
				WebCallManager.OnGetAccessToken += AttemptGetAccessToken;
				Manager<WebCallManager>.Instance.GetAccessToken(10f, false);
			};
			UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Modal);
		}
	}

	void OnGetPromo(string error)
	{
		PromoManager.OnGetPromo -= OnGetPromo;
		// Releases the promo lock whatever the error value.
		loadLocks.Remove("GetPromo");
	}
}
