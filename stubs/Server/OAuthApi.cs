// Replacement of the app's backend: the OAuth token path (client credentials, password, refresh token).
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class OAuthApi
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapPost("/oauth/token", Token);
        }

        private static async Task<IResult> Token(HttpRequest request, Store store, Tokens tokens)
        {
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            string clientId = form["client_id"];
            if (!store.IsClient(clientId, form["client_secret"]))
            {
                return ServerApp.Error(401, "invalid_client", "Client authentication failed.");
            }
            string grant = form["grant_type"];
            if (grant != "client_credentials" && grant != "password" && grant != "refresh_token")
            {
                return ServerApp.Error(400, "unsupported_grant_type", "Grant type '" + grant + "' is not supported.");
            }

            if (grant == "client_credentials")
            {
                string scope = form["scope"].ToString();
                Token token = tokens.Issue(clientId, false, scope);
                return Results.Json(new { access_token = token.Value, token_type = "Bearer", expires_in = tokens.Lifetime, scope = scope });
            }

            string owner;
            object error = null;
            if (grant == "password")
            {
                Account account = store.FindAccount(form["username"]);
                if (account == null || account.Password != form["password"])
                {
                    return ServerApp.Error(401, "invalid_credentials", "The email or password is wrong.");
                }
                if (!account.Activated)
                {
                    error = new { name = "account_not_activated", message = "The account is not activated yet." };
                }
                owner = account.Key;
            }
            else
            {
                owner = tokens.SpendRefreshToken(form["refresh_token"]);
                if (owner == null)
                {
                    return ServerApp.InvalidToken();
                }
            }

            Token access = tokens.Issue(owner, true, "");
            string refresh = tokens.IssueRefreshToken(owner);
            if (error != null)
            {
                return Results.Json(new { access_token = access.Value, refresh_token = refresh, token_type = "Bearer", expires_in = tokens.Lifetime, error = error });
            }
            return Results.Json(new { access_token = access.Value, refresh_token = refresh, token_type = "Bearer", expires_in = tokens.Lifetime });
        }
    }
}
