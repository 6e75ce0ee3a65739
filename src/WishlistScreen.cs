/*
 * Lists the player's wishlist in a ProductsGrid filtered by the selected brand. It reloads
 * whenever the filter changes and shows an empty-state wrapper when the total count is zero.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class WishlistScreen : View
{
	[SerializeField]
	private BrandFilterHandler brandFilter;

	[SerializeField]
	private GameObject emptyWishlistWrapper;

	[SerializeField]
	private ProductsGrid toysGrid;

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("wishlist_screen");

		brandFilter.OnFilter += OnFilter;

		GetWishlist();

		ProcessingModal.IsProcessingRequest = false;
	}

	public void GetWishlist()
	{
		// Subscribed once per load and removed after the first callback. A null filter maps to
		// EBrand.NONE.
		ProductsManager.OnGetWishlist += WishlistCountProducts;

		Brand currentFilter = brandFilter.CurrentBrandFilter;
		EBrand eBrand = currentFilter != null ? currentFilter.BrandType : EBrand.NONE;

		toysGrid.Load(new SearchRequest(SearchRequest.ESearchContent.WISHLIST, new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), eBrand, string.Empty));
	}

	public void OnFilter(Brand brand)
	{
		GetWishlist();
	}

	private void WishlistCountProducts(List<Product> products, int totalCount, string error)
	{
		ProductsManager.OnGetWishlist -= WishlistCountProducts;

		emptyWishlistWrapper.SetActive(totalCount == 0);
	}
}
