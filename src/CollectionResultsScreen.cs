/*
 * Shows the toys in the user's collection for one brand, with a brand banner and a filter panel.
 * Init reads the brand from the view info and routes grid removals to RemoveProductFromGrid. It
 * also hooks the filter handler's apply callback, prepares filter categories for the brand's
 * search id, and loads the first page. Applying filters closes the panel and reloads the
 * collection with the handler's current filter list. Update force-closes the filter and hides the
 * back button while a prompt is on screen.
 */
using System.Collections;
using System.Collections.Generic;

using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CollectionResultsScreen : View
{
    [SerializeField]
    private CollectionFilterHandler collectionFilter;
    [SerializeField]
    private Image brandBanner;
    [SerializeField]
    private ProductsGrid toysGrid;
    [SerializeField]
    private RawImage largeBrandImage;
    [SerializeField]
    private TextMeshProUGUI brandBannerTitle;
    [SerializeField]
    private ScrollRect productScrollRect;
    [SerializeField]
    private GameObject filterPanel;
    [SerializeField]
    private Canvas backButtonCanvas;

    private EBrand brandType;
    private Dictionary<string, bool> filtersState = new Dictionary<string, bool>();
    private string brandId;

    public override void Init(IViewInfo info)
    {
        LocalyticsManager.TagScreen("collection_brand_result_screen");

        backButtonCanvas.sortingLayerName = "UI";

        if (info != null) 
		{
			CollectionResultsViewInfo viewInfo = info as CollectionResultsViewInfo;

            brandType = viewInfo.Brand.BrandType;
            brandBannerTitle.text = viewInfo.Brand.BrandName;
            brandBanner.color = viewInfo.Brand.BrandColor;
            largeBrandImage.texture = viewInfo.Brand.LargeBanner;

            toysGrid.ProductCallback = RemoveProductFromGrid;

            brandId = viewInfo.Brand.BrandSearchId;
		}

        collectionFilter.OnApplyFilterCallback += OnApplyFilter;
        collectionFilter.InitializeCategory(brandId);

        GetCollection();
    }

    public void Update()
    {
        if(UIManager.PromptOnScreen)
        {
            collectionFilter.ForceCloseFilter();
        }

        backButtonCanvas.gameObject.SetActive(!UIManager.PromptOnScreen);
    }


    public void RemoveProductFromGrid(string id)
    {
        toysGrid.RemoveFromGrid(id);
        // Removing an item shortens the content, so the scroll position is clamped again at the
        // end of the frame.
        StartCoroutine(ClampScrollRect());
    }

    private IEnumerator ClampScrollRect()
    {
        yield return new WaitForEndOfFrame();

        productScrollRect.verticalNormalizedPosition = Mathf.Clamp01(productScrollRect.verticalNormalizedPosition);
    }
    

	public void AddAToy()
	{
        // AddAToyScreen is given CollectionScreen as its source, so Back from there returns to the
        // brand list, not to this brand's results.
        UIManager.ShowView<AddAToyScreen>(ViewLayers.Main, new AddAToyViewInfo(typeof(CollectionScreen)));
    }


    public void GetCollection()
    {
        List<string> filterList = collectionFilter.GetFiltersList();

        // Requests the first page of COLLECTION content for brandType, with empty text and the
        // handler's filters.
        toysGrid.Load(new SearchRequest(SearchRequest.ESearchContent.COLLECTION, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), brandType, string.Empty, filterList));
    }

    public void ToggleFilterMenu()
    {
		// Filters are reset only while the filter panel is closed.
		if(!collectionFilter.FilterState)
		{
        	collectionFilter.ResetFilters();
        }
    }


    private void ToggleProducts()
    {
        // Maps each active subcategory's brand id to whether it is on; called without true,
        // GetComponentsInChildren skips inactive objects.
        filtersState = new Dictionary<string, bool>();

        foreach (FilterSubcategory subCategory in filterPanel.GetComponentsInChildren<FilterSubcategory>())
        {
            filtersState[subCategory.GetBrandId()] = subCategory.isOn();
        }

        toysGrid.ToggleBrands(filtersState);
    }

    private void OnApplyFilter()
    {
        collectionFilter.FilterState = false;

        filterPanel.SetActive(false);

        GetCollection();
    }

    public void OnBackButtonClicked()
    {
        // Leaving is ignored while a web request is still being processed.
        if(!WebCallManager.IsProcessingRequest)
        {
            UIManager.ShowView<CollectionScreen>(ViewLayers.Main, null);
        }

    }
}
