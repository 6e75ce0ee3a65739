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

    public class Account
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool Activated { get; set; }
    }

    public class Store
    {
        private readonly object gate = new object();
        public List<Client> Clients { get; set; } = new List<Client>();
        public List<Account> Accounts { get; set; } = new List<Account>();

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
                return Accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
