/*
 * Holds one catalogue product's fields and a list of CachedImage objects built from its image
 * URLs. PrepareCachedImages fills that list once the URL fields are set. LoadImages and
 * ReleaseImages then act on a range of the list chosen by LoadType, where index 0 is the main
 * image and the rest are secondaries. IsMainImageLoaded and Dispose work on the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Product
{
    /// <summary>
    /// Picks which slice of cachedImages LoadImages and ReleaseImages touch; NONE picks an empty
    /// range.
    /// </summary>
    public enum LoadType
    {
        NONE = 0,
        ALL,
        MAIN_ONLY,
        SECONDARIES_ONLY,
    }

    public bool isNew = false;
    public bool isInCollection = false;
    public bool isWishlisted = false;
    public string age;
    public string description;
    public string gender;
    public string id;
    public string link;
    public string mainImage;
    public string price;
    public string segment;
    public string serie;
    public string sku;
    public string title;
    public string year;

    public List<string> keywords = new List<string>();
    /// <summary>
    /// Null by default, unlike the other lists.
    /// </summary>
    public List<string> subBrands = null;
    public List<string> packageImages = new List<string>();
    public List<string> lifestyleImages = new List<string>();
    public List<string> standardImages = new List<string>();
    public List<string> thumbnailImages = new List<string>();
    public List<CachedImage> cachedImages = new List<CachedImage>();

    public EBrand brand;

    public bool IsPurchaseable
    {
        get
        {
            // Both a SKU and a link must be non-empty.
            return !String.IsNullOrEmpty(sku) && !String.IsNullOrEmpty(link);
        }
    }

    public EBrand GetBrand()
    {
        return brand;
    }

    /// <summary>
    /// Builds a multi-line text dump in which each list ends with a trailing separator. For
    /// example, keywords x and y give "Keywords [x, y, ]". Lifestyle images and sub-brands are left
    /// out.
    /// </summary>
    public string DisplayData()
    {
        string data = string.Empty;
        data += "ID: " + id + "\n";
        data += "Title: " + title + "\n";
        data += "Age: " + age + "\n";
        data += "Brand: " + brand + "\n";
        data += "Description: " + description + "\n";
        data += "Gender: " + gender + "\n";
        data += "IsInCollection: " + isInCollection + "\n";
        data += "IsNew: " + isNew + "\n";
        data += "IsPurchaseable: " + IsPurchaseable + "\n";
        data += "IsWishlisted: " + isWishlisted + "\n";
        data += "Link: " + link + "\n";
        data += "MainImage: " + mainImage + "\n";
        data += "Price: " + price + "\n";
        data += "Segment: " + segment + "\n";
        data += "Serie: " + serie + "\n";
        data += "SKU: " + sku + "\n";
        data += "Year: " + year + "\n";

        if (keywords != null)
        {
            data += "Keywords [";
            for (int i = 0; i < keywords.Count; i++)
            {
                data += keywords[i] + ", ";
            }
            data += "]\n";
        }

        if (packageImages != null)
        {
            data += "Package Images [";
            for (int i = 0; i < packageImages.Count; i++)
            {
                data += packageImages[i] + ", ";
            }
            data += "]\n";
        }

        if (standardImages != null)
        {
            data += "Standard Images [";
            for (int i = 0; i < standardImages.Count; i++)
            {
                data += standardImages[i] + ", ";
            }
            data += "]\n";
        }

        if (thumbnailImages != null)
        {
            data += "Thumbnail Images [";
            for (int i = 0; i < thumbnailImages.Count; i++)
            {
                data += thumbnailImages[i] + ", ";
            }
            data += "]\n";
        }

        return data;
    }

    /// <summary>
    /// Disposes each cached image but leaves them in the list.
    /// </summary>
    public void Dispose()
    {
        for (int i = 0; i < cachedImages.Count; i++)
        {
            cachedImages[i].Dispose();
        }
    }

    public void LoadImages(LoadType loadType = LoadType.ALL)
    {
        // NONE matches no case and keeps both bounds at zero, so nothing loads.
        int loopStart = 0;
        int loopEnd = 0;
        switch (loadType)
        {
            case LoadType.ALL:
                {
                    loopStart = 0;
                    loopEnd = cachedImages.Count;
                }
                break;
            case LoadType.MAIN_ONLY:
                {
                    loopStart = 0;
                    loopEnd = 1;
                }
                break;
            case LoadType.SECONDARIES_ONLY:
                {
                    loopStart = 1;
                    loopEnd = cachedImages.Count;
                }
                break;
        }

        // Needed for MAIN_ONLY on an empty list, whose fixed end of 1 would otherwise read index
        // 0.
        if (cachedImages.Count > loopStart)
        {
            for (int i = loopStart; i < loopEnd; i++)
            {
                cachedImages[i].Load();
            }
        }
    }

    public bool IsMainImageLoaded()
    {
        // A product with no images counts as loaded.
        if (cachedImages.Count == 0)
        {
            return true;
        }

        return cachedImages[0].isLoaded;
    }

    /// <summary>
    /// The order decides index 0: the first thumbnail if there is one, otherwise the main image,
    /// then package, standard and lifestyle images.
    /// </summary>
    public void PrepareCachedImages()
    {
        List<string> allImages = new List<string>();
        allImages.AddRange(thumbnailImages);
        allImages.Add(mainImage);
        allImages.AddRange(packageImages);
        allImages.AddRange(standardImages);
        allImages.AddRange(lifestyleImages);

        for (int i = 0; i < allImages.Count; i++)
        {
            string url = allImages[i];
            // Null or empty URLs are skipped, as are strings that fail the well-formed URI check
            // below.
            if (string.IsNullOrEmpty(url))
            {
                continue;
            }

            if (Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
            {
                // Each URL is added once, so repeated calls do not grow the list; e.g. thumbnail
                // a, main image a and package image b yield [a, b].
                if (cachedImages.Where(x => x.url == url).ToList().Count == 0)
                {
                    // The flag is true only for the URL equal to the first thumbnail.
                    cachedImages.Add(new CachedImage(url, thumbnailImages.Count > 0 && url == thumbnailImages[0]));
                }
            }
        }
    }

    /// <summary>
    /// Uses the same ranges and empty-list guard as LoadImages, releasing instead of loading.
    /// </summary>
    public void ReleaseImages(LoadType loadType = LoadType.ALL)
    {
        int loopStart = 0;
        int loopEnd = 0;
        switch (loadType)
        {
            case LoadType.ALL:
                {
                    loopStart = 0;
                    loopEnd = cachedImages.Count;
                }
                break;
            case LoadType.MAIN_ONLY:
                {
                    loopStart = 0;
                    loopEnd = 1;
                }
                break;
            case LoadType.SECONDARIES_ONLY:
                {
                    loopStart = 1;
                    loopEnd = cachedImages.Count;
                }
                break;
        }

        if (cachedImages.Count > loopStart)
        {
            for (int i = loopStart; i < loopEnd; i++)
            {
                cachedImages[i].Release();
            }
        }
    }
}
