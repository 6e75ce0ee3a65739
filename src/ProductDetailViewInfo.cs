using System;
using Localization;
using UI;
using UnityEngine;

/// <summary>
/// View info for the product detail modal and screen.
/// </summary>
public class ProductDetailViewInfo : IViewInfo
{
    #region Private Fields

    private Action<string> productCallback;

    private Product product;

    private Type sourceScreen;

    #endregion Private Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="T:ProductDetailViewInfo"/> class.
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="productCallback">The callback called when the Product Modal has
    /// been shown and is closing.</param>
    public ProductDetailViewInfo(
        Product product,
        Type sourceScreen,
        Action<string> productCallback = null
    )
    {
        this.product = product;
        this.sourceScreen = sourceScreen;
        this.productCallback = productCallback;
    }

    #endregion Constructors

    #region Properties

    public Action<string> ProductCallback
    {
        get { return productCallback; }
    }

    public Product Product
    {
        get { return product; }
    }

    public Type SourceScreen
    {
        get { return sourceScreen; }
    }

    #endregion Properties
}
