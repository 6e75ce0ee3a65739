/*
 * Closes itself on back and opens the privacy policy as a prompt.
 */
using UI;

public class TermsAndConditionsPrompt : View
{
	public void OnBackButtonClicked()
	{
		UIManager.CloseView(this);
    }

	public void OnPrivacyPolicyClicked()
	{
        UIManager.ShowView<PrivacyPolicyScreen>(ViewLayers.Prompt);
    }
}
