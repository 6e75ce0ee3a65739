/*
 * Builds a filter panel of brand categories with their subcategories and starts toy searches from
 * it, by text, from the brand dropdown, or from applied filters. Init first creates one
 * FilterCategory per main brand in ProductsManager.filterInfos. It then attaches each non-main
 * filter under every category whose key prefixes its hierarchy, and this order matters because
 * subcategories need their category containers to exist. Text and brand searches go through
 * ProductsManager.SearchToys and open AddAToyResultsScreen from the callback. Applying filters
 * opens the results screen directly and lets it run the search. The source screen from the view
 * info decides where Back goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using UI;

public class AddAToyScreen : View
{
	[SerializeField]
	private UDropdown brandDropdown;
    [SerializeField]
    private ScrollRect filterScrollRect;
    [SerializeField]
	private GameObject applyButton;
    [SerializeField]
	private GameObject filterPanel;
	[SerializeField]
	private GameObject filterSubcategoryPrefab;
	[SerializeField]
	private GameObject filterCategoryPrefab;
    [SerializeField]
    private Sprite filterBackgroundTexture;
    [SerializeField]
    private GameObject orGameObject;
    [SerializeField]
    private GameObject textSearchGameObject;

    private AddAToyViewInfo viewInfo; //Info about the AddAToyScreen
    private string searchText = string.Empty;

    /// <summary>
    /// Keyed by main-brand key; holds the panel that receives that category's subcategory objects.
    /// </summary>
    private Dictionary<string, GameObject> categoryContainerDico = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by main-brand key; each subcategory created under a category is handed its entry.
    /// </summary>
    private Dictionary<string, FilterCategory> categoryDico = new Dictionary<string, FilterCategory>();
    /// <summary>
    /// Keyed by each subcategory's Hierarchy string, so a later filter with the same hierarchy
    /// overwrites the earlier entry.
    /// </summary>
    private Dictionary<string, FilterSubcategory> subCategoryDico = new Dictionary<string, FilterSubcategory>();
    /// <summary>
    /// Set by OnBrandSelected and read in AttemptSearchToys to build the forwarded filter list; it
    /// stays at its default until a brand is picked.
    /// </summary>
    private EBrand selectedBrand;
    private Type sourceScreen;


    public override void Init(IViewInfo info)
    {
        LocalyticsManager.TagScreen("add_a_toy_screen");

        if(info != null)
        {
            viewInfo = info as AddAToyViewInfo;
            sourceScreen = viewInfo.SourceScreen;
        }

        foreach (KeyValuePair<string, FilterInfo> pair in ProductsManager.filterInfos)
        {
            if (pair.Value.MainBrand)
            {
                AddCategory(pair.Key, pair.Value);
            }
        }

        foreach (KeyValuePair<string, FilterInfo> pair in ProductsManager.filterInfos)
        {
            if (!pair.Value.MainBrand)
            {
                InitSubCategory(pair.Value);
            }
        }

        // Moving applyButton, orGameObject and textSearchGameObject to the end of the sibling
        // order keeps them after the categories Init has just added.
        applyButton.transform.SetAsLastSibling();
        orGameObject.transform.SetAsLastSibling();
        textSearchGameObject.transform.SetAsLastSibling();
    }

	public void Back()
	{
        Debug.Log("BACK");
        // When Init got no view info, sourceScreen stays null and Back falls back to HomeScreen.
        if(sourceScreen != null)
        {
            UIManager.ShowView(sourceScreen);
        }
        else
        {
		    UIManager.ShowView<HomeScreen>(ViewLayers.Main, null);
        }

	}




	public void Search(object sender, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            // Stored so that a later result callback or filter apply still forwards this text to
            // the results screen.
            searchText = value;
            string localyticsTag = "free_search_result";
            Dictionary<string, string> argument = new Dictionary<string, string>();
            argument.Add("free_search_result", value);

            LocalyticsManager.TagEvent(localyticsTag, argument);

            ProductsManager.OnSearchToys += AttemptSearchToys;

            // Passing null as the filter list makes this a text-only request for the first page.
            Manager<ProductsManager>.Instance.SearchToys(new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), null, value);
        }
    }


    public void OnBrandSelected(UDropdownItem selection)
    {
        // Because AttemptSearchToys reads selectedBrand, a later text search also forwards this
        // brand's search id as a filter.
        selectedBrand = EBrand.NONE;
        selectedBrand = Manager<BrandManager>.Instance.GetBrandFromHierarchy(selection.HiddenValue);

        SearchOffset offset = new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE);


        string localyticsTag = "select_a_brand";

        Dictionary<string, string> argument = new Dictionary<string, string>();
        argument.Add(Manager<BrandManager>.Instance.GetBrand(selectedBrand).BrandSearchId, Manager<BrandManager>.Instance.GetBrand(selectedBrand).BrandSearchId);

        LocalyticsManager.TagEvent(localyticsTag, argument);

        ProductsManager.OnSearchToys += AttemptSearchToys;

        Manager<ProductsManager>.Instance.SearchToys(offset, new List<string>() { Manager<BrandManager>.Instance.GetBrand(selectedBrand).BrandSearchId});
    }

    private void AddCategory(string brandId, FilterInfo filter)
    {
        GameObject newCategory = Instantiate(filterCategoryPrefab, Vector3.zero, Quaternion.identity, filterPanel.transform);
        FilterCategory filterCategory = newCategory.GetComponent<FilterCategory>();
        newCategory.GetComponent<Image>().sprite = filterBackgroundTexture;
        // OnCategoryClosed is given as the close callback, so folding a category re-clamps the
        // filter scroll view.
        filterCategory.SetInfo(filter, false, OnCategoryClosed);

        //starts folded
        filterCategory.OnCloseClicked();
        newCategory.transform.localPosition = Vector3.zero;

        // The category's subcategory panel is recorded so that AddSubCategory can parent children
        // to it.
        categoryContainerDico[brandId] = filterCategory.GetSubCategoryPanel();
        categoryDico[brandId] = filterCategory;
    }

    private void AddSubCategory(string brandId, FilterInfo filter)
    {
        // InitSubCategory passes only keys taken from categoryContainerDico, and AddCategory fills
        // both dictionaries together, so these lookups find their entries.
        GameObject newSubCategory = Instantiate(filterSubcategoryPrefab, Vector3.zero, Quaternion.identity, categoryContainerDico[brandId].transform);
        FilterSubcategory filterSubcategory = newSubCategory.GetComponent<FilterSubcategory>();
        filterSubcategory.SetInfo(filter, false, categoryDico[brandId]);
        newSubCategory.transform.localPosition = Vector3.zero;

        subCategoryDico[filter.Hierarchy] = filterSubcategory;
    }

    private void InitSubCategory(FilterInfo filter)
    {
        foreach(KeyValuePair<string, GameObject> pair in categoryContainerDico)
        {
            // Matching is by string prefix, so a filter joins every category whose key starts its
            // hierarchy; for example, a hierarchy "ab/c" joins both category "a" and category
            // "ab".
            if(filter.Hierarchy.StartsWith(pair.Key))
            {
                AddSubCategory(pair.Key, filter);
            }
        }
    }

    public void OnApplyFilter()
    {
        Dictionary<string, string> localyticsFilterNames = new Dictionary<string, string>();
        List<string> filterList = new List<string>();

        // Passing true includes inactive objects, so ticked subcategories inside folded categories
        // still count.
        FilterCategory[] arFilterCategory = filterPanel.GetComponentsInChildren<FilterCategory>(true);

        foreach (FilterCategory category in arFilterCategory)
        {
            if (category.isOn())
            {
                // A ticked category adds its own id, and then each ticked subcategory adds its
                // own, so one category can contribute several entries.
                filterList.Add(category.GetBrandId());
            }

            foreach (FilterSubcategory subCategory in category.GetComponentsInChildren<FilterSubcategory>(true))
            {
                if (subCategory.isOn())
                {
                    filterList.Add(subCategory.GetBrandId());
                }
            }
        }

        //Transforms for the main brand ids
        filterList = ProductsManager.ReplaceByMainBrand(filterList);

        // The results start empty with a count of 0, because the results screen runs the search
        // itself from filterList and searchText.
        UIManager.ShowView<AddAToyResultsScreen>(ViewLayers.Main, new AddAToyResultsViewInfo(new List<Product>(), 0, viewInfo, filterList, searchText));
    }


    public void OnCategoryClosed()
    {
        StartCoroutine(ClampScrollRect());
    }

    /// <summary>
    /// Waits for the end of the frame so the layout reflects the folded category, then clamps the
    /// normalized position into 0..1.
    /// </summary>
    private IEnumerator ClampScrollRect()
    {

        yield return new WaitForEndOfFrame();

        filterScrollRect.verticalNormalizedPosition = Mathf.Clamp01(filterScrollRect.verticalNormalizedPosition);
    }

    private void AttemptSearchToys(List<Product> products, int totalCount, string error)
    {
        // The handler is removed first, so each subscription handles one response.
        ProductsManager.OnSearchToys -= AttemptSearchToys;

        // On error no view is shown and the user stays on this screen.
        if (string.IsNullOrEmpty(error))
        {
            // With no brand picked the filter list is empty; otherwise it holds only the picked
            // brand's search id.
            UIManager.ShowView<AddAToyResultsScreen>(ViewLayers.Main, new AddAToyResultsViewInfo(products, totalCount, viewInfo, selectedBrand == EBrand.NONE ? new List<string>() : new List<string>() { Manager<BrandManager>.Instance.GetBrand(selectedBrand).BrandSearchId }, searchText));
        }
    }
}
