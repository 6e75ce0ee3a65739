/*
 * Shows product search results either as one flat grid or as collapsible per-brand waves, fetching
 * them one request at a time from ProductsManager. Load builds a queue of keys (SEARCH_ALL for a
 * flat or merged search, one filter name per wave otherwise), each mapped to a SearchRequest that
 * carries its own offset and total. Load() sends the request at the queue head after subscribing
 * to the matching static ProductsManager event. The response handler unsubscribes, places the
 * products through AddToGrid, dequeues, and waits for the web layer to go idle before calling
 * Load() again. When the queue is empty the loading modal is released; paging reloads one key with
 * its page cleared.
 */
using System.Collections.Generic;
using Localization;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ProductsGrid : MonoBehaviour {

    // Constants
    private const string SEARCH_ALL = "All";
    /// <summary>
    /// Page size for requests and labels; every per-page offset step and the page arithmetic in
    /// SetPageLabel, LoadNextPage and LoadPreviousPage depend on it. Wave keeps its own constant of
    /// the same value.
    /// </summary>
    private const int TOYS_PER_PAGE = 18;
    /// <summary>
    /// Passed as the delay argument to every ProductsManager request made in Load().
    /// </summary>
    private const float PING_DELAY = 10f;
    /// <summary>
    /// Error string that opens the unexpected-error screen; any other error only drops the forced
    /// modal display.
    /// </summary>
    private const string UNEXPECTED_ERROR = "UnexpectedErrorException";

    [SerializeField] private GameObject loadMoreWrapper;
    [SerializeField] private GameObject pagesWrapper;
    [SerializeField] private GameObject noProductsWrapper;
    [SerializeField] private ProductDisplay productDisplayTemplate;
    [SerializeField] private RectTransform gridContent;
    [SerializeField] private RectTransform scrollerContentTransform;
    [SerializeField] private TextID singularProductCountTextID;
    [SerializeField] private TextID pluralProductsCountTextID;
    [SerializeField] private TextMeshProUGUI productsCount;
    [SerializeField] private TextMeshProUGUI pagesSystem; //unused for now
    [SerializeField] private TextMeshProUGUI pagesLabel;
    [SerializeField] private GameObject wavePrefab;
    [SerializeField] private ScrollRect scroll;

    /// <summary>
    /// Selects the wave layout instead of the flat grid; set by Load and InitializeGrid and read
    /// when adding products, paging and toggling Load More.
    /// </summary>
    private bool useWave = false;
    /// <summary>
    /// Height of scroll content not taken by its children, minus this grid's own height; computed
    /// by GetContentGridOffset and kept while nonzero.
    /// </summary>
    private float contentOffset = 0;
    /// <summary>
    /// When true, the wave filters are fetched in one SEARCH_ALL request whose response is split
    /// per brand; reset to false after each successful response.
    /// </summary>
    private bool mergeBrands = false;

    [HideInInspector] public UEventHandler OnLoadMore;

    /// <summary>
    /// Last request given to Load or InitializeGrid; its filters decide which waves are created and
    /// how the search is split.
    /// </summary>
    private SearchRequest searchRequest; //brand , offset etc
    private List<Product> products = new List<Product>();
    /// <summary>
    /// Queue of keys into searchRequests still to fetch. Index 0 is the request in flight, and
    /// AddToGrid reads it to know where products and offsets belong, so it must stay queued until
    /// AddToGrid has run.
    /// </summary>
    private List<string> requestsToLoad = new List<string>();
    private System.Action<string> productCallback;

    private System.Action onCloseWaveCallback;
    private System.Action onAddProductCallback;
    /// <summary>
    /// Wave objects by hierarchy key, filled by InstantiateWave and emptied by Clear.
    /// </summary>
    private Dictionary<string, GameObject> waveContainer = new Dictionary<string, GameObject>();

    /// <summary>
    /// Set while several wave requests are queued so each response leaves the scroll where it is;
    /// released when Load finds the queue empty.
    /// </summary>
    private bool lockScrollReposition = false;
    private int totalCount;

    /// <summary>
    /// Reset only by Clear; the requests built in this class carry their own ENTRY offsets.
    /// </summary>
    private SearchOffset searchOffset = new SearchOffset(0, SearchOffset.EOffsetType.PAGE, TOYS_PER_PAGE); //defaults to page
    /// <summary>
    /// Request state per key: SEARCH_ALL for the flat or merged search and one entry per filter for
    /// waves. Their offsets and totals drive paging and Load More.
    /// </summary>
    private Dictionary<string, SearchRequest> searchRequests = new Dictionary<string, SearchRequest>();

    public System.Action<string> ProductCallback {
        get { return productCallback; }
        set { productCallback = value; }
    }

    public System.Action OnCloseWaveCallback {
        get { return onCloseWaveCallback; }
        set { onCloseWaveCallback = value; }
    }

    public System.Action OnAddProductCallback {
        get { return onAddProductCallback; }
        set { onAddProductCallback = value; }
    }

    /// <summary>
    /// Setting the total also refreshes the count text and the empty-state object.
    /// </summary>
    private int TotalCount {
        get { return totalCount; }
        set {
            totalCount = value;
            RefreshCountDisplay();
        }
    }

    /// <summary>
    /// Detaches all four response handlers from the static ProductsManager events and stops image
    /// loading before the displayed items are destroyed.
    /// </summary>
    public void OnDestroy() {
        ProductsManager.OnGetCollection -= AttemptGetProducts;
        ProductsManager.OnSearchToys -= AttemptGetProducts;
        ProductsManager.OnGetWishlist -= AttemptGetProducts;
        ProductsManager.OnMergedSearchToys -= AttempsGetMergedProducts;
        ProductsManager.StopImagesLoading();
        Clear();
    }

    // Add a list of products to the grid
    private void AddToGrid(List<Product> products, string mergedBrandName = null) {
        // if waves are used, display them
        if (useWave) {
            // Creates any missing wave for the current filters before products are placed, so the
            // containers looked up below exist.
            InstantiateWave();
        }
        else if (searchRequests[SEARCH_ALL].totalCount > TOYS_PER_PAGE) {
            // The flat grid's page selector appears only when the total exceeds one page.
            pagesWrapper.SetActive(true);
        }
        // Each product goes to the wave of the queue head, to the wave named by mergedBrandName
        // for a merged response, or to the flat grid; a product whose wave is not in waveContainer
        // is skipped.
        if (products != null) {
            for (int i = 0; i < products.Count; i++) {
                if (useWave) {
                    //Normal wave, we instance the product of the request information's hierarchy
                    if (string.IsNullOrEmpty(mergedBrandName)) {
                        if (waveContainer.ContainsKey(requestsToLoad[0])) {
                            InstantiateProduct(products[i], waveContainer[requestsToLoad[0]].GetComponent<Wave>().GetProductContainer());
                        }
                    }
                    else {
                    //Merged wave, the info containers hierarchy is different from the request's
                        if (waveContainer.ContainsKey(mergedBrandName)) {
                            InstantiateProduct(products[i], waveContainer[mergedBrandName].GetComponent<Wave>().GetProductContainer());
                        }
                    }
                }
                else
                    InstantiateProduct(products[i], gridContent);
            }
            // The page label follows the same choice: the merged brand's wave, the head's wave, or
            // the grid's own label.
            if (!string.IsNullOrEmpty(mergedBrandName)) {
                if (waveContainer.ContainsKey(mergedBrandName)) {
                    waveContainer[mergedBrandName].GetComponent<Wave>().SetPageLabel(searchRequests[mergedBrandName].searchOffset.offset, searchRequests[mergedBrandName].totalCount);
                }
            }
            else if (waveContainer.ContainsKey(requestsToLoad[0])) {
                waveContainer[requestsToLoad[0]].GetComponent<Wave>().SetPageLabel(searchRequests[requestsToLoad[0]].searchOffset.offset, searchRequests[requestsToLoad[0]].totalCount);
            }
            else {
                SetPageLabel(searchRequests[requestsToLoad[0]].searchOffset.offset, searchRequests[requestsToLoad[0]].totalCount);
            }
            // Advances the head request past the page just shown, e.g. 0 → 18 after the first
            // page; LoadNextPage and LoadPreviousPage test this value. For merged responses the
            // caller also advances each brand's request.
            searchRequests[requestsToLoad[0]].AddOffset(TOYS_PER_PAGE);
        }

        // Check if we have loaded all toys and show only the waves that hold products
        ToggleWave();
        // Skipped while several wave requests are queued, so only the end of the chain settles the
        // scroll.
        if (!lockScrollReposition)
            RepositionScroll(requestsToLoad[0]);
    }

    /// <summary>
    /// Measures how much of the scroll content height is not made of its children: every child is
    /// hidden, the canvas is rebuilt, and the remaining content height minus this grid's height is
    /// cached. Children that were active are shown again afterwards. A result of exactly zero is
    /// measured again on the next call.
    /// </summary>
    private void GetContentGridOffset() {
        if (contentOffset != 0)
            return;
        //1. We store the active states and disable all content
        Dictionary<int, bool> activeWaveStates = new Dictionary<int, bool>();
        for (int i = 0; i < scroll.content.childCount; ++i) {
            activeWaveStates[i] = scroll.content.GetChild(i).gameObject.activeInHierarchy;
            scroll.content.GetChild(i).gameObject.SetActive(false);
        }
        //2.collect size of the grid
        Canvas.ForceUpdateCanvases();
        contentOffset = scroll.content.sizeDelta.y;
        contentOffset -= gameObject.GetComponent<RectTransform>().rect.height;
        //3. Reactivate everything in scroll that was active before
        for (int i = 0; i < scroll.content.childCount; ++i)

        {
            if (activeWaveStates[i])
                scroll.content.GetChild(i).gameObject.SetActive(true);
        }
    }

    // Reposition the scrollview to the newly added grid
    private void RepositionScroll(string hierarchy) {

        // The offset must be known before heights are compared, and the forced canvas update makes
        // child sizes current after products were added.
        GetContentGridOffset();
        Canvas.ForceUpdateCanvases();

        // The flat grid, and a wave already at the top, both scroll to the top; 1 is the top of a
        // ScrollRect.
        if (hierarchy == SEARCH_ALL) {
            scroll.verticalNormalizedPosition = 1;
            return;
        }
        
        if (waveContainer[hierarchy].transform.localPosition.y == 0) {
            scroll.verticalNormalizedPosition = 1;
            return;
        }
        // totalHeight sums all active children and waveOffset sums the active Wave children from
        // the target onward. E.g. three active 500-high waves, target the second, contentOffset
        // -600: waveOffset 1000 - 600 = 400, totalHeight 1500 - 600 = 900, position 0.444, which
        // puts the second wave's top, 500 down, at the top of a 900-unit scroll range.
        int waveSiblingIndex = waveContainer[hierarchy].transform.GetSiblingIndex();
        float waveOffset = 0;
        float totalHeight = 0;
        for (int i = 0; i < scroll.content.childCount; i++) {
            if (scroll.content.GetChild(i).gameObject.activeInHierarchy) {
                if (scroll.content.GetChild(i).GetSiblingIndex() >= waveSiblingIndex) {
                    if (scroll.content.GetChild(i).GetComponent<Wave>() != null) {
                        waveOffset += scroll.content.GetChild(i).GetComponent<RectTransform>().rect.height;
                    }
                }
                totalHeight += scroll.content.GetChild(i).GetComponent<RectTransform>().rect.height;
            }
        }
        totalHeight += contentOffset;
        waveOffset += contentOffset;
        scroll.verticalNormalizedPosition = Mathf.Clamp01(waveOffset / totalHeight);
    }

    /// <summary>
    /// Writes "current/total" pages. The current page is offset / 18 + 1; the page count is total /
    /// 18, plus one when a partial page remains or when total is below 18. E.g. offset 18, total 40
    /// → "2/3"; offset 0, total 36 → "1/2"; offset 0, total 0 → "1/1".
    /// </summary>
    private void SetPageLabel(int offset, int total) {
        int i = 0;
        if (total < TOYS_PER_PAGE)
            i++;

        if ((total % TOYS_PER_PAGE != 0) && total > TOYS_PER_PAGE)
            i = 1;

        this.pagesLabel.text = string.Format("{0}/{1}", Mathf.FloorToInt(offset / TOYS_PER_PAGE) + 1,
            Mathf.FloorToInt(total / TOYS_PER_PAGE) + i);
    }

    // Show or hide the Load More button
    private void ToggleLoadMoreButton() {
        // Load More is shown while the request's offset is below its total: the head wave's button
        // in wave mode, the grid's wrapper otherwise.
        if (useWave)
            waveContainer[requestsToLoad[0]].GetComponent<Wave>().ToggleLoadMore(searchRequests[requestsToLoad[0]].searchOffset.offset < searchRequests[requestsToLoad[0]].totalCount);
        else if (loadMoreWrapper)
            loadMoreWrapper.SetActive(searchRequests[SEARCH_ALL].searchOffset.offset < searchRequests[SEARCH_ALL].totalCount);
    }

    /// <summary>
    /// Marks each wave LoadedAll once its container holds at least its total, and hides waves that
    /// ended up with no products.
    /// </summary>
    private void ToggleWave() {
        foreach (var wave in waveContainer) {
            wave.Value.GetComponentInChildren<Wave>(true).LoadedAll = searchRequests[wave.Key].totalCount <= wave.Value.GetComponentInChildren<Wave>(true).GetProductContainer().childCount;
            wave.Value.SetActive(wave.Value.GetComponentInChildren<Wave>(true).GetProductContainer().childCount > 0);
        }
    }

    /// <summary>
    /// Shows a grid item if any of its sub-brands is a filter key set to true, or if none of its
    /// sub-brands is a filter key at all; inactive items are included so they can be shown again.
    /// E.g. sub-brands {A, B} with filters {A: false, C: true} hide it; with {C: true} alone it
    /// stays visible.
    /// </summary>
    public void ToggleBrands(Dictionary<string, bool> filters) {
        ProductDisplay[] children = gridContent.GetComponentsInChildren<ProductDisplay>(true);
        foreach (ProductDisplay child in children) {
            //in this case it does match one of the keys
            bool matchesAKey = false;
            List<string> subBrands = child.GetSubBrands();
            //in this case it has a brand that is set to true
            bool hasABrandEnabled = false;
            //check if any subBrand is true
            foreach (var filter in filters) {
                foreach (var subbrand in subBrands) {
                    if (subbrand == filter.Key && filter.Value) {
                        hasABrandEnabled = true;
                    }
                }
            }

            //check if the items subrand matched one of our keys
            foreach (var subbrand in subBrands) {
                if (filters.ContainsKey(subbrand)) {
                    matchesAKey = true;
                }
            }

            //disable object 
            child.gameObject.SetActive((hasABrandEnabled || !matchesAKey));
        }
    }

    // Display a product in the grid
    private void InstantiateProduct(Product product, Transform parent) {
        var display = Instantiate(productDisplayTemplate);
        display.Init(product, productCallback);
        // Parenting with worldPositionStays false keeps the template's local layout, and the
        // zeroed position leaves placement to the container.
        display.transform.SetParent(parent, false);
        display.transform.localPosition = Vector3.zero;
    }

    // Display a wave in the grid
    private void InstantiateWave() {
        // Creates waves only for filter infos whose key is in the current request's filters, in
        // filterInfos order.
        foreach (var info in ProductsManager.filterInfos) {
            if (searchRequest.filters.Contains(info.Key))
                InstantiateWave(info.Value);
        }
        
    }

    private void InstantiateWave(FilterInfo info) {
        // One wave per hierarchy; its buttons call LoadMore, LoadPreviousPage and LoadNextPage
        // back with that hierarchy string.
        if (!waveContainer.ContainsKey(info.Hierarchy)) {
            var wave = Instantiate(wavePrefab);
            wave.GetComponent<Wave>().SetInfo(
                info.Hierarchy,
                info.DisplayName,
                Manager<BrandManager>.Instance.GetBrandFromHierarchy(info.Hierarchy),
                OnCloseWaveCallback,
                LoadMore,
                LoadPreviousPage,
                LoadNextPage);
            wave.transform.SetParent(scrollerContentTransform, false);
            wave.transform.localPosition = Vector3.zero;
            waveContainer[info.Hierarchy] = wave;
            // Moves the Load More wrapper to the end of its siblings.
            loadMoreWrapper.transform.SetAsLastSibling();
        }
    }

    // Remove a product from the grid
    public void RemoveFromGrid(string id) {
        // Searches only active items in the flat grid; the first with a matching id is destroyed
        // and the total decremented, which refreshes the count text.
        GameObject itemToRemove = null;
        foreach (ProductDisplay item in gridContent.GetComponentsInChildren<ProductDisplay>()) {
            if (item.GetProductId() == id) {
                itemToRemove = item.gameObject;
                break;
            }
        }
        if (itemToRemove != null) {
            Destroy(itemToRemove);
            TotalCount--;
        }
    }

    /// <summary>
    /// Resets everything: hides paging, count and empty-state objects, disposes the products list,
    /// destroys grid items and every scroller child whose name contains the wave prefab's name, and
    /// empties waves, queue and per-key requests. Destroy is deferred to the end of the frame, so
    /// indexing by childCount while destroying stays valid.
    /// </summary>
    public void Clear() {
        if (pagesWrapper != null)
            pagesWrapper.SetActive(false);
        searchOffset.offset = 0;

        for (int i = 0; products != null && i < products.Count; i++) {
            products[i].Dispose();
        }

        for (int i = 0; gridContent != null && i < gridContent.childCount; i++) {
            Destroy(gridContent.GetChild(i).gameObject);
        }

        if (productsCount != null)
            productsCount.gameObject.SetActive(false);

        if (noProductsWrapper != null)
            noProductsWrapper.SetActive(false);

        //DESTROY WAVES
        if (scrollerContentTransform != null) {
            for (int i = 0; i < scrollerContentTransform.childCount; i++) {
                if (wavePrefab != null)
                    if (scrollerContentTransform.GetChild(i).name.Contains(wavePrefab.name))
                        Destroy(scrollerContentTransform.GetChild(i).gameObject);
            }
            //reset scroll after clear
            scrollerContentTransform.anchoredPosition = Vector3.zero;
        }
        if (loadMoreWrapper != null)
            loadMoreWrapper.SetActive(false);

        waveContainer.Clear();
        requestsToLoad.Clear();
        searchRequests.Clear();
    }

    /// <summary>
    /// Destroys only the flat grid's items, dropping each one's pending image load while loading is
    /// paused, then resumes loading.
    /// </summary>
    private void ClearGridPage() {
        ProductsManager.PauseImagesLoading();

        if (pagesWrapper != null)
            pagesWrapper.SetActive(false);

        //DESTROY PRODUCTS OF THE PAGE
        if (gridContent != null) {
            for (int i = 0; i < gridContent.childCount; i++) {
                ProductsManager.RemoveImagesLoading(gridContent.GetChild(i).GetComponent<ProductDisplay>().GetProduct());
                Destroy(gridContent.GetChild(i).gameObject);
            }
        }
        ProductsManager.ResumeImagesLoading();
    }

    /// <summary>
    /// Does the same for one wave's container; the loading background is shown first, and an
    /// unknown hierarchy returns before anything is destroyed.
    /// </summary>
    private void ClearWavePage(string hierarchy) {
        ProcessingModal.ShowLoadingBg(true);
        //Destroy only wave w/ right hierarchy
        if (!waveContainer.ContainsKey(hierarchy))
            return;
        ProductsManager.PauseImagesLoading();

        //DESTROY PRODUCTS OF THE WAVE
        for (int i = 0; i < waveContainer[hierarchy].GetComponent<Wave>().GetProductContainer().childCount; i++) {
            ProductsManager.RemoveImagesLoading(waveContainer[hierarchy].GetComponent<Wave>().GetProductContainer().GetChild(i).GetComponent<ProductDisplay>().GetProduct());

            Destroy(waveContainer[hierarchy].GetComponent<Wave>().GetProductContainer().GetChild(i).gameObject);
        }
        ProductsManager.ResumeImagesLoading();
    }

    // Display a list of products at the start of the grid's life cycle
    public void InitializeGrid(List<Product> products, int totalCount = 0, SearchRequest searchRequest = null) {
        // Flat-grid setup from products already fetched; the request defaults to ALL from entry 0.
        // SEARCH_ALL is queued only while AddToGrid reads the queue head, then removed so no fetch
        // follows.
        useWave = false;
        Clear();
        searchRequest = searchRequest ?? new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, TOYS_PER_PAGE));
        searchRequest.totalCount = totalCount;
        requestsToLoad.Add(SEARCH_ALL);
        searchRequests[SEARCH_ALL] = searchRequest;
        if (products != null) {
            AddToGrid(products);
        }
        TotalCount = totalCount;
        requestsToLoad.RemoveAt(0);
        // The parameter shadows the field, so the field is set here explicitly.
        this.searchRequest = searchRequest;
    }

    /// <summary>
    /// Count text shows for totals above zero, with the plural format and number above one and the
    /// singular text otherwise; the empty-state object appears when the total is zero or less.
    /// </summary>
    private void RefreshCountDisplay() {
        if (productsCount != null && singularProductCountTextID != null && pluralProductsCountTextID != null) {
            productsCount.gameObject.SetActive(totalCount > 0);
            // Is it single or plural case
            productsCount.text = (totalCount > 1) ? string.Format((string)pluralProductsCountTextID, totalCount) : (string)singularProductCountTextID;
        }
        if (noProductsWrapper != null) {
            noProductsWrapper.SetActive(products == null || totalCount <= 0);
        }
    }

    /// <summary>
    /// Gives each filter its own request with that single filter at entry 0, keeping content, brand
    /// and search string. Existing entries are kept, so a wave's offset survives later calls.
    /// Filter names are queued one by one unless brands are merged, in which case the single
    /// SEARCH_ALL request fetches them all.
    /// </summary>
    public void SplitBrandSearch() {

        if (searchRequest.filters == null || searchRequest.filters.Count == 0)
            return;

        // With several waves, scroll repositioning waits until the whole queue has loaded.
        if (searchRequest.filters.Count > 1)
            lockScrollReposition = true;

        for (int i = 0; i < searchRequest.filters.Count; ++i) {
            if (!searchRequests.ContainsKey(searchRequest.filters[i])) {

                SearchRequest copySearchRequest = new SearchRequest(
                    searchRequest.content,
                    new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, TOYS_PER_PAGE),
                    searchRequest.brand,
                    searchRequest.searchString,
                    new List<string> { searchRequest.filters[i] }
                    );

                searchRequests[searchRequest.filters[i]] = copySearchRequest;

            }
            //Only prepare request splits if we are not merging together all the requests
            if(!mergeBrands)
                requestsToLoad.Add(searchRequest.filters[i]);
        }
    }

    // Display a list of products and determine what to do with buttons
    public void Load(SearchRequest request, bool overrideContent = true, System.Action onCloseWaveCallback = null, bool useWave = false, bool clearPage = false, bool mergeBrands = false) {
        // Order matters: flags and the request are stored first, content and pages are cleared
        // before new keys are queued, and Load() runs last so it sees the full queue.
        this.mergeBrands = mergeBrands;
        // Clear only if the call overrides the content
        this.useWave = useWave;
        searchRequest = request;
        this.onCloseWaveCallback = onCloseWaveCallback;
        if (overrideContent) {
            Clear();
        }
        // Page clears remove only the items of the affected waves or of the flat grid; request
        // offsets stay, which paging relies on.
        if (clearPage) {
            if (useWave) {
                if (request.filters != null) {
                    foreach (var filter in request.filters)
                        ClearWavePage(filter);
                }
            }
            else
                ClearGridPage();
        }

        // A merged or flat search is queued as one SEARCH_ALL request; SplitBrandSearch then adds
        // per-filter requests for waves.
        if (mergeBrands || !useWave) {
            searchRequests[SEARCH_ALL] = request;
            requestsToLoad.Add(SEARCH_ALL);
        }

        if (useWave)
            SplitBrandSearch();

        Load();
    }

    /// <summary>
    /// Sends the request at the queue head after subscribing the handler for its content type; the
    /// ALL case subscribes both handlers because either a flat or a merged result can arrive. An
    /// empty queue ends the chain and releases the forced modal and the scroll lock.
    /// </summary>
    public void Load() {
        ProcessingModal.ForceDisplay = true;
        if (requestsToLoad.Count > 0) {
            switch (searchRequests[requestsToLoad[0]].content) {
                case SearchRequest.ESearchContent.ALL:
                    ProductsManager.OnSearchToys += AttemptGetProducts;
                    ProductsManager.OnMergedSearchToys += AttempsGetMergedProducts;
                    Manager<ProductsManager>.Instance.SearchToys(searchRequests[requestsToLoad[0]].searchOffset, searchRequests[requestsToLoad[0]].filters, 
                        searchRequests[requestsToLoad[0]].searchString, false, PING_DELAY,"searchstring", mergeBrands);
                    break;
                case SearchRequest.ESearchContent.COLLECTION:
                    ProductsManager.OnGetCollection += AttemptGetProducts;
                    Manager<ProductsManager>.Instance.GetBrandCollection(searchRequests[requestsToLoad[0]].brand, searchRequests[requestsToLoad[0]].searchOffset,
                        searchRequests[requestsToLoad[0]].filters, PING_DELAY);
                    break;
                case SearchRequest.ESearchContent.WISHLIST:
                    ProductsManager.OnGetWishlist += AttemptGetProducts;
                    Manager<ProductsManager>.Instance.GetWishlist(true, searchRequests[requestsToLoad[0]].searchOffset,
                        PING_DELAY);
                    break;
            }
                    
        }
        else {  // reached the end of requests, stop loading
            ProcessingModal.ShowLoadingBg(false);
            ProcessingModal.ForceDisplay = false;
            lockScrollReposition = false;
            UIManager.ForceCloseAllViewOfType<ProcessingModal>();
        }
    }

    public void LoadMore() {
        LoadMore(SEARCH_ALL);
    }

    public void LoadMore(string hierarchy) {
        LoadMore(hierarchy, false);
    }
    
    /// <summary>
    /// Runs Load again with the stored request for the key, keeping current content and mode and
    /// never merging. Null is passed as the close-wave callback, and Load stores it.
    /// </summary>
    public void LoadMore(string hierarchy, bool clearPage) {
        Load(searchRequests[hierarchy], false, null, useWave, clearPage, false);
    }

    public void LoadNextPage() {
        LoadNextPage(SEARCH_ALL);
    }

    public void LoadPreviousPage() {
        LoadPreviousPage(SEARCH_ALL);
    }

    /// <summary>
    /// The offset already points past the shown page, so paging stops once it reaches the total.
    /// E.g. total 40: offsets 18 and 36 load pages 2 and 3; at 54 it returns. The label is written
    /// here and again by AddToGrid when the products arrive.
    /// </summary>
    public void LoadNextPage(string hierarchy) {
        Debug.Log(hierarchy);
        //We check if the next page would be a valid one
        if (searchRequests[hierarchy].searchOffset.offset + TOYS_PER_PAGE >= searchRequests[hierarchy].totalCount + TOYS_PER_PAGE) {
            return;
        }
        if (useWave)
            waveContainer[hierarchy].GetComponent<Wave>().SetPageLabel(searchRequests[hierarchy].searchOffset.offset, searchRequests[hierarchy].totalCount);
        else {
            SetPageLabel(searchRequests[hierarchy].searchOffset.offset, searchRequests[hierarchy].totalCount);
        }
        LoadMore(hierarchy, true);
    }

    /// <summary>
    /// Steps back two pages because the offset points past the page on screen. E.g. showing page 2
    /// (offset 36) → 0, reloading page 1; on page 1, offset 18 - 36 &lt; 0 and nothing happens.
    /// </summary>
    public void LoadPreviousPage(string hierarchy) {
        //We check if the previous page would be a valid one
        if (searchRequests[hierarchy].searchOffset.offset - (TOYS_PER_PAGE * 2) < 0) {
            return;
        }
        searchRequests[hierarchy].searchOffset.offset -= (TOYS_PER_PAGE * 2);
        if (useWave)
            waveContainer[hierarchy].GetComponent<Wave>().SetPageLabel(searchRequests[hierarchy].searchOffset.offset, searchRequests[hierarchy].totalCount);
        else {
            SetPageLabel(searchRequests[hierarchy].searchOffset.offset, searchRequests[hierarchy].totalCount);
        }
        LoadMore(hierarchy, true);
    }
    
    // Treat the product loading and errors
    private void AttemptGetProducts(List<Product> products, int totalCount, string error) {
        // Every response first detaches all four handlers, so each Load() call handles only one
        // reply.
        ProductsManager.OnGetCollection -= AttemptGetProducts;
        ProductsManager.OnSearchToys -= AttemptGetProducts;
        ProductsManager.OnGetWishlist -= AttemptGetProducts;
        ProductsManager.OnMergedSearchToys -= AttempsGetMergedProducts;

        if (string.IsNullOrEmpty(error)) {
            // The total belongs to the queue head; the shown count follows it only in the flat
            // grid, since waves keep their own totals.
            searchRequests[requestsToLoad[0]].totalCount = totalCount;
            if (!useWave)
                TotalCount = totalCount;
            AddToGrid(products);
            if(onAddProductCallback != null)
                onAddProductCallback();
            mergeBrands = false;
            // Dequeued only after AddToGrid, which still reads the head key.
            requestsToLoad.RemoveAt(0);
            StartCoroutine(LoadNextRequest());
        }
        else {
            // On error the queue is not advanced, so loading stops; only UNEXPECTED_ERROR opens
            // the error screen.
            ProcessingModal.ForceDisplay = false;
            if (error == UNEXPECTED_ERROR) {
                // An unexpected error ocurred, display the message on a separate screen
                StartCoroutine(UnexpectedError());
            }
        }
    }

    // Treat the product loading and errors
    private void AttempsGetMergedProducts(Dictionary<string, ProductsManager.MergedBrandsProducts> products, string error) {
        ProductsManager.OnGetCollection -= AttemptGetProducts;
        ProductsManager.OnSearchToys -= AttemptGetProducts;
        ProductsManager.OnGetWishlist -= AttemptGetProducts;
        ProductsManager.OnMergedSearchToys -= AttempsGetMergedProducts;
        if (string.IsNullOrEmpty(error)) {
            // Each brand key must already be in searchRequests, as SplitBrandSearch creates it.
            // The brand's total and products go to its wave; its request advances one page here
            // while AddToGrid advances the SEARCH_ALL head.
            foreach (var brandProducts in products) {
                searchRequests[brandProducts.Key].totalCount = brandProducts.Value.Total;
                AddToGrid(brandProducts.Value.Products, brandProducts.Key);
                searchRequests[brandProducts.Key].AddOffset(TOYS_PER_PAGE);
            }
            if (onAddProductCallback != null)
                onAddProductCallback();
            mergeBrands = false;
            // Removes the single SEARCH_ALL entry that produced the merged response.
            requestsToLoad.RemoveAt(0);
            StartCoroutine(LoadNextRequest());
        }
        else {
            ProcessingModal.ForceDisplay = false;
            if (error == UNEXPECTED_ERROR) {
                // An unexpected error ocurred, display the message on a separate screen
                StartCoroutine(UnexpectedError());
            }
        }
    }

    /// <summary>
    /// Polls every 10 ms until no view transition runs, then opens the error screen on the main
    /// layer.
    /// </summary>
    private IEnumerator<WaitForSeconds> UnexpectedError() {
        while (UIManager.Transitioning) {
            yield return new WaitForSeconds(0.01f);
        }
        UIManager.ShowView<UnexpectedErrorScreen>(ViewLayers.Main);
        yield break;
    }

    // Waits for a lock on the request counter to be released
    private IEnumerator<WaitForSeconds> LoadNextRequest() {
        // Polls every 10 ms while WebCallManager reports a request in progress, then starts the
        // next queued request.
        while (WebCallManager.IsProcessingRequest) {
            yield return new WaitForSeconds(0.01f);
        }
        Load();
    }

}
