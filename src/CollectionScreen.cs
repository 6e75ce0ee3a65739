/*
 * Lists the brands in the user's collection as a grid of BrandDisplay tiles. GetBrands clears the
 * grid, subscribes AttemptGetBrands to ProductsManager.OnGetBrands, and requests the brands. The
 * handler removes itself and shows the empty-collection panel when nothing came back. Otherwise it
 * adds one tile per brand with its count and logs the counts.
 */
using System.Collections.Generic;
using UnityEngine;

using UI;

using UnityEngine.UI;

public class CollectionScreen : View
{
    [SerializeField]
    private BrandDisplay brandDisplayTemplate;
    [SerializeField]
    private GameObject emptyCollectionWrapper;
    [SerializeField]
    private RectTransform brandGridContainer;


    public override void Init(IViewInfo info)
    {
        LocalyticsManager.TagScreen("collection_screen");

        GetBrands();

        ProcessingModal.IsProcessingRequest = false;
    }

	public void AddAToy()
	{
		UIManager.ShowView<AddAToyScreen>(ViewLayers.Main, new AddAToyViewInfo(typeof(CollectionScreen)));
	}

    public void AddBrandDisplay(EBrand brand, int count)
    {
        BrandDisplay newBrand = Instantiate(brandDisplayTemplate);
        newBrand.Init(Manager<BrandManager>.Instance.GetBrand(brand), count);

        // Passing false keeps the tile's local layout values instead of its world position, so the
        // tile fits the grid container.
        newBrand.transform.SetParent(brandGridContainer, false);
        newBrand.transform.localPosition = Vector3.zero;
        newBrand.name = "Brand [" + brand.ToString() + "]";
    }

    public void ClearBrandContainer()
    {
        for (int i = 0; i < brandGridContainer.childCount; i++)
		{
			// Unity defers Destroy to the end of the frame, so childCount does not shrink while
			// this loop runs.
			GameObject.Destroy(brandGridContainer.GetChild(i).gameObject);
		}
    }


    public void GetBrands()
    {
        ClearBrandContainer();

        ProductsManager.OnGetBrands += AttemptGetBrands;
        Manager<ProductsManager>.Instance.GetBrands();
    }

    private void AttemptGetBrands(Dictionary<EBrand, int> brandDictionary, string error)
    {
        // Display collection empty wrapper if no brand where unlocked, or if they could no be retrieved
        emptyCollectionWrapper.SetActive(brandDictionary == null || brandDictionary.Count == 0);

        ProductsManager.OnGetBrands -= AttemptGetBrands;

        if (string.IsNullOrEmpty(error))
        {
            Dictionary<string, string> argument = new Dictionary<string, string>();

            foreach (KeyValuePair<EBrand, int> pair in brandDictionary)
            {
                // Keys are brand enum names and values are counts as text; for example, a count of
                // 3 is logged as "3".
                argument.Add(pair.Key.ToString() , pair.Value.ToString());
                AddBrandDisplay(pair.Key, pair.Value);
            }

            LocalyticsManager.TagEvent("my_collection_brand", argument);
        }
    }
}
