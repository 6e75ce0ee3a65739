// The start job: splash, then the route the server status decides.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Each view UIManager reports through OnShowedView is added to the returned list by type, in
    /// the order shown. The handler stays subscribed for the rest of the test, so views shown after
    /// this call keep being recorded, and views shown before it are not.
    /// </summary>
    private static List<Type> RecordShownViews()
    {
        List<Type> shown = new List<Type>();
        UIManager.OnShowedView += (view, info) => shown.Add(view.GetType());
        return shown;
    }

    [Fact]
    public void FirstRunGoesFromSplashThroughHomeLoadingToOnboarding()
    {
        // The using block disposes the server when the test ends, so it must not be used outside
        // this block.
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            List<Type> shown = RecordShownViews();

            // If the onboarding screen never becomes the main view, the failure message lists the
            // view types shown so far, joined by commas.
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(OnboardingScreen)), string.Join(",", shown));
            // Distinct drops repeats and keeps the order of first appearance. A view shown twice
            // still passes, but splash, home loading and onboarding must first appear in that
            // order, and no other view may appear.
            Assert.Equal(new[] { typeof(SplashScreen), typeof(HomeLoadingScreen), typeof(OnboardingScreen) }, shown.Distinct());
            Assert.False(string.IsNullOrEmpty(Preference.ActiveProfile.GetValue<string>("ACCOUNT_ADMIN_TOKEN")));
            Assert.True(Localization.LocalizationManager.Loaded);
        }
    }

    [Fact]
    public void MaintenanceShowsTheServersMessageAndTryAgainGoesBackThroughTheSplash()
    {
        // The extra arguments set maintenance mode to 1 and give the message the screen must show.
        using (WebApplication server = Harness.StartServer("--MaintenanceMode", "1", "--MaintenanceMessage", "Back at five"))
        {
            Harness.Boot(server.Urls.First());
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(MaintenanceScreen)));
            MaintenanceScreen screen = UIManager.GetInstance<MaintenanceScreen>();
            // The message is read from the TextMeshPro text on the screen's child object named
            // "message".
            Assert.Equal("Back at five", screen.transform.Find("message").GetComponent<TMPro.TextMeshProUGUI>().text);

            // Recording starts after the maintenance screen is already up, so only the views shown
            // by the retry are counted.
            List<Type> shown = RecordShownViews();
            screen.OnTryAgain();
            Assert.True(Harness.StepUntil(() => shown.Count == 2));
            Assert.Equal(new[] { typeof(SplashScreen), typeof(MaintenanceScreen) }, shown);
        }
    }

    [Fact]
    public void WithoutNetworkOrServerTheScreensSplashChoosesCarryOnOnceTheyAreBack()
    {
        // Port 0 makes the OS pick a free port. The listener is stopped at once, so the URL points
        // at a port nothing listens on, and the test reuses it for a real server later.
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        Harness.Boot(url);
        Application.SetReachable(false);
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<NetworkUnavailableScreen>() != null));

        // Network is back but the server is still down, so TryAgain must end on the maintenance
        // screen, close the network screen and leave OnReconnect with no handler.
        Application.SetReachable(true);
        UIManager.GetInstance<NetworkUnavailableScreen>().TryAgain();
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(MaintenanceScreen)));
        Assert.Null(UIManager.GetInstance<NetworkUnavailableScreen>());
        Assert.True(NetworkUnavailableScreen.OnReconnect == null);

        // The new server binds the same URL the app already booted with, so OnTryAgain can now
        // reach it and carry on to onboarding.
        using (WebApplication server = Harness.StartServer("--urls", url))
        {
            UIManager.GetInstance<MaintenanceScreen>().OnTryAgain();
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(OnboardingScreen)));
        }
    }

    [Fact]
    public void HomeLoadingAsksAgainForTheAppTokenAfterReconnectingAndCarriesOn()
    {
        string data = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(data, "{\"clients\": [], \"accounts\": []}");
        WebApplication refusing = Harness.StartServer("--DataFile", data);
        string url = refusing.Urls.First();
        Harness.Boot(url);
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<NetworkUnavailableScreen>() != null));
        Assert.Equal(typeof(SplashScreen), UIManager.CurrentMainViewType);
        // The server is stopped and waited on before the next server starts, because that server
        // must bind the same URL.
        refusing.StopAsync().Wait();

        using (WebApplication server = Harness.StartServer("--urls", url))
        {
            UIManager.GetInstance<NetworkUnavailableScreen>().TryAgain();
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(OnboardingScreen)));
        }
    }

    [Fact]
    public void TryAgainWhileStillOfflineTakesTheSpinnerDownAndKeepsTheScreen()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            // The network is reported unreachable before the network screen is requested, so its
            // TryAgain runs while still offline.
            Application.SetReachable(false);
            Harness.Shown<NetworkUnavailableScreen>().TryAgain();
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<ProcessingModal>() != null));
            // The second argument, 5f, bounds how long StepUntil waits for the processing modal to
            // go away. The network screen must still be there afterwards.
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<ProcessingModal>() == null, 5f));
            Assert.NotNull(UIManager.GetInstance<NetworkUnavailableScreen>());
        }
    }

    [Fact]
    public void EndLoadingClosesALoadingViewWhoseTransitionStartedNoCoroutine()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Application.SetReachable(false);
            Harness.Shown<NetworkUnavailableScreen>();
            // A transition to HomeLoadingScreen is started directly with NONE as its info.
            // EndLoading must then close that view anyway.
            LoadingScreenManager.CoroutineTransition(typeof(HomeLoadingScreen), null, new HomeLoadingScreenInfo(HomeLoadingScreenInfo.EHomeLoading.NONE));
            Harness.Shown<HomeLoadingScreen>();
            Manager<LoadingScreenManager>.Instance.EndLoading();
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<HomeLoadingScreen>() == null));
        }
    }
}
