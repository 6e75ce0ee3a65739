// The home and catalogue jobs: brand grid with pages and waves, brand filters kept across a restart, search,
// product detail actions, the navigation bar; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Serialization.Json;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CatalogueTests
{
    private const string User = "player@example.com";

    /// <summary>
    /// Starts the test server, boots the client against the server's first URL and signs in, then
    /// waits until tiles are listed. The final Click on "nothing" passes through Click's wait, so
    /// each test starts only after the first load's spinner and web calls are over. The server is
    /// returned so the caller's using block disposes it.
    /// </summary>
    private static WebApplication SignedIn()
    {
        WebApplication server = Harness.StartServer();
        Harness.Boot(server.Urls.First());
        Harness.SignIn();
        // StepUntil returns false when its condition never holds, so wrapping it in Assert.True
        // fails the test instead of letting it run on against a half-loaded screen.
        Assert.True(Harness.StepUntil(() => Titles().Count > 0));
        Click("nothing", 0.5f);
        return server;
    }

    /// <summary>
    /// A path that already starts with "clickn " is sent to the console unchanged, number included;
    /// any other path gets the "click " prefix. A settle of 0 is used for checkbox ticks that start
    /// no request of their own.
    /// </summary>
    private static void Click(string path, float settle = 1f)
    {
        DeviceConsole.Execute(path.StartsWith("clickn ") ? path : "click " + path);
        Harness.Step(settle);
        // Then until the requests and page loads that the tap started are answered.
        Assert.True(Harness.StepUntil(() => !ProcessingModal.ForceDisplay && !ProcessingModal.IsProcessingRequest && !WebCallManager.IsProcessingRequest));
    }

    // The titles of the active tiles under the object (the whole canvas when none), in screen order.
    private static List<string> Titles(Component under = null)
    {
        // The home screen is searched before the search results screen, so the results screen is
        // only read once no home screen instance is left.
        IEnumerable<ProductDisplay> tiles = under != null ? under.GetComponentsInChildren<ProductDisplay>()
            : UIManager.GetInstance<HomeScreen>() != null ? UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>()
            : UIManager.GetInstance<SearchResultsScreen>().GetComponentsInChildren<ProductDisplay>();
        return tiles.Select(t => t.GetProduct().title).ToList();
    }

    private static List<string> Lists(WebApplication server, Func<Server.UserLists, List<string>> list)
    {
        // The chosen list is copied with ToList inside the WithLists callback, so the caller gets
        // its own list rather than the server's, and later clicks do not change what it holds.
        return ((Server.Catalogue)server.Services.GetService(typeof(Server.Catalogue))).WithLists(User, l => list(l).ToList());
    }

    [Fact]
    public void HomeGridPagesForwardAndBackAndTwoBrandsFillTheirWaves()
    {
        using (WebApplication server = SignedIn())
        {
            // The first page holds 18 tiles, and the label below reads "1/3". The third page's
            // five tiles (Skip(3) leaves two) put the catalogue at 18 + 18 + 5 = 41 toys.
            Assert.Equal(18, Titles().Count);
            Assert.Equal("Iron Man Figure", Titles()[0]);
            // The tile's picture: the thumbnail the image queue downloads into the tile's texture.
            ProductDisplay tile = UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>()[0];
            // The texture is only read once the image queue reports the main image loaded; reading
            // it earlier would see the tile before its download.
            Assert.True(Harness.StepUntil(() => tile.GetProduct().IsMainImageLoaded()));
            Assert.Equal(8, Harness.Field<RawImage>(tile, "productImage").texture.width);
            Assert.False(Harness.Field<GameObject>(UIManager.GetInstance<HomeScreen>(), "onboardingPrompt").activeSelf);
            Click("nextPage");
            Assert.Equal("Starscream Figure", Titles()[0]);
            Assert.Equal("2/3", Harness.Field<TMPro.TextMeshProUGUI>(Harness.Field<ProductsGrid>(UIManager.GetInstance<HomeScreen>(), "toysGrid"), "pagesLabel").text);
            // From page 2, the first of these clicks reaches page 3 and the second has no page to
            // go to. Paging therefore stops at the last page, and the three previousPage clicks
            // below stop at page 1 in the same way.
            Click("nextPage");
            Click("nextPage");
            Assert.Equal(new[] { "Jango Fett Figure", "ObdeLia Dream Castle" }, Titles().Skip(3));
            Click("previousPage");
            Click("previousPage");
            Click("previousPage");
            Assert.Equal("Iron Man Figure", Titles()[0]);
            Assert.Equal("1/3", Harness.Field<TMPro.TextMeshProUGUI>(Harness.Field<ProductsGrid>(UIManager.GetInstance<HomeScreen>(), "toysGrid"), "pagesLabel").text);

            // clickn counts from 1, so box 1 is G.I. Joe and box 5 is Star Wars (the next test
            // shows the fifth box filters Star Wars). Ticking with no settle sends nothing; only
            // applyButton reloads the grid.
            Click("clickn 1 filterCategory(Clone)/checkBox", 0);
            Click("clickn 5 filterCategory(Clone)/checkBox", 0);
            Click("applyButton", 2f);
            // With two brands chosen, the home grid splits into one wave per brand, in the order
            // the labels are checked. G.I. Joe has 3 toys. Star Wars shows its first 18 toys, and
            // its load-more button (clickn 2, the second wave) brings it to 21.
            Wave[] waves = UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<Wave>();
            Assert.Equal(new[] { "G.I. Joe", "Star Wars" }, waves.Select(w => Harness.Field<TMPro.TextMeshProUGUI>(w, "categoryLabel").text));
            Assert.Equal(3, Titles(waves[0]).Count);
            Assert.Equal(18, Titles(waves[1]).Count);
            Click("clickn 2 wave(Clone)/loadMoreButton");
            Assert.Equal(21, Titles(waves[1]).Count);
        }
    }

    [Fact]
    public void OneBrandFilterShowsOnlyThatBrandAndIsKeptAfterARestart()
    {
        // This test signs in without SignedIn because it boots a second time with Harness.Prefs,
        // and that second boot shows the home screen without a new sign-in.
        using (WebApplication server = Harness.StartServer())
        {
            Harness.Boot(server.Urls.First());
            Harness.SignIn();
            Assert.True(Harness.StepUntil(() => Titles().Count > 0));
            Click("clickn 5 filterCategory(Clone)/checkBox", 0);
            Click("applyButton", 2f);
            // One brand gives a single grid of 18, with every tile's product of that brand, rather
            // than waves.
            Assert.Equal(18, Titles().Count);
            Assert.All(UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>(), d => Assert.Equal(EBrand.STAR_WARS, d.GetProduct().brand));

            Harness.Boot(server.Urls.First(), Harness.Prefs);
            // The HomeScreen check comes first so that Titles is not called while the rebooted
            // client has no home screen yet.
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<HomeScreen>() != null && Titles().Count > 0));
            Assert.All(UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>(), d => Assert.Equal(EBrand.STAR_WARS, d.GetProduct().brand));
            Click("filterTab");
            // Six categories, and only the fifth (Star Wars) is on: the filter kept in Prefs
            // survives the reboot along with the grid it produced.
            Assert.Equal(new[] { false, false, false, false, true, false }, UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<FilterCategory>().Select(c => c.isOn()));
        }
    }

    [Fact]
    public void SearchListsMatchingToysSearchesAgainToTheEmptyResultAndGoesBack()
    {
        using (WebApplication server = SignedIn())
        {
            Click("searchTab", 0);
            // Typing into the home search field opens the results screen. The test waits for the
            // transition to finish so that Titles reads the results screen.
            Harness.Enter(Harness.Field<UInputField>(UIManager.GetInstance<HomeScreen>(), "searchField"), "darth");
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<SearchResultsScreen>() != null && !UIManager.Transitioning));
            Assert.Equal(new[] { "Darth Vader Figure", "Darth Maul Figure" }, Titles());
            SearchResultsScreen screen = UIManager.GetInstance<SearchResultsScreen>();
            ProductsGrid grid = Harness.Field<ProductsGrid>(screen, "toysGrid");
            // The results count label reads "2 toys", the same number as the titles listed.
            Assert.Equal("2 toys", Harness.Field<TMPro.TextMeshProUGUI>(grid, "productsCount").text);

            // A second query typed into the results screen's own field replaces the results in
            // place. There is no click here, so the fixed step stands in for Click's wait.
            Harness.Enter(Harness.Field<UInputField>(screen, "searchField"), "zzz");
            Harness.Step(1f);
            Assert.Empty(Titles());
            Assert.True(Harness.Field<GameObject>(grid, "noProductsWrapper").activeSelf);

            Click("backButton");
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(HomeScreen)));
        }
    }

    [Fact]
    public void ProductDetailAddsToTheListsRemovesAndOpensLegacyInfo()
    {
        using (WebApplication server = SignedIn())
        {
            // The first productDisplay is Iron Man Figure, whose id on the server is 1001, as the
            // list checks show.
            Click("productDisplay(Clone)");
            ProductDetailPrompt detail = UIManager.GetInstance<ProductDetailPrompt>();
            Assert.Equal("Iron Man Figure", Harness.Field<TMPro.TextMeshProUGUI>(detail, "titleText").text);
            Assert.Equal(new[] { "Marvel", "2016", "4+" }, detail.GetComponentsInChildren<Entry>().Select(e => Harness.Field<TMPro.TextMeshProUGUI>(e, "data").text));
            // Going back from the first picture leaves the index at 0, so the pictures do not wrap
            // around to the last one.
            Click("previousPictureButtonWrapper");
            Assert.Equal(0, detail.ActivePictureIndex);

            Click("addToWishlist");
            Assert.Equal(new[] { "1001" }, Lists(server, l => l.Wishlist));
            // Adding to the collection also takes the toy out of the wishlist on the server,
            // leaving the collection with 1001 and the wishlist empty.
            Click("addToCollection");
            Assert.Equal(new[] { "1001" }, Lists(server, l => l.Collection));
            Assert.Empty(Lists(server, l => l.Wishlist));
            Assert.True(Harness.Field<GameObject>(detail, "layoutInCollection").activeSelf);
            Click("removeFromCollection");
            Assert.Empty(Lists(server, l => l.Collection));
            // Once the toy is removed, the detail switches to the unavailable-for-purchase layout
            // rather than back to the in-collection one.
            Assert.True(Harness.Field<GameObject>(detail, "layoutUnavailableForPurchase").activeSelf);

            Click("legacyInfo");
            Assert.NotNull(UIManager.GetInstance<LegacyInfoPrompt>());
        }
    }

    [Fact]
    public void NavigationBarSwitchesScreensAndHighlightsTheirTab()
    {
        using (WebApplication server = SignedIn())
        {
            // The names of the tabs whose toggle is on; exactly one name is expected after each
            // switch.
            Func<string[]> highlighted = () => NavigationMenu.Instance.GetComponentsInChildren<NavigationTab>().Where(t => t.ToggleButton.ToggleState).Select(t => t.name).ToArray();
            Assert.Equal(new[] { "home" }, highlighted());
            // The console is called directly here, with a fixed two-second step instead of Click's
            // wait on the request flags.
            DeviceConsole.Execute("click tabs/wishlist");
            Harness.Step(2f);
            Assert.Equal(typeof(WishlistScreen), UIManager.CurrentMainViewType);
            Assert.Equal(new[] { "wishlist" }, highlighted());
            DeviceConsole.Execute("click tabs/home");
            Harness.Step(2f);
            Assert.Equal(typeof(HomeScreen), UIManager.CurrentMainViewType);
            Assert.Equal(new[] { "home" }, highlighted());
        }
    }

    [Fact]
    public void FilterTreeKeepsParentsAndChildrenInStep()
    {
        using (WebApplication server = SignedIn())
        {
            // Index 1 counts from 0, so this is the same category that "clickn 2" counts from 1.
            FilterCategory marvel = UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<FilterCategory>()[1];
            Func<bool[]> children = () => marvel.GetSubCategoryPanel().GetComponentsInChildren<FilterSubcategory>().Select(c => c.isOn()).ToArray();
            Click("clickn 2 filterCategory(Clone)/openButton", 0);
            // Ticking one of Marvel's two lines turns Marvel on. Unticking it turns Marvel off,
            // ticking Marvel ticks both lines, and leaving one line ticked keeps Marvel on.
            Click("clickn 1 filterSubcategory(Clone)/checkBox", 0);
            Assert.True(marvel.isOn());
            Assert.Equal(new[] { true, false }, children());
            Click("clickn 1 filterSubcategory(Clone)/checkBox", 0);
            Assert.False(marvel.isOn());
            Click("clickn 2 filterCategory(Clone)/checkBox", 0);
            Assert.Equal(new[] { true, true }, children());
            Click("clickn 2 filterSubcategory(Clone)/checkBox", 0);
            Assert.True(marvel.isOn());

            // Both Marvel lines ticked but one: the request names that line; all of them: the brand.
            Assert.Equal(new[] { "marvel:avengers" }, ProductsManager.ReplaceByMainBrand(new List<string> { "marvel", "marvel:avengers" }));
            Assert.Equal(new[] { "marvel" }, ProductsManager.ReplaceByMainBrand(new List<string> { "marvel:avengers", "marvel:spiderman" }));
            // A brand on its own is passed through unchanged, and an empty choice gives an empty
            // list.
            Assert.Equal(new[] { "obdelia" }, ProductsManager.ReplaceByMainBrand(new List<string> { "obdelia" }));
            Assert.Empty(ProductsManager.ReplaceByMainBrand(new List<string>()));
        }
    }

    [Fact]
    public void CatalogueCallsSendWordsBarcodesBrandLinesAndOffsetsAndReadTheUsersLists()
    {
        using (WebApplication server = SignedIn())
        {
            List<Product> found = null;
            int total = -1;
            // The event handlers are static, so found is set back to null before each call;
            // StepUntil then waits for the new answer rather than an old one.
            ProductsManager.OnSearchToys += (products, count, error) => { found = products; total = count; };
            Manager<ProductsManager>.Instance.SearchToys(new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, 18), null, "darth vader");
            Assert.True(Harness.StepUntil(() => found != null));
            Assert.Equal(new[] { "Darth Vader Figure" }, found.Select(p => p.title));
            found = null;
            // Page 1, in pages of 2, over Star Wars vintage and G.I. Joe: the count is 13 matches,
            // while only two titles come back.
            Manager<ProductsManager>.Instance.SearchToys(new SearchOffset(1, SearchOffset.EOffsetType.PAGE, 2), new List<string> { "starwars:vintage", "gijoe" }, "");
            Assert.True(Harness.StepUntil(() => found != null));
            Assert.Equal(13, total);
            Assert.Equal(new[] { "Cobra Commander Figure", "Lando Calrissian Figure" }, found.Select(p => p.title));

            found = null;
            // A barcode search with a default offset finds a single toy, id 1020.
            Manager<ProductsManager>.Instance.SearchGTINToys(new SearchOffset(), null, "5010993000020");
            Assert.True(Harness.StepUntil(() => found != null));
            Assert.Equal("1020", found.Single().id);

            Manager<ProductsManager>.Instance.AddToyToCollection("1020");
            // Adding to the collection starts a call with no event awaited here, so a fixed step
            // lets it complete before the brand counts are asked for.
            Harness.Step(1f);
            Dictionary<EBrand, int> brands = null;
            ProductsManager.OnGetBrands += (counts, error) => brands = counts;
            Manager<ProductsManager>.Instance.GetBrands();
            Assert.True(Harness.StepUntil(() => brands != null));
            // Star Wars counts one owned toy after 1020 is added, so 1020 is a Star Wars toy.
            Assert.Equal(1, brands.Single(b => b.Key == EBrand.STAR_WARS).Value);
            ProductsManager.OnGetCollection += (products, count, error) => found = products;
            found = null;
            Manager<ProductsManager>.Instance.GetBrandCollection(EBrand.STAR_WARS);
            Assert.True(Harness.StepUntil(() => found != null));
            Assert.True(found.Single().isInCollection);

            Manager<ProductsManager>.Instance.AddToyToWishlist("1002");
            Harness.Step(1f);
            ProductsManager.OnGetWishlist += (products, count, error) => { found = products; total = count; };
            found = null;
            // The wishlist comes back with 1002 alone, marked wishlisted.
            Manager<ProductsManager>.Instance.GetWishlist(false, null);
            Assert.True(Harness.StepUntil(() => found != null));
            Assert.Equal("1002", found.Single().id);
            Assert.True(found[0].isWishlisted);
        }
    }

    [Fact]
    public void ProductsParseWithMissingFieldsAndABadFilterListIsReportedOnce()
    {
        using (WebApplication server = SignedIn())
        {
            MethodInfo parse = typeof(ProductsManager).GetMethod("JSONDataArrayToProductList", BindingFlags.NonPublic | BindingFlags.Instance);
            // Item 7 has an unknown brand and an Images value that is a string. The second item
            // has no Id. Item 8 has a padded title, an owned flag, a hierarchy path and a
            // thumbnail.
            JsonData data = JsonMapper.ToObject(new JsonReader("{\"data\":[{\"Id\":\"7\",\"Images\":\"Undefined\",\"Brand\":\"Nobody\"},{\"Title\":\"no id\"},"
                + "{\"Id\":\"8\",\"Brand\":\"STAR WARS\",\"Title\":\" Rey \",\"alreadyOwned\":1,\"Hierarchy\":{\"/starwars/vintage\":{}},\"Images\":{\"thumbnail\":{\"main\":\"http://x/t.png\"}}}]}"));
            List<Product> products = (List<Product>)parse.Invoke(Manager<ProductsManager>.Instance, new object[] { data });
            // The item with no Id is dropped, and the ids that remain keep their order.
            Assert.Equal(new[] { "7", "8" }, products.Select(p => p.id));
            Assert.Equal(EBrand.NONE, products[0].brand);
            // An unknown brand maps to NONE, and its raw text is kept as the segment.
            Assert.Equal("Nobody", products[0].segment);
            Assert.Null(products[0].title);
            Assert.Empty(products[0].thumbnailImages);
            Assert.Equal(EBrand.STAR_WARS, products[1].brand);
            Assert.Equal("Rey", products[1].title);
            Assert.True(products[1].isInCollection);
            // The hierarchy key "/starwars/vintage" becomes "starwars:vintage", the same form as
            // the brand lines sent in searches.
            Assert.Equal(new[] { "starwars:vintage" }, products[1].subBrands);
            Assert.Equal(new[] { "http://x/t.png" }, products[1].thumbnailImages);

            List<string> raised = new List<string>();
            ProductsManager.OnFilterToys += (filters, error) => raised.Add(error);
            // A filter count of "many" is not a number: the handler reports one
            // UnexpectedErrorException and leaves filterInfos null.
            typeof(ProductsManager).GetMethod("OnFilterToysProcessed", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Manager<ProductsManager>.Instance, new object[] { "", JsonMapper.ToObject(new JsonReader("{\"data\":[{\"children\":{\"x\":{\"data\":{\"count\":\"many\"}}}}]}")) });
            Assert.Equal(new[] { "UnexpectedErrorException" }, raised);
            Assert.Null(ProductsManager.filterInfos);
        }
    }

    [Fact]
    public void AProductWithoutThumbnailStillCachesItsMainAndPackagePictures()
    {
        Product product = new Product { mainImage = "http://x/main.png" };
        product.packageImages.Add("http://x/box.png");
        // No server is needed. The main picture is cached before the package pictures even when
        // there is no thumbnail.
        product.PrepareCachedImages();
        Assert.Equal(new[] { "http://x/main.png", "http://x/box.png" }, product.cachedImages.Select(c => c.url));
    }

    // A grid given toys with neither a count nor a search request lists them.
    [Fact]
    public void GridGivenToysWithoutASearchRequestListsThem()
    {
        using (WebApplication server = SignedIn())
        {
            ProductsGrid grid = Harness.Field<ProductsGrid>(UIManager.GetInstance<HomeScreen>(), "toysGrid");
            // Two products already loaded are reused, so the grid has no request to make.
            List<Product> toys = grid.GetComponentsInChildren<ProductDisplay>().Take(2).Select(d => d.GetProduct()).ToList();
            grid.InitializeGrid(toys);
            Harness.Step(0.2f);
            Assert.Equal(toys.Select(p => p.title), Titles());
        }
    }

    // A grid destroyed while its search runs: the answer reaches the other listeners as it came, with no unexpected error after it.
    [Fact]
    public void AGridDestroyedWhileItsSearchRunsLeavesTheAnswerToTheOthers()
    {
        using (WebApplication server = SignedIn())
        {
            ProductsGrid grid = Harness.Field<ProductsGrid>(UIManager.GetInstance<HomeScreen>(), "toysGrid");
            List<string> errors = new List<string>();
            ProductsManager.OnSearchToys += (products, count, error) => errors.Add(error);
            grid.Load(new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, 18)));
            UnityEngine.Object.DestroyImmediate(grid.gameObject);
            Assert.True(Harness.StepUntil(() => errors.Count > 0 && !WebCallManager.IsProcessingRequest));
            // The extra half second would catch any error raised after the answer, which would
            // show as a second entry in errors.
            Harness.Step(0.5f);
            Assert.Equal(new[] { "" }, errors);
        }
    }

    // Brand waves loaded again over their pages (content and page cleared): the new tiles' pictures still load.
    [Fact]
    public void WavesLoadedAgainOverTheirPagesGetTheirPictures()
    {
        using (WebApplication server = SignedIn())
        {
            ProductsGrid grid = Harness.Field<ProductsGrid>(UIManager.GetInstance<HomeScreen>(), "toysGrid");
            List<string> brands = new List<string> { "gijoe", "starwars" };
            // Two brands give 21 tiles across their waves (3 + 18). The second Load differs only
            // in its fifth argument.
            grid.Load(new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, 18), EBrand.NONE, "", brands), true, null, true, false, true);
            Assert.True(Harness.StepUntil(() => Titles().Count == 21 && !ProcessingModal.ForceDisplay && !WebCallManager.IsProcessingRequest));
            grid.Load(new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, 18), EBrand.NONE, "", brands), true, null, true, true, true);
            Assert.True(Harness.StepUntil(() => Titles().Count == 21 && !ProcessingModal.ForceDisplay && !WebCallManager.IsProcessingRequest));
            // StepUntil's second argument raises the time limit to 20 seconds for the picture
            // downloads.
            Assert.True(Harness.StepUntil(() => grid.GetComponentsInChildren<ProductDisplay>().All(d => d.GetProduct().IsMainImageLoaded()), 20f));
        }
    }
}
