/*
 * A UI row that fills its banner color, images, name and product count from a Brand. When the row
 * is selected, it opens the collection results screen for that brand.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Localization;
using TMPro;

public class BrandDisplay : MonoBehaviour 
{
    [SerializeField]
    private Image brandBanner;
    [SerializeField]
    private RawImage brandImage;
    [SerializeField]
    private RawImage brandLogo;

    [SerializeField]
    TextID singularProductCountTextID;

    [SerializeField]
    TextID pluralProductsCountTextID;
    [SerializeField]
    private TextMeshProUGUI brandText;
    [SerializeField]
    private TextMeshProUGUI nbOfToys;

    Brand brand;

    public void Init(Brand brand, int count)
    {
        this.brand = brand;

        this.brandText.text = brand.BrandName;
        // The logo does not come from brand.Logo. It is looked up again through BrandManager by
        // BrandType, and the TextureReference it returns converts to a Texture on assignment.
        brandLogo.texture = BrandManager.Instance.GetBrand(brand.BrandType).Logo;

        if (nbOfToys != null && singularProductCountTextID != null && pluralProductsCountTextID != null) 
        {
            // Any count above 1 uses the plural format with the count inserted, so 3 fills its
            // placeholder with 3. A count of 0 or 1 shows the singular text as it stands.
            nbOfToys.text = count > 1 ? string.Format(pluralProductsCountTextID, count) : singularProductCountTextID;
        }

        this.brandBanner.color = brand.BrandColor;
        this.brandImage.texture = brand.SmallBanner;
    }

    public void OnSelect()
    {
        // Init must run before this. Otherwise brand is still null when it is passed to the
        // results view.
        CollectionResultsViewInfo info = new CollectionResultsViewInfo(brand);
            
        UIManager.ShowView<CollectionResultsScreen>(ViewLayers.Main, info);
    }
}
