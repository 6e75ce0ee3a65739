// The prompts of the account screens, and the form widgets and localization rules the account jobs rest on.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the app through Harness, against a local server from Harness.StartServer or an
/// address given directly, or builds widgets by hand after Engine.Reset, and checks views, widgets
/// and localization through their fields and the device console.
/// </summary>
public class AccountPromptTests
{
    /// <summary>
    /// Steps the engine through Harness.StepUntil, with a limit of 5, until UIManager holds no
    /// instance of T, and fails with the view's type name if one is still there.
    /// </summary>
    private static void Closed<T>() where T : View
    {
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<T>() == null, 5f), typeof(T).Name + " not closed");
    }

    /// <summary>
    /// Returns everything written to Console.Out while the action runs; the finally puts the
    /// previous writer back even if the action throws, so later output still reaches the real
    /// console.
    /// </summary>
    private static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>
    /// Walks the terms, privacy policy and confirmation screens from sign-in, then the generic,
    /// legacy, inform and inform-success prompts, checking texts, the URLs opened and that each
    /// view closes.
    /// </summary>
    [Fact]
    public void EachPromptOpensShowsItsTextsAndCloses()
    {
        using (WebApplication server = Harness.StartServer())
        {
            string url = server.Urls.First();
            Harness.Boot(url);
            // Waits for boot to settle on the onboarding screen as the main view before showing
            // anything else.
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(OnboardingScreen)));
            UIManager.ShowView<SignInScreen>();
            Harness.Shown<SignInScreen>().OnTermsAndConditionsClicked();
            Harness.Shown<TermsAndConditionsPrompt>().OnPrivacyPolicyClicked();

            PrivacyPolicyScreen privacy = Harness.Shown<PrivacyPolicyScreen>();
            privacy.OnWhatSectionClicked();
            Assert.True(Harness.Field<GameObject>(privacy, "whatSection").activeSelf);
            Assert.Equal("What information we collect -", Harness.Field<TMPro.TextMeshProUGUI>(privacy, "whatTitle").text);
            privacy.OnWhatMoreClicked();
            PrivacyPolicyConfirmationScreen confirmation = Harness.Shown<PrivacyPolicyConfirmationScreen>();
            // The what section's more link makes the confirmation open the server's privacy page
            // at the what anchor, so the line is the url plus /privacy#what.
            Assert.Contains("OpenURL: " + url + "/privacy#what", Logged(confirmation.OnContinueClicked));
            Closed<PrivacyPolicyConfirmationScreen>();
            privacy.OnFullPrivacyClicked();
            // The full policy link has no anchor; carriage returns are removed so the check for a
            // newline right after /privacy holds with either line ending, and it cannot match
            // /privacy#what.
            Assert.Contains("OpenURL: " + url + "/privacy\n", Logged(Harness.Shown<PrivacyPolicyConfirmationScreen>().OnContinueClicked).Replace("\r", ""));
            Closed<PrivacyPolicyConfirmationScreen>();
            privacy.OnBackButtonClicked();
            Closed<PrivacyPolicyScreen>();
            UIManager.GetInstance<TermsAndConditionsPrompt>().OnBackButtonClicked();
            Closed<TermsAndConditionsPrompt>();

            // Counts confirms raised through the static OnConfirm event; the click below must
            // raise exactly one.
            int confirmed = 0;
            GenericPrompt.OnConfirm += () => confirmed++;
            GenericPrompt.Pop(GenericPrompt.ECannedMessage.UNEXPECTED_ERROR);
            GenericPrompt prompt = Harness.Shown<GenericPrompt>();
            Assert.Equal("ERROR", Harness.Field<TMPro.TextMeshProUGUI>(prompt, "displayedTitle").text);
            Assert.Equal("An unexpected error has been encountered.", Harness.Field<TMPro.TextMeshProUGUI>(prompt, "displayedMessage").text);
            // Clicks the object named ConfirmButton through the device console rather than calling
            // the prompt's handler.
            Assert.True(DeviceConsole.Execute("click ConfirmButton"));
            Closed<GenericPrompt>();
            Assert.Equal(1, confirmed);

            UIManager.ShowView<LegacyInfoPrompt>(ViewLayers.Modal);
            Harness.Shown<LegacyInfoPrompt>().OnCloseClicked();
            Closed<LegacyInfoPrompt>();
            // The console's call command names the method, the view type and the layer as words,
            // where line above passed a type and ViewLayers.Modal.
            Assert.True(DeviceConsole.Execute("call UIManager.ShowView InformPrompt Prompt"));
            Harness.Shown<InformPrompt>();
            Assert.True(DeviceConsole.Execute("click CloseButton"));
            Closed<InformPrompt>();
            Assert.True(DeviceConsole.Execute("call UIManager.ShowView InformSuccessPrompt Prompt"));
            Harness.Shown<InformSuccessPrompt>();
            Assert.True(DeviceConsole.Execute("click CloseButton"));
            Closed<InformSuccessPrompt>();
        }
    }

    /// <summary>
    /// Types an email through the keyboard, lets the keyboard pass to the password field, types
    /// there, then checks that a cancel keeps the committed text and closes the keyboard.
    /// </summary>
    [Fact]
    public void AnInputFieldCommitsTheKeyboardsTextMovesToItsNextFieldAndACancelKeepsTheLastValue()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(OnboardingScreen)));
            UIManager.ShowView<SignInScreen>();
            // Fields are read only once the screen is shown and UIManager has finished
            // transitioning.
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<SignInScreen>() != null && !UIManager.Transitioning));
            SignInScreen screen = UIManager.GetInstance<SignInScreen>();
            UInputField email = Harness.Field<UInputField>(screen, "emailField");
            UInputField password = Harness.Field<UInputField>(screen, "passwordField");

            Harness.Enter(email, "a@example.com");
            Assert.Equal("a@example.com", email.CurrentText);
            Assert.True(email.HasChanged);
            // The keyboard is still up because committing the email handed it to the next field.
            Assert.True(Manager<TextInputManager>.Instance.keyboardIsActive);

            // The email's next field opened: its keyboard is secure and shows stars.
            DeviceConsole.Execute("key pass1");
            // Two frames pass so the password field can read the answer the console gave its
            // keyboard.
            Harness.Step(2 * Harness.Frame);
            Assert.Equal("pass1", password.CurrentText);
            // CurrentText holds the real value while the shown text has one star per character:
            // pass1 gives five.
            Assert.Equal("*****", password.Input.text);

            // A null answer cancels, so the password keeps pass1 and no keyboard stays open.
            Harness.Enter(password, null);
            Assert.Equal("pass1", password.CurrentText);
            Assert.False(Manager<TextInputManager>.Instance.keyboardIsActive);
        }
    }

    /// <summary>
    /// Runs without a server: from Engine.Reset, a button and a toggle are made by hand and clicked
    /// by name through the device console.
    /// </summary>
    [Fact]
    public void ButtonsAndTogglesPassOnlyTheClicksTheirGatesAllow()
    {
        Engine.Reset();
        GameObject go = new GameObject("b");
        UButton button = go.AddComponent<UButton>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        // singleClickOnly is private and set by reflection; with it on, the second click is
        // dropped and clicks stays 1.
        typeof(UButton).GetField("singleClickOnly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(button, true);
        DeviceConsole.Execute("click b");
        DeviceConsole.Execute("click b");
        Assert.Equal(1, clicks);
        // After ResetClick the button could count a click again, so the third click is held back
        // only by Interactable being false.
        button.ResetClick();
        button.Interactable = false;
        DeviceConsole.Execute("click b");
        Assert.Equal(1, clicks);

        UToggleButton toggle = new GameObject("t").AddComponent<UToggleButton>();
        toggle.stateOn = new GameObject("on");
        toggle.stateOff = new GameObject("off");
        bool reported = false;
        toggle.toggleEvent.AddListener(v => reported = v);
        // One engine step runs first, so the toggle has applied its starting off state to stateOff
        // before it is read.
        Engine.Step(Harness.Frame);
        Assert.False(toggle.ToggleState);
        Assert.True(toggle.stateOff.activeSelf);
        DeviceConsole.Execute("click t");
        // One click flips the state to on, reports true to the listener and swaps which state
        // object is shown.
        Assert.True(toggle.ToggleState && reported && toggle.stateOn.activeSelf && !toggle.stateOff.activeSelf);
        toggle.Disabled = true;
        // A disabled toggle shows neither state object.
        Assert.False(toggle.stateOn.activeSelf || toggle.stateOff.activeSelf);
    }

    /// <summary>
    /// A submit after a click is held back by singleClickOnly just as a second click would be, so
    /// clicks stays 1.
    /// </summary>
    [Fact]
    public void AButtonSubmittedFromTheKeyboardPassesTheGatesOfAClick()
    {
        Engine.Reset();
        UButton button = new GameObject("b").AddComponent<UButton>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        typeof(UButton).GetField("singleClickOnly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(button, true);
        DeviceConsole.Execute("click b");
        button.OnSubmit(new UnityEngine.EventSystems.BaseEventData(null));
        Assert.Equal(1, clicks);
    }

    /// <summary>
    /// With the server's bundles, asking for pt_BR leaves the language at en, and TextID gives the
    /// text, the temporary text with NO_ID added, or a not-found marker.
    /// </summary>
    [Fact]
    public void LocalizationFallsBackToEnglishAndTextIdsSayWhatIsMissing()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Assert.True(Harness.StepUntil(() => Localization.LocalizationManager.Loaded));
            Localization.LocalizationManager.Load("pt_BR");
            Assert.Equal("en", Localization.LocalizationManager.Language);
            Assert.Equal("Invalid email.", new Localization.TextID { bundleID = "Account", id = "invalidEmail" }.ToString());
            // A TextID with only temporary set gives that text followed by TextID.NO_ID: x and
            // then the marker.
            Assert.Equal("x" + Localization.TextID.NO_ID, new Localization.TextID { temporary = "x" }.ToString());
            // A missing id in a known bundle gives Text Not Found, while an unknown bundle, below,
            // gives Bundle Not Found.
            Assert.Equal("Text Not Found", new Localization.TextID { bundleID = "Account", id = "nothing" }.ToString());
            Assert.Equal("Bundle Not Found", Localization.LocalizationManager.GetText("Nothing", "invalidEmail"));
        }
    }

    /// <summary>
    /// Right after a boot with no server, before any language is loaded, textures, metadata lookups
    /// and Metadata all give null.
    /// </summary>
    [Fact]
    public void LocalizationGivesNoTextureOrMetadataBeforeALanguageIsLoaded()
    {
        Harness.Boot("http://127.0.0.1:9");
        Assert.False(Localization.LocalizationManager.Loaded);
        Assert.Null(Localization.LocalizationManager.GetTexture("Account", "invalidEmail"));
        Assert.Null(Localization.LocalizationManager.GetMetadata("Account", "invalidEmail"));
        Assert.Null(Localization.LocalizationManager.Metadata);
    }

    [Fact]
    public void LocalizationLooksARegionalCodeUpWholeInTheCodeTable()
    {
        // No server answers here, yet a language still ends up loaded, which the step below relies
        // on.
        Harness.Boot("http://127.0.0.1:9");
        Assert.True(Harness.StepUntil(() => Localization.LocalizationManager.Loaded));
        // Only English is given, so the locale kept in the profile tells which code the table gave.
        Localization.LocalizationManager.Load("zh_TW");
        // The profile stores zh_Hant_TW, the table's entry for the whole zh_TW code.
        Assert.Equal("zh_Hant_TW", Preference.ActiveProfile.GetValue<string>("LOCALE"));
    }
}
