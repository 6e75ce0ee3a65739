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
    private static List<Type> RecordShownViews()
    {
        List<Type> shown = new List<Type>();
        UIManager.OnShowedView += (view, info) => shown.Add(view.GetType());
        return shown;
    }

    [Fact]
    public void FirstRunGoesFromSplashThroughHomeLoadingToOnboarding()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            List<Type> shown = RecordShownViews();

            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(OnboardingScreen)), string.Join(",", shown));
            Assert.Equal(new[] { typeof(SplashScreen), typeof(HomeLoadingScreen), typeof(OnboardingScreen) }, shown.Distinct());
            Assert.False(string.IsNullOrEmpty(Preference.ActiveProfile.GetValue<string>("ACCOUNT_ADMIN_TOKEN")));
        }
    }
}
