/*
 * One message of a promo campaign (no more items, completed, refused): texts and an image.
 */

public class CampaignItem
{
    public string title;
    public string description;
    public string ctaTitle;
    public CachedImage image;

    public void ReleaseImage()
    {
        if (image != null)
            image.Dispose();
    }
}
