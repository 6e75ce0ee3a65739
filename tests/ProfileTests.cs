// The profile jobs: profile view, edit country and state, change password, profile picture, date picker, log out.
using System;
using System.IO;
using System.Linq;
using ImageAndVideoPicker;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ProfileTests
{
    // The screen is up and its own first calls have come back (a tap while a call runs does nothing).
    private static T Shown<T>() where T : View
    {
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<T>() != null && !UIManager.Transitioning && !WebCallManager.IsProcessingRequest), typeof(T).Name + " not shown");
        return UIManager.GetInstance<T>();
    }

    private static TMPro.TextMeshProUGUI Text(Component owner, string field)
    {
        return Harness.Field<TMPro.TextMeshProUGUI>(owner, field);
    }

    // The navigation bar's profile tab shows the profile screen this way; the screen is ready once the name shows.
    private static ProfileScreen OpenProfile()
    {
        UIManager.ShowView(typeof(ProfileScreen));
        ProfileScreen screen = Shown<ProfileScreen>();
        Assert.True(Harness.StepUntil(() => Text(screen, "nameField").gameObject.activeSelf));
        return screen;
    }

    private static Server.Account Account(WebApplication server, string email = "player@example.com")
    {
        return ((Server.Store)server.Services.GetService(typeof(Server.Store))).FindAccount(email);
    }

    // Opens the list and taps the item: items share one name, so the tap goes to the object itself.
    private static void TapItem(UDropdown dropdown, string text)
    {
        Harness.Tap(Harness.Field<UButton>(dropdown, "button"));
        UDropdownItem item = dropdown.GetComponentsInChildren<UDropdownItem>().First(i => i.Text.text == text);
        ExecuteEvents.ExecuteHierarchy(item.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Harness.Step(Harness.Frame);
    }

    [Fact]
    public void ProfileShowsTheAccountWithoutCountryAndLocksItsButtonsWhileAPromptIsOpen()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            ProfileScreen screen = OpenProfile();
            Assert.Equal("Pat Player", Text(screen, "nameField").text);
            Assert.Equal("Email: player@example.com", Text(screen, "emailField").text);
            Assert.False(Text(screen, "countryField").gameObject.activeSelf);
            Assert.False(Text(screen, "countrySubdivisionField").gameObject.activeSelf);
            UnityEngine.UI.RawImage picture = Harness.Field<UnityEngine.UI.RawImage>(screen, "profilePicture");
            Assert.True(Harness.StepUntil(() => picture.texture != null));
            Assert.Equal(4, Manager<AccountManager>.Instance.CountriesInfo.Count);

            UButton logout = Harness.Field<UButton>(screen, "logoutBtn");
            screen.OnPrivacyPolicyClicked();
            PrivacyPolicyScreen privacy = Shown<PrivacyPolicyScreen>();
            Assert.False(logout.enabled);
            UIManager.CloseView(privacy);
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<PrivacyPolicyScreen>() == null));
            Assert.True(logout.enabled);
        }
    }

    [Fact]
    public void CountryAndStateChosenInTheDropdownsShowOnTheProfileAlsoAfterARestart()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            OpenProfile().EditProfile();
            ProfileEditScreen edit = Shown<ProfileEditScreen>();
            UDropdown country = Harness.Field<UDropdown>(edit, "countryDropdown");
            UDropdown state = Harness.Field<UDropdown>(edit, "countrySubdivisionDropdown");
            Assert.False(state.gameObject.activeSelf);

            TapItem(country, "Canada");
            Assert.False(Harness.Field<GameObject>(country, "scrollObject").activeSelf);
            Assert.Equal("CA", country.HiddenValue);
            Assert.True(state.gameObject.activeSelf);
            Assert.Equal("Province", state.Label.text);
            TapItem(state, "Quebec");
            edit.SaveChanges();

            ProfileScreen screen = Shown<ProfileScreen>();
            Assert.Equal("Country: Canada", Text(screen, "countryField").text);
            Assert.Equal("Province: Quebec", Text(screen, "countrySubdivisionField").text);
            Assert.Equal("QC", Account(server).State);
            Manager<ProfileInfoManager>.Instance.cachedProfile = null;
            Manager<ProfileInfoManager>.Instance.LoadCachedProfile();
            Assert.Equal("CA", Manager<ProfileInfoManager>.Instance.cachedProfile.country);
            Harness.Step(1f);

            Harness.Boot(server.Urls.First(), Harness.Prefs);
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
            screen = OpenProfile();
            Assert.True(Harness.StepUntil(() => Text(screen, "countrySubdivisionField").gameObject.activeSelf));
            Assert.Equal("Country: Canada", Text(screen, "countryField").text);
            Assert.Equal("Province: Quebec", Text(screen, "countrySubdivisionField").text);

            screen.EditProfile();
            edit = Shown<ProfileEditScreen>();
            Assert.Equal("Canada", Harness.Field<UDropdown>(edit, "countryDropdown").Input.text);
            Assert.Equal("Quebec", Harness.Field<UDropdown>(edit, "countrySubdivisionDropdown").Input.text);
        }
    }

    [Fact]
    public void TheProfileLabelsAUsStateAndShowsNoSubdivisionOutsideCanadaAndTheUs()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            ProfileInfo us = new ProfileInfo { firstName = "Al", lastName = "Bo", email = "al@example.com", country = "US", subdivision = "NY", encodedProfilePicture = "/api/profile/picture/default.png" };
            UIManager.ShowView(typeof(ProfileScreen), ViewLayers.Main, new ProfileViewInfo(us));
            ProfileScreen screen = Shown<ProfileScreen>();
            Assert.True(Harness.StepUntil(() => Text(screen, "countryField").gameObject.activeSelf));
            Assert.Equal("Country: United States", Text(screen, "countryField").text);
            Assert.Equal("State: New York", Text(screen, "countrySubdivisionField").text);
            Assert.Equal("Quebec", Manager<AccountManager>.Instance.CountriesInfo["CA"].States["QC"]);
            Assert.Empty(Manager<AccountManager>.Instance.CountriesInfo["FR"].States);

            ProfileInfo fr = new ProfileInfo { firstName = "Al", lastName = "Bo", country = "FR", subdivision = "QC", encodedProfilePicture = "/api/profile/picture/default.png" };
            UIManager.ShowView(typeof(HomeScreen));
            Shown<HomeScreen>();
            UIManager.ShowView(typeof(ProfileScreen), ViewLayers.Main, new ProfileViewInfo(fr));
            screen = Shown<ProfileScreen>();
            Assert.True(Harness.StepUntil(() => Text(screen, "countryField").gameObject.activeSelf));
            Assert.Equal("Country: France", Text(screen, "countryField").text);
            Assert.False(Text(screen, "countrySubdivisionField").gameObject.activeSelf);
        }
    }

    private static ProfilePasswordScreen OpenPasswordScreen(ProfileScreen profile)
    {
        Harness.Tap(profile.transform.Find("passwordBtn").GetComponent<UButton>());
        return Shown<ProfilePasswordScreen>();
    }

    [Fact]
    public void ChangingThePasswordRefusesAWrongCurrentOneThenOnlyTheNewOneSignsIn()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            ProfilePasswordScreen screen = OpenPasswordScreen(OpenProfile());
            UInputField current = Harness.Field<UInputField>(screen, "currentPasswordField");
            Harness.Enter(current, "wrong1");
            Harness.Enter(Harness.Field<UInputField>(screen, "newPasswordField"), "fresh55");
            Harness.Enter(Harness.Field<UInputField>(screen, "confirmNewPasswordField"), "fresh55");
            screen.SaveChanges();
            Assert.True(Harness.StepUntil(() => current.Error.gameObject.activeSelf));
            Assert.Equal("The current password is wrong.", current.Error.text);

            Harness.Enter(current, "secret1");
            screen.SaveChanges();
            Shown<ProfileScreen>();
            Assert.Equal("fresh55", Account(server).Password);

            Harness.Boot(server.Urls.First());
            Shown<OnboardingScreen>().SignIn();
            SignInScreen signIn = Shown<SignInScreen>();
            Harness.Enter(Harness.Field<UInputField>(signIn, "emailField"), "player@example.com");
            Harness.Enter(Harness.Field<UInputField>(signIn, "passwordField"), "secret1");
            signIn.LogIn();
            Assert.True(Harness.StepUntil(() => Harness.Field<GameObject>(signIn, "errorMessage").activeSelf));
            Harness.Enter(Harness.Field<UInputField>(signIn, "passwordField"), "fresh55");
            signIn.LogIn();
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
        }
    }

    [Fact]
    public void PasswordChecksShowRequiredTooShortAndMismatchErrorsAndSendNothing()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            ProfilePasswordScreen screen = OpenPasswordScreen(OpenProfile());
            UInputField current = Harness.Field<UInputField>(screen, "currentPasswordField");
            UInputField fresh = Harness.Field<UInputField>(screen, "newPasswordField");
            UInputField confirm = Harness.Field<UInputField>(screen, "confirmNewPasswordField");
            screen.SaveChanges();
            Assert.Equal("Current password is required.", current.Error.text);
            Assert.Equal("New password is required.", fresh.Error.text);
            Assert.Equal("Password confirmation is required.", confirm.Error.text);

            Harness.Enter(fresh, "abc");
            Assert.True(fresh.Error.gameObject.activeSelf);
            Assert.Equal("The password needs at least 5 characters.", fresh.Error.text);
            Harness.Enter(fresh, "abcdef");
            Assert.False(fresh.Error.gameObject.activeSelf);
            Harness.Enter(confirm, "abcdeg");
            Assert.True(confirm.Error.gameObject.activeSelf);
            Assert.Equal("The passwords do not match.", confirm.Error.text);
            Harness.Enter(current, "secret1");
            screen.SaveChanges();
            Harness.Step(1f);
            Assert.Equal(typeof(ProfilePasswordScreen), UIManager.CurrentMainViewType);
            Assert.Equal("secret1", Account(server).Password);
        }
    }
}
