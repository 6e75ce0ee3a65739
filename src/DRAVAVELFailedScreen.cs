/*
 * Shows the failed-trivia screen. Texts come from the active campaign's refused item, and the logo
 * comes from the selected brand, with a random brand for any other value. It clears the processing
 * flag once filled, releases both campaign images when destroyed, and closes through OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using Localization;
using System.Collections.Generic;

public class DRAVAVELFailedScreen : View {

    #region Public API

    #endregion

    #region Inspector API

    [SerializeField]
    RawImage logoImg;

    [SerializeField]
    Texture transformerTex;

    [SerializeField]
    Texture mlpTex;

    [SerializeField]
    Texture starWarsTex;

    [SerializeField]
    Texture marvelTex;

    [SerializeField]
    TMPro.TextMeshProUGUI titleTmp;

    [SerializeField]
    TMPro.TextMeshProUGUI descTmp;

    [SerializeField]
    TMPro.TextMeshProUGUI ctaTmp;

    #endregion

    #region Private

    #endregion

    #region View implementation
    /// <summary>
    /// Setup runs in Start rather than an Init override, so no view info is read.
    /// </summary>
    void Start () {
        LocalyticsManager.TagScreen("trivia_failed_screen");

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("screen_views", "trivia_failed_screen");
        LocalyticsManager.TagEvent("screen_views", attributes);

        CampaignItem item = Manager<PromoManager>.Instance.ActiveTriviaCampaign.refusedPopup;

        titleTmp.text = item.title;
        descTmp.text = item.description;
        ctaTmp.text = item.ctaTitle;

        logoImg.texture = getBrandTexture(Manager<TriviaManager>.Instance.SelectedBrand);
        logoImg.color = Color.white;

        ProcessingModal.ForceDisplay = false;
    }

    /// <summary>
    /// Same mapping as the completed screen: a named brand returns its texture, and any other value
    /// recurses once with one of the four picked by Random.Range(0, 4).
    /// </summary>
    Texture getBrandTexture (EBrand brand)
    {
        switch (brand)
        {
            case EBrand.MARVEL:
                return marvelTex;

            case EBrand.MY_LITTLE_PONY:
                return mlpTex;

            case EBrand.STAR_WARS:
                return starWarsTex;

            case EBrand.TRANSFORMERS:
                return transformerTex;

            default:
                List<EBrand> brandCache = new List<EBrand>(new EBrand[] { EBrand.MARVEL, EBrand.MY_LITTLE_PONY, EBrand.STAR_WARS, EBrand.TRANSFORMERS });
                return getBrandTexture(brandCache[Random.Range(0, brandCache.Count)]);
        }
    }

    #endregion

    #region GameObject API

    /// <summary>
    /// Releases both the campaign image and the refused item's image.
    /// </summary>
    void OnDestroy () {
        Manager<PromoManager>.Instance.ActiveTriviaCampaign.ReleaseImage();
        Manager<PromoManager>.Instance.ActiveTriviaCampaign.refusedPopup.ReleaseImage();
    }

    public void OnClose () {
        UIManager.CloseView(this);
    }
    #endregion

}
