/*
 * Carries the brand whose collection CollectionResultsScreen shows.
 */
using UI;
using UnityEngine;

public class CollectionResultsViewInfo : IViewInfo
{
    private Brand brand;


    public CollectionResultsViewInfo(Brand brand)
    {
        this.brand = brand;
    }


    public Brand Brand
    {
        get { return brand; }
    }
}
