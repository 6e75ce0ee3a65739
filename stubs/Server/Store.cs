// Replacement of the app's backend: the in-memory state, seeded from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Server
{
    public class Client
    {
        public string Id { get; set; }
        public string Secret { get; set; }
    }

    public class Store
    {
        private readonly object gate = new object();
        public List<Client> Clients { get; set; } = new List<Client>();
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<string> Locales { get; set; } = new List<string>();
        public Dictionary<string, Country> Countries { get; set; } = new Dictionary<string, Country>();
        // Each mail the server would send: "kind to recipient".
        public List<string> Mails { get; } = new List<string>();

        public static Store Load(string path)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            return JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
        }

        public bool IsClient(string id, string secret)
        {
            lock (gate)
            {
                return Clients.Exists(c => c.Id == id && c.Secret == secret);
            }
        }

        public Account FindAccount(string email)
        {
            lock (gate)
            {
                return Accounts.Find(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            }
        }

        // The account a token's owner names (Account.Key).
        public Account FindByKey(string key)
        {
            return key != null && key.StartsWith("social:") ? FindSocialAccount(key.Substring(7)) : FindAccount(key);
        }

        // The account of a signed-in user's token; null for none or an app (client) token.
        public Account FindByToken(Token token)
        {
            return token != null && token.IsUser ? FindByKey(token.Owner) : null;
        }

        public Account FindSocialAccount(string socialId)
        {
            lock (gate)
            {
                return Accounts.Find(a => a.SocialId != null && a.SocialId == socialId);
            }
        }

        // Adds the account unless one has its email or social identity already; false then.
        public bool AddAccount(Account account)
        {
            lock (gate)
            {
                if ((account.Email != null && FindAccount(account.Email) != null) || (account.SocialId != null && FindSocialAccount(account.SocialId) != null))
                {
                    return false;
                }
                Accounts.Add(account);
                return true;
            }
        }
    }
}
