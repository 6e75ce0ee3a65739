/*
 * Shows the active trivia campaign's rules with escape sequences unescaped. It logs the view and
 * clears the processing flag in Start, and closes through OnClose.
 */
using UI;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class DRAVAVELRulesPopup : View {

    #region Public API

    #endregion
    
    #region Inspector API
    [SerializeField]
    TMPro.TextMeshProUGUI ruleTmp;

    #endregion
    
    #region Private

    #endregion

    #region View implementation
    void Start () {
        LocalyticsManager.TagScreen("rules_popup");

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("screen_views", "rules_popup");
        LocalyticsManager.TagEvent("screen_views", attributes);

        ProcessingModal.ForceDisplay = false;
        // The rules string is read once in Start; later changes are not shown.
        ruleTmp.text = Regex.Unescape(Manager<PromoManager>.Instance.ActiveTriviaCampaign.rules);
    }

    #endregion

    #region GameObject API
    public void OnClose () {
        UIManager.CloseView(this);
    }
    #endregion

}
