/*
 * Builds a flat list of subcategory toggles for one brand's collection and saves each choice under
 * "Collection:" plus the filter key, with no user id. Awake hooks the filter button to open or
 * close the panel. InitializeCategory creates the rows from ProductsManager.filterInfos. Applying
 * tags analytics at once, then waits for the apply button's animation, saves every toggle and runs
 * OnApplyFilterCallback. GetFiltersList returns the checked keys with the prefix removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using System;
using Object = System.Object;

public class CollectionFilterHandler : MonoBehaviour
{
    /// <summary>
    /// A key "brandA/x" is stored as "Collection:brandA/x". The same prefixed string is used as
    /// both the dictionary key and the preference key.
    /// </summary>
    private const string COLLECTION = "Collection:";

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private UButton filterButton;
    [SerializeField]
    private UDropdown startYearDropdown;
    [SerializeField]
    private UDropdown endYearDropdown;
    [SerializeField]
    private Animator applyButtonAnimator;
    [SerializeField]
    private GameObject applyButton;
    [SerializeField]
    private GameObject filterPanel;
    [SerializeField]
    private GameObject filterSubcategoryPrefab;

    private Dictionary<string, FilterSubcategory> subCategoryDico = new Dictionary<string, FilterSubcategory>();

    [HideInInspector]
    public UEventHandler OnFilterClicked = new UEventHandler();

    private string minYear = string.Empty;
    private string maxYear = string.Empty;
    private bool applyClicked = false;

    public System.Action OnApplyFilterCallback;

    private bool filterState = false;
    public bool FilterState
    {
        get { return filterState; }
        set
        {            
            // The trigger fires only on a real change. ForceCloseFilter bypasses this setter, so
            // it sends "Close" and hides the panel even when already closed.
            if (filterState != value)
            {
                animator.SetTrigger(value ? "Open" : "Close");
            }
            filterState = value;
        }
    }

    private void Awake()
    {
        if (filterButton != null)
        {
            filterButton.onClick.AddListener(this.OnFilterTabClicked);
        }
    }

    public void ForceCloseFilter()
    {
        animator.SetTrigger("Close");
        filterPanel.SetActive(false);
        filterState = false;
    }

    public void InitializeCategory(string brandId)
    {
        foreach (var item in ProductsManager.filterInfos)
        {
            // Contains matches anywhere in the key, so brandId "abc" also matches "xabcx". Calling
            // this again instantiates duplicate rows, and the dictionary keeps only the newest.
            if (!item.Value.MainBrand && item.Key.Contains(brandId))
            {
                GameObject filterObject = Instantiate(filterSubcategoryPrefab, Vector3.zero, Quaternion.identity, this.filterPanel.transform);

                FilterSubcategory filter = filterObject.GetComponent<FilterSubcategory>();
                // Defaults to off when no preference has been saved for this key.
                bool isOn = false;
                if (Preference.ActiveProfile.HasKey(COLLECTION + item.Key))
                {
                    isOn = Preference.ActiveProfile.GetValue<bool>(COLLECTION + item.Key);
                }
                    
                filter.SetInfo(item.Value, isOn, null);
                filterObject.transform.localPosition = Vector3.zero;
                this.subCategoryDico[COLLECTION + item.Key] = filter;
            }
        }

        this.applyButton.transform.SetAsLastSibling();
    }

    public void ResetFilters()
    {
        foreach (KeyValuePair<string, FilterSubcategory> kvp in subCategoryDico)
        {
            // The dictionary key already carries the "Collection:" prefix, so it is the preference
            // key itself.
            kvp.Value.Toggle(Preference.ActiveProfile.GetValue<bool>(kvp.Key));
        }
    }

    public void OnMinYearSelected(UDropdownItem selection)
    {
        // A null selection keeps the previously chosen year.
        if (selection != null)
        {
            minYear = selection.HiddenValue;
        }

        FilterByYear();
    }

    public void OnMaxYearSelected(UDropdownItem selection)
    {
        if (selection != null)
        {
            maxYear = selection.HiddenValue;
        }

        FilterByYear();
    }

    public void FilterByYear()
    {
    }

    private void OnFilterTabClicked()
    {
        // applyClicked is cleared only when the panel is opening, which allows one new apply per
        // open.
        if (!this.filterState)
        {
            applyClicked = false;
        }

        FilterState = !FilterState;
        // The panel's active state follows filterState, and only after the setter has fired the
        // animator trigger.
        this.filterPanel.SetActive(this.filterState);

        if (this.OnFilterClicked != null)
        {
            this.OnFilterClicked.Invoke();
        }
    }

    public void OnApplyFilter()
    {
        // Keys come from the dictionary with one fixed prefix removed, so they stay unique and Add
        // cannot hit a duplicate.
        if (!applyClicked)
        {
            Dictionary<string, string> filterSelections = new Dictionary<string, string>();

            List<string> filters = GetFiltersList();
            foreach (string s in filters) 
            {
                filterSelections.Add(s,s);
            }

            LocalyticsManager.TagEvent("filter_selection", filterSelections);

            this.StartCoroutine(this.ApplyFilter());
        }
        applyClicked = true;
    }

    IEnumerator ApplyFilter()
    {
        // Polls every 0.01 s until layer 0 of the apply button's animator is in the "Normal" clip
        // and not transitioning. The current clip list must not be empty.
        while (this.applyButtonAnimator.IsInTransition(0) || this.applyButtonAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "Normal")
        {
            yield return new WaitForSeconds(0.01f);
        }

        foreach (KeyValuePair<string, FilterSubcategory> kvp in this.subCategoryDico)
        {
            PreferenceKeysManager.Save(kvp.Key, kvp.Value.isOn());
        }

        if (this.OnApplyFilterCallback != null)
        {
            this.OnApplyFilterCallback();
            yield break;
        }
    }

    public List<string> GetFiltersList()
    {
        List<string> filters = new List<string>();
        foreach (KeyValuePair<string, FilterSubcategory> kvp in this.subCategoryDico)
        {
            if (kvp.Value.isOn())
                filters.Add(kvp.Key.Replace(COLLECTION, string.Empty));
        }
        return filters;
    }
}
