/*
 * Carries the URL that PrivacyPolicyConfirmationScreen opens when the user continues.
 */
#region

using UI;

#endregion

public class PrivacyPolicyConfirmationScreenInfo : IViewInfo
{
    #region Public Fields

    public string url;

    #endregion Public Fields

    #region Constructors

    public PrivacyPolicyConfirmationScreenInfo(string url)
    {
        this.url = url;
    }

    #endregion Constructors
}
