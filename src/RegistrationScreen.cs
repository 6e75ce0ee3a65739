using System.Text.RegularExpressions;
using Facebook.Unity;
using Localization;
using TMPro;
using UI;
using UnityEngine;

public class RegistrationScreen : View
{
	[SerializeField]
	private TextID emailTakenTextID = null;

	[SerializeField] 
	private TextID invalidEmailTextID = null;
    
	[SerializeField]
	private TextID invalidPasswordTextID = null;
    
	[SerializeField]
	private TextID invalidParameterTextID = null;
    
	[SerializeField]
	private TextID requiredEmailTextID = null;
    
	[SerializeField]
	private TextID requiredFirstNameTextID = null;
    
	[SerializeField]
	private TextID requiredLastNameTextID = null;
    
	[SerializeField]
	private TextID requiredPasswordTextID = null;
    
	[SerializeField]
	private TextID requiredPasswordConfirmationTextID = null;
    
	[SerializeField]
	private TextID minimumPasswordLengthTextID = null;

	[SerializeField]
	private TextID passwordsMismatchTextID = null;

	[SerializeField]
	private TextID unexpectedErrorTextID = null;

	[SerializeField]
	private TextID facebookErrorTextID = null;
	
	[SerializeField]
	private TextID backendFacebookErrorTextID = null;
	
	[SerializeField]
	private UButton registerButton = null;

	[SerializeField]
	private UInputField confirmPasswordField = null;

	[SerializeField]
	private UInputField emailField = null;

	[SerializeField]
	private UInputField firstNameField = null;

	[SerializeField]
	private UInputField lastNameField = null;

	[SerializeField]
	private UInputField passwordField = null;

	[SerializeField]
	private UToggleButton subscribeToggle = null;

	[SerializeField]
	private TextMeshProUGUI errorDescription = null;

	[SerializeField]
	private GameObject errorMessage = null;

	private bool emailOk		= false;
	private bool firstNameOk	= false;
	private bool lastNameOk		= false;
	private bool passwordOk		= false;

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("register_screen");
	}

	public void CheckConfirmPassword()
	{
		if (confirmPasswordField.HasChanged)
		{
			if (!string.Equals(passwordField.CurrentText, confirmPasswordField.CurrentText))
			{
                if (!string.IsNullOrEmpty(passwordField.CurrentText) && !string.IsNullOrEmpty(confirmPasswordField.CurrentText))
				    confirmPasswordField.ShowError(true, passwordsMismatchTextID);
				passwordOk = false;
			}
			else
			{
				confirmPasswordField.ShowError(false, null);
				passwordOk = true;
			}

			ValidateRegister();
		}
	}

	public void CheckEmail()
	{
		if (emailField.HasChanged)
		{
			if (Regex.IsMatch(emailField.CurrentText, @"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}\b", RegexOptions.IgnoreCase))
			{
				emailOk = true;
				emailField.ShowError(false, null);
			}
			else
			{
				emailOk = false;
				if (!emailField.HasInitialValue)
					emailField.ShowError(true, invalidEmailTextID);
			}
			
			ValidateRegister();
		}
	}

	public void CheckFirstName()
	{
		if (firstNameField.HasChanged)
		{
			firstNameField.ShowError(false, null);
			firstNameOk = true;
			ValidateRegister();
		}
	}

	public void CheckLastName()
	{
		if (lastNameField.HasChanged)
		{
			lastNameField.ShowError(false, null);
			lastNameOk = true;
			ValidateRegister();
		}
	}

	public void CheckPassword()
	{
		if (passwordField.HasChanged)
		{
			confirmPasswordField.Reset();
			passwordOk = false;
			passwordField.ShowError(false, null);
			
			if (!string.IsNullOrEmpty(passwordField.CurrentText) && passwordField.CurrentText.Length < 5)
			{
				passwordField.ShowError(true, string.Format(minimumPasswordLengthTextID, 5));
			}
			
			ValidateRegister();
		}
	}

	public void DebugRegister()
	{
	}

	public void Register()
	{
		bool shouldContinue = true;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			shouldContinue = false;
			NetworkUnavailableScreen.OnReconnect += OnReconnect;
			UIManager.CloseAllViewOfType<ProcessingModal>();
			UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Modal);
		}
		else
		{
			if (string.IsNullOrEmpty(firstNameField.CurrentText))
			{
				shouldContinue = false;
				firstNameField.ShowError(true, requiredFirstNameTextID);
			}

			if (string.IsNullOrEmpty(lastNameField.CurrentText))
			{
				shouldContinue = false;
				lastNameField.ShowError(true, requiredLastNameTextID);
			}

			if (string.IsNullOrEmpty(emailField.CurrentText))
			{
				shouldContinue = false;
				emailField.ShowError(true, requiredEmailTextID);
			}

			if (string.IsNullOrEmpty(passwordField.CurrentText))
			{
				shouldContinue = false;
				passwordField.ShowError(true, requiredPasswordTextID);
			}
            else if (passwordField.CurrentText.Length < 5)
            {
                shouldContinue = false;
				passwordField.ShowError(true, string.Format(minimumPasswordLengthTextID, 5));
            }

			if (string.IsNullOrEmpty(confirmPasswordField.CurrentText))
			{
				shouldContinue = false;
				confirmPasswordField.ShowError(true, requiredPasswordConfirmationTextID);
			}

			if (!string.Equals(passwordField.CurrentText, confirmPasswordField.CurrentText))
			{
				shouldContinue = false;
				confirmPasswordField.ShowError(true, passwordsMismatchTextID);
			}

			// Regular registration request
			if (shouldContinue && !WebCallManager.IsProcessingRequest)
			{
				AccountManager.OnRegularRegistration += AttemptRegister;
				Manager<AccountManager>.Instance.RegisterAccount(firstNameField.CurrentText, lastNameField.CurrentText, emailField.CurrentText, passwordField.CurrentText, subscribeToggle.ToggleState, Localization.LocalizationManager.Language, 10.0f);
			}
		}
	}

	private void OnReconnect()
	{
		// Just revalidate to keep the available/unavailable button status consistent
		emailOk		= Regex.IsMatch(emailField.CurrentText, @"\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}\b", RegexOptions.IgnoreCase);
		passwordOk	= !string.IsNullOrEmpty(passwordField.CurrentText);
		firstNameOk	= !string.IsNullOrEmpty(firstNameField.CurrentText);
		lastNameOk	= !string.IsNullOrEmpty(lastNameField.CurrentText);
		
		ValidateRegister();
		Register();
	}
    
	public void RegisterWithFacebook()
	{
		LocalyticsManager.TagEvent("facebook_sign_in_click");
		
		// If logged in to Facebook SDK, login to game backend service using existing access token
		if (Manager<FacebookManager>.Instance.IsLoggedIn)
		{
			AccountManager.OnFacebookRegister += AttemptFacebookRegister;
			Manager<AccountManager>.Instance.FacebookRegisterAccount(Manager<FacebookManager>.Instance.AccessToken, 10.0f);
		}
		else
		{
			// Need to log in to Facebook SDK
			FacebookManager.onLoginWithReadPermissionCallback = OnLoginFacebookDone;
			Manager<FacebookManager>.Instance.Login(null);
		}
	}

	private void OnLoginFacebookDone(ILoginResult result)
	{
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

	private void AttemptFacebookRegister(string error)
	{
		AccountManager.OnFacebookRegister -= AttemptFacebookRegister;

        if (string.IsNullOrEmpty(error))
        {
            UIManager.ShowView<HomeScreen>(ViewLayers.Main);
        }
        else if (string.Equals(error, "facebook_api_problem"))
        {
            errorMessage.SetActive(true);
            errorDescription.text = backendFacebookErrorTextID;
        }
        else if (string.Equals(error, "TimeoutException") || string.Equals(error, "UnexpectedErrorException"))
        {
        }
        else if (string.Equals(error, "InvalidTokenException"))
        {
			Manager<FacebookManager>.Instance.RefreshToken();
			WebCallManager.OnGetAccessToken += AttemptFacebookGetAccessToken;
			Manager<WebCallManager>.Instance.GetAccessToken(10.0f);
        }
		
	}
	
	private void AttemptFacebookGetAccessToken(string error)
	{
		WebCallManager.OnGetAccessToken -= AttemptFacebookGetAccessToken;
		
		if (string.IsNullOrEmpty(error))
		{
			AccountManager.OnFacebookRegister += AttemptFacebookRegister;
			Manager<AccountManager>.Instance.FacebookRegisterAccount(Manager<FacebookManager>.Instance.AccessToken, 10.0f);
		}
	}

	public void ValidateRegister()
	{
		if (firstNameOk && lastNameOk && emailOk && passwordOk)
		{
			registerButton.Interactable = true;
        }
	}

	private void AttemptRegister(string error)
	{
		AccountManager.OnRegularRegistration -= AttemptRegister;

		if (string.IsNullOrEmpty(error))
		{
			LocalyticsManager.TagEvent("join_now_click");
			LocalyticsManager.TagEvent("profile_created");
			
			UIManager.ShowView<RegistrationConfirmationScreen>(ViewLayers.Main);
		}
		else
		{
			if (string.Equals(error, "LocaleNotSupportedException"))
			{
				AccountManager.OnRegularRegistration += AttemptRegister;
				Manager<AccountManager>.Instance.RegisterAccount(firstNameField.Input.text, lastNameField.Input.text, emailField.Input.text, passwordField.CurrentText, subscribeToggle.ToggleState, "en", 10.0f);       
			}
			else if (string.Equals(error, "EmailAlreadyTakenException"))
			{
				errorDescription.text = emailTakenTextID;
				errorMessage.SetActive(true);
				emailField.ShowError(true, emailTakenTextID);
			}
			else if (string.Equals(error, "InvalidEmailException"))
			{
				errorMessage.SetActive(true);
				errorDescription.text = invalidEmailTextID;
				emailField.ShowError(true, invalidEmailTextID);
			}
			else if (string.Equals(error, "InvalidPasswordException"))
			{
				errorMessage.SetActive(true);
				errorDescription.text = invalidPasswordTextID;
				passwordField.ShowError(true, invalidPasswordTextID);
			}
			else if (string.Equals(error, "InvalidParameterException"))
			{
                
			}
			else if (string.Equals(error, "TimeoutException") || string.Equals(error, "UnexpectedErrorException"))
			{
				errorMessage.SetActive(true);
				errorDescription.text = unexpectedErrorTextID;
                WebCallManager.IsProcessingRequest = false;
                NetworkUnavailableScreen.OnReconnect += OnReconnect;
                UIManager.CloseAllViewOfType<ProcessingModal>();
                UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Modal);
			}
			else if (string.Equals(error, "save_account_validation_error"))
			{
				errorMessage.SetActive(true);
				errorDescription.text = emailTakenTextID;
				emailField.ShowError(true, emailTakenTextID);
			}
		}
	}

	public void OnPrivacyPolicyClicked()
	{
		UIManager.ShowView<PrivacyPolicyScreen>(ViewLayers.Prompt);
	}

	public void OnTermsAndConditionClicked()
	{
		UIManager.ShowView<TermsAndConditionsPrompt>(ViewLayers.Prompt);
	}
}
