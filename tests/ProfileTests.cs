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

/// <summary>
/// Each test starts its own server with Harness.StartServer, drives the app through Harness,
/// UIManager and the manager singletons, and checks both the screen's fields and the account the
/// server stored; the using block stops the server when the test ends.
/// </summary>
public class ProfileTests
{
    // The screen is up and its own first calls have come back (a tap while a call runs does nothing).
    private static T Shown<T>() where T : View
    {
        // StepUntil advances frames until all three conditions hold at once, and Assert.True fails
        // with the view's type name if they never do; the instance is looked up again after the
        // wait.
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<T>() != null && !UIManager.Transitioning && !WebCallManager.IsProcessingRequest), typeof(T).Name + " not shown");
        return UIManager.GetInstance<T>();
    }

    private static TMPro.TextMeshProUGUI Text(Component owner, string field)
    {
        // Reads the TextMeshProUGUI the owner keeps under the given field name, so renaming that
        // field in a screen breaks every test that reads it.
        return Harness.Field<TMPro.TextMeshProUGUI>(owner, field);
    }

    // Until the calls the screen started are answered (the bar takes no tap while they run).
    private static void Settle()
    {
        // The fixed one-second step comes first so that calls started just before have begun;
        // otherwise the wait below could pass while nothing is running yet.
        Harness.Step(1f);
        // All three flags must be off together: a forced processing modal, the modal's own request
        // flag and a running web call.
        Assert.True(Harness.StepUntil(() => !ProcessingModal.ForceDisplay && !ProcessingModal.IsProcessingRequest && !WebCallManager.IsProcessingRequest));
    }

    private static void SignIn(WebApplication server)
    {
        // No saved prefs are passed here, unlike the restarts further down that pass Harness.Prefs
        // to keep what the app stored.
        Harness.Boot(server.Urls.First());
        Harness.SignIn();
        Settle();
    }

    // The navigation bar's profile tab shows the profile screen this way; the screen is ready once the name shows.
    private static ProfileScreen OpenProfile()
    {
        // Settles first so the sign-in calls are done before the view is switched.
        Settle();
        UIManager.ShowView(typeof(ProfileScreen));
        ProfileScreen screen = Shown<ProfileScreen>();
        Assert.True(Harness.StepUntil(() => Text(screen, "nameField").gameObject.activeSelf));
        return screen;
    }

    private static Server.Account Account(WebApplication server, string email = "player@example.com")
    {
        // Fetches the server's Store from its services and finds the account by email; the default
        // is the player every SignIn uses, so tests can read what the server really stored.
        return ((Server.Store)server.Services.GetService(typeof(Server.Store))).FindAccount(email);
    }

    // Opens the list and taps the item: items share one name, so the tap goes to the object itself.
    private static void TapItem(UDropdown dropdown, string text)
    {
        // The dropdown's own button is tapped first to open the list, because the items are looked
        // for among the dropdown's children.
        Harness.Tap(Harness.Field<UButton>(dropdown, "button"));
        // First throws when no item carries that text, which fails the test at this point.
        UDropdownItem item = dropdown.GetComponentsInChildren<UDropdownItem>().First(i => i.Text.text == text);
        // The click is sent straight to the item's object and bubbles up its hierarchy, so no
        // lookup by name is involved.
        ExecuteEvents.ExecuteHierarchy(item.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        // One frame lets the dropdown apply the chosen item.
        Harness.Step(Harness.Frame);
    }

    [Fact]
    public void ProfileShowsTheAccountWithoutCountryAndLocksItsButtonsWhileAPromptIsOpen()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            ProfileScreen screen = OpenProfile();
            Assert.Equal("Pat Player", Text(screen, "nameField").text);
            Assert.Equal("Email: player@example.com", Text(screen, "emailField").text);
            // The seeded account has no country, so both the country and the subdivision fields
            // stay hidden.
            Assert.False(Text(screen, "countryField").gameObject.activeSelf);
            Assert.False(Text(screen, "countrySubdivisionField").gameObject.activeSelf);
            UnityEngine.UI.RawImage picture = Harness.Field<UnityEngine.UI.RawImage>(screen, "profilePicture");
            // The picture arrives after the name, so the test steps until the texture is set.
            Assert.True(Harness.StepUntil(() => picture.texture != null));
            // The country list the server sends holds four countries.
            Assert.Equal(4, Manager<AccountManager>.Instance.CountriesInfo.Count);

            UButton logout = Harness.Field<UButton>(screen, "logoutBtn");
            // Opening the privacy policy from the profile must lock the profile's buttons until it
            // closes; log out stands for them here.
            screen.OnPrivacyPolicyClicked();
            PrivacyPolicyScreen privacy = Shown<PrivacyPolicyScreen>();
            Assert.False(logout.enabled);
            UIManager.CloseView(privacy);
            // Closing is not immediate, so the test steps until the policy instance is gone before
            // checking the button again.
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<PrivacyPolicyScreen>() == null));
            Assert.True(logout.enabled);
        }
    }

    [Fact]
    public void CountryAndStateChosenInTheDropdownsShowOnTheProfileAlsoAfterARestart()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            OpenProfile().EditProfile();
            ProfileEditScreen edit = Shown<ProfileEditScreen>();
            UDropdown country = Harness.Field<UDropdown>(edit, "countryDropdown");
            UDropdown state = Harness.Field<UDropdown>(edit, "countrySubdivisionDropdown");
            // The state dropdown stays hidden until a country that has states is chosen.
            Assert.False(state.gameObject.activeSelf);

            TapItem(country, "Canada");
            // Choosing an item closes the list.
            Assert.False(Harness.Field<GameObject>(country, "scrollObject").activeSelf);
            // HiddenValue holds the country code, while the list shows the country name.
            Assert.Equal("CA", country.HiddenValue);
            Assert.True(state.gameObject.activeSelf);
            // Canada's subdivisions are labelled as provinces.
            Assert.Equal("Province", state.Label.text);
            TapItem(state, "Quebec");
            // Saving returns to the profile screen, which the next Shown waits for.
            edit.SaveChanges();

            ProfileScreen screen = Shown<ProfileScreen>();
            Assert.Equal("Country: Canada", Text(screen, "countryField").text);
            Assert.Equal("Province: Quebec", Text(screen, "countrySubdivisionField").text);
            // The server stores the code of the state, not its name.
            Assert.Equal("QC", Account(server).State);
            // Clearing the in-memory profile and loading the cached one shows that the chosen
            // country was written to the stored copy as well.
            Manager<ProfileInfoManager>.Instance.cachedProfile = null;
            Manager<ProfileInfoManager>.Instance.LoadCachedProfile();
            Assert.Equal("CA", Manager<ProfileInfoManager>.Instance.cachedProfile.country);
            Harness.Step(1f);

            // Booting with Harness.Prefs keeps what the app stored, so it signs in by itself and
            // lands on HomeScreen without the sign-in steps.
            Harness.Boot(server.Urls.First(), Harness.Prefs);
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
            screen = OpenProfile();
            // The subdivision field can show after the name that OpenProfile waits for, so the
            // test waits on it too.
            Assert.True(Harness.StepUntil(() => Text(screen, "countrySubdivisionField").gameObject.activeSelf));
            Assert.Equal("Country: Canada", Text(screen, "countryField").text);
            Assert.Equal("Province: Quebec", Text(screen, "countrySubdivisionField").text);

            screen.EditProfile();
            edit = Shown<ProfileEditScreen>();
            // The edit screen opens with the saved country and state already filled in by name.
            Assert.Equal("Canada", Harness.Field<UDropdown>(edit, "countryDropdown").Input.text);
            Assert.Equal("Quebec", Harness.Field<UDropdown>(edit, "countrySubdivisionDropdown").Input.text);
        }
    }

    [Fact]
    public void TheProfileLabelsAUsStateAndShowsNoSubdivisionOutsideCanadaAndTheUs()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            ProfileInfo us = new ProfileInfo { firstName = "Al", lastName = "Bo", email = "al@example.com", country = "US", subdivision = "NY", encodedProfilePicture = "/api/profile/picture/default.png" };
            // A ProfileViewInfo makes the screen show this profile instead of the signed-in
            // account.
            UIManager.ShowView(typeof(ProfileScreen), ViewLayers.Main, new ProfileViewInfo(us));
            ProfileScreen screen = Shown<ProfileScreen>();
            Assert.True(Harness.StepUntil(() => Text(screen, "countryField").gameObject.activeSelf));
            Assert.Equal("Country: United States", Text(screen, "countryField").text);
            // A US subdivision is labelled as a state, and its code is turned into the state's
            // name.
            Assert.Equal("State: New York", Text(screen, "countrySubdivisionField").text);
            // The country list maps each country code to its subdivisions, keyed by code with the
            // name as value.
            Assert.Equal("Quebec", Manager<AccountManager>.Instance.CountriesInfo["CA"].States["QC"]);
            Assert.Empty(Manager<AccountManager>.Instance.CountriesInfo["FR"].States);

            // QC is a Canadian code; since France has no subdivisions in the list, the subdivision
            // field stays hidden even though the profile carries one.
            ProfileInfo fr = new ProfileInfo { firstName = "Al", lastName = "Bo", country = "FR", subdivision = "QC", encodedProfilePicture = "/api/profile/picture/default.png" };
            // Going to HomeScreen and settling first means the French profile comes through a new
            // ShowView rather than being laid over the screen already shown.
            UIManager.ShowView(typeof(HomeScreen));
            Shown<HomeScreen>();
            Settle();
            UIManager.ShowView(typeof(ProfileScreen), ViewLayers.Main, new ProfileViewInfo(fr));
            screen = Shown<ProfileScreen>();
            Assert.True(Harness.StepUntil(() => Text(screen, "countryField").gameObject.activeSelf));
            Assert.Equal("Country: France", Text(screen, "countryField").text);
            Assert.False(Text(screen, "countrySubdivisionField").gameObject.activeSelf);
        }
    }

    private static ProfilePasswordScreen OpenPasswordScreen(ProfileScreen profile)
    {
        // The password button is found by its child path under the profile screen, not by a field;
        // if that child is missing, Find returns null and the test fails on GetComponent.
        Harness.Tap(profile.transform.Find("passwordBtn").GetComponent<UButton>());
        return Shown<ProfilePasswordScreen>();
    }

    [Fact]
    public void ChangingThePasswordRefusesAWrongCurrentOneThenOnlyTheNewOneSignsIn()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            ProfilePasswordScreen screen = OpenPasswordScreen(OpenProfile());
            UInputField current = Harness.Field<UInputField>(screen, "currentPasswordField");
            // Only the current password is wrong; new and confirmation are valid and equal, so
            // only the server's check can refuse the change.
            Harness.Enter(current, "wrong1");
            Harness.Enter(Harness.Field<UInputField>(screen, "newPasswordField"), "fresh55");
            Harness.Enter(Harness.Field<UInputField>(screen, "confirmNewPasswordField"), "fresh55");
            screen.SaveChanges();
            // This error comes from the server's answer, so the test steps until it shows.
            Assert.True(Harness.StepUntil(() => current.Error.gameObject.activeSelf));
            Assert.Equal("The current password is wrong.", current.Error.text);

            // The seeded account's password is secret1, the one SignIn uses.
            Harness.Enter(current, "secret1");
            screen.SaveChanges();
            Shown<ProfileScreen>();
            // On success the screen goes back to the profile and the server holds the new password
            // as entered.
            Assert.Equal("fresh55", Account(server).Password);

            // Booting without prefs starts signed out on the onboarding screen.
            Harness.Boot(server.Urls.First());
            Shown<OnboardingScreen>().SignIn();
            SignInScreen signIn = Shown<SignInScreen>();
            Harness.Enter(Harness.Field<UInputField>(signIn, "emailField"), "player@example.com");
            Harness.Enter(Harness.Field<UInputField>(signIn, "passwordField"), "secret1");
            signIn.LogIn();
            // The old password is now refused, and the sign-in screen shows its error message.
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
            SignIn(server);
            ProfilePasswordScreen screen = OpenPasswordScreen(OpenProfile());
            UInputField current = Harness.Field<UInputField>(screen, "currentPasswordField");
            UInputField fresh = Harness.Field<UInputField>(screen, "newPasswordField");
            UInputField confirm = Harness.Field<UInputField>(screen, "confirmNewPasswordField");
            // Saving with all three fields empty marks each one as required.
            screen.SaveChanges();
            Assert.Equal("Current password is required.", current.Error.text);
            Assert.Equal("New password is required.", fresh.Error.text);
            Assert.Equal("Password confirmation is required.", confirm.Error.text);

            // Checks run as each field is entered, before any save: three characters is fewer than
            // the minimum of five.
            Harness.Enter(fresh, "abc");
            Assert.True(fresh.Error.gameObject.activeSelf);
            Assert.Equal("The password needs at least 5 characters.", fresh.Error.text);
            // Six characters clear the error.
            Harness.Enter(fresh, "abcdef");
            Assert.False(fresh.Error.gameObject.activeSelf);
            // The confirmation differs from the new password only in its last character, which is
            // enough for the mismatch error.
            Harness.Enter(confirm, "abcdeg");
            Assert.True(confirm.Error.gameObject.activeSelf);
            Assert.Equal("The passwords do not match.", confirm.Error.text);
            Harness.Enter(current, "secret1");
            // The current password is right, but the mismatch still blocks the save, so after a
            // second the password screen is still the main view and the server keeps the old
            // password.
            screen.SaveChanges();
            Harness.Step(1f);
            Assert.Equal(typeof(ProfilePasswordScreen), UIManager.CurrentMainViewType);
            Assert.Equal("secret1", Account(server).Password);
        }
    }

    // A 400x200 PNG: black side bands around a centre square of red (bottom left), green (bottom right), blue (top left), white (top right).
    private static string QuadrantPng()
    {
        // The pixels are stored row by row, index y * 400 + x, and Unity places row 0 at the
        // bottom; for example, x 150, y 50 is index 20150, which falls in the red square.
        Color32[] pixels = new Color32[400 * 200];
        for (int y = 0; y < 200; y++)
            for (int x = 0; x < 400; x++)
                pixels[y * 400 + x] = x < 100 || x >= 300 ? new Color32(0, 0, 0, 255)
                    : y < 100 ? (x < 200 ? new Color32(255, 0, 0, 255) : new Color32(0, 255, 0, 255))
                    : (x < 200 ? new Color32(0, 0, 255, 255) : new Color32(255, 255, 255, 255));
        Texture2D texture = new Texture2D(400, 200);
        texture.SetPixels32(pixels);
        // Each call writes a new file with a unique name in the temp folder, and returns its path
        // for the device console's pick command.
        string path = Path.Combine(Path.GetTempPath(), "pick-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }

    // Bottom left, bottom right, top left, top right of a 250x250 picture.
    private static Color32[] Corners(Texture2D picture)
    {
        Color32[] pixels = picture.GetPixels32();
        // Each corner is sampled 20 pixels in from both edges, at index row * 250 + column with
        // 229 = 249 - 20; this only holds for a 250-wide picture.
        return new[] { pixels[20 * 250 + 20], pixels[20 * 250 + 229], pixels[229 * 250 + 20], pixels[229 * 250 + 229] };
    }

    private static Texture2D ServerPicture(WebApplication server)
    {
        // The 2x2 size is only a starting point, since LoadImage resizes the texture to the
        // decoded image.
        Texture2D picture = new Texture2D(2, 2);
        // The server keeps the uploaded picture as a base64 string, which is decoded here.
        Assert.True(picture.LoadImage(Convert.FromBase64String(Account(server).Picture)));
        return picture;
    }

    [Fact]
    public void APickedPictureIsUploadedAndShownAndACancelChangesNothing()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            ProfileScreen screen = OpenProfile();
            UButton pictureBtn = Harness.Field<UButton>(screen, "pictureBtn");
            // Until the picker answers, the picture button is locked and the processing modal is
            // forced on.
            screen.ChangePicture();
            Assert.False(pictureBtn.enabled);
            Assert.True(ProcessingModal.ForceDisplay);
            // A pick with no file is a cancel: the button and the modal are restored, and nothing
            // reaches the server.
            Assert.True(DeviceConsole.Execute("pick"));
            Assert.True(pictureBtn.enabled);
            Assert.False(ProcessingModal.ForceDisplay);
            Assert.Null(Account(server).Picture);

            screen.ChangePicture();
            Assert.True(DeviceConsole.Execute("pick " + QuadrantPng()));
            UnityEngine.UI.RawImage shown = Harness.Field<UnityEngine.UI.RawImage>(screen, "profilePicture");
            // The width check waits for the 250-wide result rather than the picture that was shown
            // before.
            Assert.True(Harness.StepUntil(() => shown.texture != null && shown.texture.width == 250));
            Assert.True(pictureBtn.enabled);
            // The shown picture and the one the server stored have the same four corner colours.
            Assert.Equal(Corners(ServerPicture(server)), Corners((Texture2D)shown.texture));
            // The cached profile now points at the server's picture by its new id.
            Assert.Equal("/api/profile/picture/" + Account(server).PictureId + ".png", Manager<ProfileInfoManager>.Instance.cachedProfile.encodedProfilePicture);
        }
    }

    [Fact]
    public void ThePictureIsTheCentreSquareTurnedAsItsOrientationSays()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            ProfileScreen screen = OpenProfile();
            string png = QuadrantPng();
            Color32 red = new Color32(255, 0, 0, 255), green = new Color32(0, 255, 0, 255), blue = new Color32(0, 0, 255, 255), white = new Color32(255, 255, 255, 255);
            // Each case pairs an orientation with the expected corners in the order bottom left,
            // bottom right, top left, top right; traced from the unturned red, green, blue, white,
            // Portrait is a half turn, LandscapeLeft a quarter turn counter-clockwise and
            // LandscapeRight a quarter turn clockwise.
            var cases = new[]
            {
                Tuple.Create(ImageOrientation.Unknown, new[] { red, green, blue, white }),
                Tuple.Create(ImageOrientation.Portrait, new[] { white, blue, green, red }),
                Tuple.Create(ImageOrientation.LandscapeLeft, new[] { blue, red, white, green }),
                Tuple.Create(ImageOrientation.LandscapeRight, new[] { green, white, red, blue }),
            };
            foreach (var c in cases)
            {
                // Every upload gives the picture a new id, so the wait below can tell that this
                // case's upload has arrived.
                string before = Account(server).PictureId;
                screen.ChangePicture();
                // The orientation is passed to the pick command as its enum name.
                Assert.True(DeviceConsole.Execute("pick " + png + " " + c.Item1));
                Assert.True(Harness.StepUntil(() => Account(server).PictureId != before && !WebCallManager.IsProcessingRequest));
                Texture2D picture = ServerPicture(server);
                // Whatever the orientation, the 200-pixel centre square of the source comes back
                // 250 wide.
                Assert.Equal(250, picture.width);
                Assert.Equal(c.Item2, Corners(picture));
            }
        }
    }

    [Fact]
    public void TheDatePickerShowsTheDateGivenOnTheDeviceConsole()
    {
        using (WebApplication server = Harness.StartServer())
        {
            // The picker does not need a signed-in account, so the test only boots.
            Harness.Boot(server.Urls.First());
            // The picker is created on its own from its prefab in Resources, not as part of a
            // screen.
            UDatePicker picker = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UDatePicker")).GetComponent<UDatePicker>();
            // Tapping the picker's button opens the date dialog that the device console's date
            // command answers.
            Harness.Tap(Harness.Field<UButton>(picker, "button"));
            // A day that does not exist in its month leaves the picker's text empty.
            Assert.True(DeviceConsole.Execute("date 2023-02-30"));
            Assert.Equal("", picker.CurrentText);
            Assert.True(DeviceConsole.Execute("date 2024-05-17"));
            // A valid day is shown as year-month-day and marks the picker as changed.
            Assert.Equal("2024-05-17", picker.Input.text);
            Assert.True(picker.HasChanged);
        }
    }

    [Fact]
    public void LogOutFromTheProfileShowsSignInAndTheNextStartStaysSignedOut()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            ProfileScreen screen = OpenProfile();
            // The bar is shown only when absent, so that the test can check the log out removes
            // it.
            if (UIManager.GetInstance<NavigationMenu>() == null)
                UIManager.ShowView<NavigationMenu>(ViewLayers.Modal);   // as the home screen does, so that the bar is up
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<NavigationMenu>() != null));
            screen.LogOut();
            Shown<SignInScreen>();
            // Logging out closes the bar, removes the stored token and cached profile, and clears
            // the in-memory profile.
            Assert.Null(UIManager.GetInstance<NavigationMenu>());
            Assert.False(Preference.ActiveProfile.HasKey("ACCOUNT_TOKEN"));
            Assert.False(Preference.ActiveProfile.HasKey("CACHED_PROFILE"));
            Assert.Null(Manager<ProfileInfoManager>.Instance.cachedProfile);
            Harness.Step(1f);

            // A restart that keeps the prefs now lands on SignInScreen, since no token is left.
            Harness.Boot(server.Urls.First(), Harness.Prefs);
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(SignInScreen)));
        }
    }

    // The screen given a profile to show: its picture arrives for that profile, not for the signed-in one.
    [Fact]
    public void AProfileGivenToTheScreenKeepsItsNameWhenItsPictureArrives()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            // This profile has no subdivision.
            ProfileInfo us = new ProfileInfo { firstName = "Al", lastName = "Bo", email = "al@example.com", country = "US", encodedProfilePicture = "/api/profile/picture/default.png" };
            UIManager.ShowView(typeof(ProfileScreen), ViewLayers.Main, new ProfileViewInfo(us));
            ProfileScreen screen = Shown<ProfileScreen>();
            UnityEngine.UI.RawImage picture = Harness.Field<UnityEngine.UI.RawImage>(screen, "profilePicture");
            Assert.True(Harness.StepUntil(() => picture.texture != null));
            // After the picture arrives, the name is still the one from the given profile.
            Assert.Equal("Al Bo", Text(screen, "nameField").text);
        }
    }

    // The country list cannot be fetched (the server is gone): the profile still shows the account it has.
    [Fact]
    public void WithoutTheCountryListTheProfileStillShowsTheAccount()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            // With the server stopped, every call the profile screen makes now fails.
            server.StopAsync().Wait();
            UIManager.ShowView(typeof(ProfileScreen));
            ProfileScreen screen = Shown<ProfileScreen>();
            // A longer limit than StepUntil's default is passed, since the calls fail rather than
            // answer.
            Assert.True(Harness.StepUntil(() => Text(screen, "nameField").gameObject.activeSelf, 20f));
            Assert.Equal("Pat Player", Text(screen, "nameField").text);
            // The country list stays empty, yet the name comes from the account the client already
            // has.
            Assert.Empty(Manager<AccountManager>.Instance.CountriesInfo);
        }
    }

    // The edit screen opened with no profile at hand shows the fetched profile's country and state.
    [Fact]
    public void EditOpenedWithoutACachedProfileShowsTheFetchedCountryAndState()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            // The account is changed on the server only, so the client can learn the country and
            // state only by fetching them.
            Account(server).Country = "CA";
            Account(server).State = "QC";
            ProfileScreen screen = OpenProfile();
            // Clearing the cached profile makes the edit screen fetch the profile instead of
            // reading it from the cache.
            Manager<ProfileInfoManager>.Instance.cachedProfile = null;
            screen.EditProfile();
            ProfileEditScreen edit = Shown<ProfileEditScreen>();
            // The fetched codes are shown by name.
            Assert.Equal("Canada", Harness.Field<UDropdown>(edit, "countryDropdown").Input.text);
            Assert.Equal("Quebec", Harness.Field<UDropdown>(edit, "countrySubdivisionDropdown").Input.text);
        }
    }

    // After a log out from the profile and a new sign-in, a log out made elsewhere does not take the way to sign-in again.
    [Fact]
    public void ALaterLogOutElsewhereDoesNotRepeatTheProfilesWayToSignIn()
    {
        using (WebApplication server = Harness.StartServer())
        {
            SignIn(server);
            // The profile's log out leads to SignInScreen, where the same player signs in again.
            OpenProfile().LogOut();
            SignInScreen signIn = Shown<SignInScreen>();
            Harness.Enter(Harness.Field<UInputField>(signIn, "emailField"), "player@example.com");
            Harness.Enter(Harness.Field<UInputField>(signIn, "passwordField"), "secret1");
            signIn.LogIn();
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
            Settle();

            // A log out made through AccountManager; after a second the main view is still
            // HomeScreen.
            Manager<AccountManager>.Instance.LogOut();
            Harness.Step(1f);
            Assert.Equal(typeof(HomeScreen), UIManager.CurrentMainViewType);
        }
    }
}
