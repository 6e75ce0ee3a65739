// Replacement of the app's backend: the toy catalogue (brands with their filter hierarchy, toys) seeded from
// catalogue.json, and each user's collection and wishlist kept in memory by the user's key (Account.Key), and in the
// state file when there is one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Server
{
    public class SubBrand
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
    }

    public class CatalogueBrand
    {
        public int Id { get; set; }            // the app's EBrand number
        public string Name { get; set; }       // the toys' Brand text
        public string Key { get; set; }        // the filter hierarchy of the brand
        public string DisplayName { get; set; }
        public List<SubBrand> Children { get; set; } = new List<SubBrand>();
    }

    public class Toy
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Brand { get; set; }
        public string Year { get; set; }
        public string Age { get; set; }
        public string Description { get; set; }
        public string Gender { get; set; }
        public string Price { get; set; }
        public string Sku { get; set; }
        public string Link { get; set; }
        public string Barcode { get; set; }
        public List<string> Hierarchy { get; set; } = new List<string>();   // "/brand/sub"
        public int Images { get; set; }

        // The filter hierarchies the toy belongs to: "brand" and "brand:sub".
        public bool InFilter(string filter)
        {
            return Hierarchy.Any(h => h.Substring(1).Replace('/', ':') == filter || h.Substring(1).Split('/')[0] == filter);
        }
    }

    public class UserLists
    {
        public List<string> Collection = new List<string>();
        public List<string> Wishlist = new List<string>();
    }

    public class Catalogue
    {
        private readonly object gate = new object();
        private Dictionary<string, UserLists> lists = new Dictionary<string, UserLists>();
        public List<CatalogueBrand> Brands { get; set; } = new List<CatalogueBrand>();
        public List<Toy> Toys { get; set; } = new List<Toy>();

        public static Catalogue Load(string path)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            return JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(path), options);
        }

        public Toy Find(string id)
        {
            return Toys.Find(t => t.Id == id);
        }

        // Runs the change or the read on the user's lists (made on first use) under the lock.
        public T WithLists<T>(string user, Func<UserLists, T> action)
        {
            lock (gate)
            {
                UserLists userLists;
                if (!lists.TryGetValue(user, out userLists))
                {
                    userLists = lists[user] = new UserLists();
                }
                return action(userLists);
            }
        }

        // Every user's lists: a copy taken under the lock (the state file saves it), or the saved ones put back.
        public Dictionary<string, UserLists> Lists
        {
            get { lock (gate) { return lists.ToDictionary(p => p.Key, p => new UserLists { Collection = p.Value.Collection.ToList(), Wishlist = p.Value.Wishlist.ToList() }); } }
            set { lock (gate) { lists = value; } }
        }

        // Toys whose title, brand or keywords hold every word of the text ('+' or space between words).
        public static bool Matches(Toy toy, string text)
        {
            string[] words = text.Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string haystack = toy.Title + " " + toy.Brand;
            return words.All(w => haystack.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
