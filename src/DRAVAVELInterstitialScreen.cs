/*
 * Shows a promotional interstitial and, for trivia ones, controls entry to the trivia game. Setup
 * marks the interstitial as shown, fills its texts, loads the interstitial and campaign images in
 * turn, and clears the processing flag. The call-to-action of a trivia interstitial checks
 * availability and then takes a pre-reservation; only when both succeed does it open the trivia
 * selection screen and close itself. Either failure shows the campaign's no-more-item popup. Other
 * interstitials just close.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

public class DRAVAVELInterstitialScreen : View {

    #region Public API

    #endregion
    
    #region Inspector API
    [SerializeField]
    RawImage logoImg;
    
    [SerializeField] 
    TMPro.TextMeshProUGUI titleTmp;
    
    [SerializeField]
    RawImage exclusiveImg;

    [SerializeField]
    TMPro.TextMeshProUGUI descTmp;

    [SerializeField]
    TMPro.TextMeshProUGUI noteTmp;

    [SerializeField] 
    TMPro.TextMeshProUGUI ctaTmp;

    [SerializeField]
    UButton ctaBtn;

    [SerializeField]
    UButton rulesBtn;

    [SerializeField]
    UButton closeBtn;
    #endregion
    
    #region Private
    /// <summary>
    /// Given in Init and used by every step; its image is released on destroy.
    /// </summary>
    Interstitial interstitialInfo;
    /// <summary>
    /// The active trivia campaign, which may be null; the close paths release its image.
    /// </summary>
    PromoCampaign campaignInfo;
    #endregion

    #region View implementation

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        LocalyticsManager.TagScreen("interstitial_screen");

        // Any other info type makes info null, and the next line throws.
        DRAVAVELInterstitialScreenInfo info = viewInfo as DRAVAVELInterstitialScreenInfo;
        interstitialInfo = info.interstitial;

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("screen_views", "interstitial_screen");
        attributes.Add("interstitial_type", interstitialInfo.promoCampaignType);
        LocalyticsManager.TagEvent("screen_views", attributes);

        StartCoroutine(Start_routine());
    }

    IEnumerator Start_routine ()
    {
        // Consume the current shown
        Manager<PromoManager>.Instance.SetInterstitialShown(interstitialInfo);

        // SetInterstitialShown has already run, so the interstitial counts as shown even if the
        // view closes before loading ends.
        campaignInfo = Manager<PromoManager>.Instance.ActiveTriviaCampaign;

        titleTmp.text = interstitialInfo.featuredTitle + "\n" + interstitialInfo.subtitle;
        descTmp.text = interstitialInfo.description;
        // Regex.Unescape turns escape sequences in the notes, such as \n, into real characters.
        noteTmp.text = Regex.Unescape(interstitialInfo.notes);
        ctaTmp.text = interstitialInfo.ctaTitle;

        // The rules button applies only to trivia interstitials.
        if (!interstitialInfo.IsTrivia)
        {
            rulesBtn.gameObject.SetActive(false);
        }

        // Images load one after the other, while the texts are already visible.
        yield return StartCoroutine(interstitialInfo.LoadImage());
        if (campaignInfo != null)
        {
            yield return StartCoroutine(campaignInfo.LoadImage());
        }

        // A missing image leaves the prefab texture and colour.
        if (interstitialInfo.logo != null)
        {
            logoImg.texture = interstitialInfo.logo.texture;
            logoImg.color = Color.white;
        }
        if (interstitialInfo.image != null)
        {
            exclusiveImg.texture = interstitialInfo.image.texture;
            exclusiveImg.color = Color.white;
        }

        // Stop the processing
        ProcessingModal.ForceDisplay = false;
    }
    #endregion
    
    #region GameObject API

    void OnDestroy () {
        interstitialInfo.ReleaseImage();
    }

    /// <summary>
    /// Locks the buttons without the loading overlay; they are restored when the rules popup
    /// closes.
    /// </summary>
    public void OnRulesClicked () {
        ChangeScreen(false);

        UIManager.OnClosedView += OnRulesClosed;
        UIManager.ShowView<DRAVAVELRulesPopup>(ViewLayers.Modal);
    }

    void OnRulesClosed (IView screen, IViewInfo viewInfo)
    {
        if (screen.GetType() == typeof(DRAVAVELRulesPopup))
        {
            UIManager.OnClosedView -= OnRulesClosed;

            BackOnScreen();
        }
    }

    public void OnCtaClicked () {

        // Each step below unsubscribes its own handler before acting, so a repeated reply is
        // ignored.
        if (interstitialInfo.IsTrivia)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("cta_click", interstitialInfo.ctaTitle);
            LocalyticsManager.TagEvent("interstitial", attributes);

            ChangeScreen(true);

            // Availability is checked first, then pre-reservation; both requests take a 10 second
            // argument.
            PromoManager.OnGetAvailability += OnGetAvailability;
            // Test to see is the user is applicable for trivia
            Manager<PromoManager>.Instance.GetAvailability(10f);
        }
        else
        {
            OnClose();
        }
    }

    void OnGetAvailability (bool success, string error)
    {
        PromoManager.OnGetAvailability -= OnGetAvailability;

        if (success)
        {
            PromoManager.OnPostPreReserve += OnPostPreReserve;
            // Check if we can still take the preReservation spot
            Manager<PromoManager>.Instance.PostPreReserve(10f);
        }
        else
        {
            ShowNoPass();
        }
    }

    void OnPostPreReserve (bool success, string error)
    {
        PromoManager.OnPostPreReserve -= OnPostPreReserve;

        if (success)
        {
            ShowTrivia();
        }
        else
        {
            ShowNoPass();
        }
    }

    void ShowTrivia ()
    {
        UIManager.OnShowedView += OnTriviaShowed;
        UIManager.ShowView<DRAVAVELTriviaSelectionScreen>(ViewLayers.Prompt);
    }

    void OnTriviaShowed ( IView screen, IViewInfo viewInfo)
    {
        // The interstitial closes only once the trivia selection screen is shown, so the new
        // screen is up before this one goes.
        if (screen.GetType() == typeof(DRAVAVELTriviaSelectionScreen))
        {
            UIManager.OnShowedView -= OnTriviaShowed;

            Close();
        }
    }

    /// <summary>
    /// Built from the campaign's no-more-item texts, so campaignInfo must be set on this path.
    /// </summary>
    void ShowNoPass ()
    {
        DRAVAVELGenericPopupInfo info = new DRAVAVELGenericPopupInfo(campaignInfo.noMoreItem.title, campaignInfo.noMoreItem.description, campaignInfo.noMoreItem.ctaTitle);
        UIManager.OnClosedView += OnNoPassClosed;
        UIManager.ShowView<DRAVAVELGenericPopup>(ViewLayers.Modal, info);
    }

    void OnNoPassClosed ( IView screen, IViewInfo viewInfo)
    {
        // When any generic popup closes, this releases the campaign image and closes the screen;
        // the buttons stay locked because the screen goes away.
        if (screen.GetType() == typeof(DRAVAVELGenericPopup))
        {
            UIManager.OnClosedView -= OnNoPassClosed;

            // Release the campaign image
            campaignInfo.ReleaseImage();

            Close();
        }
    }

    public void OnClose () {

        // The campaign image is released only when a campaign exists.
        if (campaignInfo != null)
        {
            campaignInfo.ReleaseImage();
        }

        Close();
    }
    #endregion

    void Close () {
        UIManager.CloseView(this);
    }

    /// <summary>
    /// Always locks the buttons; the loading overlay is shown only for the network steps.
    /// </summary>
    void ChangeScreen ( bool displayLoading)
    {
        LockInput(true);

        if (displayLoading)
        {
            ProcessingModal.ForceDisplay = true;
            UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);
        }
    }

    /// <summary>
    /// Used after the rules popup; it unlocks the buttons and clears the processing flag.
    /// </summary>
    void BackOnScreen ()
    {
        LockInput(false);

        ProcessingModal.ForceDisplay = false;
    }


    void LockInput ( bool isLocked)
    {
        ctaBtn.enabled = !isLocked;
        rulesBtn.enabled = !isLocked;
        closeBtn.enabled = !isLocked;
    }
}

public class DRAVAVELInterstitialScreenInfo : IViewInfo
{
    public Interstitial interstitial;

    public DRAVAVELInterstitialScreenInfo ( Interstitial interstitial)
    {
        this.interstitial = interstitial;
    }
}
