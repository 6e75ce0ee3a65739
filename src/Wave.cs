/*
 * One collapsible brand section of the product grid, with a products container, logo, label,
 * open/close and Load More buttons, and a page selector. SetInfo stores the hierarchy key and the
 * grid's callbacks, and each button handler forwards that key to the matching callback so the grid
 * knows which request to page. SetPageLabel records the total that OnOpenClicked later uses to
 * decide whether the page selector shows.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Localization;
using System;

public class Wave : MonoBehaviour {
    /// <summary>
    /// Same value as the grid's page size; the labels here assume it.
    /// </summary>
    private const int TOYS_PER_PAGE = 18;

    [SerializeField] private GameObject productsContainer;
    [SerializeField] private RawImage logoImage;
    [SerializeField] private TextMeshProUGUI categoryLabel;
    [SerializeField] private GameObject openButton;
    [SerializeField] private GameObject closeButton;
    [SerializeField] private GameObject loadMoreButton;
    [SerializeField] private GameObject pageSelector;
    [SerializeField] private TextMeshProUGUI pagesLabel;
    
    private String hierarchy;
    /// <summary>
    /// Set by the grid once the container holds at least the wave's total.
    /// </summary>
    private bool loadedAll = false;

    public bool LoadedAll {
        get { return loadedAll; }
        set { loadedAll = value; }
    }

    private Action onCloseWave;
    public Action OnCloseWave {
        get { return onCloseWave; }
        set { onCloseWave = value; }
    }
    
    
    private Action<String> onLoadMore;
    public Action<String> OnLoadMore {
        get { return onLoadMore; }
        set { onLoadMore = value; }
    }
    
    private Action<String> onLoadPreviousPage;
    public Action<String> OnLoadPreviousPage {
        get { return onLoadPreviousPage; }
        set { onLoadPreviousPage = value; }
    }
    
    private Action<String> onLoadNextPage;
    public Action<String> OnLoadNextPage {
        get { return onLoadNextPage; }
        set { onLoadNextPage = value; }
    }

    private EBrand brand;

    
	/// <summary>
	/// Stores the callbacks and key first; the logo comes from BrandManager for the given brand and
	/// is cast to Texture2D.
	/// </summary>
	public void SetInfo(String hierarchy, String displayName, EBrand brand, Action onCloseWave, Action<String> onLoadMore, Action<String> onLoadPreviousPage, Action<String> onLoadNextPage) {
        OnCloseWave = onCloseWave;
        OnLoadMore = onLoadMore;
        OnLoadNextPage = onLoadNextPage;
        OnLoadPreviousPage = onLoadPreviousPage;
		categoryLabel.text = displayName;
        this.brand = brand;
        this.hierarchy = hierarchy;
		logoImage.texture = (Texture2D)Manager<BrandManager>.Instance.GetBrand(brand).Logo;
	}

    /// <summary>
    /// Reopening shows the page selector only when the last total passed to SetPageLabel exceeds
    /// one page; that total is zero until a label has been set.
    /// </summary>
    public void OnOpenClicked() {
        productsContainer.SetActive(true);
        closeButton.SetActive(true);
        openButton.SetActive(false);
        pageSelector.SetActive(totalCount > TOYS_PER_PAGE);
    }

    /// <summary>
    /// Closing also hides Load More and the page selector, then notifies the grid when a callback
    /// is set.
    /// </summary>
    public void OnClosedClicked() {
        loadMoreButton.SetActive(false);
        productsContainer.SetActive(false);
        openButton.SetActive(true);
        closeButton.SetActive(false);
        pageSelector.SetActive(false);
        if (OnCloseWave != null)
            OnCloseWave();
    }

    public Transform GetProductContainer() {
        return productsContainer.transform;
    }

    public void OnLoadMoreClicked() {
        if (onLoadMore != null) {
            onLoadMore(hierarchy);
        }
    }

    public void ToggleLoadMore(bool value) {
        loadMoreButton.SetActive(value);
    }

    public void OnLoadPreviousPageClicked() {
        if (onLoadPreviousPage != null) {
            onLoadPreviousPage(hierarchy);
        }
    }
    
    public void OnLoadNextPageClicked() {
        if (onLoadNextPage != null) {
            onLoadNextPage(hierarchy);
        }
    }
    
    private int totalCount;
    
    /// <summary>
    /// Uses the grid's page formula: offset 18 and total 40 give "2/3", and the selector appears
    /// only for totals above 18.
    /// </summary>
    public void SetPageLabel(int offset, int total) {
        totalCount = total;
        pageSelector.SetActive(totalCount > TOYS_PER_PAGE);
        int i = 0;
        if (total < TOYS_PER_PAGE)
            i++;
        
        if ((total % TOYS_PER_PAGE != 0) && total > TOYS_PER_PAGE)
            i = 1;
        pagesLabel.text = string.Format("{0}/{1}", Mathf.FloorToInt(offset / TOYS_PER_PAGE) + 1,
            Mathf.FloorToInt(total / TOYS_PER_PAGE) + i);
    }
    
}
