/*
 * Shows a title, a message and a call-to-action label from a DRAVAVELGenericPopupInfo, and reports
 * the user's answer through OnClosePopup before closing.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;
using System.Collections.Generic;

public class DRAVAVELGenericPopup : View {

    #region Public API

    #endregion
    
    #region Inspector API
    [SerializeField]
    TMPro.TextMeshProUGUI titleTmp;

    [SerializeField]
    TMPro.TextMeshProUGUI msgTmp;

    [SerializeField]
    TMPro.TextMeshProUGUI ctaTmp;

    #endregion
    
    #region Private

    #endregion

    #region View implementation

    void Start () {
        // Clears the processing flag as soon as the popup starts.
        ProcessingModal.ForceDisplay = false;
    }

    public override void Init ( IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        LocalyticsManager.TagScreen("generic_popup");

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("screen_views", "generic_popup");
        LocalyticsManager.TagEvent("screen_views", attributes);

        // The info must be a DRAVAVELGenericPopupInfo; any other type leaves info null, and the
        // next line throws.
        DRAVAVELGenericPopupInfo info = viewInfo as DRAVAVELGenericPopupInfo;

        titleTmp.text = info.title;
        msgTmp.text = info.msg;
        ctaTmp.text = info.ctaTitle;
    }
    #endregion

    #region GameObject API

    [HideInInspector] public BoolEventHandler OnClosePopup;

    /// <summary>
    /// Listeners receive the answer while the popup is still open, and the view closes afterwards;
    /// callers unsubscribe inside their handler.
    /// </summary>
    public void OnClose (bool answer) {

        if (OnClosePopup != null)
        {
            OnClosePopup(this, answer);
        }

        UIManager.CloseView(this);
    }
    #endregion
}

public class DRAVAVELGenericPopupInfo : IViewInfo
{
    public string title;
    public string msg;
    public string ctaTitle;

    public DRAVAVELGenericPopupInfo ( string title, string msg, string ctaTitle)
    {
        this.title = title;
        this.msg = msg;
        this.ctaTitle = ctaTitle;
    }
}
