// The account jobs: onboarding, sign-in, registration, password recovery, social sign-in, auto-login, log out, prompts.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using Xunit;

public class AccountTests
{
    private static T Shown<T>() where T : View
    {
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<T>() != null && !UIManager.Transitioning), typeof(T).Name + " not shown");
        return UIManager.GetInstance<T>();
    }

    private static bool On(GameObject dot)
    {
        return dot.GetComponent<PageDot>().transform.Find("onState").gameObject.activeSelf;
    }

    [Fact]
    public void OnboardingPagesByNextAndDragThenRegisterOpensRegistration()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            OnboardingScreen screen = Shown<OnboardingScreen>();
            var dots = Harness.Field<System.Collections.Generic.List<GameObject>>(screen, "PageDotsList");
            Assert.Equal(4, screen.onboardingPages.Count);

            screen.OnNextClicked();
            Harness.Step(1f);
            Assert.Equal(new[] { false, true, false, false }, dots.Select(On));

            Assert.True(DeviceConsole.Execute("drag scrollElements -200"));
            Harness.Step(1f);
            Assert.Equal(new[] { false, false, true, false }, dots.Select(On));
            Assert.True(screen.onboardingPages[2].art.activeSelf);

            screen.OnNextClicked();
            Harness.Step(1f);
            Assert.True(Harness.Field<GameObject>(screen, "SignInButton").activeSelf);
            Assert.False(Harness.Field<GameObject>(screen, "NextButton").activeSelf);

            screen.Register();
            Shown<RegistrationScreen>();
            Assert.True(Preference.ActiveProfile.HasKey("INITIAL_ONBOARDING"));
        }
    }

    [Fact]
    public void SignInTypesTheFieldsLogsInCachesTheProfileAndOpensHome()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn("player@example.com", "secret1");
            Assert.Equal("Pat", Manager<ProfileInfoManager>.Instance.cachedProfile.firstName);
            Assert.Equal("player@example.com", Preference.ActiveProfile.GetValue<string>("ACCOUNT_EMAIL"));
            Assert.False(string.IsNullOrEmpty(Preference.ActiveProfile.GetValue<string>("ACCOUNT_REFRESH_TOKEN")));
            Assert.True(Preference.ActiveProfile.HasKey("CACHED_PROFILE"));
        }
    }
}
