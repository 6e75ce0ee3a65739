/*
 * Privacy policy view with four collapsible sections, all driven by the same pattern of handlers.
 * Clicking a section header shows or hides its body and swaps the plus and minus marker in that
 * section's title text. Each section's More button opens PrivacyPolicyConfirmationScreen as a
 * modal, wrapping that section's link from WebCallManager in a
 * PrivacyPolicyConfirmationScreenInfo. The full-policy button passes no info, so the confirmation
 * screen falls back to its general policy link.
 */
#region

using Localization;
using TMPro;
using UI;
using UnityEngine;

#endregion

public class PrivacyPolicyScreen : View
{
    #region Private Fields

    [SerializeField]
    private TextMeshProUGUI whatTitle;

    [SerializeField]
    private TextMeshProUGUI whyTitle;

    [SerializeField]
    private TextMeshProUGUI whomTitle;

    [SerializeField]
    private TextMeshProUGUI contactTitle;

    [SerializeField]
    private GameObject whatSection;

    [SerializeField]
    private GameObject whySection;

    [SerializeField]
    private GameObject whomSection;

    [SerializeField]
    private GameObject contactSection;

    #endregion Private Fields

    #region Public Methods

    public void OnBackButtonClicked()
    {
        UIManager.CloseView(this);
    }

    public void OnWhatSectionClicked()
    {
        // Collapsing turns every '-' in the title into '+', and expanding does the reverse.
        // Replace swaps all occurrences, so any other hyphen or plus sign in the title text
        // changes as well.
        if (whatSection.activeSelf)
        {
            whatTitle.text = whatTitle.text.Replace("-", "+");
            whatSection.SetActive(false);
        }
        else
        {
            whatTitle.text = whatTitle.text.Replace("+", "-");
            whatSection.SetActive(true);
        }
    }

    public void OnWhatMoreClicked()
    {
        // The section-specific link is wrapped so the confirmation modal opens it instead of the
        // general policy.
        PrivacyPolicyConfirmationScreenInfo info = new PrivacyPolicyConfirmationScreenInfo(
            Manager<WebCallManager>.Instance.privacyPolicy_what
        );
        UIManager.ShowView(typeof(PrivacyPolicyConfirmationScreen), ViewLayers.Modal, info);
    }

    public void OnWhySectionClicked()
    {
        // Same toggle as the What section, applied to the Why title and body.
        if (whySection.activeSelf)
        {
            whyTitle.text = whyTitle.text.Replace("-", "+");
            whySection.SetActive(false);
        }
        else
        {
            whyTitle.text = whyTitle.text.Replace("+", "-");
            whySection.SetActive(true);
        }
    }

    public void OnWhyMoreClicked()
    {
        PrivacyPolicyConfirmationScreenInfo info = new PrivacyPolicyConfirmationScreenInfo(
            Manager<WebCallManager>.Instance.privacyPolicy_why
        );
        UIManager.ShowView(typeof(PrivacyPolicyConfirmationScreen), ViewLayers.Modal, info);
    }

    public void OnWhomSectionClicked()
    {
        // Same toggle as the What section, applied to the Whom title and body.
        if (whomSection.activeSelf)
        {
            whomTitle.text = whomTitle.text.Replace("-", "+");
            whomSection.SetActive(false);
        }
        else
        {
            whomTitle.text = whomTitle.text.Replace("+", "-");
            whomSection.SetActive(true);
        }
    }

    public void OnWhomMoreClicked()
    {
        PrivacyPolicyConfirmationScreenInfo info = new PrivacyPolicyConfirmationScreenInfo(
            Manager<WebCallManager>.Instance.privacyPolicy_whom
        );
        UIManager.ShowView(typeof(PrivacyPolicyConfirmationScreen), ViewLayers.Modal, info);
    }

    public void OnContactSectionClicked()
    {
        // Same toggle as the What section, applied to the Contact title and body.
        if (contactSection.activeSelf)
        {
            contactTitle.text = contactTitle.text.Replace("-", "+");
            contactSection.SetActive(false);
        }
        else
        {
            contactTitle.text = contactTitle.text.Replace("+", "-");
            contactSection.SetActive(true);
        }
    }

    public void OnContactMoreClicked()
    {
        PrivacyPolicyConfirmationScreenInfo info = new PrivacyPolicyConfirmationScreenInfo(
            Manager<WebCallManager>.Instance.privacyPolicy_contact
        );
        UIManager.ShowView(typeof(PrivacyPolicyConfirmationScreen), ViewLayers.Modal, info);
    }

    public void OnFullPrivacyClicked()
    {
        // Null info makes PrivacyPolicyConfirmationScreen.Init use WebCallManager's privacyPolicy
        // link.
        UIManager.ShowView(
            typeof(PrivacyPolicyConfirmationScreen),
            ViewLayers.Modal,
            null
        );
    }

    #endregion Public Methods
}
