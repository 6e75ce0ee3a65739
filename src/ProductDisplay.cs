/*
 * Fills one product tile from a Product, asks ProductsManager for its image, and opens a
 * ProductDetailPrompt when the tile is selected. The tile frees the product's cached images when
 * it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProductDisplay : MonoBehaviour
{
    [SerializeField]
    GameObject newTag = null;

    [SerializeField]
    RawImage productImage;

    [SerializeField]
    TextMeshProUGUI segmentText;

    [SerializeField]
    TextMeshProUGUI titleText;

    [SerializeField]
    GameObject checkBox;

    System.Action<string> productCallback;

    Product product = null;

    public void Init(Product product, System.Action<string> callback = null)
    {
        productCallback = callback;
        this.product = product;

        // The checkbox object serves as a marker for products already in the collection.
        checkBox.SetActive(product.isInCollection);
        titleText.text = product.title;

        if (newTag != null)
        {
            newTag.SetActive(product.isNew);
        }

        ProductsManager.LoadImage(product);
        // Takes whatever texture the first cached image holds right after the load request.
        if (product.cachedImages.Count > 0)
        {
            productImage.texture = product.cachedImages[0].texture;
        }
    }

    public void OnDestroy()
    {
        if (product != null)
        {
            // Releases every cached image, not just the main one.
            product.ReleaseImages();
        }
    }

    public void OnSelect()
    {
        if (product != null)
        {
            // The callback given to Init is handed on to the detail prompt along with the current
            // main view type.
            ProductDetailViewInfo data = new ProductDetailViewInfo(product, UI.UIManager.CurrentMainViewType, productCallback);
            UI.UIManager.ShowView<ProductDetailPrompt>(UI.ViewLayers.Prompt, data);
        }
    }

    /// <summary>
    /// Requires Init first, since product starts null.
    /// </summary>
    public string GetProductId()
    {
        return product.id;
    }

    public List<string> GetSubBrands()
    {
        return product.subBrands;
    }

    public Product GetProduct()
    {
        return product;
    }
}
