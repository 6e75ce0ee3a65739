/*
 * Carries search results, their total count, the filter list, the search text and the previous
 * screen's info to AddAToyResultsScreen; every field is set once in the constructor and read
 * through getters.
 */
using System.Collections.Generic;

using UnityEngine;

using UI;

public class AddAToyResultsViewInfo : IViewInfo 
{
	private List<Product> products;
	private int count;
	private string searchText;
    private List<string> filtersList;
    private AddAToyViewInfo addAToyInfo;

    /// <summary>
    /// The lists are stored by reference, not copied, and searchText defaults to an empty string
    /// when omitted.
    /// </summary>
    public AddAToyResultsViewInfo(List<Product> products, int count, AddAToyViewInfo addAToyInfo, List<string> filtersList, string searchText = "")
    {
        this.products = products;
        this.count = count;
        this.searchText = searchText;
        this.addAToyInfo = addAToyInfo;
        this.filtersList = filtersList;
    }


	public List<Product> Products
	{
	    get { return products; }
	}

	public int Count
	{
	    get { return count; }
	}

	public string SearchText
	{
	    get { return searchText; }
	}

    public List<string> FilterList
    {
        get { return filtersList; }
    }

    public AddAToyViewInfo AddAToyInfo
    {
        get { return addAToyInfo; }
    }
}
