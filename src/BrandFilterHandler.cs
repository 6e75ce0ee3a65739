/*
 * Builds a brand filter panel from ProductsManager filter data and keeps each user's choices in
 * preferences. InitFilters subscribes once and requests the data. OnFiltersToys then creates
 * category rows for main brands and nests the other filters under matching categories, after which
 * it unsubscribes. Opening the panel through FilterState reloads the toggles from the saved
 * preferences. Applying waits for the apply button's animation, saves every toggle and panel-open
 * state, tags an analytics event and runs OnApplyFilterCallback. Preference keys are the user id
 * followed directly by an id, with "Opened:" inserted for the expand state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class BrandFilterHandler : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Animator applyButtonAnimator;
    [SerializeField]
    private RectTransform filterContentTransform;
    [SerializeField]
    private UButton filterButton;
    [SerializeField]
    private UToggleButton allBrandsToggle;
    [SerializeField]
    private GameObject filterPanel;
    [SerializeField]
    private GameObject filterSubcategoryPrefab;
    [SerializeField]
    private GameObject filterCategoryPrefab;
    [SerializeField]
    private GameObject applyButton;
    [SerializeField]
    private ScrollRect filterScrollRect;

    /// <summary>
    /// Maps a category key to that category's subcategory panel. InitSubCategory prefix-matches
    /// against these keys.
    /// </summary>
    private Dictionary<string, GameObject> categoryContainerDico = new Dictionary<string, GameObject>();
    private Dictionary<string, FilterCategory> categoryDico = new Dictionary<string, FilterCategory>();
    /// <summary>
    /// Keyed by FilterInfo.Hierarchy. The category dictionary above is keyed by the filters
    /// dictionary's own key instead.
    /// </summary>
    private Dictionary<string, FilterSubcategory> subCategoryDico = new Dictionary<string, FilterSubcategory>();

    [HideInInspector]
    public UEventHandler<Brand> OnFilter = new UEventHandler<Brand>();
    [HideInInspector]
    public UEventHandler OnFilterClicked = new UEventHandler();
    public UEventHandler OnClampScrollRect = new UEventHandler();

    /// <summary>
    /// Stops OnApplyFilter from starting a second ApplyFilter coroutine. Only InitFilters clears
    /// it.
    /// </summary>
    private bool applyClicked = false;
    /// <summary>
    /// This is set right after the request, so a second InitFilters call neither subscribes again
    /// nor re-requests, even if the results have not arrived yet.
    /// </summary>
    private bool filterInitialzed = false;

    private Brand currentBrandFilter = null;

    public Brand CurrentBrandFilter
    {
        get { return currentBrandFilter; }
    }


    public bool saveFilterState = false;
    public System.Action OnApplyFilterCallback;

    private bool filterState = false;
    public bool FilterState
    {
        get 
        {
            return filterState;
        }
        set
        {            
            // The block runs only when the state actually flips. Opening reloads the saved
            // toggles, so edits that were never applied are dropped. Both directions fire the
            // animator trigger and scroll the content back to the top.
            if (filterState != value) 
            {
                if (value)
                {
                    this.ResetFilters();
                }
                animator.SetTrigger(value ? "Open" : "Close");
                this.filterContentTransform.anchoredPosition = Vector3.zero;
            }
            filterState = value;
        }
    }

    /// <summary>
    /// Saves false for every category's checked and open state. Each subcategory, though, keeps its
    /// current toggle value. It then saves the FILTERS_SELECTED key and runs the apply callback
    /// without any animation wait.
    /// </summary>
    public void InitEmptyFilters()
    {
        Dictionary<string, string> filters = new Dictionary<string, string>();
        FilterCategory[] categories = this.filterPanel.GetComponentsInChildren<FilterCategory>(true);
        foreach (FilterCategory category in categories)
        {
            // The user id and brand id are concatenated with no separator. User "42" and brand
            // "abc" give "42abc", and the open state becomes "42Opened:abc".
            PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + category.GetBrandId(), false);
            PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + "Opened:" + category.GetBrandId(), false);
            FilterSubcategory[] subCategories = category.GetComponentsInChildren<FilterSubcategory>(true);
            foreach (FilterSubcategory subCategory in subCategories)
            {
                PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + subCategory.GetBrandId(), subCategory.isOn());
            }
        }
        PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + "FILTERS_SELECTED");
        if (this.OnApplyFilterCallback != null)
        {
            this.OnApplyFilterCallback();
        }
    }

    public void InitFilters()
    {
        this.applyClicked = false;
        if (!filterInitialzed)
        {
            ProductsManager.OnFilterToys += OnFiltersToys;
            ProductsManager.Instance.FilterToys();
            this.filterInitialzed = true;
        }
    }

    private void ResetFilters()
    {
        foreach (KeyValuePair<string, FilterCategory> kvp in this.categoryDico)
        {
            // Uses the same user-prefixed keys that ApplyFilter writes. Categories are looked up
            // by their dictionary key, subcategories by their Hierarchy.
            kvp.Value.Toggle(Preference.ActiveProfile.GetValue<bool>(AccountManager.Instance.GetUserID() + kvp.Key));
        }
        foreach (KeyValuePair<string, FilterSubcategory> kvp in this.subCategoryDico)
        {
            kvp.Value.Toggle(Preference.ActiveProfile.GetValue<bool>(AccountManager.Instance.GetUserID() + kvp.Key));
        }
    }

    /// <summary>
    /// All main brands are added in the first pass, so every category container exists before the
    /// second pass matches subcategories against them.
    /// </summary>
    private void OnFiltersToys(SortedDictionary<string, FilterInfo> filters, string error)
    {
        foreach (KeyValuePair<string, FilterInfo> kvp in filters)
        {
            if (kvp.Value.MainBrand)
            {
                this.AddCategory(kvp.Key, kvp.Value);
            }
        }

        foreach (KeyValuePair<string, FilterInfo> kvp in filters)
        {
            if (!kvp.Value.MainBrand)
            {
                this.InitSubCategory(kvp.Value);
            }
        }

        foreach (KeyValuePair<string, FilterCategory> kvp in this.categoryDico)
        {
            // A category with no saved open state starts collapsed.
            if (Preference.ActiveProfile.HasKey(AccountManager.Instance.GetUserID() + "Opened:" + kvp.Value.GetBrandId()))
            {
                kvp.Value.ToggleSubPanel(Preference.ActiveProfile.GetValue<bool>(AccountManager.Instance.GetUserID() + "Opened:" + kvp.Value.GetBrandId()));
            }
            else
            {
                kvp.Value.ToggleSubPanel(false);
            }
        }

        // Moves the apply button after the newly instantiated rows so it stays at the bottom of
        // the panel.
        applyButton.transform.SetAsLastSibling();
        // Unsubscribing here means a later FilterToys result does not instantiate a second set of
        // rows.
        ProductsManager.OnFilterToys -= OnFiltersToys;
    }

    private void InitSubCategory(FilterInfo filter)
    {
        foreach (KeyValuePair<string, GameObject> kvp in this.categoryContainerDico)
        {
            // A plain prefix test: hierarchy "toysA/cars" lands under category "toysA". If both
            // "toy" and "toys" are category keys, the row is added under each. subCategoryDico
            // then keeps only the last row added.
            if (filter.Hierarchy.StartsWith(kvp.Key))
            {
                this.AddSubCategory(kvp.Key, filter);
            }
        }
    }

    private void AddCategory(string brandId, FilterInfo filter)
    {
        GameObject filterCategoryObject = Instantiate(filterCategoryPrefab, Vector3.zero, Quaternion.identity, this.filterPanel.transform);
        FilterCategory category = filterCategoryObject.GetComponent<FilterCategory>();
        // The initial checked state is read from the preference keyed by user id plus the filter's
        // Hierarchy. OnCategoryClosed is passed in as the callback.
        category.SetInfo(filter, Preference.ActiveProfile.GetValue<bool>(AccountManager.Instance.GetUserID() + filter.Hierarchy), this.OnCategoryClosed);
        filterCategoryObject.transform.localPosition = Vector3.zero;

        // Indexer assignment, so a repeated brandId replaces both dictionary entries. The earlier
        // instantiated row stays in the panel.
        this.categoryContainerDico[brandId] = category.GetSubCategoryPanel();
        this.categoryDico[brandId] = category;
    }

    private void AddSubCategory(string brandId, FilterInfo filter)
    {
        GameObject filterSubCategoryObject = Instantiate(filterSubcategoryPrefab, Vector3.zero, Quaternion.identity, this.categoryContainerDico[brandId].transform);
        FilterSubcategory subCategory = filterSubCategoryObject.GetComponent<FilterSubcategory>();
        subCategory.SetInfo(filter, Preference.ActiveProfile.GetValue<bool>(AccountManager.Instance.GetUserID() + filter.Hierarchy), this.categoryDico[brandId]);
        filterSubCategoryObject.transform.localPosition = Vector3.zero;
        this.subCategoryDico[filter.Hierarchy] = subCategory;
    }

    public void OnApplyFilter()
    {
        if (!applyClicked)
        {
            this.StartCoroutine(this.ApplyFilter());
        }
        applyClicked = true;
    }

    IEnumerator ApplyFilter()
    {
        ProcessingModal.IsProcessingRequest = true;
        UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);
        // Polls every 0.01 s until layer 0 of the apply button's animator is out of any transition
        // and playing the clip named "Normal". This lets the press animation finish first.
        // Indexing [0] requires at least one clip on that layer.
        while (this.applyButtonAnimator.IsInTransition(0) || this.applyButtonAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "Normal")
        {
            yield return new WaitForSeconds(0.01f);
        }

        Dictionary<string, string> filters = new Dictionary<string, string>();
        // Passing true includes inactive rows, so collapsed categories and their subcategories are
        // saved as well.
        FilterCategory[] categories = this.filterPanel.GetComponentsInChildren<FilterCategory>(true);
        foreach (FilterCategory category in categories)
        {
            PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + category.GetBrandId(), category.isOn());
            // activeInHierarchy is also false when any parent is inactive. The expanded state is
            // therefore saved as false if the panel itself is hidden.
            PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + "Opened:" + category.GetBrandId(), category.GetSubCategoryPanel().activeInHierarchy);
            if (category.isOn())
                filters.Add(category.GetBrandId(), category.GetBrandId());
            FilterSubcategory[] subCategories = category.GetComponentsInChildren<FilterSubcategory>(true);
            foreach (FilterSubcategory subCategory in subCategories)
            {
                if (subCategory.isOn())
                    filters.Add(subCategory.GetBrandId(), subCategory.GetBrandId());
                PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + subCategory.GetBrandId(), subCategory.isOn());
            }
        }

        // The analytics event carries each selected id as both key and value.
        LocalyticsManager.TagEvent("filter_selection", filters);
        PreferenceKeysManager.Save(AccountManager.Instance.GetUserID() + "FILTERS_SELECTED");

        ProcessingModal.IsProcessingRequest = false;
        if (this.OnApplyFilterCallback != null)
        {
            this.OnApplyFilterCallback();
        }
    }

    public void OnCategoryClosed()
    {
        this.StartCoroutine(this.ClampScrollRect());
    }

    private IEnumerator ClampScrollRect()
    {
        // Waiting until the end of the frame lets the layout shrink after a category collapses.
        // The clamp then pulls the normalized position back into 0..1, so 1.3 becomes 1.
        yield return new WaitForEndOfFrame();
        this.filterScrollRect.verticalNormalizedPosition = Mathf.Clamp01(this.filterScrollRect.verticalNormalizedPosition);
    }
}
