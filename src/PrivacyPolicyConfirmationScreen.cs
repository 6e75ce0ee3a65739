/*
 * Modal that confirms before opening a privacy policy link in an external application and then
 * closes itself.
 */
#region

using UI;
using UnityEngine;

#endregion

public class PrivacyPolicyConfirmationScreen : View
{
    #region Private Fields

    private string url;

    #endregion Private Fields

    #region Public Methods

    public override void Init(IViewInfo info)
    {
        // A PrivacyPolicyConfirmationScreenInfo supplies a section-specific URL.
        PrivacyPolicyConfirmationScreenInfo newScreenInfo =
            info as PrivacyPolicyConfirmationScreenInfo;
        if (newScreenInfo != null)
        {
            url = newScreenInfo.url;
        }
        else
        {
            // Any other info, including null, falls back to WebCallManager's general privacy
            // policy link.
            url = Manager<WebCallManager>.Instance.privacyPolicy;
        }
    }

    public void OnContinueClicked()
    {
        Application.OpenURL(url);
        UIManager.CloseView(this);
    }

    public void OnCancelClicked()
    {
        UIManager.CloseView(this);
    }

    #endregion Public Methods
}
