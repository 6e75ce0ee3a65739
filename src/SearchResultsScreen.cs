/*
 * Shows product search results in a ProductsGrid and lets the user search again from its field.
 * Init either displays results handed over in SearchResultsViewInfo or, with no info, loads all
 * products itself. Search re-queries ProductsManager and refills the grid through a static
 * callback. Back returns to the screen recorded as the source.
 */
using System;
using System.Collections.Generic;
using UI;
using Localization;
using UnityEngine;
using TMPro;

public class SearchResultsScreen : View
{
	[SerializeField]
	private ProductsGrid toysGrid;

	[SerializeField]
	private TextMeshProUGUI headerText;
	[SerializeField]
	private UInputField searchField;

	[SerializeField]
	private TextID AddAToyHeaderTextID;
	[SerializeField]
	private TextID HomeHeaderTextID;
	[SerializeField]
	private TextID SearchResultTextID;

	/// <summary>
	/// The screen type that Back reopens; it is set in both Init branches.
	/// </summary>
	private Type sourceScreen;

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("search_result_screen");

		toysGrid.Clear();
		if (info != null)
		{
			SearchResultsViewInfo viewInfo = info as SearchResultsViewInfo;

			this.sourceScreen = viewInfo.SourceScreen;
			searchField.CurrentText = viewInfo.SearchText;
			// The grid is seeded with the given products and total count, along with a request
			// holding the first-page offset and the search text.
			toysGrid.InitializeGrid(viewInfo.Products, viewInfo.Count, new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), EBrand.NONE, viewInfo.SearchText));

			// The header follows the source. Any other type, including null, gets the generic
			// result text.
			if (sourceScreen == typeof(AddAToyScreen))
			{
				headerText.text = AddAToyHeaderTextID;
			}
			else if (sourceScreen == typeof(HomeScreen))
			{
				headerText.text = HomeHeaderTextID;
			}
			else
			{
				headerText.text = SearchResultTextID;
			}
		}
		else
		{
			headerText.text = SearchResultTextID;

			toysGrid.Load(new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), EBrand.NONE, string.Empty));
			// No info means no known source, so Back goes to HomeScreen.
			sourceScreen = typeof(HomeScreen);
		}
	}

	public void Back()
	{
		UIManager.ShowView(sourceScreen, ViewLayers.Main);
	}

	public void Search()
	{
		LocalyticsManager.TagEvent("free_search_result", new System.Collections.Generic.Dictionary<string, string> { { "free_search_result", searchField.CurrentText } });

		ProductsManager.OnSearchToys += AttemptSearchToys;
		Manager<ProductsManager>.Instance.SearchToys(new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), null, searchField.CurrentText, false, 10.0F, "searchstring");
	}

	private void AttemptSearchToys(List<Product> products, int totalCount, string error)
	{
		ProductsManager.OnSearchToys -= AttemptSearchToys;

		// On error the grid keeps its previous contents.
		if (string.IsNullOrEmpty(error))
		{
			toysGrid.InitializeGrid(products, totalCount, new SearchRequest(SearchRequest.ESearchContent.ALL, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), EBrand.NONE, searchField.CurrentText));
		}
	}
}
