/*
 * Product detail view. It shows a Product's text fields, a swipeable strip of its secondary
 * pictures with page dots, and an action menu that matches the product's collection, wishlist and
 * purchase state. Init hooks the PageScrollRect drag events and sizes each cell to the screen
 * width. It then reads the ProductDetailViewInfo and, when a product is set, builds dots and
 * pictures, fills the info entries and picks the menu. Drag handlers snap the strip through the
 * Drag coroutine. Add and delete actions subscribe to a ProductsManager event before calling the
 * manager, then update the product flags and menu on success. OnDestroy releases images and
 * reports removals or scan returns through the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Localization;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ProductDetailPrompt : View
{
    [SerializeField]
    private Animator actionMenuAnimator;

    [SerializeField]
    private Entry horizontalEntryTemplate;

    [SerializeField]
    private Entry verticalEntryTemplate;

    [SerializeField]
    private GameObject headerWrapper,
        layoutAvailableForPurchase,
        layoutAvailableForPurchaseOnly,
        layoutInCollection,
        layoutUnavailableForPurchase,
        nextPictureButtonWrapper,
        previousPictureButtonWrapper;

    [SerializeField]
    private Page picturePage;

    [SerializeField]
    private RawImage productPicture;

    [SerializeField]
    private RectTransform horizontalEntryContainer,
        verticalEntryContainer;

    [SerializeField]
    private TextMeshProUGUI approxRetailText,
        descriptionText,
        headerText,
        priceText,
        segmentText,
        titleText;

    [SerializeField]
    private TextID addAToyHeaderTextID,
        ageTextID,
        brandTextID,
        releaseYearTextID,
        serieTextID,
        skuTextID;

    [SerializeField]
    private List<UToggleButton> wishlistToggles;

    [SerializeField]
    GameObject productDetailElement;

    [SerializeField]
    private GameObject PageDot, PageDotsContainer;

    /// <summary>
    /// Built by InitialisePageDots with one dot per picture page; it is null until then, so the dot
    /// methods depend on that call having run.
    /// </summary>
    List<GameObject> PageDotsList;

    private GameObject productDisplay;

    /// <summary>
    /// Optional callback from ProductDetailViewInfo. OnDestroy invokes it with the product id after
    /// a removal, or with an empty string when the source is ScanScreen.
    /// </summary>
    private Action<string> productCallback;
    /// <summary>
    /// Set by a successful delete and cleared by a successful add to the collection; OnDestroy
    /// reads it to decide whether to report the removal.
    /// </summary>
    private bool removeFromCollection;

    public Product displayedProduct;

    [SerializeField]
    PageScrollRect scrollElements;

    [SerializeField]
    HorizontalLayoutGroup scrollContent;

    [SerializeField]
    GridLayoutGroup grid;

    [SerializeField]
    float dragSpeed;

    private float dragStartTime;

    private float dragStartPosition;

    private float dragEndPosition;

    /// <summary>
    /// Last nonzero drag velocity; the sign of its x tells OnDragEnded whether to advance one page.
    /// </summary>
    private Vector2 dragVelocity = Vector2.zero;

    private int activePictureIndex;

    private Coroutine dragCoroutine;

    /// <summary>
    /// Type of the screen that opened this prompt; it affects the header, what Back refreshes and
    /// which callback OnDestroy fires.
    /// </summary>
    private Type sourceScreen;

    /// <summary>
    /// Wishlist flag at open time; Back compares it with the current flag to decide whether
    /// WishlistScreen should fetch its list again.
    /// </summary>
    private bool initiallyWishlisted;

    private bool initiallyInCollection;

    /// <summary>
    /// The setter clamps only from below, at 0. A larger index is still stored, but TurnOnPageDots
    /// then leaves the dots unchanged.
    /// </summary>
    public int ActivePictureIndex
    {
        get { return activePictureIndex; }

        set
        {
            activePictureIndex = Mathf.Max(0, value);
            TurnOnPageDots(activePictureIndex);
        }
    }

    #region MonoBehaviour Methods

    public override void Init(IViewInfo info)
    {
        LocalyticsManager.TagScreen("product_detail_screen");

        scrollElements.DragStarted += OnDragStarted;
        scrollElements.DragEnded += OnDragEnded;
        scrollElements.DragUpdated += OnDragUpdated;

        // Each cell is one screen width in canvas units, e.g. 1080 px at scale factor 1.5 gives
        // 720, so one picture fills the view.
        grid.cellSize = new Vector2(
            Mathf.Round(Screen.width / UIManager.Canvas.scaleFactor),
            grid.cellSize.y
        );

        // Negative right padding of one page width offsets the layout's trailing space so the last
        // picture can be centred.
        scrollContent.padding.right = -Mathf.RoundToInt(
            Screen.width / UIManager.Canvas.scaleFactor
        );

        // A null info keeps whatever displayedProduct already holds. Otherwise info must be a
        // ProductDetailViewInfo, because the as-cast result is dereferenced without a check.
        if (info != null)
        {
            ProductDetailViewInfo viewInfo = info as ProductDetailViewInfo;
            this.displayedProduct = viewInfo.Product;
            this.sourceScreen = viewInfo.SourceScreen;
            this.productCallback = viewInfo.ProductCallback;

            HandleSourceScreen();
        }

        // Dots are built before ActivePictureIndex is set because its setter reads PageDotsList.
        // The initial flags are captured before any add or delete can change them.
        if (displayedProduct != null)
        {
            InitialisePageDots();
            PopulateImages();
            initiallyWishlisted = displayedProduct.isWishlisted;
            initiallyInCollection = displayedProduct.isInCollection;

            InitToyInformation();
            //display first picture
            ActivePictureIndex = 0;

            RefreshActionMenu();
        }
    }

    #endregion MonoBehaviour Methods

    /// <summary>
    /// Starts at index 1, so the first cached image gets no page here. Each later image gets one
    /// productDetailElement under the grid, so 4 cached images add 3 pages, matching the 3 dots
    /// from InitialisePageDots.
    /// </summary>
    private void PopulateImages()
    {
        for (int i = 1; i < displayedProduct.cachedImages.Count; i++)
        {
            GameObject picturePage = Instantiate(productDetailElement);
            picturePage.transform.SetParent(grid.transform, false);
            picturePage.transform.localPosition = Vector3.zero;

            // Load runs only for images not yet loaded, and the texture is read immediately after
            // it returns.
            if (!displayedProduct.cachedImages[i].isLoaded)
            {
                displayedProduct.cachedImages[i].Load();
            }

            picturePage.GetComponentInChildren<RawImage>().texture = displayedProduct
                .cachedImages[i]
                .texture;
        }
    }

    /// <summary>
    /// Uses the same loop bounds as PopulateImages, so the dot count equals the page count,
    /// cachedImages.Count - 1.
    /// </summary>
    private void InitialisePageDots()
    {
        PageDotsList = new List<GameObject>();
        for (int i = 1; i < displayedProduct.cachedImages.Count; i++)
        {
            GameObject pageDot = Instantiate(PageDot);
            pageDot.transform.SetParent(PageDotsContainer.transform, false);
            pageDot.transform.localPosition = Vector3.zero;
            PageDotsList.Add(pageDot);
        }
    }

    private void ResetPageDots()
    {
        for (int i = 0; i < PageDotsList.Count; i++)
        {
            PageDotsList[i].GetComponent<PageDot>().Toggle(false);
        }
    }

    private void TurnOnPageDots(int index)
    {
        // Out-of-range indexes, including -1, return before any dot changes, so the previous
        // highlight stays on.
        if (index < 0 || index >= PageDotsList.Count)
        {
            return;
        }
        ResetPageDots();
        PageDotsList[index].GetComponent<PageDot>().Toggle(true);
    }

    public void OnDragStarted()
    {
        // Stops a snap in progress so Drag does not keep moving the content under the user's
        // finger.
        if (dragCoroutine != null)
        {
            StopCoroutine(dragCoroutine);
            dragCoroutine = null;
        }
    }

    public void OnDragUpdated(Vector2 velocity)
    {
        // Zero readings are skipped, so dragVelocity keeps the last real direction for
        // OnDragEnded.
        if (velocity != Vector2.zero)
        {
            dragVelocity = velocity;
        }

        // Dots follow the nearest page while dragging, e.g. x -1700 with 1080-wide cells gives
        // 1.57, which rounds to page 1.
        int index = Mathf.RoundToInt(
            Mathf.Abs(scrollElements.content.transform.localPosition.x) / grid.cellSize.x
        );
        // The upper bound Count - 2 is the last page index, because pages start from the second
        // cached image.
        index = Mathf.Clamp(index, 0, displayedProduct.cachedImages.Count - 2);
        ResetPageDots();
        TurnOnPageDots(index);
    }

    public void OnDragEnded()
    {
        Vector3 position = scrollElements.content.transform.localPosition;
        // Floor picks the page whose left edge has been passed, and leftward motion advances one
        // page. For example, x -1300 with 1080 cells floors to 1, becomes 2 if velocity.x < 0,
        // then clamps to the last page and snaps to index × -1080.
        int index = Mathf.FloorToInt(Mathf.Abs(position.x) / grid.cellSize.x);
        if (dragVelocity.x < 0f)
        {
            index += 1;
        }
        index = Mathf.Clamp(index, 0, displayedProduct.cachedImages.Count - 2);
        float newPostiion = index * -grid.cellSize.x;
        CenterOn(newPostiion);
        ResetPageDots();
        TurnOnPageDots(index);
    }

    /// <summary>
    /// Records the start position, the target and the start time that Drag interpolates between,
    /// then starts Drag and keeps its handle so OnDragStarted can stop it.
    /// </summary>
    public void CenterOn(float position)
    {
        dragStartPosition = scrollElements.content.transform.localPosition.x;
        dragEndPosition = position;
        dragStartTime = Time.time;

        dragCoroutine = StartCoroutine(Drag());
    }

    private IEnumerator Drag()
    {
        // t is elapsed time over dragSpeed, so dragSpeed is the snap duration in seconds: from 0
        // to -720 with dragSpeed 0.3, the content is at -360 after 0.15 s. Lerp clamps t at 1, so
        // the loop ends within 10 units of the target.
        while (
            Mathf.Abs(scrollElements.content.transform.localPosition.x - dragEndPosition) > 10f
        )
        {
            scrollElements.content.transform.localPosition = new Vector3(
                Mathf.Lerp(
                    dragStartPosition,
                    dragEndPosition,
                    (Time.time - dragStartTime) / dragSpeed
                ),
                scrollElements.content.transform.localPosition.y,
                scrollElements.content.transform.localPosition.z
            );
            yield return new WaitForSeconds(0.01f);
        }

        // Lands exactly on the target, which the 10-unit loop threshold alone would not guarantee.
        scrollElements.content.transform.localPosition = new Vector3(
            dragEndPosition,
            scrollElements.content.transform.localPosition.y,
            scrollElements.content.transform.localPosition.z
        );
        dragCoroutine = null;
    }

    public void OnLegacyClicked()
    {
        UIManager.ShowView<LegacyInfoPrompt>(ViewLayers.Modal);
    }

    /// <summary>
    /// Transition from current action menu to the next action menu.
    /// </summary>
    private IEnumerator ActionMenuTransitionAsync()
    {
        // All layouts are hidden first, so none shows while the Add animation plays.
        HideActionMenu();

        actionMenuAnimator.SetTrigger("Add");

        // Yields to the end of the frame, then checks layer 0 once per frame until its state is
        // named Done; the menu stays hidden until that state is reached.
        yield return new WaitForEndOfFrame();
        while (!actionMenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Done"))
        {
            yield return null;
        }

        RefreshActionMenu();
    }

    public void AddToCollection()
    {
        // Subscribes before the request so the result reaches AttemptAddToCollection, which
        // unsubscribes itself whatever the outcome.
        ProductsManager.OnAddToyToCollection += AttemptAddToCollection;
        Manager<ProductsManager>.Instance.AddToyToCollection(displayedProduct.id, 10f);
    }

    public void AddToWishlist()
    {
        // Subscribes before the request so the result reaches AttemptAddToWishlist, which
        // unsubscribes itself whatever the outcome.
        ProductsManager.OnAddToyToWishlist += AttemptAddToWishlist;
        Manager<ProductsManager>.Instance.AddToyToWishlist(displayedProduct.id, 10f);
    }

    public void Back()
    {
        // The wishlist is reloaded only when this prompt came from WishlistScreen and the wishlist
        // flag changed while it was open. GetInstance can return null, and in that case nothing is
        // refreshed.
        if (sourceScreen == typeof(WishlistScreen))
        {
            if (initiallyWishlisted != displayedProduct.isWishlisted)
            {
                WishlistScreen screen = UIManager.GetInstance<WishlistScreen>();
                if (screen != null)
                {
                    screen.GetWishlist();
                }
            }
        }

        UIManager.CloseView(this);
    }

    private void AddHorizontalEntry(string label, string data)
    {
        // Null or empty data adds no row, so a missing product field leaves no empty label behind.
        if (!string.IsNullOrEmpty(data))
        {
            var horizontalEntry = Instantiate(horizontalEntryTemplate);
            horizontalEntry.Init(label, data);
            horizontalEntry.transform.SetParent(horizontalEntryContainer.transform, false);
        }
    }

    private void AddVerticalEntry(string label, string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            var verticalEntry = Instantiate(verticalEntryTemplate);
            verticalEntry.Init(label, data);
            verticalEntry.transform.SetParent(verticalEntryContainer.transform, false);
        }
    }

    private void ClearContainer(GameObject container)
    {
        // Destroy takes effect at the end of the frame, so childCount stays stable during the loop
        // and each child is visited.
        for (int i = 0; i < container.transform.childCount; i++)
        {
            Destroy(container.transform.GetChild(i).gameObject);
        }
    }

    private void DisplayIfNotNull(
        TextMeshProUGUI textmesh,
        string data,
        int startValidationAtIndex = 0
    )
    {
        // The check starts at startValidationAtIndex so a fixed prefix alone does not count as
        // content. An empty price gives "$", whose Substring(1) is empty, so the text is hidden;
        // "19.99" gives "$19.99", which is shown. The index must not exceed data's length, or
        // Substring throws.
        bool shouldShow =
            !string.IsNullOrEmpty(data) && !string.IsNullOrEmpty(data.Substring(startValidationAtIndex));
        textmesh.gameObject.SetActive(shouldShow);
        textmesh.text = shouldShow ? data : string.Empty;
    }

    public void OnDestroy()
    {
        scrollElements.DragStarted -= OnDragStarted;
        scrollElements.DragEnded -= OnDragEnded;
        scrollElements.DragUpdated -= OnDragUpdated;

        // Secondary images are released when the prompt goes away.
        this.displayedProduct.ReleaseImages(Product.LoadType.SECONDARIES_ONLY);

        // The removal callback and the scan callback are checked separately, so both can fire,
        // first with the id and then with an empty string.
        if (removeFromCollection && productCallback != null)
        {
            productCallback(displayedProduct.id);
        }

        if (sourceScreen == typeof(ScanScreen) && productCallback != null)
        {
            productCallback(string.Empty);
        }
    }

    public void HandleSourceScreen()
    {
        // Only AddAToyResultsScreen turns on the header with its add-a-toy text.
        if (sourceScreen == typeof(AddAToyResultsScreen))
        {
            headerWrapper.SetActive(true);
            headerText.SetText(addAToyHeaderTextID);
        }
    }

    public void InitToyInformation()
    {
        ClearContainer(horizontalEntryContainer.gameObject);
        ClearContainer(verticalEntryContainer.gameObject);

        DisplayIfNotNull(descriptionText, null, 0);
        DisplayIfNotNull(titleText, displayedProduct.title, 0);
        DisplayIfNotNull(descriptionText, displayedProduct.description, 0);
        DisplayIfNotNull(priceText, "$" + displayedProduct.price, 1);
        // The approximate-retail label appears exactly when the price does.
        approxRetailText.gameObject.SetActive(priceText.gameObject.activeSelf);

        // Purchaseable products show age and SKU as horizontal rows. Other products show brand,
        // release year, age and series as vertical rows, and rows with empty data are dropped.
        if (displayedProduct.IsPurchaseable)
        {
            AddHorizontalEntry(
                ageTextID,
                displayedProduct.age != null ? displayedProduct.age.ToLower() : String.Empty
            );
            AddHorizontalEntry(skuTextID, displayedProduct.sku);
        }
        else
        {
            AddVerticalEntry(brandTextID, Manager<BrandManager>.Instance.GetBrand(displayedProduct.brand).BrandName);
            string age = String.Empty;
            if (displayedProduct.age != null)
            {
                age = displayedProduct.age.ToLower();
            }

            AddVerticalEntry(releaseYearTextID, displayedProduct.year);
            AddVerticalEntry(ageTextID, age);
            AddVerticalEntry(serieTextID, displayedProduct.serie);
        }

        displayedProduct.LoadImages(Product.LoadType.ALL);
    }

    public void NextPicture()
    {
        // Changes only the index and the dots; the strip itself is moved by the drag handlers.
        ActivePictureIndex++;
    }

    public void PreviousPicture()
    {
        ActivePictureIndex--;
    }

    private void HideActionMenu()
    {
        layoutAvailableForPurchase.SetActive(false);
        layoutAvailableForPurchaseOnly.SetActive(false);
        layoutInCollection.SetActive(false);
        layoutUnavailableForPurchase.SetActive(false);
    }

    /// <summary>
    /// Exactly one layout ends up active, chosen in priority order: the ObdeLia brand first, then
    /// in-collection, then purchaseable, then unavailable.
    /// </summary>
    private void RefreshActionMenu()
    {
        if (displayedProduct.GetBrand() == EBrand.ObdeLia)
        {
            layoutAvailableForPurchase.SetActive(false);
            layoutAvailableForPurchaseOnly.SetActive(true);
            layoutInCollection.SetActive(false);
            layoutUnavailableForPurchase.SetActive(false);
        }
        else if (displayedProduct.isInCollection)
        {
            layoutAvailableForPurchase.SetActive(false);
            layoutAvailableForPurchaseOnly.SetActive(false);
            layoutInCollection.SetActive(true);
            layoutUnavailableForPurchase.SetActive(false);
        }
        else if (displayedProduct.IsPurchaseable)
        {
            layoutAvailableForPurchase.SetActive(true);
            layoutAvailableForPurchaseOnly.SetActive(false);
            layoutInCollection.SetActive(false);
            layoutUnavailableForPurchase.SetActive(false);
        }
        else
        {
            layoutAvailableForPurchase.SetActive(false);
            layoutAvailableForPurchaseOnly.SetActive(false);
            layoutInCollection.SetActive(false);
            layoutUnavailableForPurchase.SetActive(true);
        }

        for (int i = 0; i < wishlistToggles.Count; i++)
        {
            // Both states are set to the negation of isWishlisted, e.g. false for a wishlisted
            // product.
            wishlistToggles[i].DefaultState = !displayedProduct.isWishlisted;
            wishlistToggles[i].ToggleState = !displayedProduct.isWishlisted;
        }
    }

    public void RemoveFromCollection()
    {
        ProductsManager.OnDeleteToy += AttemptDeleteToy;
        Manager<ProductsManager>.Instance.DeleteToy(displayedProduct.id, 10f);
    }

    public void RemoveFromWishlist()
    {
        // Sends the same DeleteToy request to the same handler as RemoveFromCollection, so success
        // clears both flags and sets removeFromCollection.
        ProductsManager.OnDeleteToy += AttemptDeleteToy;
        Manager<ProductsManager>.Instance.DeleteToy(displayedProduct.id, 10f);
    }

    public void VisitPurchaseWebsite()
    {
        // The analytics event, tagged with the product title, is sent before the purchase link
        // opens.
        var customEvent = "add_to_cart";
        var customAttributes = new Dictionary<string, string>();
        customAttributes.Add("add_to_cart", displayedProduct.title);
        LocalyticsManager.TagEvent(customEvent, customAttributes);

        Application.OpenURL(displayedProduct.link);
    }

    private void AttemptAddToCollection(string error)
    {
        // Unsubscribes on every result; on an error nothing changes and the current menu stays.
        ProductsManager.OnAddToyToCollection -= AttemptAddToCollection;
        if (string.IsNullOrEmpty(error))
        {
            var customEvent = "add_to_collection";
            var customAttributes = new Dictionary<string, string>();
            customAttributes.Add("add_to_collection", displayedProduct.title);
            LocalyticsManager.TagEvent(customEvent, customAttributes);

            // Adding to the collection clears the wishlist flag and any pending removal report,
            // then animates to the new menu.
            displayedProduct.isInCollection = true;
            displayedProduct.isWishlisted = false;
            removeFromCollection = false;
            StartCoroutine(ActionMenuTransitionAsync());
        }
    }

    private void AttemptAddToWishlist(string error)
    {
        ProductsManager.OnAddToyToWishlist -= AttemptAddToWishlist;
        if (string.IsNullOrEmpty(error))
        {
            var customEvent = "add_to_wishlist";
            var customAttributes = new Dictionary<string, string>();
            customAttributes.Add("add_to_wishlist", displayedProduct.title);
            LocalyticsManager.TagEvent(customEvent, customAttributes);

            // The collection flag is cleared and removeFromCollection is left as it was.
            displayedProduct.isInCollection = false;
            displayedProduct.isWishlisted = true;
            StartCoroutine(ActionMenuTransitionAsync());
        }
    }

    private void AttemptDeleteToy(string error)
    {
        ProductsManager.OnDeleteToy -= AttemptDeleteToy;
        if (string.IsNullOrEmpty(error))
        {
            // A successful delete clears both flags, marks the removal for OnDestroy, and
            // refreshes the menu without the Add animation.
            displayedProduct.isInCollection = false;
            displayedProduct.isWishlisted = false;
            removeFromCollection = true;
            RefreshActionMenu();
        }
    }
}
