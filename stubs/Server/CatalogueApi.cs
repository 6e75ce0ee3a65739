// Replacement of the app's backend: the catalogue paths (brand filters, toy search by text, brand and barcode,
// the user's collection and wishlist, brand counts) and the blank PNG pictures of the toys.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class CatalogueApi
    {
        private const int DefaultLength = 18;
        // An 8x8 white PNG: every picture of the catalogue.
        private static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAD0lEQVR4nGP4jwMwDC0JALoev0Ewkwr8AAAAAElFTkSuQmCC");

        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapGet("/api/list/filters", Filters);
            app.MapGet("/api/searchToy", Search);
            app.MapGet("/api/getBrandToys/{brand}", BrandToys);
            app.MapGet("/api/getWishList", Wishlist);
            // As the app shows it, a toy is in the collection or in the wishlist, not both.
            app.MapGet("/api/addToy/{id}", (HttpRequest r, string id, Catalogue c, Store s, Tokens t) => Change(r, id, c, s, t, l => Add(l.Collection, id) | l.Wishlist.Remove(id)));
            app.MapGet("/api/addToyWishlist/{id}", (HttpRequest r, string id, Catalogue c, Store s, Tokens t) => Change(r, id, c, s, t, l => Add(l.Wishlist, id) | l.Collection.Remove(id)));
            app.MapGet("/api/deleteToy/{id}", (HttpRequest r, string id, Catalogue c, Store s, Tokens t) => Change(r, id, c, s, t, l => l.Collection.Remove(id) | l.Wishlist.Remove(id)));
            app.MapGet("/api/getBrands", Brands);
            app.MapGet("/images/{name}", () => Results.Bytes(BlankPng, "image/png"));
        }

        // The signed-in user's key, or null when the token is not a live user token.
        private static string User(HttpRequest request, Store store, Tokens tokens)
        {
            Account account = store.FindByToken(tokens.Authenticate(request));
            return account == null ? null : account.Key;
        }

        private static bool Add(List<string> list, string id)
        {
            if (!list.Contains(id))
            {
                list.Add(id);
            }
            return true;
        }

        private static IResult Filters(HttpRequest request, Catalogue catalogue, Tokens tokens)
        {
            if (tokens.Authenticate(request) == null)
            {
                return ServerApp.InvalidToken();
            }
            Dictionary<string, object> brands = new Dictionary<string, object>();
            foreach (CatalogueBrand brand in catalogue.Brands)
            {
                Dictionary<string, object> children = new Dictionary<string, object>();
                foreach (SubBrand sub in brand.Children)
                {
                    children[sub.Key] = new { data = FilterData(catalogue, sub.DisplayName, brand.Key + ":" + sub.Key) };
                }
                brands[brand.Key] = new { data = FilterData(catalogue, brand.DisplayName, brand.Key), children = children };
            }
            return Results.Json(new { data = new[] { new { data = new { displayName = "Brands" }, children = brands } } });
        }

        private static object FilterData(Catalogue catalogue, string displayName, string hierarchy)
        {
            return new { displayName = displayName, restName = hierarchy, count = catalogue.Toys.Count(t => t.InFilter(hierarchy)), href = "/api/searchToy/?brands[]=" + hierarchy, hierarchy = hierarchy };
        }

        // searchstring (words), searchgtin (barcode), brands[] (any of the filters), length and offset;
        // fetchbybrand=1 answers one page per asked filter.
        private static IResult Search(HttpRequest request, Catalogue catalogue, Store store, Tokens tokens)
        {
            if (tokens.Authenticate(request) == null)
            {
                return ServerApp.InvalidToken();
            }
            string user = User(request, store, tokens);
            string text = request.Query["searchstring"], gtin = request.Query["searchgtin"];
            IEnumerable<Toy> found = catalogue.Toys.Where(t => (string.IsNullOrEmpty(text) || Catalogue.Matches(t, text)) && (string.IsNullOrEmpty(gtin) || t.Barcode == gtin));
            string[] filters = request.Query["brands[]"].Where(f => !string.IsNullOrEmpty(f)).ToArray();
            if (request.Query["fetchbybrand"] == "1")
            {
                Dictionary<string, object> pages = new Dictionary<string, object>();
                foreach (string filter in filters)
                {
                    pages[filter] = Page(request, catalogue, user, found.Where(t => t.InFilter(filter)));
                }
                return Results.Json(new { data = pages });
            }
            return Results.Json(Page(request, catalogue, user, filters.Length == 0 ? found : found.Where(t => filters.Any(t.InFilter))));
        }

        private static IResult BrandToys(HttpRequest request, int brand, Catalogue catalogue, Store store, Tokens tokens)
        {
            string user = User(request, store, tokens);
            if (user == null)
            {
                return ServerApp.InvalidToken();
            }
            CatalogueBrand owner = catalogue.Brands.Find(b => b.Id == brand);
            string[] filters = request.Query["brands[]"].Where(f => !string.IsNullOrEmpty(f)).ToArray();
            List<string> ids = catalogue.WithLists(user, l => l.Collection.ToList());
            IEnumerable<Toy> toys = ids.Select(catalogue.Find).Where(t => t != null && (owner == null || t.Brand == owner.Name) && (filters.Length == 0 || filters.Any(t.InFilter)));
            return Results.Json(Page(request, catalogue, user, toys));
        }

        private static IResult Wishlist(HttpRequest request, Catalogue catalogue, Store store, Tokens tokens)
        {
            string user = User(request, store, tokens);
            if (user == null)
            {
                return ServerApp.InvalidToken();
            }
            List<string> ids = catalogue.WithLists(user, l => l.Wishlist.ToList());
            return Results.Json(Page(request, catalogue, user, ids.Select(catalogue.Find).Where(t => t != null)));
        }

        private static IResult Change(HttpRequest request, string id, Catalogue catalogue, Store store, Tokens tokens, Func<UserLists, bool> change)
        {
            string user = User(request, store, tokens);
            if (user == null)
            {
                return ServerApp.InvalidToken();
            }
            if (catalogue.Find(id) == null)
            {
                return ServerApp.Error(404, "ToyNotFoundException", "No toy has the id " + id + ".");
            }
            catalogue.WithLists(user, change);
            return Results.Json(new { success = true });
        }

        // The number of toys the user owns of each brand that has any.
        private static IResult Brands(HttpRequest request, Catalogue catalogue, Store store, Tokens tokens)
        {
            string user = User(request, store, tokens);
            if (user == null)
            {
                return ServerApp.InvalidToken();
            }
            List<string> ids = catalogue.WithLists(user, l => l.Collection.ToList());
            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach (CatalogueBrand brand in catalogue.Brands)
            {
                int count = ids.Select(catalogue.Find).Count(t => t != null && t.Brand == brand.Name);
                if (count > 0)
                {
                    data[brand.Id.ToString()] = new { toys_count = count };
                }
            }
            return Results.Json(new { data = data });
        }

        // One page of toys: {"total_count": N, "data": [product, ...]} by the query's offset and length.
        private static object Page(HttpRequest request, Catalogue catalogue, string user, IEnumerable<Toy> toys)
        {
            int offset, length;
            if (!int.TryParse(request.Query["offset"], out offset) || offset < 0)
            {
                offset = 0;
            }
            if (!int.TryParse(request.Query["length"], out length) || length <= 0)
            {
                length = DefaultLength;
            }
            List<Toy> all = toys.ToList();
            UserLists lists = user == null ? new UserLists() : catalogue.WithLists(user, l => new UserLists { Collection = l.Collection.ToList(), Wishlist = l.Wishlist.ToList() });
            string host = request.Scheme + "://" + request.Host;
            return new { total_count = all.Count, data = all.Skip(offset).Take(length).Select(t => Product(t, lists, host)).ToList() };
        }

        // A toy in the shape the app's product parser reads.
        private static Dictionary<string, object> Product(Toy toy, UserLists lists, string host)
        {
            List<string> pictures = Enumerable.Range(1, Math.Max(1, toy.Images)).Select(i => host + "/images/" + toy.Id + "-" + i + ".png").ToList();
            Dictionary<string, object> product = new Dictionary<string, object>
            {
                { "Id", toy.Id }, { "Title", toy.Title }, { "Brand", toy.Brand }, { "Year", toy.Year }, { "Age", toy.Age },
                { "Description", toy.Description }, { "Gender", toy.Gender }, { "Keywords", toy.Title.Split(' ') },
                { "alreadyOwned", lists.Collection.Contains(toy.Id) ? 1 : 0 }, { "wishlist", lists.Wishlist.Contains(toy.Id) ? 1 : 0 },
                { "Hierarchy", toy.Hierarchy.ToDictionary(h => h, h => (object)new { }) },
                { "Images", new { main = pictures[0], package = pictures.Skip(1).ToList(), lifestyle = new string[0], primaryThumbnail = new string[0], standard = new string[0], thumbnail = new { main = host + "/images/" + toy.Id + "-thumb.png" } } }
            };
            if (toy.Price != null)
            {
                product["Price"] = toy.Price;
            }
            if (toy.Sku != null)
            {
                product["Sku"] = toy.Sku;
            }
            if (toy.Link != null)
            {
                product["Link"] = host + toy.Link;
            }
            return product;
        }
    }
}
