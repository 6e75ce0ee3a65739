/*
 * Gives the app one place to send analytics. The string constants are event, screen and popup
 * names. TagEvent records an event with optional string attributes, and TagScreen records a screen
 * view. Each uploads right after tagging, so nothing waits for a later batch.
 */
using UnityEngine;
using LocalyticsUnity;
using System.Collections.Generic;

public class LocalyticsManager : Manager<LocalyticsManager>
{
    /*TRACKING EVENTS*/
    public const string JOIN_NOW = "join_now_click";
    public const string SIGN_IN = "sign_in_click";
    public const string FACEBOOK_SIGN_IN = "facebook_sign_in_click";
    public const string EXPLORE_RALRELIA = "explore_ralrelia_new_products_click";
    public const string LOAD_MORE = "load_more_click";
    public const string FILTER_SELECTION = "filter_selection";
    public const string ADD_TO_CART = "add_to_cart";
    public const string ADD_TO_COLLECTION = "add_to_collection";
    public const string ADD_TO_WISHLIST = "add_to_wishlist";
    public const string SEARCH_RESULT = "search_results";
    public const string SCAN = "scan_your_item";
    public const string SELECT_BRAND = "select_a_brand";
    public const string FREE_SEARCH = "free_search_result";
    public const string NAVIGATION_CLICK = "bottom_nav_click";
    public const string PRODUCT_SELECTED = "product_selected";
    public const string COLLECTION_BRAND = "my_collection_brand";
    public const string COLLECTION_PRODUCT = "my_collection_product";
    public const string PROFILE_CREATED = "profile_created";
    public const string SCREEN_VIEWED = "screen_views";    
    public const string TRIVIA = "trivia";
    public const string TRIVIA_CODE = "trivia_code_saved";
    public const string TRIVIA_QUESTION = "trivia_questions";
    public const string INTERSTITIAL = "interstitial";

    /*SCREENS*/
    public const string ADD_A_TOY_SCREEN = "add_a_toy_screen";
    public const string ADD_A_TOY_RESULT_SCREEN = "add_a_toy_result_screen";
    public const string COLLECTION_SCREEN = "collection_screen";
    public const string COLLECTION_BRAND_RESULT_SCREEN = "collection_brand_result_screen";
    public const string EDIT_PROFILE_SCREEN = "edit_profile_screen";
    public const string FORGOT_PASSWORD_SCREEN = "forgot_password_screen";
    public const string HOME_SCREEN = "home_screen";
    public const string ONBOARDING_SCREEN = "onboarding_screen";
    public const string PRODUCT_DETAIL_SCREEN = "product_detail_screen";
    public const string PROFILE_SCREEN = "profile_screen";
    public const string REGISTER_SCREEN = "register_screen";
    public const string SCAN_SCREEN = "scan_screen";
    public const string SCAN_FAILED_SCREEN = "scan_failed_screen";
    public const string SEARCH_RESULT_SCREEN = "search_result_screen";
    public const string SIGN_IN_SCREEN = "sign_in_screen";
    public const string SPLASHSCREEN_SCREEN = "splashscreen_screen";
    public const string WISHLIST_SCREEN = "wishlist_screen";
    public const string INTERSTITIAL_SCREEN = "interstitial_screen";
    public const string TRIVIA_SELECTION_SCREEN = "trivia_selection_screen";
    public const string TRIVIA_SCREEN = "trivia_screen";
    public const string TRIVIA_COMPLETED_SCREEN = "trivia_completed_screen";
    public const string TRIVIA_FAILED_SCREEN = "trivia_failed_screen";

    /*POPUPS*/
    public const string RULES_POPUP = "rules_popup";
    public const string GENERIC_POPUP = "generic_popup";

    const string ANDROID_QA_KEY = "YOUR_ANDROID_QA_APP_KEY";
    const string ANDROID_LIVE_KEY = "YOUR_ANDROID_LIVE_APP_KEY";

    const string IOS_QA_KEY = "YOUR_IOS_QA_APP_KEY";
    const string IOS_LIVE_KEY = "YOUR_IOS_LIVE_APP_KEY";
    static string key = ANDROID_LIVE_KEY;
    /// <summary>
    /// With attributes, the dictionary overload is used so every key and value is sent with the
    /// event; null sends the bare name. Both branches upload at once, so each event costs its own
    /// upload call.
    /// </summary>
    public static void TagEvent(string eventName, Dictionary<string, string> attributes = null, long customerValueIncrease = 0)
    {
        if (attributes != null)
        {
            Localytics.TagEvent(eventName,attributes);
            Localytics.Upload();
        }else
        {
            Localytics.TagEvent(eventName);
            Localytics.Upload();
        }
    }

    /// <summary>
    /// Records a view of the given screen name and uploads straight away, as TagEvent does.
    /// </summary>
    public static void TagScreen(string screen)
    {

        Localytics.TagScreen(screen);
        Localytics.Upload();
    }


}
