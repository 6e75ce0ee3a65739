/*
 * A promotional screen shown at start-up after a number of boots (nbBoot). A trivia interstitial
 * belongs to a trivia campaign and is shown only once PromoManager allows it (canShow); any
 * interstitial is shown at most once (isShown).
 */
using System.Collections;

public class Interstitial
{
    private const string TRIVIA = "trivia";

    public string nid;
    public string featuredTitle;
    public string subtitle;
    public string description;
    public string notes;
    public string ctaTitle;
    public string promoCampaignId;
    public string promoCampaignType;
    public CachedImage logo;
    public CachedImage image;
    public int nbBoot;
    public bool canShow = true;
    public bool isShown;

    public bool IsTrivia
    {
        get { return !string.IsNullOrEmpty(promoCampaignType) && promoCampaignType.ToLower().Contains(TRIVIA); }
    }

    public bool CanDisplay
    {
        get { return canShow && !isShown; }
    }

    /// <summary>
    /// Downloads the logo and the image; run as a coroutine, it ends once both are loaded.
    /// </summary>
    public IEnumerator LoadImage()
    {
        if (logo != null)
            logo.Load();
        if (image != null)
            image.Load();

        while ((logo != null && !logo.isLoaded) || (image != null && !image.isLoaded))
            yield return null;
    }

    public void ReleaseImage()
    {
        if (logo != null)
            logo.Dispose();
        if (image != null)
            image.Dispose();
    }
}
