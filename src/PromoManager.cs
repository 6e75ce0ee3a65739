/*
 * Fetches promotional interstitials, and the promo campaign behind the first trivia one, from the
 * web API, and wraps the campaign's availability, pre-reservation, trivia start and trivia result
 * endpoints. GetPromo chains two calls: the interstitial list is parsed and filtered against
 * per-profile boot counters, and if a trivia interstitial carries a campaign id, that campaign is
 * fetched before OnGetPromo fires. Every request shares the static WebCallManager flags
 * IsProcessingRequest and IsChainingRequests, which each response handler clears, and registers a
 * retry on token refresh. The campaign endpoints read activeTriviaCampaign.id, so they depend on
 * GetPromo having loaded a campaign.
 */
using System;
using System.Collections.Generic;
using Serialization.Json;
using UnityEngine;

public class PromoManager : Manager<PromoManager>
{
	#region FIELDS
	/// <summary>
	/// Preference key for the dictionary that maps each interstitial nid to its boot counter;
	/// SetSelectedInterstitial writes it and SetInterstitialShown resets single entries.
	/// </summary>
	const string INTERSTITIAL_BOOTS_SAVE_ID = "INTERSTITIAL_BOOTS";
	/// <summary>
	/// Field names read from the API's JSON responses; nbBoot is parsed as an integer, and every
	/// other field is read as a string or an image URL.
	/// </summary>
	const string JSON_INTERSTITIAL                     = "vInterstitial";
	const string JSON_ID                               = "nid";
	const string JSON_LOGO                             = "logo";
	const string JSON_FEATURED_TITLE                   = "featuredTitle";
	const string JSON_SUBTITLE                         = "subtitle";
	const string JSON_IMAGE                            = "image";
	const string JSON_DESCRIPTION                      = "description";
	const string JSON_NOTES                            = "notes";
	const string JSON_CTA_TITLE                        = "ctaTitle";
	const string JSON_CAMPAIGN_ID                      = "promoCampaignId";
	const string JSON_PROMO_CAMPAIGN_TYPE              = "promoCampaignType";
	const string JSON_BOOT                             = "nbBoot";
	const string JSON_CAMPAIGN                         = "promoCampaign";
	const string JSON_TITLE                            = "title";
	const string JSON_RULES                            = "rules";
	const string JSON_NO_MORE_ITEM                     = "noMoreItem";
	const string JSON_CAMPAIGN_COMPLETED               = "campaignCompleted";
	const string JSON_CAMPAIGN_TYPE                    = "campaignType";
	const string JSON_INSTRUCTIONS                     = "instructions";
	const string JSON_REFUSED_POPUP                    = "refusedPopup";
	const string JSON_NAME                             = "name";
	const string JSON_MACHINE_NAME                     = "machine_name";
	const string JSON_VALUE                            = "value";

	/// <summary>
	/// Placeholders in the path templates below, replaced with the campaign id and the trivia
	/// result before each request.
	/// </summary>
	const string QUERY_ID                              = "[id]";
	const string QUERY_RESULT                          = "[result]";
	public const string PATH_GET_INTERSTITIALS         = "/api/interstitials";
	public const string PATH_GET_CAMPAIGN              = "/api/promo_campaign/[id]";
	public const string PATH_GET_AVAILABILITY          = "/api/promo_campaign/[id]/pass_reservation_availability";
	public const string PATH_POST_PRE_RESERVE          = "/api/promo_campaign/[id]/pre_reservation";
	public const string PATH_POST_TRIVIA_START         = "/api/promo_campaign/[id]/trivia_start";
	public const string PATH_POST_TRIVIA_RESULT        = "/api/promo_campaign/[id]/trivia_result/[result]";

    /// <summary>
    /// The first trivia interstitial found during selection; its promoCampaignId decides which
    /// campaign GetPromo fetches and also becomes that campaign's id.
    /// </summary>
    private Interstitial    activeTriviaInterstitial;
    /// <summary>
    /// The first non-trivia interstitial whose boot counter reached its nbBoot threshold during
    /// selection.
    /// </summary>
    private Interstitial    activeInterstitial;
    private PromoCampaign   activeTriviaCampaign;

    /// <summary>
    /// Set only once OnGetPromo has fired with an empty error; from then on GetPromo answers at
    /// once without a request, and nothing in this class resets it.
    /// </summary>
    private bool isPromoRequested   = false;
    #endregion

    #region EVENTS
    /// <summary>
    /// Fires once at the end of each GetPromo chain with the final error; an empty error means the
    /// chain finished without a request error.
    /// </summary>
    public static event WebCallManager.WebServiceCallbackEventHandler OnGetPromo;
    public static event SuccessEventHandler OnGetAvailability;
    public static event SuccessEventHandler OnPostPreReserve;
    public static event SuccessEventHandler OnPostTriviaStart;
    public static event SuccessEventHandler OnPostTriviaResult;
    #endregion

    #region DELEGATES
    /// <summary>
    /// Shared signature for the campaign endpoint events: success is true only when error is empty,
    /// though availability can also report false with an empty error.
    /// </summary>
    public delegate void SuccessEventHandler(bool success, string error);
    #endregion

    #region PROPERTIES
    public Interstitial ActiveTriviaInterstitial
    {
        get { return this.activeTriviaInterstitial; }
    }
    public Interstitial ActiveInterstitial
    {
        get { return this.activeInterstitial; }
    }
    public PromoCampaign ActiveTriviaCampaign
    {
        get { return this.activeTriviaCampaign; }
    }
    #endregion

    #region WEBCALL
    /// <summary>
    /// Starts the interstitial-then-campaign chain, or replays a stored success: after one
    /// successful run, later calls fire OnGetPromo with an empty error and keep the interstitials
    /// and campaign already chosen.
    /// </summary>
    public void GetPromo(float timeout = 10f)
    {
        if(this.isPromoRequested)
        {
            this.DispatchOnGetPromo(string.Empty);
            return;    
        }
        
        this.GetInterstitials(timeout, true);
    }
    /// <summary>
    /// Single exit of the GetPromo chain; it marks success first so the next GetPromo is answered
    /// from memory, then raises OnGetPromo if anyone listens.
    /// </summary>
    void DispatchOnGetPromo(string error)
    {
        if(string.IsNullOrEmpty(error))
        {
            this.isPromoRequested = true;
        }

        if(OnGetPromo != null)
        {
            OnGetPromo(error);
        }
    }


    #region GET INTERSTITIALS
    /// <summary>
    /// The guard lets the request through when nothing else is in flight, when a chain is running,
    /// or when the caller forces chaining; otherwise nothing is sent and no event fires. Setting
    /// IsChainingRequests lets the follow-up GetCampaign pass the same guard.
    /// </summary>
    void GetInterstitials(float timeout = 10f, bool forceChain = false)
    {
        if(!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests || forceChain)
        {
            if(forceChain)
            {
                WebCallManager.IsChainingRequests = true;
            }

            // After a token refresh the same request is repeated with the same arguments; a
            // refresh error ends the chain with an InvalidTokenException through the normal result
            // path.
            WebCallManager.OnRefreshToken += (error) => 
            {
                if(string.IsNullOrEmpty(error))
                {
                    this.GetInterstitials(timeout, forceChain);
                }
                else
                {
                    this.OnGetInterstitials(null, "InvalidTokenException");        
                }
            };

            string url_request = PATH_GET_INTERSTITIALS;
            Manager<WebCallManager>.Instance.WebServiceCall(
                GetInterstitialsCallResponse,
                url_request, 
                new Dictionary<string, string>(),
                timeout);
        }
    }
    /// <summary>
    /// Hands the raw response to WebCallManager with the Refresh_Token action; the parsed error and
    /// JSON arrive in GetInterstitialsProcessed.
    /// </summary>
    void GetInterstitialsCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, this.GetInterstitialsProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }
    void GetInterstitialsProcessed(string error, JsonData data)
    {
        // Both flags are cleared before branching, so the shared guard is free for the next
        // request, including the chained GetCampaign, whether or not this call failed.
        WebCallManager.IsChainingRequests   = false;
        WebCallManager.IsProcessingRequest  = false;
        if(string.IsNullOrEmpty(error))
        {
            OnGetInterstitials(this.JSONDataArrayToInterstitialList(data), error); 
        }
        else
        {
            OnGetInterstitials(null, error);
        }
    }

    /// <summary>
    /// Builds one Interstitial per non-null entry of the vInterstitial array; a missing or empty
    /// array yields an empty list. Fields absent from an entry keep their defaults, and nbBoot goes
    /// through int.Parse, so a non-integer value raises a FormatException.
    /// </summary>
    List<Interstitial> JSONDataArrayToInterstitialList(JsonData data)
    {
        List<Interstitial> interstitials = new List<Interstitial>();
        if(data[JSON_INTERSTITIAL] != null && data[JSON_INTERSTITIAL].Count > 0)
        {
            for(int i = 0; i < data[JSON_INTERSTITIAL].Count; i++)
            {
                JsonData item = data[JSON_INTERSTITIAL][i];
                if(item != null)
                {
                    Interstitial interstitial = new Interstitial();
                    if(item[JSON_ID] != null)
                    {
                        interstitial.nid = item[JSON_ID].ToString();
                    }
                    if(item[JSON_LOGO] != null)
                    {
                        interstitial.logo = new CachedImage(item[JSON_LOGO].ToString(), false);
                    }
                    if(item[JSON_FEATURED_TITLE] != null)
                    {
                        interstitial.featuredTitle = item[JSON_FEATURED_TITLE].ToString();
                    }
                    if(item[JSON_SUBTITLE] != null)
                    {
                        interstitial.subtitle = item[JSON_SUBTITLE].ToString();
                    }
                    if(item[JSON_IMAGE] != null)
                    {
                        interstitial.image = new CachedImage(item[JSON_IMAGE].ToString(), false);
                    }
                    if(item[JSON_DESCRIPTION] != null)
                    {
                        interstitial.description = item[JSON_DESCRIPTION].ToString();
                    }
                    if(item[JSON_NOTES] != null)
                    {
                        interstitial.notes = item[JSON_NOTES].ToString();
                    }
                    if(item[JSON_CTA_TITLE] != null)
                    {
                        interstitial.ctaTitle = item[JSON_CTA_TITLE].ToString();
                    }
                    if(item[JSON_CAMPAIGN_ID] != null)
                    {
                        interstitial.promoCampaignId = item[JSON_CAMPAIGN_ID].ToString();
                    }
                    if(item[JSON_PROMO_CAMPAIGN_TYPE] != null)
                    {
                        interstitial.promoCampaignType = item[JSON_PROMO_CAMPAIGN_TYPE].ToString();
                    }
                    if(item[JSON_BOOT] != null)
                    {
                        interstitial.nbBoot = int.Parse(item[JSON_BOOT].ToString());
                    }
                    interstitials.Add(interstitial);
                }
            }
        }
        return interstitials;
    }

    /// <summary>
    /// Every failure path passes a null list together with a non-empty error, and the error test
    /// runs first, so Count is never read on null. An empty list with no error ends the chain as a
    /// success with nothing selected.
    /// </summary>
    void OnGetInterstitials(List<Interstitial> interstitials, string error)
    {
        if(string.IsNullOrEmpty(error) && interstitials.Count > 0)
        {
            this.SetSelectedInterstitial(interstitials);

            // Without a trivia interstitial or a campaign id there is nothing more to fetch, so
            // the chain ends here; otherwise it continues with forceChain set so GetCampaign
            // passes the request guard.
            if(activeTriviaInterstitial == null || string.IsNullOrEmpty(this.activeTriviaInterstitial.promoCampaignId))
            {
                this.DispatchOnGetPromo(error);
            }
            else
            {
                this.GetCampaign(this.activeTriviaInterstitial.promoCampaignId, 10f, true);
            }
        }
        else 
        {
            this.DispatchOnGetPromo(error);
        }
    }
    #endregion

    #region GET CAMPAIGN
    /// <summary>
    /// Same guard and retry pattern as GetInterstitials, with id substituted into the path; for
    /// example, id 42 gives /api/promo_campaign/42.
    /// </summary>
    void GetCampaign(string id, float timeout = 10f, bool forceChain = false)
    {
        if(!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests || forceChain)
        {
            if(forceChain)
            {
                WebCallManager.IsChainingRequests = true;
            }

            WebCallManager.OnRefreshToken += (error) =>
            {
                if(string.IsNullOrEmpty(error))
                {
                    this.GetCampaign(id, timeout, forceChain);
                }
                else
                {   
                    this.OnGetCampaign(null, "InvalidTokenException");
                }
            };

            string url_request = PATH_GET_CAMPAIGN.Replace(QUERY_ID, id);
            Manager<WebCallManager>.Instance.WebServiceCall(
                GetCampaignCallResponse,
                url_request,
                new Dictionary<string, string>(), 
                timeout);
        }
    }
    void GetCampaignCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, this.GetCampaignProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }
    void GetCampaignProcessed(string error, JsonData data)
    {
        WebCallManager.IsChainingRequests   = false;
        WebCallManager.IsProcessingRequest  = false;
        if(string.IsNullOrEmpty(error))
        {
            this.OnGetCampaign(this.JSONDataToCampaign(data), error);
        }
        else
        {
            this.OnGetCampaign(null, error);
        }
    }

    /// <summary>
    /// Reads the promoCampaign object and returns null when it is absent; each optional field is
    /// copied only when present. Nested items and the type go through helpers that return null when
    /// their required title or name is missing.
    /// </summary>
    PromoCampaign JSONDataToCampaign(JsonData data)
    {
        if(data[JSON_CAMPAIGN] != null)
        {
            PromoCampaign campaign = new PromoCampaign();
            if(data[JSON_CAMPAIGN][JSON_TITLE] != null)
            {
                campaign.title = data[JSON_CAMPAIGN][JSON_TITLE].ToString();
            }
            if(data[JSON_CAMPAIGN][JSON_LOGO] != null)
            {
                campaign.logo = new CachedImage(data[JSON_CAMPAIGN][JSON_LOGO].ToString(), false);
            }
            if(data[JSON_CAMPAIGN][JSON_RULES] != null)
            {
                campaign.rules = data[JSON_CAMPAIGN][JSON_RULES].ToString();
            }
            if(data[JSON_CAMPAIGN][JSON_NO_MORE_ITEM] != null)
            {
                campaign.noMoreItem = this.JSONDataToCampaignItem(data[JSON_CAMPAIGN][JSON_NO_MORE_ITEM]);
            }
            if(data[JSON_CAMPAIGN][JSON_CAMPAIGN_COMPLETED] != null)
            {
                campaign.campaignCompleted = this.JSONDataToCampaignItem(data[JSON_CAMPAIGN][JSON_CAMPAIGN_COMPLETED]);
            }
            if(data[JSON_CAMPAIGN][JSON_CAMPAIGN_TYPE] != null)
            {
                campaign.campaignType = this.JSONDataToCampaignType(data[JSON_CAMPAIGN][JSON_CAMPAIGN_TYPE]);
            }
            if(data[JSON_CAMPAIGN][JSON_INSTRUCTIONS] != null)
            {
                campaign.instructions = data[JSON_CAMPAIGN][JSON_INSTRUCTIONS].ToString();
            }
            if(data[JSON_CAMPAIGN][JSON_REFUSED_POPUP] != null)
            {
                campaign.refusedPopup = this.JSONDataToCampaignItem(data[JSON_CAMPAIGN][JSON_REFUSED_POPUP]);
            }
            return campaign;
        }
        return null;
    }

    /// <summary>
    /// A title is required: an object without one yields null even if description, image or
    /// ctaTitle are present.
    /// </summary>
    CampaignItem JSONDataToCampaignItem(JsonData data)
    {
        if(data[JSON_TITLE] != null)
        {
            CampaignItem item = new CampaignItem();
            item.title = data[JSON_TITLE].ToString();

            if(data[JSON_DESCRIPTION] != null)
            {
                item.description = data[JSON_DESCRIPTION].ToString();
            }
            if(data[JSON_IMAGE] != null)
            {
                item.image = new CachedImage(data[JSON_IMAGE].ToString(), false);
            }
            if(data[JSON_CTA_TITLE] != null)
            {
                item.ctaTitle = data[JSON_CTA_TITLE].ToString();
            }
            return item;
        }
        return null;
    }

    /// <summary>
    /// A name is required; machine_name is optional and stays unset when missing.
    /// </summary>
    CampaignType JSONDataToCampaignType(JsonData data)
    {
        if(data[JSON_NAME] != null)
        {
            CampaignType type = new CampaignType();
            type.name = data[JSON_NAME].ToString();

            if(data[JSON_MACHINE_NAME] != null)
            {
                type.machine_name = data[JSON_MACHINE_NAME].ToString();
            }

            return type;

        }
        return null;
    }

    /// <summary>
    /// A null campaign with no error still ends the chain as a success and leaves any earlier
    /// activeTriviaCampaign in place. The id comes from the trivia interstitial rather than the
    /// response, because the parser never reads one.
    /// </summary>
    void OnGetCampaign(PromoCampaign campaign, string error)
    {
        if(string.IsNullOrEmpty(error) && campaign != null)
        {
            this.activeTriviaCampaign       = campaign;
            this.activeTriviaCampaign.id    = this.activeTriviaInterstitial.promoCampaignId;
        }

        this.DispatchOnGetPromo(error);
    }
    #endregion

    #region GET AVAILABILITY
    /// <summary>
    /// Precondition: activeTriviaCampaign must have been set by a completed GetPromo, since its id
    /// fills the path. Uses the same guard and retry pattern, and the outcome arrives through
    /// OnGetAvailability.
    /// </summary>
    public void GetAvailability(float timeout = 10f, bool forceChain = false)
    {
        if(!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests || forceChain)
        {
            if(forceChain)
            {
                WebCallManager.IsChainingRequests = true;
            }

            WebCallManager.OnRefreshToken += (error) =>
            {
                if(string.IsNullOrEmpty(error))
                {
                    this.GetAvailability(timeout, forceChain);
                }
                else
                {   
                    this.DispatchOnGetAvailability(false, "InvalidTokenException");
                }
            };

            string url_request = PATH_GET_AVAILABILITY.Replace(QUERY_ID, this.activeTriviaCampaign.id);
            Manager<WebCallManager>.Instance.WebServiceCall(
                GetAvailabilityCallResponse,
                url_request,
                new Dictionary<string, string>(), 
                timeout);
        }
    }
    void GetAvailabilityCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, this.GetAvailabilityProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }
    /// <summary>
    /// Availability is true only when the value field reads "true" in any letter case, e.g. "True";
    /// a missing value or any other text reports false, with the error left empty when the call
    /// itself succeeded.
    /// </summary>
    void GetAvailabilityProcessed(string error, JsonData data)
    {
        WebCallManager.IsChainingRequests   = false;
        WebCallManager.IsProcessingRequest  = false;
        if(string.IsNullOrEmpty(error) && data[JSON_VALUE] != null)
        {
            bool isAvailable = data[JSON_VALUE].ToString().ToLower() == "true";
            this.DispatchOnGetAvailability(isAvailable, error);
        }
        else
        {
            this.DispatchOnGetAvailability(false, error);
        }
    }

    /// <summary>
    /// The null check keeps the dispatch from throwing when no handler is subscribed to the event.
    /// </summary>
    void DispatchOnGetAvailability(bool isAvailable, string error)
    {
        if(PromoManager.OnGetAvailability != null)
        {
            OnGetAvailability(isAvailable, error);
        }
    }
    #endregion

    #region POST PRE RESERVE
    /// <summary>
    /// Posts to the pre_reservation endpoint of the active campaign; success means only that the
    /// call returned no error, since the response body is not read.
    /// </summary>
    public void PostPreReserve(float timeout = 10f, bool forceChain = false)
    {
        if(!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests || forceChain)
        {
            if(forceChain)
            {
                WebCallManager.IsChainingRequests = true;
            }

            WebCallManager.OnRefreshToken += (error) =>
            {   
                if(string.IsNullOrEmpty(error))
                {
                    this.PostPreReserve(timeout, forceChain);
                }
                else
                {
                    this.DispatchOnPostPreReserve(false, "InvalidTokenException");
                }
            };

            // The form holds a single fixed placeholder field; everything the endpoint needs is
            // carried in the URL path.
            WWWForm form = new WWWForm();
            form.AddField("padding", "padding");

            string url_request = PATH_POST_PRE_RESERVE.Replace(QUERY_ID, this.activeTriviaCampaign.id);
            Manager<WebCallManager>.Instance.WebServiceCall(
                PostPreReserveCallResponse,
                url_request,
                form,
                new Dictionary<string, string>(), 
                timeout);
        }
    }
    void PostPreReserveCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, this.PostPreReserveProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }
    void PostPreReserveProcessed(string error, JsonData data)
    {
        WebCallManager.IsChainingRequests   = false;
        WebCallManager.IsProcessingRequest  = false;
        if(string.IsNullOrEmpty(error))
        {
            this.DispatchOnPostPreReserve(true, error);
        }
        else
        {
            this.DispatchOnPostPreReserve(false, error);
        }
    }

    void DispatchOnPostPreReserve(bool success, string error)
    {
        if(OnPostPreReserve != null)
        {
            OnPostPreReserve(success, error);
        }
    }
    #endregion

    #region POST TRIVIA START
    /// <summary>
    /// Same shape as PostPreReserve, against the trivia_start endpoint; OnPostTriviaStart reports
    /// whether the call returned without error.
    /// </summary>
    public void PostTriviaStart(float timeout = 10f, bool forceChain = false)
    {
        if(!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests || forceChain)
        {
            if(forceChain)
            {
                WebCallManager.IsChainingRequests = true;
            }

            WebCallManager.OnRefreshToken += (error) =>
            {   
                if(string.IsNullOrEmpty(error))
                {
                    this.PostTriviaStart(timeout, forceChain);
                }
                else
                {
                    this.DispatchOnPostTriviaStart(false, "InvalidTokenException");
                }
            };

            WWWForm form = new WWWForm();
            form.AddField("padding", "padding");

            string url_request = PATH_POST_TRIVIA_START.Replace(QUERY_ID, this.activeTriviaCampaign.id);
            Manager<WebCallManager>.Instance.WebServiceCall(
                PostTriviaStartCallResponse,
                url_request,
                form,
                new Dictionary<string, string>(), 
                timeout);
        }
    }
    void PostTriviaStartCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, this.PostTriviaStartProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }
    void PostTriviaStartProcessed(string error, JsonData data)
    {
        WebCallManager.IsChainingRequests   = false;
        WebCallManager.IsProcessingRequest  = false;
        if(string.IsNullOrEmpty(error))
        {
            this.DispatchOnPostTriviaStart(true, error);
        }
        else
        {
            this.DispatchOnPostTriviaStart(false, error);
        }
    }

    void DispatchOnPostTriviaStart(bool success, string error)
    {
        if(OnPostTriviaStart != null)
        {
            OnPostTriviaStart(success, error);
        }
    }
    #endregion

    #region POST TRIVIA RESULT
    /// <summary>
    /// success is written into the path with bool.ToString, so campaign 42 and a passed trivia give
    /// /api/promo_campaign/42/trivia_result/True. A retry after a token refresh resends the same
    /// result.
    /// </summary>
    public void PostTriviaResult(bool success, float timeout = 10f, bool forceChain = false)
    {
        if(!WebCallManager.IsProcessingRequest || WebCallManager.IsChainingRequests || forceChain)
        {
            if(forceChain)
            {
                WebCallManager.IsChainingRequests = true;
            }

            WebCallManager.OnRefreshToken += (error) =>
            {   
                if(string.IsNullOrEmpty(error))
                {
                    this.PostTriviaResult(success, timeout, forceChain);
                }
                else
                {
                    this.DispatchOnPostTriviaResult(false, "InvalidTokenException");
                }
            };

            WWWForm form = new WWWForm();
            form.AddField("padding", "padding");

            string url_request = PATH_POST_TRIVIA_RESULT.Replace(QUERY_ID, this.activeTriviaCampaign.id).Replace(QUERY_RESULT, success.ToString());
            Manager<WebCallManager>.Instance.WebServiceCall(
                PostTriviaResultCallResponse,
                url_request,
                form,
                new Dictionary<string, string>(), 
                timeout);
        }
    }
    void PostTriviaResultCallResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, this.PostTriviaResultProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }
    void PostTriviaResultProcessed(string error, JsonData data)
    {
        WebCallManager.IsChainingRequests   = false;
        WebCallManager.IsProcessingRequest  = false;
        if(string.IsNullOrEmpty(error))
        {
            this.DispatchOnPostTriviaResult(true, error);
        }
        else
        {
            this.DispatchOnPostTriviaResult(false, error);
        }
    }

    void DispatchOnPostTriviaResult(bool success, string error)
    {
        if(OnPostTriviaResult != null)
        {
            OnPostTriviaResult(success, error);
        }
    }
    #endregion
    #endregion

    #region INTERSTITIAL SELECTION    
    /// <summary>
    /// Counts boots per interstitial nid in the profile and picks what to show. An nid seen for the
    /// first time starts at its nbBoot, so the increment puts it at nbBoot+1 and it qualifies at
    /// once. A known nid with nbBoot 0 is skipped entirely. Otherwise, with nbBoot 3 after a reset
    /// to 0, the counter reaches 1, 2, then 3 and qualifies on the third pass. The first trivia
    /// item becomes activeTriviaInterstitial and may show only once its counter qualifies; the
    /// first qualifying non-trivia item becomes activeInterstitial.
    /// </summary>
    void SetSelectedInterstitial(List<Interstitial> interstitials)
    {
        Dictionary<string, int> interstitialBoots = new Dictionary<string, int>();
        if(Preference.ActiveProfile.HasKey(INTERSTITIAL_BOOTS_SAVE_ID))
        {
            interstitialBoots = Preference.ActiveProfile.GetValue<Dictionary<string, int>>(INTERSTITIAL_BOOTS_SAVE_ID);
        }

        for(int i = 0; i < interstitials.Count; i++)
        {
            if(interstitialBoots.ContainsKey(interstitials[i].nid))
            {
                if(interstitials[i].nbBoot == 0)
                {
                    continue;
                }
            }
            else
            {
                interstitialBoots[interstitials[i].nid] = interstitials[i].nbBoot;
            }

            if(interstitials[i].IsTrivia && activeTriviaInterstitial == null)
            {
                this.activeTriviaInterstitial = interstitials[i];
                this.activeTriviaInterstitial.canShow = false;
            }

            interstitialBoots[interstitials[i].nid]++;
            if(interstitialBoots[interstitials[i].nid] >= interstitials[i].nbBoot)
            {
                // activeTriviaInterstitial is non-null here for any trivia item, because the first
                // one was stored above; later trivia items only advance their own counters.
                if(interstitials[i].IsTrivia && this.activeTriviaInterstitial.nid == interstitials[i].nid)
                {
                    this.activeTriviaInterstitial.canShow = true;
                }
                else if(!interstitials[i].IsTrivia && this.activeInterstitial == null)
                {
                    this.activeInterstitial = interstitials[i];
                }
            }
        }

        // Counters are saved even when nothing qualified, so every selection pass advances them.
        Preference.ActiveProfile.SetValue(INTERSTITIAL_BOOTS_SAVE_ID, interstitialBoots);
        Preference.Save();
    }

    /// <summary>
    /// Resets the item's counter to 0, so it waits nbBoot more selection passes before it qualifies
    /// again. The stored dictionary is read without a key check, so SetSelectedInterstitial must
    /// have saved it first.
    /// </summary>
    public void SetInterstitialShown(Interstitial interstitial)
    {
        interstitial.isShown = true;

        Dictionary<string, int> interstitialBoots = Preference.ActiveProfile.GetValue<Dictionary<string, int>>(INTERSTITIAL_BOOTS_SAVE_ID);
        interstitialBoots[interstitial.nid] = 0;
        Preference.ActiveProfile.SetValue(INTERSTITIAL_BOOTS_SAVE_ID, interstitialBoots);
        Preference.Save();
    }

    #endregion
}
