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
using Xunit;

public class CatalogueTests
{
    private const string User = "player@example.com";

    // Harness.Boot with a PlayerPrefs file that outlives the app, so that a second boot is a restart.
    private static void Boot(string server, string prefs)
    {
        Engine.Reset();
        typeof(Harness).GetMethod("ResetStatics", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { typeof(Universe).Assembly });
        PlayerPrefs.Use(prefs);
        Application.SetReachable(true);
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("Universe").AddComponent<Universe>();
        typeof(WebService).GetField("server", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Manager<WebService>.Instance, server);
    }

    private static WebApplication SignedIn()
    {
        WebApplication server = Harness.StartServer();
        Harness.Boot(server.Urls.First());
        Harness.SignIn();
        Assert.True(Harness.StepUntil(() => Titles().Count > 0));
        Harness.Step(1f);
        return server;
    }

    private static void Click(string path, float settle = 1f)
    {
        DeviceConsole.Execute(path.StartsWith("clickn ") ? path : "click " + path);
        Harness.Step(settle);
    }

    // The titles of the active tiles under the object (the whole canvas when none), in screen order.
    private static List<string> Titles(Component under = null)
    {
        IEnumerable<ProductDisplay> tiles = under != null ? under.GetComponentsInChildren<ProductDisplay>()
            : UIManager.GetInstance<HomeScreen>() != null ? UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>()
            : UIManager.GetInstance<SearchResultsScreen>().GetComponentsInChildren<ProductDisplay>();
        return tiles.Select(t => t.GetProduct().title).ToList();
    }

    private static List<string> Lists(WebApplication server, Func<Server.UserLists, List<string>> list)
    {
        return ((Server.Catalogue)server.Services.GetService(typeof(Server.Catalogue))).WithLists(User, l => list(l).ToList());
    }

    [Fact]
    public void HomeGridPagesForwardAndBackAndTwoBrandsFillTheirWaves()
    {
        using (WebApplication server = SignedIn())
        {
            Assert.Equal(18, Titles().Count);
            Assert.Equal("Iron Man Figure", Titles()[0]);
            Assert.False(Harness.Field<GameObject>(UIManager.GetInstance<HomeScreen>(), "onboardingPrompt").activeSelf);
            Click("nextPage");
            Assert.Equal("Starscream Figure", Titles()[0]);
            Assert.Equal("2/3", Harness.Field<TMPro.TextMeshProUGUI>(Harness.Field<ProductsGrid>(UIManager.GetInstance<HomeScreen>(), "toysGrid"), "pagesLabel").text);
            Click("previousPage");
            Assert.Equal("Iron Man Figure", Titles()[0]);

            Click("clickn 1 filterCategory(Clone)/checkBox", 0);
            Click("clickn 5 filterCategory(Clone)/checkBox", 0);
            Click("applyButton", 2f);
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
        string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        using (WebApplication server = Harness.StartServer())
        {
            Boot(server.Urls.First(), prefs);
            Harness.SignIn();
            Assert.True(Harness.StepUntil(() => Titles().Count > 0));
            Click("clickn 5 filterCategory(Clone)/checkBox", 0);
            Click("applyButton", 2f);
            Assert.Equal(18, Titles().Count);
            Assert.All(UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>(), d => Assert.Equal(EBrand.STAR_WARS, d.GetProduct().brand));

            Boot(server.Urls.First(), prefs);
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<HomeScreen>() != null && Titles().Count > 0));
            Assert.All(UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<ProductDisplay>(), d => Assert.Equal(EBrand.STAR_WARS, d.GetProduct().brand));
            Click("filterTab");
            Assert.Equal(new[] { false, false, false, false, true, false }, UIManager.GetInstance<HomeScreen>().GetComponentsInChildren<FilterCategory>().Select(c => c.isOn()));
        }
    }

    [Fact]
    public void SearchListsMatchingToysSearchesAgainToTheEmptyResultAndGoesBack()
    {
        using (WebApplication server = SignedIn())
        {
            Click("searchTab", 0);
            Harness.Enter(Harness.Field<UInputField>(UIManager.GetInstance<HomeScreen>(), "searchField"), "darth");
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<SearchResultsScreen>() != null && !UIManager.Transitioning));
            Assert.Equal(new[] { "Darth Vader Figure", "Darth Maul Figure" }, Titles());
            SearchResultsScreen screen = UIManager.GetInstance<SearchResultsScreen>();
            ProductsGrid grid = Harness.Field<ProductsGrid>(screen, "toysGrid");
            Assert.Equal("2 toys", Harness.Field<TMPro.TextMeshProUGUI>(grid, "productsCount").text);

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
            Click("productDisplay(Clone)");
            ProductDetailPrompt detail = UIManager.GetInstance<ProductDetailPrompt>();
            Assert.Equal("Iron Man Figure", Harness.Field<TMPro.TextMeshProUGUI>(detail, "titleText").text);
            Assert.Equal(new[] { "Marvel", "2016", "4+" }, detail.GetComponentsInChildren<Entry>().Select(e => Harness.Field<TMPro.TextMeshProUGUI>(e, "data").text));
            Click("previousPictureButtonWrapper");
            Assert.Equal(0, detail.ActivePictureIndex);

            Click("addToWishlist");
            Assert.Equal(new[] { "1001" }, Lists(server, l => l.Wishlist));
            Click("addToCollection");
            Assert.Equal(new[] { "1001" }, Lists(server, l => l.Collection));
            Assert.Empty(Lists(server, l => l.Wishlist));
            Assert.True(Harness.Field<GameObject>(detail, "layoutInCollection").activeSelf);
            Click("removeFromCollection");
            Assert.Empty(Lists(server, l => l.Collection));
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
            Func<string[]> highlighted = () => NavigationMenu.Instance.GetComponentsInChildren<NavigationTab>().Where(t => t.ToggleButton.ToggleState).Select(t => t.name).ToArray();
            Assert.Equal(new[] { "home" }, highlighted());
            Click("tabs/wishlist", 2f);
            Assert.Equal(typeof(WishlistScreen), UIManager.CurrentMainViewType);
            Assert.Equal(new[] { "wishlist" }, highlighted());
            Click("tabs/home", 2f);
            Assert.Equal(typeof(HomeScreen), UIManager.CurrentMainViewType);
            Assert.Equal(new[] { "home" }, highlighted());
        }
    }
}
