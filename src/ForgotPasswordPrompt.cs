/*
 * Lets the user request a password-recovery email and shows the outcome on the email field. Init
 * may prefill the address from a ForgotPasswordViewInfo, CheckEmail re-enables sending after an
 * edit, and RecoverPassword validates the address, subscribes AttemptRecoverPassword to the static
 * AccountManager.OnRecoverPassword event and then sends the request. The emailOk flag is only set
 * true by Init with info or by an edit seen in CheckEmail.
 */
using System.Text.RegularExpressions;
using UI;
using UnityEngine;

public class ForgotPasswordPrompt : View
{
	[SerializeField]
	private Animator sendEmailAnimator = null;

	[SerializeField]
	private Localization.TextID accountNotRegisteredTextID = null;

	[SerializeField]
	private Localization.TextID emailRequiredTextID = null;

	[SerializeField]
	private Localization.TextID invalidEmailFormatTextID = null;

	[SerializeField]
	private Localization.TextID unexpectedErrorTextID = null;

	[SerializeField]
	private UButton sendEmailButton = null;

	[SerializeField]
	private UInputField emailField = null;

	private bool emailOk = false;

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("forgot_password_screen");
		
		if (info != null)
		{
			ForgotPasswordViewInfo fpvi = info as ForgotPasswordViewInfo;
			emailField.CurrentText = fpvi.Email;
			// A prefilled address counts as acceptable until RecoverPassword checks its format.
			emailOk = true;
		}
	}

	public void CheckEmail()
	{
		if (emailField.HasChanged)
		{
			emailField.ShowError(false, null);
			emailOk = true;
			sendEmailButton.Interactable = true;
		}
	}

	private System.Collections.IEnumerator CloseScreenAsync()
	{
		// Keeps the view open for 2.2 seconds after the Send trigger before closing it.
		yield return new WaitForSeconds(2.2f);
		UIManager.CloseView(this);
	}

	public void RecoverPassword()
	{
		if (string.IsNullOrEmpty(emailField.CurrentText))
		{
			emailField.ShowError(true, emailRequiredTextID);
			emailOk = false;
		}
		else if (!Regex.IsMatch(emailField.CurrentText, @"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}\b", RegexOptions.IgnoreCase))
		{
			emailField.ShowError(true, invalidEmailFormatTextID);
			emailOk = false;
		}
	
		// Also reached when the text passed both checks but no prefill or edit ever set emailOk.
		if (!emailOk)
		{
			sendEmailButton.Interactable = false;
			return;
		}

		// Recover password request
		if (!WebCallManager.IsProcessingRequest)
		{
			// Subscribed just before the request; the handler removes itself, so it gets one
			// callback per request.
			AccountManager.OnRecoverPassword += AttemptRecoverPassword;
			Manager<AccountManager>.Instance.RecoverPassword(emailField.CurrentText, "en", 10f);
		}
	}

	private void AttemptRecoverPassword(string error)
	{
		AccountManager.OnRecoverPassword -= AttemptRecoverPassword;
		if (string.IsNullOrEmpty(error))
		{
			sendEmailAnimator.SetTrigger("Send");
			emailField.Button.Interactable = false;
			StartCoroutine(CloseScreenAsync());
		}
		else
		{
			// Only "account_not_registered" has its own message; any other non-empty error shows
			// the generic text.
			if (string.Equals(error, "account_not_registered"))
			{
				emailField.ShowError(true, accountNotRegisteredTextID);
			}
			else
			{
				emailField.ShowError(true, unexpectedErrorTextID);
			}
			
			sendEmailButton.Interactable = false;
		}
	}
}
