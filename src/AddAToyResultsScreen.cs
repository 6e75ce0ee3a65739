/*
 * Shows toy search results while adding a toy and lets the user refine them by brand or by free
 * text. Init fills the brand dropdown from the main-brand entries of ProductsManager.filterInfos.
 * When view info is given, Init also loads the grid with the search text and filter list chosen on
 * the previous screen. Each search path subscribes AttemptSearchToys to
 * ProductsManager.OnSearchToys before calling toysGrid.Load, and the handler removes itself, so
 * each subscription serves one response and sets the empty-result panel. The source screen from
 * the view info is kept so the back button can pass it on to AddAToyScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using UI;



public class AddAToyResultsScreen : View
{
    [SerializeField]
    private AddAToyFilterHandler addAToyFilter;
	[SerializeField]
	private GameObject loadMoreWrapper;
	[SerializeField]
	private TextMeshProUGUI nbToysFoundText;

	// Displays the results of the search
	[SerializeField]
    private ProductsGrid toysGrid;

    [SerializeField]
    private UDropdown brandDropdown;

    [SerializeField]
    private UInputField searchField;
    
    // Appears when no result were found from the search
    [SerializeField]
	private GameObject noToyFound;

	private Type sourceScreen;

    // The scroll rect for the product grid
    [SerializeField]
    private ScrollRect scrollContent;


    public override void Init(IViewInfo info)
    {

        LocalyticsManager.TagScreen("add_a_toy_result_screen");

        // Builds the brand filters
        List<string> displayedNames = new List<string>();
        // The dropdown shows display names but carries the filter keys as hidden values, and both
        // lists are filled in the same order, so entry i pairs a name with its key.
        List<string> hiddenValue = new List<string>();

        foreach (KeyValuePair<string, FilterInfo> pair in ProductsManager.filterInfos)
        {
            if (pair.Value.MainBrand)
            {
                displayedNames.Add(pair.Value.DisplayName);
                hiddenValue.Add(pair.Key);
            }
        }

        brandDropdown.FillWithStrings(displayedNames, hiddenValue);

        // If the view info exists, it means we just performed a search
        if (info != null) 
		{
			AddAToyResultsViewInfo viewInfo = info as AddAToyResultsViewInfo;
			sourceScreen = viewInfo.AddAToyInfo.SourceScreen;

			// The search starts at entry 0 with one page of ProductsManager.PRODUCTS_PER_PAGE
			// results, and the brand stays NONE because brands arrive through the filter list.
			SearchRequest request = new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), EBrand.NONE, viewInfo.SearchText, viewInfo.FilterList);
			ProductsManager.OnSearchToys += AttemptSearchToys;
			// Both count tests are true only when the list holds two or more filters, and
			// OnCloseWave is handed to the grid as a callback.
			toysGrid.Load(request, true, OnCloseWave, viewInfo.FilterList.Count > 1, false, viewInfo.FilterList.Count > 1);
		}
    }

	public void OnCloseWave()
	{
		StartCoroutine(ClampScrollRect(scrollContent));
	}

	/// <summary>
	/// Waits for the end of the frame so the layout has settled, then pulls the normalized position
	/// back into 0..1; for example, a position of 1.3 left after the content shrinks becomes 1.
	/// </summary>
	private IEnumerator ClampScrollRect(ScrollRect scrollRect)
    {
		yield return new WaitForEndOfFrame();

		scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
    }

    public void OnBrandSelected(UDropdownItem selection)
    {
        EBrand selectedBrand = EBrand.NONE;
        selectedBrand = Manager<BrandManager>.Instance.GetBrandFromHierarchy(selection.HiddenValue);

        string localyticsTag = "select_a_brand";

        Dictionary<string, string> argument = new Dictionary<string, string>();
        // The brand's search id is used as both the key and the value of the analytics argument.
        argument.Add(Manager<BrandManager>.Instance.GetBrand(selectedBrand).BrandSearchId, Manager<BrandManager>.Instance.GetBrand(selectedBrand).BrandSearchId);

        LocalyticsManager.TagEvent(localyticsTag, argument);

        ProductsManager.OnSearchToys += AttemptSearchToys;

        // The brand is sent twice, as the enum and as a one-item filter list holding its search
        // id, with empty search text.
        toysGrid.Load(new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), selectedBrand, string.Empty, new List<string>() { Manager<BrandManager>.Instance.GetBrand(selectedBrand).BrandSearchId}));

		// Clearing the text field here, and resetting the dropdown in Search, keeps only one kind
		// of query showing as active.
		searchField.Reset();

        addAToyFilter.FilterState = false;
    }


    public void Search(object sender, string value)
    {
        // An empty value skips the search but still closes the filter panel below.
        if (!string.IsNullOrEmpty(value))
        {
            string localyticsTag = "free_search_result";
            Dictionary<string, string> argument = new Dictionary<string, string>();
            argument.Add("free_search_result", value);

            LocalyticsManager.TagEvent(localyticsTag, argument);

            ProductsManager.OnSearchToys += AttemptSearchToys;

            toysGrid.Load(new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), EBrand.NONE, searchField.CurrentText));

            brandDropdown.Reset();
        }

        addAToyFilter.FilterState = false;
    }

    private void AttemptSearchToys(List<Product> products, int totalCount, string error)
    {
        // The handler is removed before anything else, so each later search must subscribe again,
        // which every search path here does.
        ProductsManager.OnSearchToys -= AttemptSearchToys;

        // Enables visual feedback for empty search
        noToyFound.SetActive(totalCount == 0);
    }

    public void OnBackClicked()
    {
		// Passes the stored source screen back so that Back on AddAToyScreen still knows where the
		// user came from.
		UIManager.ShowView<AddAToyScreen>(ViewLayers.Main, new AddAToyViewInfo(sourceScreen));
    }
}
