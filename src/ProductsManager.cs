/*
 * Wraps the toy back-office web service: the filter tree, brand counts, owned-collection and
 * wishlist listings, text and GTIN search, and adding or deleting toys, plus a queue that loads
 * product main images one at a time. Every public request follows the same path: it checks the
 * shared WebCallManager busy flags, subscribes a retry to WebCallManager.OnRefreshToken, and calls
 * WebServiceCall with a private response handler. That handler passes the call to ProcessWebCall,
 * which hands an error and the parsed JSON to a matching *Processed method that builds Product or
 * FilterInfo objects. Results come back only through the static events, with a null or empty error
 * on success, so listeners must subscribe before calling. Each *Processed method then clears
 * WebCallManager.IsProcessingRequest so the next request can pass the gate. The filter tree cache,
 * the image queue and its coroutine handle are static, and the coroutine is started on the
 * Manager<ProductsManager> singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Serialization.Json;
using UnityEngine;

/// <summary>
/// Products manager - This manager handles the funcionalities related with (Your List, Wishlist, Search item, Search GTIN, Edit item)
/// </summary>
public class ProductsManager : Manager<ProductsManager>
{
    /// <summary>
    /// Keys read from the service's JSON: data and total_count wrap each response, toys_count
    /// belongs to brand entries, and the rest are fields of a product object or of its Images
    /// object.
    /// </summary>
    private const string JSON_AGE = "Age";
    private const string JSON_ALREADY_OWNED = "alreadyOwned";
    private const string JSON_BRAND = "Brand";
    private const string JSON_BRAND_LOGO = "brand_logo";
    private const string JSON_DATA = "data";
    private const string JSON_DESCRIPTION = "Description";
    private const string JSON_GENDER = "Gender";
    private const string JSON_ID = "Id";
    private const string JSON_IMAGES = "Images";
    private const string JSON_KEYWORDS = "Keywords";
    private const string JSON_LIFESTYLE = "lifestyle";
    private const string JSON_LINK = "Link";
    private const string JSON_MAIN = "main";
    private const string JSON_PACKAGE = "package";
    private const string JSON_PRICE = "Price";
    private const string JSON_PRIMARY_THUMBNAIL = "primaryThumbnail";
    private const string JSON_SKU = "Sku";
    private const string JSON_STANDARD = "standard";
    private const string JSON_TITLE = "Title";
    private const string JSON_TOTAL_COUNT = "total_count";
    private const string JSON_TOYS_COUNT = "toys_count";
    private const string JSON_THUMBNAIL = "thumbnail";
    private const string JSON_UNDEFINED = "Undefined";
    private const string JSON_WISHLIST = "wishlist";
    private const string JSON_YEAR = "Year";

    /// <summary>
    /// Keys of the filter tree JSON. Note the case split: lowercase hierarchy is read from filter
    /// nodes, while capitalised Hierarchy is read from product objects to fill subBrands.
    /// </summary>
    private const string JSON_DISPLAYNAME = "displayName";
    private const string JSON_RESTNAME = "restName";
    private const string JSON_COUNT = "count";
    private const string JSON_CHILDREN = "children";
    private const string JSON_HREF = "href";
    private const string JSON_FILTER_HIERARCHY = "hierarchy";
    private const string JSON_HIERARCHY = "Hierarchy";

    /// <summary>
    /// Query-string parameter names. brands[] is added once per selected brand, so several brands
    /// become a repeated parameter.
    /// </summary>
    private const string QUERY_OFFSET = "offset";
    private const string QUERY_OWNED_ONLY = "ownedonly";
    private const string QUERY_BRAND = "brands[]";
    private const string QUERY_SEARCH_STRING = "searchstring";
    private const string QUERY_SEARCH_GTIN = "searchgtin";
    private const string QUERY_TOTAL_COUNT = "totalcount";
    private const string QUERY_PAGE_LENGTH = "length";
    private const string QUERY_FETCH_BY_BRAND = "fetchbybrand";

    /// <summary>
    /// Preference key prefixes joined to a filter's hierarchy key, e.g. COLLECTION + key;
    /// ClearFiltersPref deletes these for each cached filter. CLEAREDFILTERS is a marker key that
    /// limits that cleanup to once per profile.
    /// </summary>
    private const string COLLECTION = "Collection:";
    public const string OPENEDFILTER = "Opened:";
    public const string CLEAREDFILTERS = "CLEAREDFILTERS";
    /// <summary>
    /// Service endpoints. The add, delete and brand-toy paths get a trailing "/" segment from their
    /// callers (toy id or brand number); the wishlist path is followed directly by the query
    /// string.
    /// </summary>
    public const string PATH_ADD_TOY_COLLECTION = "/api/addToy";
    public const string PATH_ADD_TOY_WISHLIST = "/api/addToyWishlist";
    public const string PATH_DELETE_TOY = "/api/deleteToy";
    public const string PATH_GET_BRANDS = "/api/getBrands";
    public const string PATH_GET_BRAND_COLLECTION = "/api/getBrandToys";
    public const string PATH_GET_WISHLIST = "/api/getWishList";
    public const string PATH_SEARCH_TOYS = "/api/searchToy";
    public const string PATH_FILTER_TOYS = "/api/list/filters";
    /// <summary>
    /// Page size constant offered to callers; the requests in this class take their page length
    /// from SearchOffset.pageSize.
    /// </summary>
    public const int PRODUCTS_PER_PAGE = 18;
    /// <summary>
    /// Result for one brand key in a merged search: the parsed page of products plus that key's
    /// total_count from the service, which can be larger than Products.Count when more pages exist.
    /// </summary>
    public struct MergedBrandsProducts
    {
        public MergedBrandsProducts(List<Product> Products, int Total)
        {
            this.Products = Products;
            this.Total = Total;
        }
        public List<Product> Products;
        public int Total;
    }

    /// <summary>
    /// Brand event handler.
    /// </summary>
    public delegate void BrandEventHandler(Dictionary<EBrand, int> brandDictionary, string error);

    /// <summary>
    /// Filter event handler.
    /// </summary>
    public delegate void FilterEventHandler(SortedDictionary<string,FilterInfo> filters,  string error);

    /// <summary>
    /// Product event handler.
    /// </summary>
    public delegate void ProductEventHandler(List<Product> products, int count, string error);

    /// <summary>
    /// Receives merged search results keyed by the keys of the response's data object, one
    /// MergedBrandsProducts per key. Errors from merged searches are not sent here but through
    /// OnSearchToys.
    /// </summary>
    public delegate void MergedProductEventHandler(Dictionary<string, MergedBrandsProducts> products, string error);

    /// <summary>
    /// Toy event handler.
    /// </summary>
    public delegate void ToyEventHandler(string error);

    /// <summary>
    /// Cache of the whole filter tree keyed by each node's hierarchy string. It stays null until a
    /// filter response is parsed; once set, FilterToys answers from it without a web call. It is
    /// reset to null if parsing throws.
    /// </summary>
    public static SortedDictionary<string, FilterInfo> filterInfos = null;

    /// <summary>
    /// FIFO queue of products whose main image should be loaded. LoadImages only works on index 0,
    /// so images load strictly one after another, and the queue is shared by every caller because
    /// it is static.
    /// </summary>
    private static List<Product> ImageToLoad = new List<Product>();

    /// <summary>
    /// Occurs when the web service call for get filters is completed.
    /// </summary>
    public static event FilterEventHandler OnFilterToys;
    /// <summary>
    /// Occurs when the web service call for get brands is completed.
    /// </summary>
    public static event BrandEventHandler OnGetBrands;

     /// <summary>
     /// Raised only for searches made with mergeBrands true whose response parsed without an
     /// exception.
     /// </summary>
     public static event MergedProductEventHandler OnMergedSearchToys;

    /// <summary>
    /// Occurs when the web service call for get all wish listed toys is completed.
    /// </summary>
    public static event ProductEventHandler OnGetWishlist;

    /// <summary>
    /// Occurs when the web service call for search toys is completed.
    /// </summary>
    public static event ProductEventHandler OnSearchToys;

    /// <summary>
    /// Occurs when the web service call for get brand collection is completed.
    /// </summary>
    public static event ProductEventHandler OnGetCollection;

    /// <summary>
    /// Occurs when the web service call for add a toy to user collection is completed.
    /// </summary>
    public static event ToyEventHandler OnAddToyToCollection;

    /// <summary>
    /// Occurs when the web service call for add a toy to user wishlits is completed.
    /// </summary>
    public static event ToyEventHandler OnAddToyToWishlist;

    /// <summary>
    /// Occurs when the web service call for delete a toy from user collection is completed.
    /// </summary>
    public static event ToyEventHandler OnDeleteToy;

    /// <summary>
    /// Handle of the LoadImages coroutine. Non-null means a loader is running or paused; LoadImage
    /// uses it to avoid starting a second loader, and ResumeImagesLoading uses it to decide whether
    /// there is anything to restart.
    /// </summary>
    private static Coroutine ImageLoadingCoroutine;

    /// <summary>
    /// Holds whatever JSONDataArrayToFilterList returns; the parsed filter nodes themselves are
    /// written into filterInfos.
    /// </summary>
    private List<FilterInfo> filters;

    /// <summary>
    /// Written by every SearchToys call and read when a search response arrives, so the value used
    /// to parse a response is the one set by the most recent SearchToys call.
    /// </summary>
    private bool mergeBrands;

    /// <summary>
    /// Gets all the filters from back office
    /// </summary>
    public void FilterToys()
    {
        // The one-time preference cleanup acts only when filterInfos is already loaded, so on the
        // very first call in a session it does nothing.
        ClearFiltersPref();

        // Cached path: the event fires synchronously with String.Empty as the error and no request
        // is made.
        if (filterInfos != null)
        {
            if (OnFilterToys != null)
            {
                OnFilterToys(filterInfos, String.Empty);
            }
            return;
        }
        else if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            // Reached only when no request is in flight or WebCallManager allows chaining;
            // otherwise the call is dropped and OnFilterToys is never raised. After a successful
            // token refresh this handler runs FilterToys again; on a failed refresh it passes the
            // refresh error itself to listeners.
            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    FilterToys();
                }
                else if (OnFilterToys != null)
                {
                    OnFilterToys(null, error);
                }
            };

            // Make the web service call
            Manager<WebCallManager>.Instance.WebServiceCall(OnFilterToysResponse, PATH_FILTER_TOYS, new Dictionary<string, string>(), 10f);
        }

    }

    /// <summary>
    /// Called when [filter toys response].
    /// </summary>
    /// <param name="call">The call.</param>
    private void OnFilterToysResponse(WebCall call)
    {
        // Forwards the raw call to WebCallManager.ProcessWebCall with the Refresh_Token callback
        // action; the error and JSON it produces arrive in OnFilterToysProcessed.
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnFilterToysProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }
    /// <summary>
    /// Decides on data rather than error: parsing runs whenever JSON came back, and when data is
    /// null the cache is left as it was and the incoming error goes to listeners.
    /// </summary>
    private void OnFilterToysProcessed(string error, JsonData data)
    {
        if (data != null)
        {
            try {
                // Must be assigned before parsing because GetBrandFilter writes into filterInfos
                // directly; a fresh instance also drops entries from any earlier load.
                filterInfos = new SortedDictionary<string, FilterInfo>();
                filters = JSONDataArrayToFilterList(data);
            } catch (Exception) {
                // Dropping the partly built cache makes the next FilterToys call request the tree
                // again instead of serving incomplete data.
                filterInfos = null;
                error = "UnexpectedErrorException";
            }

        }

        // The gate is released before notifying, so a listener can start the next request from
        // inside its handler.
        WebCallManager.IsProcessingRequest = false;

        if (OnFilterToys != null)
        {
            OnFilterToys(filterInfos, error);
        }
    }
    /// <summary>
    /// Gets all the toys from a specific brand the user owns, based on provided parameters.
    /// </summary>
    /// <param name="brand">Brand name.</param>
    /// <param name="offset">Element to start the search from.</param>
    /// <param name="filters">List of brand filters to apply (all owned brands is none is specified)</param>
    /// <param name="timeout">Timeout.</param>
    public void GetBrandCollection(EBrand brand = EBrand.NONE, SearchOffset offset = null, List<string> filters = null, float timeout = 10f)
    {
        // A null offset becomes a default SearchOffset; the retry lambda captures this same
        // object, so a retry asks for the same page.
        offset = offset ?? new SearchOffset();
        if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            // After a successful token refresh the request is rebuilt with the same arguments; on
            // failure listeners get InvalidTokenException rather than the refresh error text.
            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    GetBrandCollection(brand, offset, filters, timeout);
                }
                else if (OnGetCollection != null)
                {
                    OnGetCollection(null, 0, "InvalidTokenException");
                }
            };

            WebCallManager.QueryString query = new WebCallManager.QueryString();
            // totalcount=1 is sent with every listing, and the response's total_count is what the
            // processed handler reports as count. length and offset come from SearchOffset, the
            // offset as an entry index via GetEntryOffset.
            query.AddParameter(QUERY_TOTAL_COUNT,1);
            query.AddParameter(QUERY_PAGE_LENGTH, offset.pageSize);
            query.AddParameter(QUERY_OFFSET, offset.GetEntryOffset());

            // A null list sends no brand parameter; each entry adds one brands[] parameter.
            if (filters != null)
            {
                foreach (string brandFilter in filters)
                {
                    query.AddParameter(QUERY_BRAND, brandFilter);
                }
            }

            // The brand goes into the path as its integer enum value rather than its name:
            // /api/getBrandToys/ followed by that number, then the query string.
            string encodedBrand = ((int)brand).ToString();
            Manager<WebCallManager>.Instance.WebServiceCall(OnBrandCollectionCallResponse, PATH_GET_BRAND_COLLECTION + "/" + encodedBrand + query.stringValue, new Dictionary<string, string>(), timeout);
        }
    }

    /// <summary>
    /// Called when [brand collection call response].
    /// </summary>
    /// <param name="call">Call.</param>
    private void OnBrandCollectionCallResponse(WebCall call)
    {
        // Same processing as every other request; the outcome arrives in
        // OnBrandCollectionCallProcessed.
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnBrandCollectionCallProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Called when [brand collection call processed].
    /// </summary>
    /// <param name="error">Error.</param>
    /// <param name="data">Data.</param>
    private void OnBrandCollectionCallProcessed(string error, JsonData data)
    {
        // Three outcomes reach OnGetCollection: success gives the parsed list and total_count; a
        // parse exception gives an empty list, count 0 and UnexpectedErrorException; a service
        // error gives a null list, so listeners must check for null before iterating.
        if (string.IsNullOrEmpty(error))
        {
            try
            {
                List<Product> products = JSONDataArrayToProductList(data);
                int count = GetTotalCountFromJSON(data);

                for (int i = 0; i < products.Count; i++)
                {
                    // Every product from this endpoint belongs to the user, so isInCollection is
                    // forced true whatever the alreadyOwned field said.
                    products[i].PrepareCachedImages();
                    products[i].isInCollection = true;

                    //Debug
                    if (Manager<WebCallManager>.Instance.AllowAuxiliaryLogs)
                    {
                        // Per-product dump, only when WebCallManager enables auxiliary logs.
                        products[i].DisplayData();
                    }
                }

                if (OnGetCollection != null)
                {
                    OnGetCollection(products, count, error);
                }
            }
            catch (Exception)
            {
                if (OnGetCollection != null)
                {
                    OnGetCollection(new List<Product>(), 0,"UnexpectedErrorException");
                }
            }
        }
        else if (OnGetCollection != null)
        {
            OnGetCollection(null, 0, error);
        }

        // Cleared after the event in every branch, including the exception path, so a failed parse
        // does not leave the gate closed.
        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Perform a search of toys using GTIN
    /// </summary>
    /// <param name="offset"></param>
    /// <param name="brands"></param>
    /// <param name="searchText"></param>
    /// <param name="userToysOnly"></param>
    /// <param name="timeout"></param>
    public void SearchGTINToys(SearchOffset offset, List<string> brands = null, string searchText = "", bool userToysOnly = false, float timeout = 10f)
    {
        // Same request as SearchToys, but the text goes into the searchgtin parameter instead of
        // searchstring, and brand merging stays off.
        SearchToys(offset, brands, searchText, userToysOnly, timeout, QUERY_SEARCH_GTIN);
    }



    /// <summary>
    /// Searches for toys which have matching search text.
    /// </summary>
    /// <param name="offset">Object that tells when to start fetching toys from.</param>
    /// <param name="brands">Brand filters.</param>
    /// <param name="searchText">Search text.</param>
    /// <param name="userToysOnly">Owned-only flag (not sent to the service).</param>
    /// <param name="timeout">Timeout.</param>
    public void SearchToys(SearchOffset offset, List<string> brands = null, string searchText = "", bool userToysOnly = false, float timeout = 10f, string searchType = QUERY_SEARCH_STRING, bool mergeBrands = false)
    {
        // Stored before the gate check, so even a call dropped by the gate changes how the next
        // search response is parsed.
        this.mergeBrands = mergeBrands;
        if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            // Spaces become '+' for the query string, e.g. "fire truck" becomes "fire+truck".
            // searchText must not be null. The retry lambda captures the already replaced text.
            searchText = searchText.Replace(' ', '+');

            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    SearchToys(offset, brands, searchText, userToysOnly, timeout, searchType, mergeBrands);
                }
                else if (OnSearchToys != null)
                {
                    OnSearchToys(null, 0, "InvalidTokenException");
                }
            };

            WebCallManager.QueryString query = new WebCallManager.QueryString();

            // Empty text sends no search parameter, so the request is filtered only by paging and
            // brands.
            if (!string.IsNullOrEmpty(searchText))
            {
                query.AddParameter(searchType, searchText);
            }

            query.AddParameter(QUERY_TOTAL_COUNT, 1);
            query.AddParameter(QUERY_PAGE_LENGTH, offset.pageSize);
            query.AddParameter(QUERY_OFFSET, offset.GetEntryOffset());
            // fetchbybrand=1 goes with the per-brand response layout that
            // OnSearchToysCallProcessed expects when mergeBrands is set.
            if (mergeBrands)
            {
                query.AddParameter(QUERY_FETCH_BY_BRAND, 1);
            }
            if (brands != null)
            {
                foreach (string brandFilter in brands)
                {
                    query.AddParameter(QUERY_BRAND, brandFilter);
                }
            }

            // Here an extra '/' separates the path from the query string. offset has no default in
            // this method and must not be null.
            Manager<WebCallManager>.Instance.WebServiceCall(OnSearchToyCallResponse, PATH_SEARCH_TOYS + "/" + query.stringValue, new Dictionary<string, string>(), timeout);
        }
    }

    /// <summary>
    /// Called when [search toy call response].
    /// </summary>
    /// <param name="call">Call.</param>
    private void OnSearchToyCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnSearchToysCallProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Raises the search toys call processed event.
    /// </summary>
    /// <param name="error">Error.</param>
    /// <param name="data">Data.</param>
    private void OnSearchToysCallProcessed(string error, JsonData data)
    {
        if (string.IsNullOrEmpty(error))
        {
            try
            {
                // Merged layout: data is an object whose values each carry their own data array
                // and total_count. Example: {data:{K:{data:[...], total_count:40}}} gives
                // dictionary[K] with the parsed products and Total 40.
                if (mergeBrands)
                {
                    Dictionary<string, MergedBrandsProducts> dictionary = new Dictionary<string, MergedBrandsProducts>();
                    foreach (KeyValuePair<string, JsonData> pair in data[JSON_DATA].Dictionary)
                    {
                        List<Product> products = JSONDataArrayToProductList(pair.Value);
                        int count = GetTotalCountFromJSON(pair.Value);
                        dictionary[pair.Key] = new MergedBrandsProducts(products, count);

                        for (int i = 0; i < products.Count; i++)
                        {
                            // Merged items only get their cached images prepared; ownership and
                            // wishlist flags come from the JSON fields alone.
                            products[i].PrepareCachedImages();

                            //Debug
                            if (Manager<WebCallManager>.Instance.AllowAuxiliaryLogs)
                            {
                                products[i].DisplayData();
                            }
                        }
                    }
                    if (OnMergedSearchToys != null)
                    {
                        OnMergedSearchToys(dictionary, error);
                    }
                }
                else
                {
                    // Plain layout: data is the product array and total_count sits next to it at
                    // the top level.
                    List<Product> products = JSONDataArrayToProductList(data);
                    int count = GetTotalCountFromJSON(data);

                    for (int i = 0; i < products.Count; i++)
                    {
                        products[i].PrepareCachedImages();

                        //Debug
                        if (Manager<WebCallManager>.Instance.AllowAuxiliaryLogs)
                        {
                            products[i].DisplayData();
                        }
                    }

                    if (OnSearchToys != null)
                    {
                        OnSearchToys(products, count, error);
                    }
                }
            }
            catch (Exception)
            {
                // Failures in either mode, including token failures from the retry lambda, are
                // reported through OnSearchToys, never through OnMergedSearchToys.
                if (OnSearchToys != null)
                {
                    OnSearchToys(new List<Product>(), 0, "UnexpectedErrorException");
                }
            }
        }
        else if (OnSearchToys != null)
        {
            OnSearchToys(null, 0, error);
        }

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Gets all wish listed toys.
    /// </summary>
    /// <param name="timeout">Timeout.</param>
    public void GetWishlist(bool totalCount = false, SearchOffset offset = null, float timeout = 10f)
    {
        // totalCount is passed along to the retry but does not change the query; totalcount=1 is
        // always sent.
        offset = offset ?? new SearchOffset();

        if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    GetWishlist(totalCount, offset, timeout);
                }
                else if (OnGetWishlist != null)
                {
                    OnGetWishlist(null, 0,"InvalidTokenException");
                }
            };

            WebCallManager.QueryString query = new WebCallManager.QueryString();
            query.AddParameter(QUERY_TOTAL_COUNT, 1);
            query.AddParameter(QUERY_PAGE_LENGTH, offset.pageSize);
            query.AddParameter(QUERY_OFFSET, offset.GetEntryOffset());

            // The query string is appended directly to the path, with no '/' between them.
            Manager<WebCallManager>.Instance.WebServiceCall(GetWishlistCallResponse, PATH_GET_WISHLIST + query.stringValue, new Dictionary<string, string>(), timeout);
        }
    }

    /// <summary>
    /// Called when [web service call response].
    /// </summary>
    /// <param name="call">Call.</param>
    private void GetWishlistCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, GetWishlistCallProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Called when [get wishlist call processed].
    /// </summary>
    /// <param name="error">Error.</param>
    /// <param name="data">Data.</param>
    private void GetWishlistCallProcessed(string error, JsonData data)
    {
        if (string.IsNullOrEmpty(error))
        {
            try
            {
                List<Product> products = JSONDataArrayToProductList(data);
                int count = GetTotalCountFromJSON(data);

                for (int i = 0; i < products.Count; i++)
                {
                    products[i].PrepareCachedImages();
                    // Items from the wishlist endpoint are flagged isWishlisted whatever the
                    // wishlist field in the JSON said.
                    products[i].isWishlisted = true;

                    //Debug
                    if (Manager<WebCallManager>.Instance.AllowAuxiliaryLogs)
                    {
                        products[i].DisplayData();
                    }
                }

                if (OnGetWishlist != null)
                {
                    OnGetWishlist(products, count, error);
                }
            }
            catch (Exception)
            {
                if (OnGetWishlist != null)
                {
                    OnGetWishlist(new List<Product>(), 0, "UnexpectedErrorException");
                }
            }
        }
        else if (OnGetWishlist != null)
        {
            OnGetWishlist(null,0 , error);
        }

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Adds the toy to user collection.
    /// </summary>
    /// <param name="toyID">Toy iD.</param>
    /// <param name="timeout">Timeout.</param>
    public void AddToyToCollection(string toyID, float timeout = 10f)
    {
        // Same gate and token retry as the other requests; toyID becomes the last path segment of
        // /api/addToy.
        if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    AddToyToCollection(toyID, timeout);
                }
                else if (OnAddToyToCollection != null)
                {
                    OnAddToyToCollection("InvalidTokenException");
                }
            };

            Manager<WebCallManager>.Instance.WebServiceCall(AddToyToCollectionCallResponse, PATH_ADD_TOY_COLLECTION + "/" + toyID, new Dictionary<string, string>(), timeout);
        }
    }

    /// <summary>
    /// Raises the add toy to collection call response event.
    /// </summary>
    /// <param name="call">Call.</param>
    private void AddToyToCollectionCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, AddToyToCollectionCallProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Raises the add toy to collection call processed event.
    /// </summary>
    /// <param name="error">Error.</param>
    /// <param name="data">Data.</param>
    public void AddToyToCollectionCallProcessed(string error, JsonData data)
    {
        // No body is parsed: listeners only get the error, which is null or empty on success.
        // Unlike the other processed handlers, this one is public.
        if (OnAddToyToCollection != null)
        {
            OnAddToyToCollection(error);
        }

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Adds the toy to user wishlist.
    /// </summary>
    /// <param name="toyID">Toy iD.</param>
    /// <param name="timeout">Timeout.</param>
    public void AddToyToWishlist(string toyID, float timeout = 10f)
    {
        if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    AddToyToWishlist(toyID, timeout);
                }
                else if (OnAddToyToWishlist != null)
                {
                    OnAddToyToWishlist("InvalidTokenException");
                }
            };

            Manager<WebCallManager>.Instance.WebServiceCall(AddToyToWishlistCallResponse, PATH_ADD_TOY_WISHLIST + "/" + toyID, new Dictionary<string, string>(), timeout);
        }
    }

    /// <summary>
    /// Raises the add toy to wishlist call response event.
    /// </summary>
    /// <param name="call">Call.</param>
    private void AddToyToWishlistCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, AddToyToWishlistProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Raises the add toy to wishlist call processed event.
    /// </summary>
    /// <param name="error">Error.</param>
    /// <param name="data">Data.</param>
    private void AddToyToWishlistProcessed(string error, JsonData data)
    {
        // Only the error is forwarded; any returned data is ignored.
        if (OnAddToyToWishlist != null)
        {
            OnAddToyToWishlist(error);
        }

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Deletes the toy from user collection.
    /// </summary>
    /// <param name="toyID">Toy iD.</param>
    /// <param name="timeout">Timeout.</param>
    public void DeleteToy(string toyID, float timeout = 10f)
    {
        if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    DeleteToy(toyID, timeout);
                }
                else if (OnDeleteToy != null)
                {
                    OnDeleteToy("InvalidTokenException");
                }
            };

            // toyID becomes the last path segment of /api/deleteToy; like the add calls, the
            // outcome is only reported through the error string of OnDeleteToy.
            Manager<WebCallManager>.Instance.WebServiceCall(DeleteToyCallResponse, PATH_DELETE_TOY + "/" + toyID, new Dictionary<string, string>(), timeout);
        }
    }

    /// <summary>
    /// Raises the delete toy call response event.
    /// </summary>
    /// <param name="call">Call.</param>
    private void DeleteToyCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, DeleteToyProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Raises the delete toy call processed event.
    /// </summary>
    /// <param name="error">Error.</param>
    /// <param name="data">Data.</param>
    private void DeleteToyProcessed(string error, JsonData data)
    {
        if (OnDeleteToy != null)
        {
            OnDeleteToy(error);
        }

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Gets all brands and how many toys they have.
    /// </summary>
    /// <param name="timeout">Timeout.</param>
    public void GetBrands(float timeout = 10f)
    {
        // No paging or query string is sent; the response lists all brands at once.
        if (!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests)
        {
            WebCallManager.OnRefreshToken += (error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    GetBrands(timeout);
                }
                else if (OnGetBrands != null)
                {
                    OnGetBrands(null, "InvalidTokenException");
                }
            };

            Manager<WebCallManager>.Instance.WebServiceCall(GetBrandsCallResponse, PATH_GET_BRANDS, new Dictionary<string, string>(), timeout);
        }
    }

    /// <summary>
    /// Raises the get brands call response event.
    /// </summary>
    /// <param name="call">Call.</param>
    private void GetBrandsCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, GetBrandsProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Raises the get brands processed event.
    /// </summary>
    /// <param name="error">Error.</param>
    /// <param name="data">Data.</param>
    private void GetBrandsProcessed(string error, JsonData data)
    {
        // Decides on data, not error: any returned JSON is parsed and the incoming error is still
        // passed along with the dictionary.
        if (data != null)
        {
            Dictionary<EBrand, int> brandDictionary = new Dictionary<EBrand, int>();

            // Get brands and their toy count
            if (data[JSON_DATA] != null && data[JSON_DATA].Count > 0)
            {
                // Enumerating the data object yields DictionaryEntry items whose keys are brand
                // numbers; each value is read again by key to get its toys_count.
                foreach (DictionaryEntry item in data[JSON_DATA])
                {
                    JsonData brandData = data[JSON_DATA][item.Key.ToString()];
                    // The -1 starting values do not survive: int.TryParse writes 0 when parsing
                    // fails, so a non-numeric key becomes 0 and the IsDefined check decides
                    // whether it is kept.
                    int brandEnum = -1;
                    int brandCount = -1;
                    int.TryParse(item.Key.ToString(), out brandEnum);
                    int.TryParse(brandData[JSON_TOYS_COUNT].ToString(), out brandCount);
                        // Unknown brand numbers are skipped. Example: key "5" with toys_count 12
                        // adds (EBrand)5 mapped to 12 only if 5 is a defined EBrand value.
                        if (System.Enum.IsDefined(typeof(EBrand), brandEnum))
                        {
                            brandDictionary.Add((EBrand)brandEnum, brandCount);
                        }
                    
                }
            }

            if (OnGetBrands != null)
            {
                OnGetBrands(brandDictionary, error);
            }
        }
        else if (OnGetBrands != null)
        {
            // Null data gives listeners a null dictionary; a missing or empty data object gives an
            // empty dictionary instead.
            OnGetBrands(null, error);
        }

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// One-time wipe of stored filter selections, run only while the CLEAREDFILTERS key is absent
    /// and the filter cache is loaded. For each cached filter it deletes the Collection:-prefixed
    /// key and the bare key, and for main brands also the Opened:-prefixed key.
    /// </summary>
    private void ClearFiltersPref() {
        if (!Preference.ActiveProfile.HasKey(CLEAREDFILTERS) && filterInfos != null) {
            foreach (var filterInfo in filterInfos)
            {
                Preference.ActiveProfile.DeleteKey(COLLECTION + filterInfo.Key);
                Preference.ActiveProfile.DeleteKey(filterInfo.Key);
                if (filterInfo.Value.MainBrand) {
                    Preference.ActiveProfile.DeleteKey(ProductsManager.OPENEDFILTER + filterInfo.Key);
                }
            }
            // The marker is saved after the loop; without it the wipe would repeat on every
            // FilterToys call.
            PreferenceKeysManager.Save(CLEAREDFILTERS);
        }
    }

    /// <summary>
    /// Stops the shared loader when this manager is destroyed and clears the handle, so a later
    /// LoadImage can start a new coroutine. The queue itself is kept.
    /// </summary>
    public void OnDestroy() {
        if (ProductsManager.ImageLoadingCoroutine != null) {
            this.StopCoroutine(ProductsManager.ImageLoadingCoroutine);
            ProductsManager.ImageLoadingCoroutine = null;
        }
    }

    /// <summary>
    /// Queues the product and starts the loader only if no handle exists. While paused the handle
    /// stays set, so products are only queued until ResumeImagesLoading runs. Needs the singleton
    /// instance to exist.
    /// </summary>
    public static void LoadImage(Product product) {
        ImageToLoad.Add(product);
        if (ImageLoadingCoroutine == null) {
            ImageLoadingCoroutine = Manager<ProductsManager>.Instance.StartCoroutine(Manager<ProductsManager>.Instance.LoadImages());
        }
    }

    /// <summary>
    /// Full reset: stops any coroutine, drops the handle and empties the queue, so the next
    /// LoadImage starts from scratch.
    /// </summary>
    public static void StopImagesLoading() {
        if (ImageLoadingCoroutine != null && Manager<ProductsManager>.Instance != null) {
            Manager<ProductsManager>.Instance.StopCoroutine(ImageLoadingCoroutine);
        }
        ImageLoadingCoroutine = null;
        ImageToLoad.Clear();
    }

    /// <summary>
    /// Stops the coroutine but keeps both the handle and the queue; the kept handle lets
    /// ResumeImagesLoading restart and stops LoadImage from starting a second loader.
    /// </summary>
    public static void PauseImagesLoading() {
        if (ImageLoadingCoroutine != null && Manager<ProductsManager>.Instance != null) {
            Manager<ProductsManager>.Instance.StopCoroutine(ImageLoadingCoroutine);
        }
    }

    /// <summary>
    /// Removes the first matching entry; a product that is not queued is ignored.
    /// </summary>
    public static void RemoveImagesLoading(Product product) {
        if (ImageToLoad.Contains(product)) {
            ImageToLoad.Remove(product);
        }
    }

    /// <summary>
    /// Restarts LoadImages only when a handle exists, i.e. after a pause; if the loader already
    /// finished and cleared its handle, nothing starts. The new coroutine begins by asking the
    /// front product to load its main image again.
    /// </summary>
    public static void ResumeImagesLoading() {
        if (ImageLoadingCoroutine != null && Manager<ProductsManager>.Instance != null) {
            ImageLoadingCoroutine = Manager<ProductsManager>.Instance.StartCoroutine(Manager<ProductsManager>.Instance.LoadImages());
        }
    }

    /// <summary>
    /// Sequential loader. It first starts loading the front product's main image, then at each end
    /// of frame removes a null front, or, once the front's main image is loaded, removes it and
    /// starts the next. Example: queue [A, B] starts A, waits frames until A reports loaded, then
    /// starts B, and exits once B is loaded and the queue is empty.
    /// </summary>
    IEnumerator LoadImages() {

        if (ImageToLoad.Count > 0 && ImageToLoad[0] != null) {
            ImageToLoad[0].LoadImages(Product.LoadType.MAIN_ONLY);
        } else if (ImageToLoad.Count > 0) {
            ImageToLoad.RemoveAt(0);
        }

        while (ImageToLoad.Count > 0) {
            if (ImageToLoad[0] == null) {
                ImageToLoad.RemoveAt(0);
            } else if (ImageToLoad[0].IsMainImageLoaded()) {
                ImageToLoad.RemoveAt(0);
                if (ImageToLoad.Count > 0 && ImageToLoad[0] != null) {
                    ImageToLoad[0].LoadImages(Product.LoadType.MAIN_ONLY);
                }
            }
            // Checked once per frame, so at most one product moves forward per frame.
            yield return new WaitForEndOfFrame();

        }

        // Clearing the handle when the queue is empty lets the next LoadImage start a new loader.
        ImageLoadingCoroutine = null;
    }

    #region helpers

    /// <summary>
    /// Gets the total count from JS.
    /// </summary>
    /// <returns>The total count from JS.</returns>
    /// <param name="data">Data.</param>
    private int GetTotalCountFromJSON(JsonData data)
    {
        // A missing total_count yields 0; a non-numeric value makes int.Parse throw, which the
        // callers' try blocks turn into UnexpectedErrorException.
        int totalCount = 0;

        if (data[JSON_TOTAL_COUNT] != null)
        {
            totalCount = int.Parse(data[JSON_TOTAL_COUNT].ToString());
        }

        return totalCount;
    }

    /// <summary>
    /// Treats every entry of a children object as a sub-brand node; GetBrandFilter calls back here,
    /// so every level below a main brand is stored with MainBrand false.
    /// </summary>
    private void GetBrandChildsFilter(JsonData data) {
        foreach (var brand in data.Dictionary) {
            GetBrandFilter(brand.Value,false);
        }
    }

    /// <summary>
    /// Gets the brand filter.
    /// </summary>
    /// <param name="data">Data.</param>
    private void GetBrandFilter(JsonData data, bool mainBrand= false) {
        // Each node becomes one FilterInfo; fields missing from its data object keep the
        // FilterInfo defaults. count must be an integer, or int.Parse throws and the whole filter
        // load fails.
        FilterInfo filter = new FilterInfo();
        filter.MainBrand = mainBrand;
        if (data[JSON_DATA] != null && data[JSON_DATA].Count > 0)
        {

            if (data[JSON_DATA][JSON_DISPLAYNAME] != null) {
                filter.DisplayName = data[JSON_DATA][JSON_DISPLAYNAME].ToString();
            }
            if (data[JSON_DATA][JSON_RESTNAME] != null) {
                filter.RestName = data[JSON_DATA][JSON_RESTNAME].ToString();
            }
            if (data[JSON_DATA][JSON_COUNT] != null) {
                filter.Count = int.Parse(data[JSON_DATA][JSON_COUNT].ToString());
            }
            if (data[JSON_DATA][JSON_HREF] != null) {
                filter.Href = data[JSON_DATA][JSON_HREF].ToString();
            }
            if (data[JSON_DATA][JSON_FILTER_HIERARCHY] != null) {
                filter.Hierarchy = data[JSON_DATA][JSON_FILTER_HIERARCHY].ToString();
            }
        }
        // Children are stored before their parent, because this recursion runs before the node's
        // own entry is written.
        if (data[JSON_CHILDREN] != null && data[JSON_CHILDREN].Count > 0) {
            GetBrandChildsFilter(data[JSON_CHILDREN]);
        }

        // Keyed by the hierarchy string, so a later node with the same hierarchy replaces an
        // earlier one.
        filterInfos[filter.Hierarchy] = filter;
    }

    /// <summary>
    /// Walks the top-level data array: each element's children are main brands, and their
    /// descendants are sub-brands. Example: an element with children {c1:{data:{hierarchy:"H1"},
    /// children:{s1:{data:{hierarchy:"H1/S"}}}}} stores H1/S with MainBrand false, then H1 with
    /// MainBrand true. The array elements themselves are not stored, and nothing is added to the
    /// returned list.
    /// </summary>
    private List<FilterInfo> JSONDataArrayToFilterList(JsonData data) {
        List<FilterInfo> filters = new List<FilterInfo>();

        if (data[JSON_DATA] != null && data[JSON_DATA].Count > 0) {
            for (int i = 0; i < data[JSON_DATA].Count; i++) {
                if (data[JSON_DATA][i][JSON_CHILDREN] != null) {
                    foreach (var brand in data[JSON_DATA][i][JSON_CHILDREN].Dictionary) {
                        GetBrandFilter(brand.Value,true);
                    }

                }
            }
        }

        return filters;
    }
    /// <summary>
    /// Converts a data of type dictionary to a list of Products.
    /// </summary>
    /// <returns>The Json data to product list.</returns>
    /// <param name="data">Data.</param>
    private List<Product> JSONDataDictionaryToProductList(JsonData data)
    {
        // Variant for a data object keyed by arbitrary keys: each value is parsed like in the
        // array parser, but lifestyle, thumbnail and Hierarchy fields are not read here.
        List<Product> products = new List<Product>();

        if (data[JSON_DATA] != null && data[JSON_DATA].Count > 0)
        {
            foreach (DictionaryEntry item in data[JSON_DATA])
            {
                JsonData jsonProduct = data[JSON_DATA][item.Key.ToString()];

                if (jsonProduct != null && jsonProduct[JSON_ID] != null)
                {
                    Product product = new Product();

                    product.id = jsonProduct[JSON_ID].ToString();

                    if (jsonProduct[JSON_AGE] != null)
                    {
                        product.age = jsonProduct[JSON_AGE].ToString();
                    }

                    if (jsonProduct[JSON_ALREADY_OWNED] != null)
                    {
                        // alreadyOwned must hold an integer, and only 1 counts as owned.
                        product.isInCollection = (int)jsonProduct[JSON_ALREADY_OWNED] == 1;
                    }

                    if (jsonProduct[JSON_BRAND] != null)
                    {
                        EBrand brandEnum = EBrand.NONE;
                        string brand = jsonProduct[JSON_BRAND].ToString();

                        // segment keeps the brand text as received; the enum lookup uses it with
                        // spaces turned into underscores, e.g. "Some Brand" is tried as
                        // Some_Brand. If no EBrand matches, product.brand keeps its default.
                        product.segment = brand;
                        brand = brand.Replace(' ', '_');

                        if (Core.EnumUtils.TryParse<EBrand>(brand, false, out brandEnum))
                        {
                            product.brand = brandEnum;
                        }
                    }

                    if (jsonProduct[JSON_DESCRIPTION] != null)
                    {
                        product.description = jsonProduct[JSON_DESCRIPTION].ToString();
                    }

                    if (jsonProduct[JSON_GENDER] != null)
                    {
                        product.gender = jsonProduct[JSON_GENDER].ToString();
                    }

                    // An Images value equal to Undefined in any letter case counts as no images.
                    if (jsonProduct[JSON_IMAGES] != null && !jsonProduct[JSON_IMAGES].ToString().Equals(JSON_UNDEFINED, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (jsonProduct[JSON_IMAGES][JSON_MAIN] != null)
                        {
                            product.mainImage = jsonProduct[JSON_IMAGES][JSON_MAIN].ToString();
                        }

                        if (jsonProduct[JSON_IMAGES][JSON_PACKAGE] != null)
                        {
                            for (int i = 0; i < jsonProduct[JSON_IMAGES][JSON_PACKAGE].Count; ++i)
                            {
                                product.packageImages.Add(jsonProduct[JSON_IMAGES][JSON_PACKAGE][i].ToString());
                            }
                        }

                        if (jsonProduct[JSON_IMAGES][JSON_STANDARD] != null)
                        {
                            for (int i = 0; i < jsonProduct[JSON_IMAGES][JSON_STANDARD].Count; ++i)
                            {
                                product.standardImages.Add(jsonProduct[JSON_IMAGES][JSON_STANDARD][i].ToString());
                            }
                        }
                    }

                    if (jsonProduct[JSON_KEYWORDS] != null)
                    {
                        for (int i = 0; i < jsonProduct[JSON_KEYWORDS].Count; ++i)
                        {
                            product.keywords.Add(jsonProduct[JSON_KEYWORDS][i].ToString());
                        }
                    }

                    if (jsonProduct[JSON_LINK] != null)
                    {
                        product.link = jsonProduct[JSON_LINK].ToString();
                    }

                    if (jsonProduct[JSON_PRICE] != null)
                    {
                        product.price = jsonProduct[JSON_PRICE].ToString();
                    }

                    if (jsonProduct[JSON_SKU] != null)
                    {
                        product.sku = jsonProduct[JSON_SKU].ToString();
                    }

                    if (jsonProduct[JSON_TITLE] != null)
                    {
                        product.title = jsonProduct[JSON_TITLE].ToString().Trim();
                    }

                    if (jsonProduct[JSON_WISHLIST] != null)
                    {
                        product.isWishlisted = (int)jsonProduct[JSON_WISHLIST] == 1;
                    }

                    if (jsonProduct[JSON_YEAR] != null)
                    {
                        product.year = jsonProduct[JSON_YEAR].ToString();
                    }

                    products.Add(product);
                }
            }
        }

        return products;
    }

    /// <summary>
    /// Converts a data of type arrays to a list of Products.
    /// </summary>
    /// <returns>The Json data to product list.</returns>
    /// <param name="data">Data.</param>
    private List<Product> JSONDataArrayToProductList(JsonData data)
    {
        // Main parser used by every listing: reads data as an array of product objects. A missing
        // or empty data gives an empty list, not an error.
        List<Product> products = new List<Product>();

        if (data[JSON_DATA] != null && data[JSON_DATA].Count > 0)
        {
            for (int i = 0; i < data[JSON_DATA].Count; i++)
            {
                JsonData jsonProduct = data[JSON_DATA][i];

                // Id is the only required field; every other field is filled only when present.
                if (jsonProduct != null && jsonProduct[JSON_ID] != null)
                {
                    Product product = new Product();
                    
                    product.id = jsonProduct[JSON_ID].ToString();

                    if (jsonProduct[JSON_AGE] != null)
                    {
                        product.age = jsonProduct[JSON_AGE].ToString();
                    }

                    if (jsonProduct[JSON_ALREADY_OWNED] != null)
                    {
                        product.isInCollection = (int)jsonProduct[JSON_ALREADY_OWNED] == 1;
                    }

                    if (jsonProduct[JSON_BRAND] != null)
                    {
                        EBrand brandEnum = EBrand.NONE;
                        string brand = jsonProduct[JSON_BRAND].ToString();

                        product.segment = brand;
                        brand = brand.Replace(' ', '_');

                        if (Core.EnumUtils.TryParse<EBrand>(brand, false, out brandEnum))
                        {
                            product.brand = brandEnum;
                        }
                    }

                    if (jsonProduct[JSON_DESCRIPTION] != null)
                    {
                        product.description = jsonProduct[JSON_DESCRIPTION].ToString();
                    }

                    if (jsonProduct[JSON_GENDER] != null)
                    {
                        product.gender = jsonProduct[JSON_GENDER].ToString();
                    }

                    if (jsonProduct[JSON_IMAGES] != null && !jsonProduct[JSON_IMAGES].ToString().Equals(JSON_UNDEFINED, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (jsonProduct[JSON_IMAGES][JSON_MAIN] != null)
                        {
                            product.mainImage = jsonProduct[JSON_IMAGES][JSON_MAIN].ToString();
                        }

                        if (jsonProduct[JSON_IMAGES][JSON_PACKAGE] != null)
                        {
                            for (int j = 0; j < jsonProduct[JSON_IMAGES][JSON_PACKAGE].Count; ++j)
                            {
                                product.packageImages.Add(jsonProduct[JSON_IMAGES][JSON_PACKAGE][j].ToString());
                            }
                        }

                        if (jsonProduct[JSON_IMAGES][JSON_LIFESTYLE] != null)
                        {
                            for (int j = 0; j < jsonProduct[JSON_IMAGES][JSON_LIFESTYLE].Count; ++j)
                            {
                                product.lifestyleImages.Add(jsonProduct[JSON_IMAGES][JSON_LIFESTYLE][j].ToString());
                            }
                        }

                        // Thumbnails come from two places: every entry of primaryThumbnail first,
                        // then thumbnail.main appended after them.
                        if (jsonProduct[JSON_IMAGES][JSON_PRIMARY_THUMBNAIL] != null)
                        {
                            for (int j = 0; j < jsonProduct[JSON_IMAGES][JSON_PRIMARY_THUMBNAIL].Count; ++j)
                            {
                                product.thumbnailImages.Add(jsonProduct[JSON_IMAGES][JSON_PRIMARY_THUMBNAIL][j].ToString());
                            }
                        }

                        if (jsonProduct[JSON_IMAGES][JSON_STANDARD] != null)
                        {
                            for (int j = 0; j < jsonProduct[JSON_IMAGES][JSON_STANDARD].Count; ++j)
                            {
                                product.standardImages.Add(jsonProduct[JSON_IMAGES][JSON_STANDARD][j].ToString());
                            }
                        }

                        // Thumbnail image
                        if (jsonProduct[JSON_IMAGES][JSON_THUMBNAIL] != null && jsonProduct[JSON_IMAGES][JSON_THUMBNAIL][JSON_MAIN] != null)
                        {
                            product.thumbnailImages.Add(jsonProduct[JSON_IMAGES][JSON_THUMBNAIL][JSON_MAIN].ToString());
                        }
                    }

                    if (jsonProduct[JSON_KEYWORDS] != null)
                    {
                        for (int j = 0; j < jsonProduct[JSON_KEYWORDS].Count; ++j)
                        {
                            product.keywords.Add(jsonProduct[JSON_KEYWORDS][j].ToString());
                        }
                    }

                    if (jsonProduct[JSON_LINK] != null)
                    {
                        product.link = jsonProduct[JSON_LINK].ToString();
                    }

                    if (jsonProduct[JSON_PRICE] != null)
                    {
                        product.price = jsonProduct[JSON_PRICE].ToString();
                    }

                    if (jsonProduct[JSON_SKU] != null)
                    {
                        product.sku = jsonProduct[JSON_SKU].ToString();
                    }

                    if (jsonProduct[JSON_TITLE] != null)
                    {
                        // Titles are trimmed; the other text fields are kept as sent.
                        product.title = jsonProduct[JSON_TITLE].ToString().Trim();
                    }

                    if (jsonProduct[JSON_WISHLIST] != null)
                    {
                        product.isWishlisted = (int)jsonProduct[JSON_WISHLIST] == 1;
                    }

                    if (jsonProduct[JSON_YEAR] != null)
                    {
                        product.year = jsonProduct[JSON_YEAR].ToString();
                    }

                    // Hierarchy is an object whose keys are paths. Each key loses its first
                    // character and has '/' turned into ':', e.g. "/Brand/Line" becomes
                    // "Brand:Line". subBrands is only assigned when Hierarchy has entries.
                    if (jsonProduct[JSON_HIERARCHY] != null && jsonProduct[JSON_HIERARCHY].Count > 0)
                    {

                        List<string> subBrands = new List<string>();
                        string subBrand = string.Empty;
                        foreach (KeyValuePair<string, JsonData> pair in jsonProduct[JSON_HIERARCHY].Dictionary)
                        {
                            subBrand = pair.Key.Substring(1); //Quit first bar
                            subBrand = subBrand.Replace('/', ':'); // To diferenciate the brand hierarchy we replace '/' for ':' .
                            subBrands.Add(subBrand);
                        }
                        product.subBrands = subBrands;
                    }

                    // Entries without an Id are skipped, so the list can be shorter than the data
                    // array.
                    products.Add(product);
                }
            }
        }

        return products;
    }

    #endregion
    /// <summary>
    /// Rewrites the selected filter keys in place and returns the same list. For each main brand:
    /// if every sub-filter whose key contains the main key is selected, they are replaced by the
    /// main key; if only the main key was selected, it stays; otherwise it is removed. filterInfos
    /// must be loaded. Example with main Cars and subs Cars:Race, Cars:Truck: [Cars:Race,
    /// Cars:Truck] becomes [Cars]; [Cars, Cars:Race] becomes [Cars:Race].
    /// </summary>
    public static List<string> ReplaceByMainBrand(List<string> filterList) {
        foreach (KeyValuePair<string, FilterInfo> filter in filterInfos)
        {
            if (filter.Value.MainBrand)
            {
                bool isFilterAdded = false;
                // The main key is taken out up front and is only put back by the two branches
                // below.
                bool isMainFilterAdded = filterList.Contains(filter.Key);
                if (isMainFilterAdded)
                {
                    filterList.Remove(filter.Key);
                }
                bool isComplete = true;
                List<string> childFiltersFound = new List<string>();
                foreach (KeyValuePair<string, FilterInfo> childFilter in filterInfos)
                {

                    // Children are found by substring match on the key, not by position in the
                    // tree, so any non-main key that contains the main key counts.
                    if (!childFilter.Value.MainBrand && childFilter.Key.Contains(filter.Key))
                    {
                        childFiltersFound.Add(childFilter.Key);
                        if (!filterList.Contains(childFilter.Key))
                        {
                            isComplete = false;
                        }
                        else {
                            isFilterAdded = true;
                        }
                    }
                }
                // A main brand with no children never takes this branch, so it only stays in the
                // list through the else-if.
                if (isComplete && childFiltersFound.Count > 0)
                {
                    foreach (string childFilter in childFiltersFound)
                    {
                        filterList.Remove(childFilter);
                    }
                    filterList.Add(filter.Key);
                } else if (isMainFilterAdded && !isFilterAdded) {
                    filterList.Add(filter.Key);
                }
            }
        }
       return filterList;
    }
}
