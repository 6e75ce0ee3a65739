// Replacement of the app's backend: keeps accounts, issued tokens and each user's collection and wishlist in a file
// between runs (setting StateFile), so that a person who quits and starts again finds their account and toys and stays
// signed in. Without the setting, memory only.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class StateFile
    {
        private class State
        {
            public List<Account> Accounts { get; set; }
            public List<Token> Access { get; set; }
            public Dictionary<string, string> Refresh { get; set; }
            public Dictionary<string, UserLists> Lists { get; set; }
        }

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        // Loads the saved state over the seed, then saves it after each request that may change it (POST, a list change).
        public static void Use(WebApplication app, string path, Store store, Tokens tokens, Catalogue catalogue)
        {
            if (File.Exists(path))
            {
                State state = JsonSerializer.Deserialize<State>(File.ReadAllText(path), options);
                store.Accounts = state.Accounts;
                tokens.Restore(state.Access, state.Refresh);
                catalogue.Lists = state.Lists ?? catalogue.Lists;
            }
            app.Use(async (context, next) =>
            {
                await next();
                string requested = context.Request.Path.Value ?? "";
                if (context.Request.Method == "POST" || requested.StartsWith("/api/addToy") || requested.StartsWith("/api/deleteToy"))
                {
                    lock (options)
                    {
                        State state = new State { Accounts = store.Accounts, Access = tokens.Access, Refresh = tokens.Refresh, Lists = catalogue.Lists };
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                        File.WriteAllText(path, JsonSerializer.Serialize(state, options));
                    }
                }
            });
        }
    }
}
