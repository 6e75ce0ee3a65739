/*
 * Home view after login that loads promos first, then filter data, then the toy grid. Init forces
 * the processing modal on and requests promos. OnGetPromo releases the modal, requests filters and
 * picks a trivia or a regular interstitial. Filter selections are stored in preferences under keys
 * prefixed with the user ID, and GetToys reads them back to build the grid's search request. Tab
 * handlers switch the header texts and the search and filter panels, and scroll rects are clamped
 * at the end of the frame after panels close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// View for home screen after login.
/// </summary>
public class HomeScreen : View 
{
	[SerializeField] private BrandFilterHandler brandFilter = null;
	[SerializeField] private GameObject brandSection = null;	
	[SerializeField] private GameObject brandSectionOpenBtn = null;
	[SerializeField] private GameObject brandSectionCloseBtn = null;

	[SerializeField] private GameObject searchPanelWrapper = null;
	[SerializeField] private GameObject filterPanelWrapper = null;

	[SerializeField] private ScrollRect filterScrollContent = null;
	[SerializeField] private ScrollRect scrollContent = null;

	[SerializeField] private GameObject loadingBg = null;

	[SerializeField] private ProductsGrid toysGrid = null;
	[SerializeField] private UInputField searchField = null;
	[SerializeField] private GameObject whatIsNewText = null;
	[SerializeField] private GameObject filterText = null;
	[SerializeField] private GameObject filteredProductsText = null;
	[SerializeField] private GameObject onboardingPrompt = null;

	/// <summary>
	/// Set by GetToys when at least one filter remains selected; the tab handlers use it to choose
	/// between the "what is new" header and the filtered-products header.
	/// </summary>
	private bool filteredList = false;
	private bool searchState = false;

    /// <summary>
    /// Keeps the flag and the search panel's visibility in step, so callers set this property
    /// rather than the field.
    /// </summary>
    public bool SearchState
    {
        get { return searchState; }
        set
        {
            searchState = value;
            searchPanelWrapper.SetActive(value);
        }
    }

    void OnFilter(SortedDictionary<string, FilterInfo> filters, string error)
	{
		ProductsManager.OnFilterToys -= OnFilter;
		if (string.IsNullOrEmpty(error))
		{
			// If this user has saved filters (key is user ID plus FILTERS_SELECTED), toys load
			// directly. Otherwise the filter tab opens with empty selections for the user to
			// choose from.
			if (Preference.ActiveProfile.HasKey(Manager<AccountManager>.Instance.GetUserID() + "FILTERS_SELECTED"))
			{
				GetToys();
			}
			else
			{
				brandFilter.InitEmptyFilters();
				OnFilterTabClicked();
			}
		}
		else
		{
			StartCoroutine(UnexpectedError());
		}
	}

	IEnumerator UnexpectedError()
	{
		// Checks every 0.01 seconds until no view transition is running, then replaces the main
		// view with the error screen.
		while (UIManager.Transitioning)
		{
			yield return new WaitForSeconds(0.01f);
		}
		UIManager.ShowView<UnexpectedErrorScreen>(ViewLayers.Main);
	}

	void OnApplyFilter()
	{
		// Clears the grid before reloading so earlier results do not remain, then closes the
		// filter panel.
		toysGrid.Clear();
		GetToys();
		OnCloseFilterTabClicked();
	}

	public void OpenProductsGrid()
	{
		brandSectionCloseBtn.SetActive(true);
		brandSectionOpenBtn.SetActive(false);
		toysGrid.gameObject.SetActive(true);
	}

	public void CloseProductsGrid()
	{
		brandSectionCloseBtn.SetActive(false);
		brandSectionOpenBtn.SetActive(true);
		toysGrid.gameObject.SetActive(false);
		OnCloseWave();
	}

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("home_screen");
		// Shows the navigation menu only when no instance exists, so returning to this view does
		// not add another one.
		if (UIManager.GetInstance<NavigationMenu>() == null)
		{
			UIManager.ShowView<NavigationMenu>(ViewLayers.Modal);
		}

		brandFilter.OnClampScrollRect += OnCloseFilterBrand;
		brandFilter.OnFilterClicked += () => { SearchState = false; };
		brandFilter.OnFilter += OnFilter;
		brandFilter.OnApplyFilterCallback = OnApplyFilter;

		// Wait until promos are loaded before getting toys
		ProcessingModal.ForceDisplay = true;
		// ForceDisplay stops the modal's Update from closing it while no request is flagged;
		// OnGetPromo clears the flag.
		UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);
		PromoManager.OnGetPromo += OnGetPromo;
		Manager<PromoManager>.Instance.GetPromo(10f);
	}

	void OnGetPromo(string error)
	{
		PromoManager.OnGetPromo -= OnGetPromo;
		// Runs whatever the promo error value is: the modal is released, filters are requested,
		// and the promo choice uses whatever PromoManager now holds.
		ProcessingModal.ForceDisplay = false;

		ProductsManager.OnFilterToys += OnFilter;
		Manager<ProductsManager>.Instance.FilterToys();

        ShowPromo();
    }

	public void OnDestroy()
	{
		brandFilter.OnFilter -= OnFilter;
		brandFilter.OnClampScrollRect -= OnCloseFilterBrand;
		brandFilter.OnApplyFilterCallback = null;
	}

	public void DebugMenu()
	{
	}

	void ShowPromo()
	{
		// Trivia wins when it exists and CanDisplay is true. Otherwise the regular interstitial is
		// tried if there is no trivia or it has not been shown. A trivia that exists, cannot
		// display and is already shown leads to neither.
		if(Manager<PromoManager>.Instance.ActiveTriviaInterstitial != null 
			&& Manager<PromoManager>.Instance.ActiveTriviaInterstitial.CanDisplay)
        {
			ShowTrivia();
        }
		else if(Manager<PromoManager>.Instance.ActiveTriviaInterstitial == null
			|| !Manager<PromoManager>.Instance.ActiveTriviaInterstitial.isShown)
        {
			ShowInterstitial();
        }
    }

	void ShowTrivia()
    {
		// If user already used a promocode, don't show trivia
		if (Manager<ProfileInfoManager>.Instance.cachedProfile == null
			|| Manager<PromoManager>.Instance.ActiveTriviaCampaign == null
			|| !string.IsNullOrEmpty(Manager<ProfileInfoManager>.Instance.cachedProfile.promocode))
		{
			// Also falls back when there is no cached profile or no active trivia campaign, so the
			// regular interstitial is tried instead.
			ShowInterstitial();
			return;
		}

		// Check availability
		PromoManager.OnGetAvailability += OnGetAvailability;
		// The availability result decides, in OnGetAvailability, between the trivia prompt and the
		// regular interstitial.
		Manager<PromoManager>.Instance.GetAvailability(10f, true);
	}

	void OnGetAvailability(bool success, string error)
    {
		PromoManager.OnGetAvailability -= OnGetAvailability;
		if (success)
		{
			// ForceDisplay is set before the prompt opens and is still set when this method
			// returns.
			ProcessingModal.ForceDisplay = true;
			DRAVAVELInterstitialScreenInfo viewInfo = new DRAVAVELInterstitialScreenInfo(Manager<PromoManager>.Instance.ActiveTriviaInterstitial);
			UIManager.ShowView<DRAVAVELInterstitialScreen>(ViewLayers.Prompt, viewInfo);
		}
		else
        {
			ShowInterstitial();
		}
    }

	void ShowInterstitial()
	{
		// Shows nothing when there is no regular interstitial or it cannot display.
		if (Manager<PromoManager>.Instance.ActiveInterstitial != null && Manager<PromoManager>.Instance.ActiveInterstitial.CanDisplay)
		{
			ProcessingModal.ForceDisplay = true;
			DRAVAVELInterstitialScreenInfo viewInfo = new DRAVAVELInterstitialScreenInfo(Manager<PromoManager>.Instance.ActiveInterstitial);
			UIManager.ShowView<DRAVAVELInterstitialScreen>(ViewLayers.Prompt, viewInfo);
		}
	}

	public void GetToys()
	{
		List<string> selectedFilters = new List<string>();
		// A filter counts as selected when the preference keyed by user ID plus filter key is
		// true. After ReplaceByMainBrand, two or more entries make sort and the last argument
		// true. One entry sets filteredList but leaves both false. None sends an empty list with
		// filteredList false.
		foreach (KeyValuePair<string, FilterInfo> pair in ProductsManager.filterInfos)
		{
			if(Preference.ActiveProfile.GetValue<bool>(Manager<AccountManager>.Instance.GetUserID() + pair.Key))
				selectedFilters.Add(pair.Key);
		}
		selectedFilters = ProductsManager.ReplaceByMainBrand(selectedFilters);
		filteredList = selectedFilters.Count > 0;
		Brand selectedBrand = brandFilter.CurrentBrandFilter;
		// With no current brand filter, the request uses EBrand.NONE.
		EBrand brandType = selectedBrand != null ? selectedBrand.BrandType : EBrand.NONE;
		bool sort = selectedFilters.Count > 1;
		toysGrid.Load(new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), brandType, string.Empty, selectedFilters), true, OnCloseWave, sort, false, selectedFilters.Count > 1);
	}

	public void OnFilter(Brand brand)
	{
		GetToys();
	}

	public void OnFilterTabClicked()
	{
		// On the first opening of the filter tab the onboarding prompt is closed, which saves
		// HOME_ONBOARDING so later openings skip this step.
		if (!Preference.ActiveProfile.HasKey("HOME_ONBOARDING"))
		{
			OnOnboardingCloseClicked();
		}
		brandFilter.InitFilters();
		whatIsNewText.SetActive(false);
		filteredProductsText.SetActive(false);
		filterText.SetActive(true);
		SearchState = false;
		filterPanelWrapper.SetActive(true);
		brandFilter.FilterState = true;
	}

	public void OnCloseFilterTabClicked()
	{
		whatIsNewText.SetActive(!filteredList);
		filteredProductsText.SetActive(filteredList);
		filterText.SetActive(false);

		// When this user has no saved filters, the filter handler is set back to empty filters as
		// the panel closes.
		if (!Preference.ActiveProfile.HasKey(Manager<AccountManager>.Instance.GetUserID() + "FILTERS_SELECTED"))
		{
			brandFilter.InitEmptyFilters();
		}

		this.brandFilter.FilterState = false;
		filterPanelWrapper.SetActive(false);
	}

	public void OnSearchTabClicked()
	{
		whatIsNewText.SetActive(!filteredList);
		filteredProductsText.SetActive(filteredList);
		filterText.SetActive(false);
		filterPanelWrapper.SetActive(false);

		if (!Preference.ActiveProfile.HasKey(Manager<AccountManager>.Instance.GetUserID() + "FILTERS_SELECTED"))
		{
			brandFilter.InitEmptyFilters();
		}
		this.brandFilter.FilterState = false;
		// Toggles, so a second tap on the search tab closes the search panel; the filter panel is
		// closed in every case.
		SearchState = !SearchState;
	}

	public void OnCloseSearchTabClicked()
	{
		SearchState = false;
	}

	public void OnOnboardingCloseClicked()
	{
		PreferenceKeysManager.Save("HOME_ONBOARDING");
		onboardingPrompt.SetActive(false);
	}

	public void OnCloseWave()
	{
		// Clamps the main grid's scroll position, using the same coroutine the brand filter uses
		// for its own scroll rect.
		StartCoroutine(ClampScrollRect(scrollContent));
	}

	/// <summary>
	/// Clamps BrandFilter normalized scroll value releasing drag, to prevent box animation to be fast when closing
	/// </summary>
	void OnCloseFilterBrand()
	{
		StartCoroutine(ClampScrollRect(filterScrollContent));
	}

    private IEnumerator ClampScrollRect(ScrollRect scrollRect)
    {
		// Waits until the end of the current frame, then clamps the vertical position into 0..1,
		// so 1.3 becomes 1 and -0.2 becomes 0.
		yield return new WaitForEndOfFrame();
		scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
	}

	public void Search()
	{
		// An empty query makes no server call: it tags free_search_result and opens results with
		// null products and a count of 0. A non-empty query searches the first page and opens
		// results only if the search succeeds.
		if (string.IsNullOrEmpty(searchField.CurrentText))
		{
			const string freeSearchResult = "free_search_result";
			var eventValues = new Dictionary<string, string>
				{
					{ freeSearchResult, searchField.CurrentText }
				};
			LocalyticsManager.TagEvent(freeSearchResult, eventValues);
			SearchResultsViewInfo searchViewInfo = new SearchResultsViewInfo(null, 0, this.GetType(), searchField.CurrentText);
			UIManager.ShowView<SearchResultsScreen>(ViewLayers.Main, searchViewInfo);
			return;
		}

		ProductsManager.OnSearchToys += AttemptSearchToys;
		Manager<ProductsManager>.Instance.SearchToys(
			new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE),
			null, searchField.CurrentText, false, 10f, "searchstring", false);
	}

	private void AttemptSearchToys(List<Product> products, int totalCount, string error)
	{
		ProductsManager.OnSearchToys -= AttemptSearchToys;
		// On error no view is shown and the typed query stays in the field.
		if (string.IsNullOrEmpty(error))
		{
			SearchResultsViewInfo searchViewInfo = new SearchResultsViewInfo(products, totalCount, this.GetType(), searchField.CurrentText);
			UIManager.ShowView<SearchResultsScreen>(ViewLayers.Main, searchViewInfo);
		}
	}

	public void ShowLoadingBg(bool show)
	{
		this.loadingBg.SetActive(show);
	}
}
