// The promotion jobs: interstitials by boot count, the campaign interstitial and its rules, the trivia won and lost,
// no pass left, the backend testing screen; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts its own server, then checks the promotion screens together with what the
/// server's Promo service and accounts record.
/// </summary>
public class PromoTests
{
    /// <summary>
    /// The seeded player that Harness.SignIn signs in by default, with password secret1.
    /// </summary>
    private const string User = "player@example.com";

    private static Server.Promo Promo(WebApplication server)
    {
        // The server's Promo service holds the campaigns and moves passes between states.
        return (Server.Promo)server.Services.GetService(typeof(Server.Promo));
    }

    private static Server.Account Account(WebApplication server, string email = User)
    {
        return ((Server.Store)server.Services.GetService(typeof(Server.Store))).FindAccount(email);
    }

    private static string Text(Component view, string field)
    {
        return Harness.Field<TMPro.TextMeshProUGUI>(view, field).text;
    }

    // Once the screen's calls are answered, as a person waits for it, taps the object and steps until the calls it started are answered.
    private static void Tap(Component target, float settle = 0.5f)
    {
        // Waits first because a tap made while a call runs does nothing.
        Assert.True(Harness.StepUntil(() => !ProcessingModal.ForceDisplay && !WebCallManager.IsProcessingRequest));
        Harness.Tap(target);
        Harness.Step(settle);
        Assert.True(Harness.StepUntil(() => !ProcessingModal.ForceDisplay && !WebCallManager.IsProcessingRequest));
    }

    // From HomeScreen's campaign interstitial: the call to action, a brand, then the questions, each answered right or wrong.
    private static void Play(EBrand brand, params bool[] answers)
    {
        // Play starts from the campaign interstitial and taps its call to action.
        Tap(Harness.Field<UButton>(Harness.Shown<DRAVAVELInterstitialScreen>(), "ctaBtn"));
        DRAVAVELTriviaSelectionScreen selection = Harness.Shown<DRAVAVELTriviaSelectionScreen>();
        // The brand's enum name picks the button by its object name; any brand not named in the
        // switch gets the pony button.
        Tap(selection.GetComponentsInChildren<UButton>().First(b => b.name == brand.ToString() switch
        {
            "MARVEL" => "marvelButton", "STAR_WARS" => "starWarsButton", "TRANSFORMERS" => "transformersButton", _ => "myLittlePonyButton"
        }));
        DRAVAVELTriviaQuestionScreen questions = Harness.Shown<DRAVAVELTriviaQuestionScreen>();
        foreach (bool right in answers)
        {
            // A question's answers arrive after the screen, so the test waits for all three.
            Assert.True(Harness.StepUntil(() => questions.GetComponentsInChildren<DRAVAVELTriviaAnswerItem>().Length == 3));
            // The answers share one name: the Nth answer on screen.
            int n = Array.FindIndex(questions.GetComponentsInChildren<DRAVAVELTriviaAnswerItem>(), i => i.IsRight == right) + 1;
            Assert.True(DeviceConsole.Execute("clickn " + n + " DRAVAVELTriviaAnswerItem(Clone)/btn"));
            Harness.Step(3.2f);
        }
    }

    private static string Title()
    {
        DRAVAVELInterstitialScreen screen = UIManager.GetInstance<DRAVAVELInterstitialScreen>();
        // Only the first line of the title counts, so two-line titles compare by their first line;
        // null means no interstitial is up.
        return screen == null ? null : Text(screen, "titleTmp").Split('\n')[0];
    }

    // A restart with the kept prefs (signed in by itself): the title of the interstitial HomeScreen shows, or null.
    private static string Restart(WebApplication server, string prefs)
    {
        // Booting with the kept prefs signs in by itself, and the interstitial is looked for only
        // after HomeScreen is up and its calls are done.
        Harness.Boot(server.Urls.First(), prefs);
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
        Harness.Step(1f);
        Assert.True(Harness.StepUntil(() => !ProcessingModal.ForceDisplay && !WebCallManager.IsProcessingRequest));
        return Title();
    }

    [Fact]
    public void TheCampaignInterstitialShowsItsRulesAndComesBackAfterItsBootCount()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            string prefs = Harness.Prefs;
            DRAVAVELInterstitialScreen screen = Harness.Shown<DRAVAVELInterstitialScreen>();
            // The campaign interstitial is the one shown right after signing in.
            Assert.Equal("Win an exclusive pass\nBrand trivia", Text(screen, "titleTmp"));
            Assert.Equal("Limited passes.\nOne play per account.", Text(screen, "noteTmp"));
            // The exclusive image loads after the screen; the server's test image is 8 pixels
            // wide.
            Assert.True(Harness.StepUntil(() => Harness.Field<UnityEngine.UI.RawImage>(screen, "exclusiveImg").texture?.width == 8));
            Tap(Harness.Field<UButton>(screen, "rulesBtn"));
            DRAVAVELRulesPopup rules = Harness.Shown<DRAVAVELRulesPopup>();
            Assert.StartsWith("1. One play per account.\n2. ", Text(rules, "ruleTmp"));
            // While the rules popup is open, the call to action is locked.
            Assert.False(Harness.Field<UButton>(screen, "ctaBtn").enabled);
            Tap(rules.GetComponentsInChildren<UButton>().Single(b => b.name == "closeRulesButton"));
            Assert.Null(UIManager.GetInstance<DRAVAVELRulesPopup>());
            Assert.True(Harness.Field<UButton>(screen, "ctaBtn").enabled);
            Tap(Harness.Field<UButton>(screen, "closeBtn"));
            Assert.Null(Title());

            // The campaign's comes back every third boot (nbBoot 3), the plain one (nbBoot 2) shows when the campaign's does not.
            Assert.Equal("New this month", Restart(server, prefs));
            // The plain interstitial has no rules button.
            Assert.False(Harness.Field<UButton>(UIManager.GetInstance<DRAVAVELInterstitialScreen>(), "rulesBtn").gameObject.activeSelf);
            Tap(Harness.Field<UButton>(UIManager.GetInstance<DRAVAVELInterstitialScreen>(), "ctaBtn"));
            Assert.Null(Title());
            Assert.Null(Restart(server, prefs));
            // After two restarts, 101 has counted 2 boots since it last showed and 102 has counted
            // 1 since its own showing, so the third restart brings 101 to its nbBoot of 3.
            Assert.Equal(new Dictionary<string, int> { { "101", 2 }, { "102", 1 } }, Preference.ActiveProfile.GetValue<Dictionary<string, int>>("INTERSTITIAL_BOOTS"));
            Assert.Equal("Win an exclusive pass", Restart(server, prefs));
        }
    }

    [Fact]
    public void WinningTheTriviaGivesThePromoCodeAndSavesThePass()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            // Three right answers win the game.
            Play(EBrand.STAR_WARS, true, true, true);
            DRAVAVELCompletedScreen completed = Harness.Shown<DRAVAVELCompletedScreen>();
            // The code comes from the server, so the test waits until the account has one and the
            // completed screen shows it.
            Assert.True(Harness.StepUntil(() => !string.IsNullOrEmpty(Account(server).PromoCode) && Text(completed, "codeTmp") == Account(server).PromoCode));
            // The account records the result under the campaign id 7.
            Assert.Equal("won", Account(server).Trivia["7"]);
            // The cached profile carries the same promo code.
            Assert.Equal(Account(server).PromoCode, Manager<ProfileInfoManager>.Instance.cachedProfile.promocode);

            // The way to the profile warns first; "no" stays here.
            Tap(Harness.Field<UButton>(completed, "profileBtn"));
            DRAVAVELGenericPopup warning = Harness.Shown<DRAVAVELGenericPopup>();
            Assert.Equal("Leave this screen?", Text(warning, "titleTmp"));
            Tap(warning.GetComponentsInChildren<UButton>().Single(b => b.name == "popupCloseButton"));
            Assert.Null(UIManager.GetInstance<DRAVAVELGenericPopup>());
            Assert.True(Harness.Field<UButton>(completed, "ctaBtn").enabled);

            // Saving the pass: the storage permission is asked, then the picture goes to the camera roll.
            DateTime before = DateTime.Now.AddSeconds(-1);
            Harness.Tap(Harness.Field<UButton>(completed, "ctaBtn"));
            // Grants the storage permission the save asks for.
            Assert.True(DeviceConsole.Execute("allow yes"));
            Assert.True(Harness.StepUntil(() => Harness.Field<GameObject>(completed, "savedAnim").activeSelf));
            // Exactly one new pass file must have been written since the tap; Single fails on none
            // or on more than one.
            string saved = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "CameraRoll"), "PulseExclusivePass_*.png").Single(f => File.GetLastWriteTime(f) >= before);
            Texture2D picture = new Texture2D(2, 2);
            Assert.True(picture.LoadImage(File.ReadAllBytes(saved)));
            // The saved picture is as wide as the screen.
            Assert.Equal(Screen.width, picture.width);
            // After saving, the call to action leads home and the profile button is hidden, so the
            // next tap closes the completed screen.
            Assert.Equal("Back to home", Text(completed, "ctaTmp"));
            Assert.False(Harness.Field<UButton>(completed, "profileBtn").gameObject.activeSelf);
            Tap(Harness.Field<UButton>(completed, "ctaBtn"));
            Assert.Null(UIManager.GetInstance<DRAVAVELCompletedScreen>());
        }
    }

    [Fact]
    public void AWrongAnswerOrARunOutTimerLosesTheGameAndTheServerRecordsIt()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            // A right answer, then a wrong one, ends the game lost.
            Play(EBrand.MARVEL, true, false);
            DRAVAVELFailedScreen failed = Harness.Shown<DRAVAVELFailedScreen>();
            Assert.Equal("So close!", Text(failed, "titleTmp"));
            // The failed screen shows the logo of the brand that was played.
            Assert.Equal(Resources.Load<Texture2D>("Brands/Logos/MarvelLogo"), Harness.Field<UnityEngine.UI.RawImage>(failed, "logoImg").texture);
            Assert.Equal("lost", Account(server).Trivia["7"]);
            // A lost game gives no promo code.
            Assert.Null(Account(server).PromoCode);
            Tap(failed.GetComponentsInChildren<UButton>().Single(b => b.name == "ctaButton"));
            Assert.Null(UIManager.GetInstance<DRAVAVELFailedScreen>());

            // Another player lets the first question's time (10 s of the clock) run out: the right answer is shown, the others not selected.
            ((Server.Store)server.Services.GetService(typeof(Server.Store))).AddAccount(new Server.Account { Email = "third@example.com", Password = "secret3", Activated = true });
            Harness.Boot(server.Urls.First());
            Harness.SignIn("third@example.com", "secret3");
            // Without answers, Play stops on the question screen.
            Play(EBrand.TRANSFORMERS);
            DRAVAVELTriviaQuestionScreen questions = Harness.Shown<DRAVAVELTriviaQuestionScreen>();
            Assert.True(Harness.StepUntil(() => questions.GetComponentsInChildren<DRAVAVELTriviaAnswerItem>().Length == 3));
            Assert.Equal("Question 1", Text(questions, "questionIdTmp"));
            Assert.Equal("10", Text(questions, "timerTmp"));
            FieldInfo start = typeof(DRAVAVELTriviaQuestionScreen).GetField("startDate", BindingFlags.Instance | BindingFlags.NonPublic);
            // Setting the private start time 10.5 seconds in the past makes the next frame find
            // the 10-second timer run out, without waiting in real time.
            start.SetValue(questions, DateTime.Now.AddSeconds(-10.5));
            Engine.Step(Harness.Frame);
            Assert.Equal("0", Text(questions, "timerTmp"));
            DRAVAVELTriviaAnswerItem[] items = questions.GetComponentsInChildren<DRAVAVELTriviaAnswerItem>();
            // Each answer's state is read from its child's object name: right for the correct one,
            // notSelected for the others.
            Assert.All(items, i => Assert.Equal(i.IsRight ? "right" : "notSelected", i.GetComponentsInChildren<DRAVAVELTriviaAnswerItemState>().Single().name));
            // Once time is up, every answer button is locked.
            Assert.All(items, i => Assert.False(Harness.Field<UButton>(i, "btn").enabled));
            Harness.Shown<DRAVAVELFailedScreen>();
            Assert.Equal("lost", Account(server, "third@example.com").Trivia["7"]);
        }
    }

    [Fact]
    public void WhenTheLastPassIsTakenTheCallToActionShowsTheNoPassPopup()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            DRAVAVELInterstitialScreen screen = Harness.Shown<DRAVAVELInterstitialScreen>();
            // Meanwhile another player pre-reserves the last pass.
            Server.Campaign campaign = Promo(server).Campaigns[0];
            // With only one pass, reserving it for another account leaves none for this player.
            campaign.Passes = 1;
            // Move returns true when the pass is moved to the Reserved state.
            Assert.True(Promo(server).Move(campaign, Account(server, "new@example.com"), new[] { Account(server, "new@example.com") }, Server.Promo.Reserved));
            // The interstitial was shown before the pass was taken, so only its call to action
            // finds out.
            Tap(Harness.Field<UButton>(screen, "ctaBtn"));
            DRAVAVELGenericPopup popup = Harness.Shown<DRAVAVELGenericPopup>();
            // Title, message and button text of the popup, compared in that order.
            Assert.Equal(new[] { "No passes left", "All passes are taken, or you already played.", "OK" }, new[] { "titleTmp", "msgTmp", "ctaTmp" }.Select(f => Text(popup, f)));
            Tap(popup.GetComponentsInChildren<UButton>().Single(b => b.name == "popupCtaButton"));
            Assert.Null(UIManager.GetInstance<DRAVAVELGenericPopup>());
            // OK closes both the popup and the interstitial.
            Assert.Null(UIManager.GetInstance<DRAVAVELInterstitialScreen>());
            // Nothing is recorded for this player in campaign 7.
            Assert.Null(Server.Promo.PlayOf(Account(server), "7"));
        }
    }

    [Fact]
    public void BackendTestingScreenShowsTheAnswerOfEachCall()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            // The backend testing screen is reached from the signed-out onboarding screen.
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(OnboardingScreen)));
            // The device console's call command opens the screen.
            Assert.True(DeviceConsole.Execute("call UIManager.ShowView BackendTestingScreen"));
            BackendTestingScreen screen = Harness.Shown<BackendTestingScreen>();
            Func<string, UButton> button = name => screen.GetComponentsInChildren<UButton>().Single(b => b.name == name);
            Tap(button("logInButton"));
            // Logging in with empty fields shows the server's error code, with the log field
            // coloured red.
            Assert.Equal("invalid_credentials", Text(screen, "logField"));
            Assert.Equal(Color.red, Harness.Field<UnityEngine.UI.Image>(screen, "logFieldImage").color);
            Harness.Enter(Harness.Field<UInputField>(screen, "emailField"), User);
            Harness.Enter(Harness.Field<UInputField>(screen, "passwordField"), "secret1");
            Tap(button("logInButton"));
            Assert.Equal("Sign in successful!", Text(screen, "logField"));

            Tap(button("nextPageButton"));
            // The next page button hides the first page.
            Assert.False(Harness.Field<List<GameObject>>(screen, "pages")[0].activeSelf);
            Tap(button("getBrandsButton"));
            Assert.Equal("Get Brands OK", Text(screen, "logField"));
            Tap(button("getToysButton"));
            Assert.Equal("Toy: Iron Man Figure", Text(screen, "productField"));
            Tap(button("getWishlistButton"));
            // Both the log field and the product field report that the wishlist is empty.
            Assert.Equal("No product found", Text(screen, "logField"));
            Assert.Equal("No toy found", Text(screen, "productField"));
        }
    }

    [Fact]
    public void TheQuestionListTakesTheConfiguredNumberOfDistinctQuestionsOfTheChosenBrand()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            TriviaManager trivia = Manager<TriviaManager>.Instance;
            trivia.SelectedBrand = EBrand.MY_LITTLE_PONY;
            // Each of the twenty lists must hold three different questions, all with ids of the
            // chosen brand.
            for (int i = 0; i < 20; i++)
            {
                List<TriviaQuestion> questions = trivia.GetQuestionList();
                Assert.Equal(3, questions.Select(q => q.question.id).Distinct().Count());
                Assert.All(questions, q => Assert.StartsWith("pony", q.question.id));
            }
            trivia.cheatPassAllQuestion = true;
            // With cheatPassAllQuestion set, the list holds all four of the brand's questions.
            Assert.Equal(4, trivia.GetQuestionList().Count);
        }
    }

    [Fact]
    public void ABrandWithFewerQuestionsThanConfiguredAsksEachOfThemOnce()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            TriviaManager trivia = Manager<TriviaManager>.Instance;
            trivia.SelectedBrand = EBrand.MY_LITTLE_PONY;
            int asked = trivia.config.numQuestionAsked;
            // The config is shared across tests, so the old value is restored in finally even when
            // the assertion fails.
            trivia.config.numQuestionAsked = 6;
            try
            {
                // Asking for six when the brand has four gives each of the four exactly once.
                Assert.Equal(4, trivia.GetQuestionList().Select(q => q.question.id).Distinct().Count());
            }
            finally
            {
                trivia.config.numQuestionAsked = asked;
            }
        }
    }

    [Fact]
    public void ACampaignAnswerWithoutItsCampaignStillAnswersThePromoRequest()
    {
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            // The start value tells "no answer" apart from an answer with an empty error.
            string answered = "none";
            PromoManager.OnGetPromo += error => answered = error;
            // The private handler gets an empty first argument and an empty JSON object, as if the
            // answer held no campaign.
            typeof(PromoManager).GetMethod("GetCampaignProcessed", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Manager<PromoManager>.Instance, new object[] { "", Serialization.Json.JsonMapper.ToObject(new Serialization.Json.JsonReader("{}")) });
            // The promo request is still answered, with an empty error.
            Assert.Equal("", answered);
            // No trivia campaign is made active.
            Assert.Null(Manager<PromoManager>.Instance.ActiveTriviaCampaign);
        }
    }
}
