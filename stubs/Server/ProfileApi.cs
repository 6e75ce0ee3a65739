// Replacement of the app's backend: the profile paths (country states, profile edits, the profile picture).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    // A country of the list: its name and its states by code (none for most countries).
    public class Country
    {
        public string Name { get; set; }
        public Dictionary<string, string> States { get; set; } = new Dictionary<string, string>();
    }

    public static class ProfileApi
    {
        private const int PasswordMinimum = 5;
        private const string PicturePath = "/api/profile/picture/";
        // The picture of an account that never sent one: a blank 1x1 PNG.
        private static readonly byte[] DefaultPicture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");

        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapGet("/api/list/countrystates", (Store store) => Results.Json(new { data = store.Countries }));
            app.MapPost("/api/profile/editprofile", EditProfile);
            app.MapGet(PicturePath + "{name}", Picture);
        }

        // The address the profile gives for the account's picture, on this server (a path: the app puts its server before it).
        public static string PictureAddress(Account account)
        {
            return PicturePath + (account.PictureId ?? "default") + ".png";
        }

        // One form changes one thing: the picture (a base64 PNG), the password (the current one checked) or the country and state.
        private static async Task<IResult> EditProfile(HttpRequest request, Store store, Tokens tokens)
        {
            Account account = store.FindByToken(tokens.Authenticate(request));
            if (account == null)
            {
                return ServerApp.InvalidToken();
            }
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            if (form.ContainsKey("profilepicture"))
            {
                byte[] png;
                try
                {
                    png = Convert.FromBase64String(form["profilepicture"]);
                }
                catch (FormatException)
                {
                    png = new byte[0];
                }
                if (png.Length < 8 || png[0] != 0x89 || png[1] != (byte)'P' || png[2] != (byte)'N' || png[3] != (byte)'G')
                {
                    return ServerApp.Error(400, "InvalidParameterException", "The profile picture is not a base64 PNG.");
                }
                account.Picture = form["profilepicture"];
                account.PictureId = Guid.NewGuid().ToString("N");
            }
            else if (form.ContainsKey("currentpassword"))
            {
                string current = form["currentpassword"], password = form["newpassword"];
                if (account.Password == null || current != account.Password)
                {
                    return ServerApp.Error(400, "save_account_validation_error", "The current password is wrong.");
                }
                if (string.IsNullOrEmpty(password) || password.Length < PasswordMinimum || password != form["confirmpassword"])
                {
                    return ServerApp.Error(400, "InvalidPasswordException", "The new password needs at least " + PasswordMinimum + " characters and its confirmation.");
                }
                account.Password = password;
            }
            else if (form.ContainsKey("country"))
            {
                string code = form["country"], state = form["state"];
                Country country;
                if (!store.Countries.TryGetValue(code ?? "", out country) || (!string.IsNullOrEmpty(state) && !country.States.ContainsKey(state)))
                {
                    return ServerApp.Error(400, "InvalidParameterException", "Unknown country or state.");
                }
                account.Country = code;
                account.State = string.IsNullOrEmpty(state) ? null : state;
            }
            else
            {
                return ServerApp.Error(400, "InvalidParameterException", "Nothing to change.");
            }
            return Results.Json(new { status = "saved" });
        }

        private static IResult Picture(string name, Store store)
        {
            if (name == "default.png")
            {
                return Results.File(DefaultPicture, "image/png");
            }
            Account account = store.Accounts.Find(a => a.PictureId != null && a.PictureId + ".png" == name);
            return account == null ? Results.NotFound() : Results.File(Convert.FromBase64String(account.Picture), "image/png");
        }
    }
}
