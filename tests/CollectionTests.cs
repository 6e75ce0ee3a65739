// The collection, brand collection, wishlist, add-a-toy and home filter screens against the replacement server;
// then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using Xunit;

public class CollectionTests
{
    /// <summary>
    /// Returns the running server so each test can dispose of it in its own using block. The waits
    /// here are asserted, so a signed-in home screen that never settles fails the test at this
    /// point instead of in a later step.
    /// </summary>
    private static WebApplication SignedIn()
    {
        WebApplication server = Harness.StartServer();
        Harness.Boot(server.Urls.First());
        Harness.SignIn();
        // A non-null filterInfos means the product filters have been received. The screen is only
        // ready once that is true and the forced spinner is also off.
        Assert.True(Harness.StepUntil(() => ProductsManager.filterInfos != null && !ProcessingModal.ForceDisplay));
        // A first start shows the campaign's interstitial over home: the person closes it.
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<DRAVAVELInterstitialScreen>() != null));
        // Click waits for the close transition to end, so every test begins with home as the
        // current main view.
        Click("closeBtn");
        return server;
    }

    // A tap (or a "clickn N NAME" line), then frames until the requests it started are answered and the spinner is gone.
    private static void Click(string line)
    {
        // Text that already starts with "clickn " is passed on as it is. Any other text is taken
        // as a target and gets "click " in front, so "applyButton" becomes "click applyButton". A
        // command the console rejects makes Execute return false and fails the test.
        Assert.True(DeviceConsole.Execute(line.StartsWith("clickn ") ? line : "click " + line));
        // Stepping 1f before the idle check keeps the wait below from being met by the screen as
        // it was before the tap took effect.
        Harness.Step(1f);
        // All four must hold together: no view transition, no forced spinner, no ProcessingModal
        // open and no web request in flight.
        Assert.True(Harness.StepUntil(() => !UIManager.Transitioning && !ProcessingModal.ForceDisplay && UIManager.GetInstance<ProcessingModal>() == null && !WebCallManager.IsProcessingRequest));
    }

    /// <summary>
    /// Reads titles in hierarchy order, and the tests compare these lists in that order.
    /// GetComponentsInChildren without includeInactive skips tiles on inactive objects, so hidden
    /// tiles are not counted.
    /// </summary>
    private static List<string> Titles<T>() where T : View
    {
        return UIManager.GetInstance<T>().GetComponentsInChildren<ProductDisplay>().Select(d => d.GetProduct().title).ToList();
    }

    // Opens the Nth tile of the grid, adds the toy to the collection and closes the detail.
    private static void AddToCollection(int n)
    {
        Click("clickn " + n + " productDisplay(Clone)");
        Click("addToCollection");
        // The back button is addressed under the detail prompt's clone, so the tap reaches the
        // detail's own back button and not one on the screen beneath it.
        Click("ProductDetailPrompt(Clone)/backButton");
    }

    /// <summary>
    /// Starts from an empty collection and fills it only through add-a-toy: two tiles from a
    /// category's results and one from a word search. The collection then groups them by brand with
    /// a count each, and a brand's grid empties one removal at a time.
    /// </summary>
    [Fact]
    public void ToysAddedThroughAddAToyFillTheCollectionByBrand()
    {
        using (WebApplication server = SignedIn())
        {
            Click("tabs/collection");
            Assert.Equal(typeof(CollectionScreen), UIManager.CurrentMainViewType);
            // Before any toy is added, the collection shows its empty-state wrapper.
            Assert.True(Harness.Field<GameObject>(UIManager.GetInstance<CollectionScreen>(), "emptyCollectionWrapper").activeSelf);

            Click("addAToyButton");
            Click("clickn 2 filterCategory(Clone)/checkBox");
            Click("applyButton");
            // Ticking the second category and applying gives a grid of eight tiles. Tiles 1 and 6
            // of those eight are then added.
            Assert.Equal(8, Titles<AddAToyResultsScreen>().Count);
            AddToCollection(1);
            AddToCollection(6);
            Click("backButton");
            Assert.Equal(typeof(AddAToyScreen), UIManager.CurrentMainViewType);
            // Typing into the search input starts the search with no tap, so Click's wait is not
            // available here. The next line waits instead, until the results screen is the main
            // view and settled.
            Harness.Enter(Harness.Field<GameObject>(UIManager.GetInstance<AddAToyScreen>(), "textSearchGameObject").GetComponentInChildren<UInputField>(), "luke");
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(AddAToyResultsScreen) && !UIManager.Transitioning && !ProcessingModal.ForceDisplay));
            Assert.Equal(new[] { "Luke Skywalker Figure" }, Titles<AddAToyResultsScreen>());
            AddToCollection(1);

            Click("tabs/collection");
            CollectionScreen collection = UIManager.GetInstance<CollectionScreen>();
            Assert.False(Harness.Field<GameObject>(collection, "emptyCollectionWrapper").activeSelf);
            // Each brand row becomes its label and its count text joined by a space. The two
            // expected rows show the count's wording for two toys ("2 toys") and for one ("1
            // toy"), in this order.
            Assert.Equal(new[] { "Marvel 2 toys", "Star Wars 1 toy" }, collection.GetComponentsInChildren<BrandDisplay>().Select(b => Harness.Field<TMPro.TextMeshProUGUI>(b, "brandText").text + " " + Harness.Field<TMPro.TextMeshProUGUI>(b, "nbOfToys").text));
            Click("Brand [MARVEL]");
            Assert.Equal(new[] { "Iron Man Figure", "Spider-Man Figure" }, Titles<CollectionResultsScreen>());

            // Removed from its detail, a toy leaves the brand's grid; the empty state shows only when the last one goes.
            GameObject empty = Harness.Field<GameObject>(Harness.Field<ProductsGrid>(UIManager.GetInstance<CollectionResultsScreen>(), "toysGrid"), "noProductsWrapper");
            // Two passes. After the first, one title is left. The null in the second pass stands
            // for an empty grid, and selects both an empty title list and an active empty-state
            // wrapper.
            foreach (string left in new[] { "Spider-Man Figure", null })
            {
                // Without an index the tap opens the first tile. The expected remainder after the
                // first pass shows that the other tile is the one kept.
                Click("productDisplay(Clone)");
                Click("removeFromCollection");
                Click("ProductDetailPrompt(Clone)/backButton");
                Assert.Equal(left == null ? new string[0] : new[] { left }, Titles<CollectionResultsScreen>());
                Assert.Equal(left == null, empty.activeSelf);
            }
        }
    }

    /// <summary>
    /// A brand's grid is narrowed by ticking one sub-brand. The choice is saved per brand and
    /// sub-brand, an unapplied tick is discarded, and the narrowing survives a trip to add-a-toy
    /// and back.
    /// </summary>
    [Fact]
    public void BrandCollectionNarrowsBySubBrandKeepsTheChoiceAndGoesBack()
    {
        using (WebApplication server = SignedIn())
        {
            ((Server.Catalogue)server.Services.GetService(typeof(Server.Catalogue))).WithLists("player@example.com", l => { l.Collection.AddRange(new[] { "1001", "1006", "1020" }); return 0; });
            // The three ids were written straight into the account's collection on the server just
            // above, with no UI step. This first visit to the tab therefore loads them.
            Click("tabs/collection");
            Click("Brand [MARVEL]");
            Assert.Equal(new[] { "Iron Man Figure", "Spider-Man Figure" }, Titles<CollectionResultsScreen>());
            Click("filterTab");
            Click("clickn 2 filterSubcategory(Clone)/checkBox");
            Click("applyButton");
            Assert.Equal(new[] { "Spider-Man Figure" }, Titles<CollectionResultsScreen>());
            // The applied choice is stored as booleans keyed by screen, brand and sub-brand: the
            // ticked sub-brand's key is true and the other's is false.
            Assert.True(Preference.ActiveProfile.GetValue<bool>("Collection:marvel:spiderman"));
            Assert.False(Preference.ActiveProfile.GetValue<bool>("Collection:marvel:avengers"));

            // A tick left without applying is undone when the filter opens again.
            Click("filterTab");
            // Ticks the first box without applying. The two taps that follow close the filter and
            // open it again.
            Click("clickn 1 filterSubcategory(Clone)/checkBox");
            Click("filterTab");
            Click("filterTab");
            // Boxes are read in order. The first is back to false because its tick was never
            // applied; the second is still true because it was.
            Assert.Equal(new[] { false, true }, UIManager.GetInstance<CollectionResultsScreen>().GetComponentsInChildren<FilterSubcategory>().Select(f => f.isOn()));

            Click("addAToyButton");
            Assert.Equal(typeof(AddAToyScreen), UIManager.CurrentMainViewType);
            // Back from add-a-toy returns to the collection screen itself, not to the brand grid
            // it was opened from.
            Click("backButton");
            Assert.Equal(typeof(CollectionScreen), UIManager.CurrentMainViewType);
            Click("Brand [MARVEL]");
            // Reopening the brand shows the saved sub-brand narrowing straight away, with no
            // filter taps.
            Assert.Equal(new[] { "Spider-Man Figure" }, Titles<CollectionResultsScreen>());
            Click("backButton");
            Assert.Equal(typeof(CollectionScreen), UIManager.CurrentMainViewType);
        }
    }

    /// <summary>
    /// The wishlist starts empty. A toy added from a home tile's detail appears in it, and removing
    /// that toy from its own detail empties the list again.
    /// </summary>
    [Fact]
    public void WishlistListsAToyAddedFromItsDetailAndEmptiesWhenItIsRemoved()
    {
        using (WebApplication server = SignedIn())
        {
            Click("tabs/wishlist");
            WishlistScreen wishlist = UIManager.GetInstance<WishlistScreen>();
            Assert.True(Harness.Field<GameObject>(wishlist, "emptyWishlistWrapper").activeSelf);
            Click("tabs/home");
            // The first home tile is the toy that later becomes the only wishlist entry.
            Click("productDisplay(Clone)");
            Click("addToWishlist");
            Click("ProductDetailPrompt(Clone)/backButton");

            Click("tabs/wishlist");
            // The screen instance is looked up again after the tab switch instead of reusing the
            // earlier reference. After the removal below, that same instance shows the empty
            // state, so removal updates it in place.
            wishlist = UIManager.GetInstance<WishlistScreen>();
            Assert.Equal(new[] { "Iron Man Figure" }, Titles<WishlistScreen>());
            Assert.False(Harness.Field<GameObject>(wishlist, "emptyWishlistWrapper").activeSelf);
            Click("productDisplay(Clone)");
            Click("removeFromWishlist");
            Click("ProductDetailPrompt(Clone)/backButton");
            Assert.Empty(Titles<WishlistScreen>());
            Assert.True(Harness.Field<GameObject>(wishlist, "emptyWishlistWrapper").activeSelf);
        }
    }

    /// <summary>
    /// Picking a brand from the dropdown opens its results directly. A word search narrows them or
    /// shows the no-toy notice, and picking another brand clears the search text. Ticking two
    /// categories gives one section per category.
    /// </summary>
    [Fact]
    public void AddAToyFindsByBrandAndWordsAndSaysWhenNoToyIsFound()
    {
        using (WebApplication server = SignedIn())
        {
            Click("tabs/collection");
            Click("addAToyButton");
            Click("brandDropdown/button");
            // Choosing a dropdown item opens the results screen at once, with no apply tap: five
            // tiles for that brand.
            Click("clickn 6 dropdownItem(Clone)");
            Assert.Equal(typeof(AddAToyResultsScreen), UIManager.CurrentMainViewType);
            Assert.Equal(5, Titles<AddAToyResultsScreen>().Count);
            AddAToyResultsScreen results = UIManager.GetInstance<AddAToyResultsScreen>();

            Harness.Enter(Harness.Field<UInputField>(results, "searchField"), "zzz");
            // Click is used here for its frames and idle wait after the typed text, so the grid
            // read next reflects the search.
            Click("nothing");
            Assert.Empty(Titles<AddAToyResultsScreen>());
            Assert.True(Harness.Field<GameObject>(results, "noToyFound").activeSelf);
            Harness.Enter(Harness.Field<UInputField>(results, "searchField"), "vader");
            Click("nothing");
            Assert.Equal(new[] { "Darth Vader Figure" }, Titles<AddAToyResultsScreen>());
            Assert.False(Harness.Field<GameObject>(results, "noToyFound").activeSelf);

            Click("brandDropdown/button");
            Click("clickn 1 dropdownItem(Clone)");
            Assert.Equal(new[] { "Snake Eyes Figure", "Duke Figure", "Cobra Commander Figure" }, Titles<AddAToyResultsScreen>());
            // Changing brand clears the search field as well as replacing the grid. The grid holds
            // the new brand's three toys, in the order asserted.
            Assert.Equal("", Harness.Field<UInputField>(results, "searchField").CurrentText);

            Click("backButton");
            Assert.Equal(typeof(AddAToyScreen), UIManager.CurrentMainViewType);
            Click("clickn 2 filterCategory(Clone)/checkBox");
            Click("clickn 5 filterCategory(Clone)/checkBox");
            Click("applyButton");
            // Each Wave is one category section with its label. With categories 2 and 5 ticked,
            // there are two sections in this order.
            Assert.Equal(new[] { "Marvel", "Star Wars" }, UIManager.GetInstance<AddAToyResultsScreen>().GetComponentsInChildren<Wave>().Select(w => Harness.Field<TMPro.TextMeshProUGUI>(w, "categoryLabel").text));
            Click("backButton");
            // Two backs are needed: results to add-a-toy, then add-a-toy to collection.
            Click("backButton");
            Assert.Equal(typeof(CollectionScreen), UIManager.CurrentMainViewType);
        }
    }

    [Fact]
    public void HomeFilterScreenOpensOverHomeAndCloses()
    {
        using (WebApplication server = SignedIn())
        {
            // The screen is opened by a direct call on the prompt layer, not by a tap, so the
            // waits Click would do are written out here. After it closes, home is still the main
            // view.
            UIManager.ShowView<HomeFilterScreen>(ViewLayers.Prompt);
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<HomeFilterScreen>() != null && !UIManager.Transitioning));
            UIManager.CloseView(UIManager.GetInstance<HomeFilterScreen>());
            Assert.True(Harness.StepUntil(() => UIManager.GetInstance<HomeFilterScreen>() == null));
            Assert.Equal(typeof(HomeScreen), UIManager.CurrentMainViewType);
        }
    }

    // The dropdown marks the chosen item, keeps its hidden value and text, and Reset forgets the choice.
    [Fact]
    public void DropdownSelectionMarksTheItemAndResetForgetsIt()
    {
        // Sets up the dropdown through a category filter, then checks a selected item: its label,
        // hidden value, input text and changed flag, plus the closed list. Reselecting the same
        // item clears the changed flag, and Reset clears the value and text.
        using (WebApplication server = SignedIn())
        {
            Click("tabs/collection");
            Click("addAToyButton");
            Click("clickn 3 filterCategory(Clone)/checkBox");
            Click("applyButton");
            UDropdown dropdown = Harness.Field<UDropdown>(UIManager.GetInstance<AddAToyResultsScreen>(), "brandDropdown");
            // The one-argument lookup returns no item for this key, while the call below with both
            // flags set returns the item and selects it. The asserts that follow show it as
            // selected.
            Assert.Null(dropdown.Find("starwars"));
            UDropdownItem starWars = dropdown.Find("starwars", true, true);
            // One step lets the selection show in the item label and the input before they are
            // read.
            Harness.Step(1f);
            Assert.Equal("Star Wars", starWars.Text.text);
            Assert.Equal("starwars", dropdown.HiddenValue);
            Assert.Equal("Star Wars", dropdown.Input.text);
            Assert.True(dropdown.HasChanged);
            Assert.False(Harness.Field<GameObject>(dropdown, "scrollObject").activeSelf);
            dropdown.Select(starWars);
            // Selecting the item that is already chosen leaves HasChanged false.
            Assert.False(dropdown.HasChanged);
            dropdown.Reset();
            Assert.Equal("", dropdown.HiddenValue);
            Assert.Equal("", dropdown.Input.text);
            // The lowercase key with the flag set and the uppercase text with it cleared reach the
            // same item object.
            Assert.Same(dropdown.Find("marvel", true), dropdown.Find("MARVEL", false));
        }
    }

    [Fact]
    public void AddAToyResultsHideTheNoToyNoticeWhenAChosenBrandHasToys()
    {
        // After an empty search has shown the no-toy notice, choosing a brand that has three toys
        // hides the notice again.
        using (WebApplication server = SignedIn())
        {
            Click("tabs/collection");
            Click("addAToyButton");
            Click("brandDropdown/button");
            Click("clickn 6 dropdownItem(Clone)");
            AddAToyResultsScreen results = UIManager.GetInstance<AddAToyResultsScreen>();
            Harness.Enter(Harness.Field<UInputField>(results, "searchField"), "zzz");
            Click("nothing");
            Assert.True(Harness.Field<GameObject>(results, "noToyFound").activeSelf);

            Click("brandDropdown/button");
            Click("clickn 1 dropdownItem(Clone)");
            Assert.Equal(3, Titles<AddAToyResultsScreen>().Count);
            Assert.False(Harness.Field<GameObject>(results, "noToyFound").activeSelf);
        }
    }
}
