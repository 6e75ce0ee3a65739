// Replacement of the app's backend: the account paths (registration, status, mails, profile, social sign-in).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class AccountApi
    {
        private const string EmailPattern = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}$";
        private const int PasswordMinimum = 5;
        // The social SDK stand-in's tokens name their user: "fb:<user id>".
        private const string SocialTokenPrefix = "fb:";

        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapPost("/api/registration", Register);
            app.MapGet("/api/accountstatus/{email}", Status);
            app.MapGet("/api/sendmail/confirmation/{email}", (HttpRequest r, string email, Store s, Tokens t, ILogger<Store> l) => SendMail(r, email, "confirmation", s, t, l));
            app.MapGet("/api/sendmail/recoverpassword/{email}", (HttpRequest r, string email, Store s, Tokens t, ILogger<Store> l) => SendMail(r, email, "recoverpassword", s, t, l));
            app.MapGet("/api/profile/getprofile", GetProfile);
            app.MapPost("/api/fbconnect", (HttpRequest r, Store s, Tokens t) => Social(r, s, t, false));
            app.MapPost("/api/fbregister", (HttpRequest r, Store s, Tokens t) => Social(r, s, t, true));
        }

        // The app's own (client-credentials) token, or null.
        private static bool IsApp(HttpRequest request, Tokens tokens)
        {
            Token token = tokens.Authenticate(request);
            return token != null && !token.IsUser;
        }

        private static IResult Tokens(Account account, Tokens tokens)
        {
            Token access = tokens.Issue(account.Key, true, "");
            return Results.Json(new { access_token = access.Value, refresh_token = tokens.IssueRefreshToken(account.Key), token_type = "Bearer", expires_in = tokens.Lifetime });
        }

        private static void Mail(Store store, ILogger logger, string kind, string to)
        {
            lock (store.Mails)
            {
                store.Mails.Add(kind + " to " + to);
            }
            logger.LogInformation("mail not sent: {Kind} to {Recipient}", kind, to);
        }

        private static async Task<IResult> Register(HttpRequest request, Store store, Tokens tokens, ILogger<Store> logger)
        {
            if (!IsApp(request, tokens))
            {
                return ServerApp.InvalidToken();
            }
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            string email = form["email"], password = form["password"], first = form["firstname"], last = form["lastname"], locale = form["locale"];
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(first) || string.IsNullOrEmpty(last) || string.IsNullOrEmpty(locale))
            {
                return ServerApp.Error(400, "InvalidParameterException", "email, password, firstname, lastname and locale are required.");
            }
            if (!Regex.IsMatch(email, EmailPattern, RegexOptions.IgnoreCase))
            {
                return ServerApp.Error(400, "InvalidEmailException", "The email is not valid.");
            }
            if (password.Length < PasswordMinimum)
            {
                return ServerApp.Error(400, "InvalidPasswordException", "The password needs at least " + PasswordMinimum + " characters.");
            }
            if (!store.Locales.Contains(locale))
            {
                return ServerApp.Error(400, "LocaleNotSupportedException", "The locale '" + locale + "' is not supported.");
            }
            Account account = new Account { Email = email, Password = password, FirstName = first, LastName = last, Locale = locale, Newsletter = form["subscribenewsletter"] == "1", Activated = true };
            if (!store.AddAccount(account))
            {
                return ServerApp.Error(409, "EmailAlreadyTakenException", "An account already uses this email.");
            }
            Mail(store, logger, "confirmation", email);
            return Tokens(account, tokens);
        }

        private static IResult Status(HttpRequest request, string email, Store store, Tokens tokens)
        {
            if (!IsApp(request, tokens))
            {
                return ServerApp.InvalidToken();
            }
            Account account = store.FindAccount(email);
            if (account == null)
            {
                return ServerApp.Error(404, "account_not_registered", "No account is registered with this email.");
            }
            if (!account.Activated)
            {
                return ServerApp.Error(403, "account_not_activated", "The account is not activated yet.");
            }
            return Results.Json(new { status = "activated" });
        }

        private static IResult SendMail(HttpRequest request, string email, string kind, Store store, Tokens tokens, ILogger logger)
        {
            if (!IsApp(request, tokens))
            {
                return ServerApp.InvalidToken();
            }
            if (store.FindAccount(email) == null)
            {
                return ServerApp.Error(404, "account_not_registered", "No account is registered with this email.");
            }
            Mail(store, logger, kind, email);
            return Results.Json(new { sent = true });
        }

        // The signed-in user's profile: the asked fields (all when none are named) that have a value.
        private static IResult GetProfile(HttpRequest request, Store store, Tokens tokens)
        {
            Account account = store.FindByToken(tokens.Authenticate(request));
            if (account == null)
            {
                return ServerApp.InvalidToken();
            }
            Dictionary<string, object> all = new Dictionary<string, object>
            {
                { "email", account.Email }, { "firstname", account.FirstName }, { "lastname", account.LastName },
                { "country", account.Country }, { "state", account.State }, { "profilepicture", ProfileApi.PictureAddress(account) }
            };
            all["promocode"] = account.PromoCode;
            string asked = request.Query["fields"];
            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> field in all)
            {
                if (field.Value != null && (string.IsNullOrEmpty(asked) || System.Array.IndexOf(asked.Split(','), field.Key) >= 0))
                {
                    data[field.Key] = field.Value;
                }
            }
            return Results.Json(new { data = data });
        }

        // fbconnect signs in the social user's account; fbregister also creates it the first time.
        private static async Task<IResult> Social(HttpRequest request, Store store, Tokens tokens, bool register)
        {
            if (!IsApp(request, tokens))
            {
                return ServerApp.InvalidToken();
            }
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            string token = form["fbToken"];
            if (string.IsNullOrEmpty(token) || !token.StartsWith(SocialTokenPrefix) || token.Length == SocialTokenPrefix.Length)
            {
                return ServerApp.Error(400, "facebook_api_problem", "The social network did not accept the token.");
            }
            string socialId = token.Substring(SocialTokenPrefix.Length);
            Account account = store.FindSocialAccount(socialId);
            if (account == null && !register)
            {
                return ServerApp.Error(404, "account_not_registered", "No account is registered for this social user.");
            }
            if (account == null)
            {
                account = new Account { SocialId = socialId, FirstName = socialId, LastName = "", Locale = "en", Activated = true };
                if (!store.AddAccount(account))
                {
                    account = store.FindSocialAccount(socialId);
                }
            }
            return Tokens(account, tokens);
        }
    }
}
