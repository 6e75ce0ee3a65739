// The account jobs: onboarding, sign-in, registration, password recovery, social sign-in, auto-login, log out, prompts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using Xunit;

public class AccountTests
{
    private static bool On(GameObject dot)
    {
        return dot.GetComponent<PageDot>().transform.Find("onState").gameObject.activeSelf;
    }

    [Fact]
    public void OnboardingPagesByNextAndDragThenRegisterOpensRegistration()
    {
        // Each test starts its own server and boots the app against that server's first URL. The
        // using block disposes the server when the test ends, whether it passes or fails.
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            OnboardingScreen screen = Harness.Shown<OnboardingScreen>();
            // The dots are looked up by field name as a string, so renaming that field only shows
            // up when the test runs. With On, the list turns into one flag per page, and the
            // single true entry marks the current page.
            var dots = Harness.Field<System.Collections.Generic.List<GameObject>>(screen, "PageDotsList");
            // The dot assertions below expect exactly four entries, indexes 0 to 3, one per
            // onboarding page.
            Assert.Equal(4, screen.onboardingPages.Count);

            // Next moves from page 0 to page 1. The one-second step lets the paging settle before
            // the dots are read.
            screen.OnNextClicked();
            Harness.Step(1f);
            Assert.Equal(new[] { false, true, false, false }, dots.Select(On));

            // Dragging the scroll content by -200 moves one page forward, from index 1 to index 2.
            // The assertion requires the console to report that it ran the command.
            Assert.True(DeviceConsole.Execute("drag scrollElements -200"));
            Harness.Step(1f);
            Assert.Equal(new[] { false, false, true, false }, dots.Select(On));
            Assert.True(screen.onboardingPages[2].art.activeSelf);

            // Next from the third page reaches the last page. There the Sign In button replaces
            // Next, so both buttons are checked.
            screen.OnNextClicked();
            Harness.Step(1f);
            Assert.True(Harness.Field<GameObject>(screen, "SignInButton").activeSelf);
            Assert.False(Harness.Field<GameObject>(screen, "NextButton").activeSelf);

            // Register leaves onboarding for the registration screen. The test then checks that
            // the profile holds the onboarding key; it checks only that the key exists, not its
            // value.
            screen.Register();
            Harness.Shown<RegistrationScreen>();
            Assert.True(Preference.ActiveProfile.HasKey("INITIAL_ONBOARDING"));
        }
    }

    [Fact]
    public void SignInTypesTheFieldsLogsInCachesTheProfileAndOpensHome()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            // After the sign-in flow ends, four things must have been stored: the server's first
            // name in the cached profile, the typed email, a non-empty refresh token and the
            // cached profile key.
            Harness.SignIn("player@example.com", "secret1");
            Assert.Equal("Pat", Manager<ProfileInfoManager>.Instance.cachedProfile.firstName);
            Assert.Equal("player@example.com", Preference.ActiveProfile.GetValue<string>("ACCOUNT_EMAIL"));
            Assert.False(string.IsNullOrEmpty(Preference.ActiveProfile.GetValue<string>("ACCOUNT_REFRESH_TOKEN")));
            Assert.True(Preference.ActiveProfile.HasKey("CACHED_PROFILE"));
        }
    }

    private static TMPro.TextMeshProUGUI Text(Component owner, string field)
    {
        return Harness.Field<TMPro.TextMeshProUGUI>(owner, field);
    }

    /// <summary>
    /// Reaches the sign-in screen the way a user does: boot, then the onboarding's Sign In path.
    /// Tests that begin at sign-in call this first.
    /// </summary>
    private static SignInScreen SignInScreenAfterOnboarding(WebApplication server)
    {
        Harness.Boot(server.Urls.First());
        Harness.Shown<OnboardingScreen>().SignIn();
        return Harness.Shown<SignInScreen>();
    }

    [Fact]
    public void SignInShowsTheErrorOfEachRefusal()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignInScreen screen = SignInScreenAfterOnboarding(server);
            UInputField email = Harness.Field<UInputField>(screen, "emailField");
            UInputField password = Harness.Field<UInputField>(screen, "passwordField");
            GameObject errorMessage = Harness.Field<GameObject>(screen, "errorMessage");

            // A badly formed address shows the field error at once, before any request. It uses
            // the same text as a server refusal, and the login button stays disabled.
            Harness.Enter(email, "not-an-email");
            Assert.True(email.Error.gameObject.activeSelf);
            Assert.Equal("Invalid email or password.", email.Error.text);
            Assert.False(Harness.Field<UButton>(screen, "loginButton").Interactable);

            // A well formed address clears the field error. Once both fields hold text the button
            // is enabled even though the password is wrong, because the password is only judged by
            // the server.
            Harness.Enter(email, "player@example.com");
            Assert.False(email.Error.gameObject.activeSelf);
            Harness.Enter(password, "wrong");
            Assert.True(Harness.Field<UButton>(screen, "loginButton").Interactable);
            // LogIn completes asynchronously. StepUntil advances frames until the screen's error
            // panel shows, and fails the assertion if it never does.
            screen.LogIn();
            Assert.True(Harness.StepUntil(() => errorMessage.activeSelf));
            Assert.Equal("Invalid email or password.", Text(screen, "errorDescription").text);

            // This address belongs to an account that is not activated (the status check in
            // another test returns account_not_activated for it). Signing in with it therefore
            // leads to the confirmation screen, not home.
            Harness.Enter(email, "new@example.com");
            Harness.Enter(password, "secret2");
            screen.LogIn();
            Harness.Shown<RegistrationConfirmationScreen>();
        }
    }

    [Fact]
    public void EmptyFieldsShowTheirRequiredErrors()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignInScreen screen = SignInScreenAfterOnboarding(server);
            // With both fields empty, LogIn sets each field's required error and sends no request,
            // so the web call manager must not be busy afterwards.
            screen.LogIn();
            Assert.Equal("Email is required.", Harness.Field<UInputField>(screen, "emailField").Error.text);
            Assert.Equal("Password is required.", Harness.Field<UInputField>(screen, "passwordField").Error.text);
            Assert.False(WebCallManager.IsProcessingRequest);
        }
    }

    /// <summary>
    /// Subscribes a handler that records the event's string, calls the manager, then steps frames
    /// until something arrives. Only null keeps the loop waiting, so an empty string counts as an
    /// answer. Handlers are added with += and never removed, so earlier ones stay on the static
    /// events. Each one only writes its own captured local, which is no longer read.
    /// </summary>
    private static string Run(Action<AccountManager> call, Action<AccountManager.AccountEventHandler> subscribe)
    {
        string result = null;
        subscribe(e => result = e);
        call(Manager<AccountManager>.Instance);
        Assert.True(Harness.StepUntil(() => result != null));
        return result;
    }

    [Fact]
    public void AccountPathsGiveTheErrorNamesTheScreensTest()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.Shown<OnboardingScreen>();
            Server.Store store = (Server.Store)server.Services.GetService(typeof(Server.Store));

            // Three account statuses: not activated, registered (an empty answer), and unknown.
            Assert.Equal("account_not_activated", Run(a => a.GetAccountStatus("new@example.com"), h => AccountManager.OnGetAccountStatus += h));
            Assert.Equal("", Run(a => a.GetAccountStatus("player@example.com"), h => AccountManager.OnGetAccountStatus += h));
            Assert.Equal("account_not_registered", Run(a => a.GetAccountStatus("nobody@example.com"), h => AccountManager.OnGetAccountStatus += h));
            // A confirmation mail is recorded in the server store's Mails list as "confirmation
            // to" plus the address.
            Assert.Equal("", Run(a => a.SendConfirmationEmail("new@example.com"), h => AccountManager.OnSendConfirmationEmail += h));
            Assert.Contains("confirmation to new@example.com", store.Mails);

            // The app token is no longer valid: the call gets a new one and runs once more.
            Preference.ActiveProfile.SetValue("ACCOUNT_ADMIN_TOKEN", "stale");
            // This address is already registered, so the refusal is EmailAlreadyTakenException.
            // This first registration is also the call that has to recover from the stale app
            // token set above.
            Assert.Equal("EmailAlreadyTakenException", Run(a => a.RegisterAccount("A", "B", "player@example.com", "secret9", false, "en"), h => AccountManager.OnRegularRegistration += h));
            // Each call breaks one rule: "a@b" is a badly formed address, "abc" is a 3-character
            // password, "xx" is an unsupported locale, and the empty first name is an invalid
            // parameter.
            Assert.Equal("InvalidEmailException", Run(a => a.RegisterAccount("A", "B", "a@b", "secret9", false, "en"), h => AccountManager.OnRegularRegistration += h));
            Assert.Equal("InvalidPasswordException", Run(a => a.RegisterAccount("A", "B", "a@example.com", "abc", false, "en"), h => AccountManager.OnRegularRegistration += h));
            Assert.Equal("LocaleNotSupportedException", Run(a => a.RegisterAccount("A", "B", "a@example.com", "abcde", false, "xx"), h => AccountManager.OnRegularRegistration += h));
            Assert.Equal("InvalidParameterException", Run(a => a.RegisterAccount("", "B", "a@example.com", "abcde", false, "en"), h => AccountManager.OnRegularRegistration += h));
            // An unknown social id gets account_not_registered. A registration with an unusable
            // social token gets facebook_api_problem.
            Assert.Equal("account_not_registered", Run(a => a.FacebookLogIn("fb:nobody"), h => AccountManager.OnFacebookLogin += h));
            Assert.Equal("facebook_api_problem", Run(a => a.FacebookRegisterAccount("garbage"), h => AccountManager.OnFacebookRegister += h));
        }
    }

    /// <summary>
    /// Types all five registration fields in order, so each field's own validation runs. It returns
    /// the screen so a call can be chained onto it.
    /// </summary>
    private static RegistrationScreen Fill(RegistrationScreen screen, string first, string last, string email, string password, string confirm)
    {
        Harness.Enter(Harness.Field<UInputField>(screen, "firstNameField"), first);
        Harness.Enter(Harness.Field<UInputField>(screen, "lastNameField"), last);
        Harness.Enter(Harness.Field<UInputField>(screen, "emailField"), email);
        Harness.Enter(Harness.Field<UInputField>(screen, "passwordField"), password);
        Harness.Enter(Harness.Field<UInputField>(screen, "confirmPasswordField"), confirm);
        return screen;
    }

    [Fact]
    public void RegistrationCreatesTheAccountConfirmsAndExploresHome()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.Shown<OnboardingScreen>().Register();
            // Matching 5-character passwords and filled names enable Register. Tapping the
            // subscribe toggle is what makes the stored account's Newsletter flag true.
            RegistrationScreen screen = Fill(Harness.Shown<RegistrationScreen>(), "Ann", "Lee", "ann@example.com", "hello5", "hello5");
            Assert.True(Harness.Field<UButton>(screen, "registerButton").Interactable);
            Harness.Tap(Harness.Field<UToggleButton>(screen, "subscribeToggle"));
            screen.Register();

            Harness.Shown<RegistrationConfirmationScreen>().Explore();
            // Home counts as ready only once it exists and shows at least one ProductDisplay
            // child, meaning its content has loaded.
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<HomeScreen>() != null && UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>().Length > 0));
            Assert.Equal("Ann", Manager<ProfileInfoManager>.Instance.cachedProfile.firstName);
            // The server store must hold the account with the chosen newsletter flag and password,
            // and the app must have kept the email.
            Server.Account account = ((Server.Store)server.Services.GetService(typeof(Server.Store))).FindAccount("ann@example.com");
            Assert.True(account.Newsletter);
            Assert.Equal("hello5", account.Password);
            Assert.Equal("ann@example.com", Preference.ActiveProfile.GetValue<string>("ACCOUNT_EMAIL"));
        }
    }

    [Fact]
    public void RegistrationRefusalsShowOnTheFieldsAndAnUnsupportedLocaleIsRetriedInEnglish()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.Shown<OnboardingScreen>().Register();
            RegistrationScreen screen = Harness.Shown<RegistrationScreen>();
            UInputField confirm = Harness.Field<UInputField>(screen, "confirmPasswordField");

            // Fill triggers validation field by field. The 3-character password gets the
            // 5-character minimum error, and the different confirmation gets the mismatch error,
            // before any request is sent.
            Fill(screen, "Ann", "Lee", "player@example.com", "abc", "abd");
            Assert.Equal("The password needs at least 5 characters.", Harness.Field<UInputField>(screen, "passwordField").Error.text);
            Assert.Equal("The passwords do not match.", confirm.Error.text);

            // A valid form with a taken address is refused by the server. The refusal shows both
            // the screen's error panel and the email field's error text.
            Fill(screen, "Ann", "Lee", "player@example.com", "hello5", "hello5");
            screen.Register();
            Assert.True(Harness.StepUntil(() => Harness.Field<GameObject>(screen, "errorMessage").activeSelf));
            Assert.Equal("This email is already taken.", Harness.Field<UInputField>(screen, "emailField").Error.text);

            // The device's language is one the server does not take: the code registers again in English.
            typeof(Localization.LocalizationManager).GetField("current", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, "fr");
            // A fresh address means the locale is the only thing the server can refuse. The stored
            // account's locale of "en" shows that the second, English attempt is the one that
            // succeeded.
            Fill(screen, "Bo", "Ng", "bo@example.com", "secret7", "secret7");
            screen.Register();
            Harness.Shown<RegistrationConfirmationScreen>();
            Server.Account account = ((Server.Store)server.Services.GetService(typeof(Server.Store))).FindAccount("bo@example.com");
            Assert.Equal("secret7", account.Password);
            Assert.Equal("en", account.Locale);
        }
    }

    [Fact]
    public void ForgotPasswordSendsTheMailAndClosesOrShowsTheRefusal()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignInScreen signIn = SignInScreenAfterOnboarding(server);
            // The address typed on the sign-in screen is carried into the prompt's email field, as
            // the next assertion checks.
            Harness.Enter(Harness.Field<UInputField>(signIn, "emailField"), "nobody@example.com");
            signIn.ForgotPassword();
            ForgotPasswordPrompt prompt = Harness.Shown<ForgotPasswordPrompt>();
            UInputField email = Harness.Field<UInputField>(prompt, "emailField");
            Assert.Equal("nobody@example.com", email.CurrentText);

            // An unknown address is refused on the prompt's own email field, and the prompt stays
            // open.
            prompt.RecoverPassword();
            Assert.True(Harness.StepUntil(() => email.Error.gameObject.activeSelf));
            Assert.Equal("No account is registered with this email.", email.Error.text);

            // A known address makes the prompt close itself. The wait allows up to 10 seconds, and
            // the server records the recovery mail.
            Harness.Enter(email, "player@example.com");
            prompt.RecoverPassword();
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<ForgotPasswordPrompt>() == null, 10f));
            Assert.Contains("recoverpassword to player@example.com", ((Server.Store)server.Services.GetService(typeof(Server.Store))).Mails);
        }
    }

    [Fact]
    public void SocialRegistrationThenSocialSignInAfterLogOut()
    {
        using (WebApplication server = Harness.StartServer())
        {
            // A fresh social user id on each run means the registration below creates a new social
            // account in the store.
            FB.LocalUserId = "tester-" + Guid.NewGuid().ToString("N");
            Harness.Boot(server.Urls.First());
            Harness.Shown<OnboardingScreen>().Register();
            // Registering with Facebook goes straight to home with no confirmation screen. The
            // store then holds a social account under that id.
            Harness.Shown<RegistrationScreen>().RegisterWithFacebook();
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
            string first = FB.LocalUserId;
            Assert.NotNull(((Server.Store)server.Services.GetService(typeof(Server.Store))).FindSocialAccount(first));

            // A later start keeps the social session: the user's choices stay under its id.
            Harness.Boot(server.Urls.First(), Harness.Prefs);
            // The wait also requires the view transition to finish, so the user id is read only
            // after the automatic sign-in has settled.
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen) && !UIManager.Transitioning));
            Assert.Equal(first, Manager<AccountManager>.Instance.GetUserID());

            // LogOut must also end the Facebook session.
            Manager<AccountManager>.Instance.LogOut();
            Assert.False(FB.IsLoggedIn);
            // A second, new social id signs in through the sign-in screen and still reaches home.
            // The assertion expects the cached profile's first name to equal that id.
            FB.LocalUserId = "second-" + Guid.NewGuid().ToString("N");
            UIManager.ShowView<SignInScreen>();
            Harness.Shown<SignInScreen>().ConnectWithFacebook();
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen) && !UIManager.Transitioning));
            Assert.Equal(FB.LocalUserId, Manager<ProfileInfoManager>.Instance.cachedProfile.firstName);
        }
    }

    [Fact]
    public void ALaterStartSignsInByItselfRefreshingAnExpiredTokenOnceUntilLogOut()
    {
        // The server is started with a one-second token lifetime, so the access token can expire
        // between two starts.
        using (WebApplication server = Harness.StartServer("--TokenLifetimeSeconds", "1"))
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            // The first refresh token is kept for comparison. The wait lasts until an access token
            // is stored and the prefs file exists on disk for the next boot to read.
            string refresh = Preference.ActiveProfile.GetValue<string>("ACCOUNT_REFRESH_TOKEN");
            Assert.True(Harness.StepUntil(() => Preference.ActiveProfile.GetValue<string>("ACCOUNT_TOKEN") != null && File.Exists(Harness.Prefs)));
            Harness.Step(0.7f);
            // A real 1.1-second sleep, on top of the stepped game time, lets the one-second token
            // run out before the reboot.
            System.Threading.Thread.Sleep(1100);

            // Reboots from the same prefs file while recording every view shown. If home is never
            // reached, the assertion message lists those views.
            Harness.Boot(server.Urls.First(), Harness.Prefs);
            List<Type> shown = new List<Type>();
            UIManager.OnShowedView += (view, info) => shown.Add(view.GetType());
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)), string.Join(",", shown));
            // The automatic sign-in must never show the sign-in screen. A new refresh token proves
            // that a refresh took place.
            Assert.DoesNotContain(typeof(SignInScreen), shown);
            Assert.NotEqual(refresh, Preference.ActiveProfile.GetValue<string>("ACCOUNT_REFRESH_TOKEN"));

            // LogOut removes the access token and the cached profile from the active profile.
            Manager<AccountManager>.Instance.LogOut();
            Assert.False(Preference.ActiveProfile.HasKey("ACCOUNT_TOKEN"));
            Assert.False(Preference.ActiveProfile.HasKey("CACHED_PROFILE"));
            Harness.Step(1f);

            // With no stored token, the next start ends on the sign-in screen.
            Harness.Boot(server.Urls.First(), Harness.Prefs);
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(SignInScreen)));
        }
    }

    [Fact]
    public void ASocialTokenRefreshThatFailsOfflineKeepsTheSignedInUser()
    {
        using (WebApplication server = Harness.StartServer())
        {
            FB.LocalUserId = "tester-" + Guid.NewGuid().ToString("N");
            Harness.Boot(server.Urls.First());
            Harness.Shown<OnboardingScreen>().Register();
            Harness.Shown<RegistrationScreen>().RegisterWithFacebook();
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
            // Marks the app unreachable before the social token refresh, so the refresh cannot get
            // through. The Facebook user id must still be the one that registered.
            Application.SetReachable(false);
            Manager<FacebookManager>.Instance.RefreshToken();
            Assert.Equal(FB.LocalUserId, Manager<FacebookManager>.Instance.UserId);
        }
    }
}
