// WebCallManager: error names, token refresh with one retry, timeouts, app token and server status.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using Xunit;

public class WebCallTests
{
    private const string Player = "player@example.com";
    private const string PlayerPassword = "secret1";

    // The replacement server plus the user paths AccountManager.GetCountryStates and GetProfileInfo
    // call, answered by the test's handler (before the server's own); every hit is counted per path.
    private static WebApplication StartProbe(Func<HttpRequest, Server.Tokens, Task<IResult>> handler, Dictionary<string, int> hits)
    {
        // With port 0 the OS chooses the port, so callers must read the real address from app.Urls
        // after start.
        WebApplication app = Server.ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        foreach (string path in new[] { AccountManager.PATH_COUNTRY_STATES, AccountManager.PATH_GET_PROFILE_INFO })
        {
            app.MapGet(path, (HttpRequest request, Server.Tokens tokens) =>
            {
                // The lock guards the shared dictionary, since requests may run on several server
                // threads. GetValueOrDefault yields 0 on the first hit, so the first hit stores 1.
                lock (hits)
                    hits[path] = hits.GetValueOrDefault(path) + 1;
                return handler(request, tokens);
            }).WithOrder(-1);
        }
        app.StartAsync().Wait();
        // One request to /api/serverstatus is made and awaited before returning, so the server has
        // answered once before the app boots against it.
        using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            client.GetStringAsync(app.Urls.First() + "/api/serverstatus").Wait();
        return app;
    }

    // Answers {} to a live bearer token, invalid_token otherwise.
    private static Task<IResult> Authenticated(HttpRequest request, Server.Tokens tokens)
    {
        // Authenticate returning null is treated as no live token, which yields the server's own
        // invalid_token answer.
        return Task.FromResult(tokens.Authenticate(request) == null ? Server.ServerApp.InvalidToken() : Results.Content("{}", "application/json"));
    }

    // The app booted and settled on the onboarding screen, so its own start calls are done.
    private static void BootApp(WebApplication server)
    {
        Harness.Boot(server.Urls.First());
        Preference.Load("0000");
        // On failure, the message shows which main view the app settled on instead.
        Assert.True(Harness.StepUntil(() => UI.UIManager.CurrentMainViewType == typeof(OnboardingScreen)), "" + UI.UIManager.CurrentMainViewType);
    }

    private static string LogIn(string email, string password)
    {
        string result = null;
        // result stays null until the first OnRegularLogin report, so an empty-string success also
        // ends the wait. The listener is removed afterwards so later logins cannot overwrite it.
        AccountManager.AccountEventHandler listener = e => result = e;
        AccountManager.OnRegularLogin += listener;
        Manager<AccountManager>.Instance.LogIn(email, password);
        Assert.True(Harness.StepUntil(() => result != null));
        AccountManager.OnRegularLogin -= listener;
        return result;
    }

    private static string Key(string key)
    {
        return Preference.ActiveProfile.GetValue<string>(key);
    }

    private static List<string> RecordCountryStates()
    {
        List<string> reports = new List<string>();
        // The handler stays subscribed for the whole test, so every country-states report after
        // this call is collected, including retries.
        AccountManager.OnGetCountryStates += e => reports.Add(e);
        return reports;
    }

    [Fact]
    public void LoginReportsServerErrorNamesKeepsUnactivatedTokensAndNamesUnreachableServer()
    {
        using (WebApplication server = Harness.StartServer())
        {
            BootApp(server);

            Assert.Equal("invalid_credentials", LogIn(Player, "wrong"));
            // A rejected login must leave no access token stored.
            Assert.True(string.IsNullOrEmpty(Key("ACCOUNT_TOKEN")));

            Assert.Equal("account_not_activated", LogIn("new@example.com", "secret2"));
            // An unactivated account still gets both access and refresh tokens stored, although
            // the login reports account_not_activated.
            Assert.False(string.IsNullOrEmpty(Key("ACCOUNT_TOKEN")));
            Assert.False(string.IsNullOrEmpty(Key("ACCOUNT_REFRESH_TOKEN")));

            server.StopAsync().Wait();
            // With the server stopped, the login must report the TIMEOUT_EXCEPTION constant rather
            // than a server error name.
            Assert.Equal(WebCallManager.TIMEOUT_EXCEPTION, LogIn(Player, PlayerPassword));
        }
    }

    /// <summary>
    /// Both cases lack a usable error name: status 200 with a body that is not JSON, and status 400
    /// with an empty error object. Each must report UnexpectedErrorException.
    /// </summary>
    [Theory]
    [InlineData(200, "not json", "UnexpectedErrorException")]
    [InlineData(400, "{\"error\":{}}", "UnexpectedErrorException")]
    public void AnswerWithoutUsableErrorNameIsUnexpected(int status, string body, string expected)
    {
        Dictionary<string, int> hits = new Dictionary<string, int>();
        // The handler ignores the request and always answers with the case's body and status.
        using (WebApplication server = StartProbe((r, t) => Task.FromResult(Results.Content(body, "application/json", Encoding.UTF8, status)), hits))
        {
            BootApp(server);
            List<string> reports = RecordCountryStates();

            Manager<AccountManager>.Instance.GetCountryStates();

            Assert.True(Harness.StepUntil(() => reports.Count > 0));
            Assert.Equal(new[] { expected }, reports);
        }
    }

    [Fact]
    public void InvalidAccessTokenIsRefreshedAndTheCallRetriedOnce()
    {
        Dictionary<string, int> hits = new Dictionary<string, int>();
        using (WebApplication server = StartProbe(Authenticated, hits))
        {
            BootApp(server);
            Assert.Equal("", LogIn(Player, PlayerPassword));
            string oldRefresh = Key("ACCOUNT_REFRESH_TOKEN");
            // Overwriting the stored access token with a value the server does not know makes the
            // first country-states call fail authentication.
            Preference.ActiveProfile.SetValue("ACCOUNT_TOKEN", "expired");
            List<string> reports = RecordCountryStates();

            Manager<AccountManager>.Instance.GetCountryStates();

            Assert.True(Harness.StepUntil(() => reports.Count > 0));
            // With a condition that is never true, StepUntil keeps stepping for the full 1f. Any
            // late second report or extra request then shows up before the assertions.
            Harness.StepUntil(() => false, 1f);
            Assert.Equal(new[] { "" }, reports);
            // Two hits mean the rejected call plus exactly one retry after the refresh.
            Assert.Equal(2, hits[AccountManager.PATH_COUNTRY_STATES]);
            Assert.NotEqual("expired", Key("ACCOUNT_TOKEN"));
            // The refresh replaced the refresh token as well as the access token.
            Assert.NotEqual(oldRefresh, Key("ACCOUNT_REFRESH_TOKEN"));
            // IsProcessingRequest false confirms no call was left in flight after the retry.
            Assert.False(WebCallManager.IsProcessingRequest);
        }
    }

    [Fact]
    public void RefusedRefreshGivesInvalidTokenExceptionWithoutRetry()
    {
        Dictionary<string, int> hits = new Dictionary<string, int>();
        using (WebApplication server = StartProbe(Authenticated, hits))
        {
            BootApp(server);
            Assert.Equal("", LogIn(Player, PlayerPassword));
            Preference.ActiveProfile.SetValue("ACCOUNT_TOKEN", "expired");
            // Both tokens are replaced with values the server rejects, so the refresh itself
            // fails.
            Preference.ActiveProfile.SetValue("ACCOUNT_REFRESH_TOKEN", "spent");
            List<string> reports = RecordCountryStates();

            Manager<AccountManager>.Instance.GetCountryStates();

            Assert.True(Harness.StepUntil(() => reports.Count > 0));
            Harness.StepUntil(() => false, 1f);
            Assert.Equal(new[] { WebCallManager.INVALID_TOKEN_EXCEPTION }, reports);
            // One hit means the call was not retried after the refused refresh.
            Assert.Equal(1, hits[AccountManager.PATH_COUNTRY_STATES]);
            Assert.False(WebCallManager.IsProcessingRequest);
        }
    }

    [Fact]
    public void RefreshRunsOnlyTheRetryOfTheCallThatNeededIt()
    {
        Dictionary<string, int> hits = new Dictionary<string, int>();
        using (WebApplication server = StartProbe(Authenticated, hits))
        {
            BootApp(server);
            Assert.Equal("", LogIn(Player, PlayerPassword));
            List<string> countries = RecordCountryStates();
            List<string> profiles = new List<string>();
            AccountManager.OnGetProfileInfo += (profile, e) => profiles.Add(e);

            // Succeeds with its token: the retry it subscribed must be dropped with it.
            Manager<AccountManager>.Instance.GetCountryStates();
            Assert.True(Harness.StepUntil(() => countries.Count > 0));

            // The token is expired only after the country-states call has finished, so only the
            // profile call needs the refresh.
            Preference.ActiveProfile.SetValue("ACCOUNT_TOKEN", "expired");
            Manager<AccountManager>.Instance.GetProfileInfo();
            Assert.True(Harness.StepUntil(() => profiles.Count > 0));
            Harness.StepUntil(() => false, 1f);

            Assert.Equal(new[] { "" }, profiles);
            Assert.Equal(2, hits[AccountManager.PATH_GET_PROFILE_INFO]);
            // Country states still has one report and one hit, so the refresh triggered by the
            // profile call did not rerun it.
            Assert.Equal(new[] { "" }, countries);
            Assert.Equal(1, hits[AccountManager.PATH_COUNTRY_STATES]);
        }
    }

    [Fact]
    public void CallAnsweredAfterItsTimeoutFinishesOnceWithTimeoutException()
    {
        Dictionary<string, int> hits = new Dictionary<string, int>();
        bool answered = false;
        // The handler holds its answer for 1500 ms, three times the 0.5 passed as the call's time
        // limit, and marks answered only once it replies.
        Func<HttpRequest, Server.Tokens, Task<IResult>> slow = async (r, t) =>
        {
            await Task.Delay(1500);
            answered = true;
            return Results.Content("{}", "application/json");
        };
        using (WebApplication server = StartProbe(slow, hits))
        {
            BootApp(server);
            List<string> reports = RecordCountryStates();

            // 0.5 s of game time is about 0.5 s of real time here (a request is in flight), before the answer.
            Manager<AccountManager>.Instance.GetCountryStates(0.5f);

            // The report must arrive within 2f and before the answer, so it comes from the
            // timeout, not the server.
            Assert.True(Harness.StepUntil(() => reports.Count > 0, 2f));
            Assert.False(answered);
            Assert.Equal(new[] { WebCallManager.TIMEOUT_EXCEPTION }, reports);

            // The late answer is polled by WebService but must not reach the caller again.
            Assert.True(Harness.StepUntil(() => answered, 400f));
            // Stepping a further 1f after the late answer makes sure it produced no second report.
            Harness.StepUntil(() => false, 1f);
            Assert.Equal(new[] { WebCallManager.TIMEOUT_EXCEPTION }, reports);
        }
    }

    [Fact]
    public void ServerStatusReadsMaintenanceAndAccessTokenIsStoredForTheApp()
    {
        using (WebApplication server = Harness.StartServer("--MaintenanceMode", "1", "--MaintenanceMessage", "Back at five"))
        {
            Harness.Boot(server.Urls.First());
            Preference.Load("0000");
            Assert.True(Harness.StepUntil(() => UI.UIManager.CurrentMainViewType == typeof(MaintenanceScreen)));
            WebCallManager manager = Manager<WebCallManager>.Instance;
            // maintenanceMode and maintenanceMessage hold the values from the server's start
            // arguments.
            Assert.Equal(1, manager.maintenanceMode);
            Assert.Equal("Back at five", manager.maintenanceMessage);

            string error = null;
            WebCallManager.OnGetAccessToken += e => error = e;
            manager.GetAccessToken(10f);
            Assert.True(Harness.StepUntil(() => error != null));

            Assert.Equal("", error);
            // A request is built carrying the stored admin token as a bearer token. It is checked
            // against the server's own Tokens service, which must accept it as a token that is not
            // a user's.
            DefaultHttpContext context = new DefaultHttpContext();
            context.Request.Headers.Authorization = "Bearer " + Key("ACCOUNT_ADMIN_TOKEN");
            Server.Token token = server.Services.GetRequiredService<Server.Tokens>().Authenticate(context.Request);
            Assert.NotNull(token);
            Assert.False(token.IsUser);
        }
    }
}
