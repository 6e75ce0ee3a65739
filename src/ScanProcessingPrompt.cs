/*
 * Looks up a scanned barcode after a one-second pause. It then replaces itself with the product
 * details prompt for the first match, or with ScanFailedPrompt when there is no barcode, no match
 * or an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class ScanProcessingPrompt : View
{
	private string barcode = string.Empty;
	private string codeType = string.Empty;
	private Action<string> onCloseProductDetails;

	public override void Init(IViewInfo info)
	{
		// With null info the barcode stays empty, and the scan ends as failed.
		if (info != null)
		{
			ScanProcessingViewInfo scanProcessingViewInfo = info as ScanProcessingViewInfo;

			barcode = scanProcessingViewInfo.Barcode;
			codeType = scanProcessingViewInfo.CodeType;

			onCloseProductDetails = scanProcessingViewInfo.OnProductDetailsClose;
		}

		StartCoroutine(ProcessScanAsync());
	}

	private IEnumerator ProcessScanAsync()
	{
		yield return new WaitForSeconds(1.0f);

		// For some reason we got some codes without barcodes
		if (string.IsNullOrEmpty(barcode))
		{
			// Calls the handler directly with no products and no error, which lands in the
			// ScanFailedPrompt branch. The unsubscribe there is a no-op because nothing was added.
			AttemptSearchToys(null, 0, string.Empty);
		}
		else
		{
			ProductsManager.OnSearchToys += AttemptSearchToys;

			Manager<ProductsManager>.Instance.SearchGTINToys(new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), null, barcode, false, 10.0F);
		}
	}

	private void AttemptSearchToys(List<Product> products, int totalCount, string error)
	{
		ProductsManager.OnSearchToys -= AttemptSearchToys;

		if (string.IsNullOrEmpty(error))
		{
			if (products != null && products.Count > 0)
			{
				string key = "scan_your_item";
				Dictionary<string, string> eventTags = new Dictionary<string, string>();
				eventTags.Add("scan_your_item", products[0].title);
				LocalyticsManager.TagEvent(key, eventTags);

				ProductDetailViewInfo viewInfo = new ProductDetailViewInfo(products[0], UIManager.CurrentMainViewType, onCloseProductDetails);
				UIManager.ShowView<ProductDetailPrompt>(ViewLayers.Prompt, viewInfo);
			}
			else
			{
				UIManager.ShowView<ScanFailedPrompt>(ViewLayers.Prompt);
			}
		}
		else
		{
			UIManager.ShowView<ScanFailedPrompt>(ViewLayers.Prompt);
		}

		// Closes itself in every branch, after the next prompt has been requested.
		UIManager.CloseView(this);
	}
}
