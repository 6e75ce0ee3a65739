/*
 * Immutable bundle that SearchResultsScreen reads in Init: preloaded products, their total count,
 * the screen to return to and the query text, which defaults to empty.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class SearchResultsViewInfo : IViewInfo
{
	private List<Product> products;
	private Type sourceScreen;
	private int count;
	private string searchText;

	public List<Product> Products
	{
		get { return products; }
	}

	public Type SourceScreen
	{
		get { return sourceScreen; }
	}

	public int Count
	{
		get { return count; }
	}

	public string SearchText
	{
		get { return searchText; }
	}

	public SearchResultsViewInfo(List<Product> products, int count, Type sourceScreen, string searchText = "")
	{
		this.products = products;
		this.count = count;
		this.sourceScreen = sourceScreen;
		this.searchText = searchText;
	}
}
