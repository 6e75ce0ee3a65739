/*
 * Drives startup from the splash view. Once the view is shown, it waits for a preference profile,
 * checks server status, then moves to home loading, the maintenance screen or the offline screen.
 * Two coroutines race for the profile, and each ends the other with StopAllCoroutines. The server
 * call is guarded by a 30-second watchdog, which AttemptGetServerStatus cancels the same way. Logo
 * taps are counted, and three or more force onboarding.
 */
using System.Collections;
using UI;
using UnityEngine;

public class SplashScreen : View
{
	private int clickCount;

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("splashscreen_screen");

		UIManager.OnShowedView += ShowedView;
	}

	private void ShowedView(IView view, IViewInfo info)
	{
		// Wait for the view to be shown before initializing
		if (view != this)
			return;

		// Unsubscribes at once, so the startup sequence runs only the first time this view is
		// shown.
		UIManager.OnShowedView -= ShowedView;

		ProcessingModal.PreventDisplay = true;

		StartCoroutine(ValidateProfile());
		StartCoroutine(ValidateProfileTimeout());
	}

	public void LogoClicked()
	{
		clickCount++;
	}

	private IEnumerator ValidateProfile()
	{
		while (Preference.ActiveProfile == null)
		{
			yield return null;
		}

		// Stops the 5-second timeout before GetServerStatus starts its watchdog; reversing the
		// order would cancel the watchdog too.
		StopAllCoroutines();

		GetServerStatus();
	}

	private IEnumerator ValidateProfileTimeout()
	{
		yield return new WaitForSeconds(5.0F);

		StopAllCoroutines();

		// No profile appeared in time, so one is loaded under a fixed key.
		Preference.Load("0000");

		GetServerStatus();
	}

	private void GetServerStatus()
    {
        WebCallManager.OnGetServerStatus += AttemptGetServerStatus;
        Manager<WebCallManager>.Instance.GetServerStatus(10.0F);

		// If no status answer arrives within 30 seconds, the maintenance screen opens and the
		// handler is removed so a late answer is ignored.
		StartCoroutine(GetServerStatusTimeout());
    }

	private IEnumerator GetServerStatusTimeout()
	{
		yield return new WaitForSeconds(30.0F);

		WebCallManager.OnGetServerStatus -= AttemptGetServerStatus;
		StopAllCoroutines();

		UIManager.ShowView<MaintenanceScreen>(ViewLayers.Main);
	}

    private void TransitionToHomeLoading()
    {
        bool showOnboarding = false;
        if (Preference.ActiveProfile != null)
        {
            showOnboarding = !Preference.ActiveProfile.HasKey("INITIAL_ONBOARDING");
        }
        HomeLoadingScreenInfo viewInfo = new HomeLoadingScreenInfo(showOnboarding ? HomeLoadingScreenInfo.EHomeLoading.ONBOARDING : HomeLoadingScreenInfo.EHomeLoading.MAIN_FLOW);
        // Three or more logo taps force onboarding even when the profile already has
        // INITIAL_ONBOARDING.
        if (clickCount >= 3)
        {
            viewInfo = new HomeLoadingScreenInfo(HomeLoadingScreenInfo.EHomeLoading.ONBOARDING);
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // While offline, the transition waits for the reconnect event.
            NetworkUnavailableScreen.OnReconnect += () =>
            {
                LoadingScreenManager.ManualTransition(typeof(HomeLoadingScreen), viewInfo);
            };
            UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Modal);
        }
        else
        {
            LoadingScreenManager.ManualTransition(typeof(HomeLoadingScreen), viewInfo);
        }
    }

	private void AttemptGetServerStatus(string error)
	{
		WebCallManager.OnGetServerStatus -= AttemptGetServerStatus;
		StopAllCoroutines();

		if (string.IsNullOrEmpty(error))
		{
			// A maintenanceMode of 1 sends the player to MaintenanceScreen with the server's
			// message instead of continuing.
			if (Manager<WebCallManager>.Instance.maintenanceMode == 1)
			{
				MaintenanceViewInfo viewInfo = new MaintenanceViewInfo(null, Manager<WebCallManager>.Instance.maintenanceMessage);
				UIManager.ShowView<MaintenanceScreen>(ViewLayers.Main, viewInfo);
			}
			else
			{
				TransitionToHomeLoading();
			}
		}
		else
		{
			// After an error with no connectivity, the status call is retried on reconnect.
			// Otherwise the maintenance screen opens, with a message only if one was set.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				NetworkUnavailableScreen.OnReconnect += () =>
				{
					GetServerStatus();
				};

				UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Modal);
			}
			else if (!string.IsNullOrEmpty(Manager<WebCallManager>.Instance.maintenanceMessage))
			{
				MaintenanceViewInfo viewInfo = new MaintenanceViewInfo(null, Manager<WebCallManager>.Instance.maintenanceMessage);
				UIManager.ShowView<MaintenanceScreen>(ViewLayers.Main, viewInfo);
			}
			else
			{
				UIManager.ShowView<MaintenanceScreen>(ViewLayers.Main);
			}
		}	
	}
}
