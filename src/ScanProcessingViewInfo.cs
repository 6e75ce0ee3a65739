/*
 * Read-only carrier that ScanScreen passes to ScanProcessingPrompt: the scanned code, its type and
 * the callback to run when product details close.
 */
using System;
using UI;
using UnityEngine;

public class ScanProcessingViewInfo : IViewInfo
{
	private string barcode;
	private string codeType;
	private Action<string> onProductDetailsClose;

	public string Barcode
	{
		get { return barcode; }
	}

	public string CodeType
	{
		get { return codeType; }
	}

	public Action<string> OnProductDetailsClose
	{
		get { return onProductDetailsClose; }
	}

	public ScanProcessingViewInfo(string barcode, string codeType, Action<string> onProductDetailsClose)
	{
		this.barcode = barcode;
		this.codeType = codeType;
		this.onProductDetailsClose = onProductDetailsClose;
	}
}
