/*
 * Signs a user in by email and password or through Facebook, then opens the home screen, fetching
 * the profile first if none is cached. CheckEmail and CheckPassword run on edits, set emailOk and
 * passwordOk, and let ValidateLogin enable the login button. LogIn refuses to send unless both
 * flags are true. Each request subscribes a handler to a static AccountManager event, and each
 * handler unsubscribes itself when its reply arrives. Offline and timeout cases show
 * NetworkUnavailableScreen, whose reconnect calls OnReconnect to rebuild the flags and retry
 * LogIn.
 */
using System.Text.RegularExpressions;
using Facebook.Unity;
using Localization;
using UI;
using UnityEngine;
using TMPro;

public class SignInScreen : View
{
	[SerializeField]
	private GameObject errorMessage = null;
	[SerializeField]
	private RectTransform scrollContentTransform = null;

	[SerializeField]
	private TextID backendFacebookErrorTextID = null;

	[SerializeField]
	private TextID facebookErrorTextID = null;

	[SerializeField]
	private TextID invalidLoginTextID = null;
	
	[SerializeField]
	private TextID invalidPasswordTextID = null;

    [SerializeField]
    private TextID requiredEmailTextID = null;

    [SerializeField]
    private TextID requiredPasswordTextID = null;

	[SerializeField]
	private TextID unexpectedErrorTextID = null;

	[SerializeField]
	private TextMeshProUGUI errorDescription = null;

	[SerializeField]
	private UButton loginButton = null;

	[SerializeField]
	private UInputField emailField = null;

	[SerializeField]
	private UInputField passwordField = null;

	/// <summary>
	/// Only set true by CheckEmail, CheckPassword or OnReconnect.
	/// </summary>
	private bool emailOk	= false;
	private bool passwordOk	= false;

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("sign_in_screen");
	}

	public void CheckEmail()
	{
		if (emailField.HasChanged)
		{
			// Cleared first so a now-valid address loses any earlier message.
			emailField.ShowError(false, null);
			
			emailOk = Regex.IsMatch(emailField.CurrentText, @"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}\b", RegexOptions.IgnoreCase);

			if (!emailOk)
			{
				// The invalid-login text also serves as the bad-format message.
				emailField.ShowError(true, invalidLoginTextID);
			}
			
			ValidateLogin();
		}
	}

	public void CheckPassword()
	{
		if (passwordField.HasChanged)
		{
			passwordField.ShowError(false, null);
			
			// Any non-empty password counts; sign-in has no length rule.
			passwordOk = !string.IsNullOrEmpty(passwordField.CurrentText);
			
			ValidateLogin();
		}
	}

	public void ConnectWithFacebook()
	{
		LocalyticsManager.TagEvent("facebook_sign_in_click");
		
		// If logged in to Facebook SDK, login to game backend service using existing access token
		if (Manager<FacebookManager>.Instance.IsLoggedIn)
		{
			AccountManager.OnFacebookRegister += AttemptFacebookRegister;
			// AttemptFacebookRegister removes this handler when the backend replies.
			Manager<AccountManager>.Instance.FacebookRegisterAccount(Manager<FacebookManager>.Instance.AccessToken, 10.0f);
		}
		else
		{
			// Need to log in to Facebook SDK
			FacebookManager.onLoginWithReadPermissionCallback = OnLoginFacebookDone;
			Manager<FacebookManager>.Instance.Login(null);
		}
	}

	public void DebugLogIn()
	{
	}

	public void ForgotPassword()
	{
		// The typed address, even if empty or malformed, becomes the prompt's prefill, and the
		// prompt treats a prefilled address as ready to send.
		ForgotPasswordViewInfo viewInfo = new ForgotPasswordViewInfo(emailField.CurrentText);
		UIManager.ShowView<ForgotPasswordPrompt>(ViewLayers.Prompt, viewInfo);
	}

	public void OnHideError()
	{
		//Fix the scroll content to the origin.
		scrollContentTransform.anchoredPosition = Vector3.zero;
	}

	public void LogIn()
	{
		LocalyticsManager.TagEvent("sign_in_click");
		
		// Check for internet availability
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// OnReconnect retries LogIn once the network screen reports a reconnection.
			NetworkUnavailableScreen.OnReconnect += OnReconnect;
			UIManager.CloseAllViewOfType<ProcessingModal>();
			UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Modal);
			return;
		}
		
		if (string.IsNullOrEmpty(emailField.CurrentText))
		{
			emailField.ShowError(true, requiredEmailTextID);
			emailOk = false;
		}

		if (string.IsNullOrEmpty(passwordField.CurrentText))
		{
			passwordField.ShowError(true, requiredPasswordTextID);
			passwordOk = false;
		}

        // A filled field whose Check method never set its flag also stops here, with no error
        // shown.
        if (!emailOk || !passwordOk)
        {
            return;
        }

		// Logging in request
		if (!WebCallManager.IsProcessingRequest)
		{
			// AttemptLogin removes this handler when the reply arrives.
			AccountManager.OnRegularLogin += AttemptLogin;
			Manager<AccountManager>.Instance.LogIn(emailField.CurrentText, passwordField.CurrentText, 10.0f);
		}
	}

	private void OnLoginFacebookDone(ILoginResult result)
	{
		// Cleared so the static slot stops pointing at this screen.
		FacebookManager.onLoginWithReadPermissionCallback = null;

		// Some platforms return the empty string instead of null.
		if (result != null)
		{
			// Error
			if (!string.IsNullOrEmpty(result.Error))
			{
				errorMessage.SetActive(true);
				errorDescription.text = facebookErrorTextID;
			}
			// Success
			else if (!string.IsNullOrEmpty(result.RawResult))
			{
				// Same backend call as the logged-in branch of ConnectWithFacebook. A result with
				// no Error and no RawResult leaves the screen unchanged.
				AccountManager.OnFacebookRegister += AttemptFacebookRegister;
				Manager<AccountManager>.Instance.FacebookRegisterAccount(Manager<FacebookManager>.Instance.AccessToken, 10.0f);
			}
		}
		else
		{
			errorMessage.SetActive(true);
			errorDescription.text = facebookErrorTextID;
		}
	}

	private void ValidateLogin()
	{
		// Only enables the button; nothing here disables it.
		if (emailOk && passwordOk)
		{
			loginButton.Interactable = true;
		}
	}
	
	private void OnReconnect()
	{
		// Just revalidate to keep the available/unavailable button status consistent
		emailOk		= Regex.IsMatch(emailField.CurrentText, @"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}\b", RegexOptions.IgnoreCase);
		passwordOk	= !string.IsNullOrEmpty(passwordField.CurrentText);
		ValidateLogin();
		// LogIn runs the required-field checks and sends the request.
		LogIn();
	}

	private void AttemptFacebookRegister(string error)
	{
		AccountManager.OnFacebookRegister -= AttemptFacebookRegister;

		if (string.IsNullOrEmpty(error))
		{
			// With no cached profile, the in-progress flag is cleared before the profile request.
			// AttemptGetProfile then opens the home screen.
			if (Manager<ProfileInfoManager>.Instance.cachedProfile == null)
			{
				WebCallManager.IsProcessingRequest = false;
				AccountManager.OnGetProfileInfo += AttemptGetProfile;
				Manager<AccountManager>.Instance.GetProfileInfo(10.0f);
			}
			else
			{
				UIManager.ShowView<HomeScreen>(ViewLayers.Main);
			}
		}
		else
		{
			if (string.Equals(error, "facebook_api_problem"))
			{
				errorMessage.SetActive(true);
				errorDescription.text = backendFacebookErrorTextID;
			}
			else
			{
				errorMessage.SetActive(true);
				errorDescription.text = unexpectedErrorTextID;
			}
		}
	}

	private void AttemptLogin(string error)
	{
		AccountManager.OnRegularLogin -= AttemptLogin;

		if (string.IsNullOrEmpty(error))
        {
			// Same profile step as after a Facebook sign-in.
			if (Manager<ProfileInfoManager>.Instance.cachedProfile == null)
			{
				WebCallManager.IsProcessingRequest = false;
				AccountManager.OnGetProfileInfo += AttemptGetProfile;
				Manager<AccountManager>.Instance.GetProfileInfo(10.0f);
			}
			else
			{
				UIManager.ShowView<HomeScreen>(ViewLayers.Main);
			}
		}
		else if (string.Equals(error, "account_not_activated"))
        {
			// An unactivated account goes to the registration confirmation screen instead of home.
			UIManager.ShowView<RegistrationConfirmationScreen>(ViewLayers.Main);
		}
        else if (string.Equals(error, "invalid_credentials"))
        {
			errorMessage.SetActive(true);
			errorDescription.text = invalidLoginTextID;
		}
		else if (string.Equals(error, "TimeoutException"))
		{
			// Clears the in-progress flag so the LogIn retried by OnReconnect can send.
			WebCallManager.IsProcessingRequest = false;
			NetworkUnavailableScreen.OnReconnect += OnReconnect;
			UIManager.CloseAllViewOfType<ProcessingModal>();
			UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Modal);
		}
        else
        {
			errorMessage.SetActive(true);
			errorDescription.text = unexpectedErrorTextID;
		}
	}

	private void AttemptGetProfile(ProfileInfo profile, string error)
	{
		AccountManager.OnGetProfileInfo -= AttemptGetProfile;

		// The cache is written only when there was no error and a profile came back. The home
		// screen opens either way.
		if (string.IsNullOrEmpty(error)  && profile != null)
		{
			Manager<ProfileInfoManager>.Instance.cachedProfile = profile;
			Manager<ProfileInfoManager>.Instance.SaveCachedProfile();
		}

		UIManager.ShowView<HomeScreen>(ViewLayers.Main);
	}

	public void OnPrivacyPolicyClicked()
	{
		UIManager.ShowView<PrivacyPolicyScreen>(ViewLayers.Prompt);
	}

	public void OnTermsAndConditionsClicked()
	{
		UIManager.ShowView<TermsAndConditionsPrompt>(ViewLayers.Prompt);
	}
}
