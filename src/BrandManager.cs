/*
 * Loads every Brand asset under Brands/Definitions once at Start into a static array, then answers
 * lookups by brand type or by hierarchy prefix.
 */
using UnityEngine;
using System.Linq;

public class BrandManager : Manager<BrandManager>
{
    private static Brand[] brands;
    public static Brand[] Brands
    {
        get { return brands; }
    }

    private static Brand[] GetAllBrands()
    {
        return Resources.LoadAll<Brand>("Brands/Definitions/");
    }

    void Start()
    {
        brands = GetAllBrands();
    }

    public Brand GetBrand(EBrand brand)
    {
        // First match by BrandType wins; no match returns null.
        Brand[] filteredBrands = brands.Where( x => x.BrandType == brand).ToArray();
        if(filteredBrands.Length > 0)
        {
            return filteredBrands[0];
        }
        return null;
    }

    public EBrand GetBrandFromHierarchy(string hierarchy)
    {
        // Only the text before the first colon is compared, so "abc:def" matches BrandSearchId
        // "abc".
        string[] hierarchyParts = hierarchy.Split(':');
        foreach(Brand b in brands)
        {
            if(hierarchyParts[0] == b.BrandSearchId)
            {
                return b.BrandType;
            }
        }

        return EBrand.NONE;
    }
}
