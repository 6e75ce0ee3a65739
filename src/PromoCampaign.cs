/*
 * A promo campaign as the server describes it: texts, logo, its messages and its type.
 */
using System.Collections;

public class PromoCampaign
{
    public string id;
    public string title;
    public string rules;
    public string instructions;
    public CachedImage logo;
    public CampaignItem noMoreItem;
    public CampaignItem campaignCompleted;
    public CampaignItem refusedPopup;
    public CampaignType campaignType;

    /// <summary>
    /// Downloads the logo; run as a coroutine, it ends once the logo is loaded.
    /// </summary>
    public IEnumerator LoadImage()
    {
        if (logo == null)
            yield break;

        logo.Load();
        while (!logo.isLoaded)
            yield return null;
    }

    public void ReleaseImage()
    {
        if (logo != null)
            logo.Dispose();
    }
}
