/*
 * A ScriptableObject asset, created from the Create menu, that holds one brand's presentation
 * data: its color, enum type, localized name, three textures and a search id. The values are set
 * only in the inspector, and every property is read-only.
 */
using UnityEngine;

using System;

using Object = UnityEngine.Object;

[CreateAssetMenu]
public class Brand : ScriptableObject
{
    [SerializeField]
    Color brandColor;
    public Color BrandColor
    {
        get
        {
            return brandColor;
        }
    }

    [SerializeField]
    EBrand brandType;
    public EBrand BrandType
    {
        get
        {
            return brandType;
        }
    }
    
    /// <summary>
    /// This is a TextID, not a string. BrandDisplay assigns it directly to a TMP text field, so
    /// TextID must convert implicitly to string.
    /// </summary>
    [SerializeField]
    Localization.TextID brandName;
    public Localization.TextID BrandName
    {
        get
        {
            return brandName;
        }
    }

    [SerializeField]
    TextureReference largeBanner;
    public TextureReference LargeBanner
    {
        get
        {
            return largeBanner;
        }
    }

    [SerializeField]
    TextureReference logo;
    public TextureReference Logo
    {
        get
        {
            return logo;
        }
    }

    [SerializeField]
    TextureReference smallBanner;
    public TextureReference SmallBanner
    {
        get
        {
            return smallBanner;
        }
    }

    [SerializeField]
    string brandSearchID;
    public string BrandSearchId
    {
        get
        {
            return brandSearchID;
        }
    }
}
