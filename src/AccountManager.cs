/*
 * Wraps the account web API behind one manager: login, registration, Facebook connect, password
 * changes and recovery, profile reads and edits, account status, confirmation emails and the
 * country and state list. Every request method follows the same path: a guard on the static
 * WebCallManager flags, a retry handler subscribed to a token event, a form or header set built
 * from the KEY_ constants, then WebServiceCall with an On...Response callback. That callback hands
 * the call to ProcessWebCall, which later reaches an On...Processed method. The Processed method
 * parses or stores results, raises the matching static event and clears IsProcessingRequest so the
 * next request can pass the guard.
 */
using System.Collections.Generic;

using Serialization;
using Serialization.Json;
using UI;

using UnityEngine;

using System.Reflection;

public class AccountManager : Manager<AccountManager>
{
    /// <summary>
    /// Fixed credentials for debug use; nothing in this class reads them.
    /// </summary>
    public const string DEBUG_EMAIL = "ValidEmail@mailinator.com";
    public const string DEBUG_PASSWORD = "ValidPassword";
    public const string DEBUG_ENCODED_PICTURE = "";

    /// <summary>
    /// Subscribers receive a null or empty string on success and an error name otherwise. The retry
    /// handlers pass "InvalidTokenException" when obtaining a token fails.
    /// </summary>
    public delegate void AccountEventHandler(string error);
    /// <summary>
    /// The profile argument is a freshly built ProfileInfo on every processed response and null
    /// only when token renewal fails.
    /// </summary>
    public delegate void ProfileInfoEventHandler(ProfileInfo profile, string error);

    public static event AccountEventHandler OnChangePassword;
    public static event AccountEventHandler OnEditProfileInfo;
    public static event AccountEventHandler OnEditProfilePicture;
    public static event AccountEventHandler OnFacebookLogin;
    public static event AccountEventHandler OnFacebookRegister;
    public static event AccountEventHandler OnGetAccountStatus;
    public static event AccountEventHandler OnLogout;
    public static event AccountEventHandler OnRecoverPassword;
    public static event AccountEventHandler OnRegularLogin;
    public static event AccountEventHandler OnRegularRegistration;
    public static event AccountEventHandler OnSendConfirmationEmail;
    public static event AccountEventHandler OnGetCountryStates;
    public static event ProfileInfoEventHandler OnGetProfileInfo;

    /// <summary>
    /// Static, so the chosen target type is shared by all users of the manager.
    /// </summary>
    private static System.Type screenToGo;
    public static System.Type ScreenToGo
    {
        // Falls back to HomeScreen while nothing has been assigned or after null is assigned.
        get { return screenToGo ?? typeof (HomeScreen); }
        set { screenToGo = value; }
    }

    /// <summary>
    /// Filled by LogIn and RegisterAccount before the request is sent and read back in their
    /// Processed methods, because those callbacks receive only the response. A second login or
    /// registration started before the first answer arrives overwrites these values.
    /// </summary>
    private string _emailToSave;
    private string _passwordToSave;

    /// <summary>
    /// Returns the live dictionary, not a copy. ParseCountries replaces the instance on a parse
    /// failure, so callers that kept an earlier reference still see the old contents.
    /// </summary>
    public Dictionary<string, CountryInfo> CountriesInfo { get { return countriesInfo; } }
    private Dictionary<string, CountryInfo> countriesInfo = new Dictionary<string, CountryInfo>();

    /// Mutable Fields
    private const string KEY_AUTHORIZATION = "authorization";
    private const string KEY_CLIENT_ID = "client_id";
    private const string KEY_CLIENT_SECRET = "client_secret";
    private const string KEY_CONFIRM_PASSWORD = "confirmpassword";
    private const string KEY_COUNTRY = "country";
    private const string KEY_EMAIL = "email";
    private const string KEY_FACEBOOK_TOKEN = "fbToken";
    private const string KEY_FIRST_NAME = "firstname";
    private const string KEY_GRANT_TYPE = "grant_type";
    private const string KEY_LAST_NAME = "lastname";
    private const string KEY_LOCALE = "locale";
    private const string KEY_NEW_PASSWORD = "newpassword";
    private const string KEY_OLD_PASSWORD = "currentpassword";
    private const string KEY_PASSWORD = "password";
    private const string KEY_PROFILE_PICTURE = "profilepicture";
    private const string KEY_SCOPE = "scope";
    private const string KEY_SUBSCRIBE_TO_NEWSLETTER = "subscribenewsletter";
    /// <summary>
    /// The form key is "state", while the member name and the profile field use "subdivision" for
    /// the same value.
    /// </summary>
    private const string KEY_SUBDIVISION = "state";
    private const string KEY_PROMO_CODE = "promocode";
    private const string KEY_USERNAME = "username";
    private const string VALUE_CLIENT_ID = "<CLIENT_ID>";
    private const string VALUE_CLIENT_SECRET = "<CLIENT_SECRET>";
    private const string VALUE_GRANT_CREDENTIAL = "client_credentials";
    private const string VALUE_GRANT_PASSWORD = "password";
    private const string VALUE_GRANT_REFRESH = "refresh_token";
    private const string VALUE_SCOPE_API = "pulse_api";
    private const string VALUE_SCOPE_REGULAR_USER = "pulse_regular_user";
    private const string VALUE_TOKEN_TYPE_BEARER = "Bearer";

    // JSON Keywords
    private const string JSON_ACCESS_TOKEN = "access_token";
    private const string JSON_COUNTRY = "country";
    private const string JSON_DATA = "data";
    private const string JSON_DATE_OF_BIRTH = "birthyear";
    private const string JSON_EMAIL = "email";
    private const string JSON_FIRST_NAME = "firstname";
    private const string JSON_GENDER = "Gender";
    private const string JSON_HINT = "hint";
    private const string JSON_ERROR = "error";
    private const string JSON_LAST_NAME = "lastname";
    private const string JSON_NAME = "name";
    private const string JSON_PROFILE_PICTURE = "profilepicture";
    private const string JSON_REFRESH_TOKEN = "refresh_token";
    private const string JSON_SUBDIVISION = "state";
    private const string JSON_PROMO_CODE = "promocode";
    private const string JSON_STATES = "states";

    // Paths
    public const string PATH_SEND_MAIL = "/sendmail";
    public const string PATH_PROFILE = "/profile";
    /// <summary>
    /// Password, profile info and picture edits all post to this one endpoint; only the form fields
    /// differ.
    /// </summary>
    public const string PATH_CHANGE_PASSWORD = "/api/profile/editprofile";
    public const string PATH_EDIT_PROFILE_INFO = "/api/profile/editprofile";
    public const string PATH_EDIT_PROFILE_PICTURE = "/api/profile/editprofile";
    public const string PATH_GET_ACCOUNT_STATUS = "/api/accountstatus";
    public const string PATH_GET_PROFILE_INFO = "/api/profile/getprofile";
    public const string PATH_LOGIN_FACEBOOK = "/api/fbconnect";
    public const string PATH_LOGIN_REGULAR = "/oauth/token";
    public const string PATH_LOGOUT = "TODO";
    public const string PATH_RECOVER_PASSWORD = "/api/sendmail/recoverpassword";
    public const string PATH_REGISTER_FACEBOOK = "/api/fbregister";
    public const string PATH_REGISTER_REGULAR = "/api/registration";
    public const string PATH_SEND_CONFIRMATION_EMAIL = "/api/sendmail/confirmation";
    public const string PATH_COUNTRY_STATES = "/api/list/countrystates";

    /// <summary>
    /// Query prefix that GetProfileInfo joins with a comma-separated list of keys to choose the
    /// returned profile fields.
    /// </summary>
    public const string PATH_MUTABLE_FIELDS = "?fields=";

    // Messages
    public const int PASSWORD_MINIMUM_CHARACTERS = 5;

    public const string DEFAULT_LOCALE = "en";

    // Countries
    public const string COUNTRY_CODE_CANADA = "CA";
    public const string COUNTRY_CODE_UNITED_STATES = "US";

    // RegEx strings
    public const string REGEX_VALID_EMAIL = "\\b[A-Z0-9._%+-]+@[A-Z0-9.-]+\\.[A-Z]{2,}\\b";
    public const string REGEX_UPPER_CASE = "/[A-Z]/";
    public const string REGEX_LOWER_CASE = "/[a-z]/";
    public const string REGEX_HAS_NUMBER = "/\\d/";
    public const string REGEX_HAS_SPECIAL_CHARACTER = "/\\W/";

    /// <summary>
    /// Builds a form from the public fields of obj through reflection, using each field's name as
    /// the key and ToString of its value. A field holding null makes the ToString call throw a
    /// NullReferenceException.
    /// </summary>
    private WWWForm Formalize(object obj)
    {
        WWWForm form = new WWWForm();
        FieldInfo[] fields = obj.GetType().GetFields();
        for (int i = 0; i < fields.Length; ++i)
        {
            form.AddField(fields[i].Name, fields[i].GetValue(obj).ToString());
        }
        return form;
    }

    /// <summary>
    /// Checks only the length against PASSWORD_MINIMUM_CHARACTERS. For example, "abcd" (4
    /// characters) fails and "abcde" (5) passes. A null password throws when Length is read.
    /// </summary>
    public bool IsValidPassword(string password)
    {
        var isValid = true;

        if (password.Length < PASSWORD_MINIMUM_CHARACTERS)
        {
            isValid = false;
        }

        return isValid;
    }

    /// <summary>
    /// Returns an empty string when no valid admin token is stored. Callers still build the header,
    /// so it becomes "Bearer " with nothing after the space.
    /// </summary>
    private string GetAdminToken()
    {
        if (PreferenceKeysManager.HasValidKey("ACCOUNT_ADMIN_TOKEN"))
        {
            return Preference.ActiveProfile.GetValue<string>("ACCOUNT_ADMIN_TOKEN");
        }

        return string.Empty;
    }

    /// <summary>
    /// A Facebook session takes priority. Without one, the email from the cached profile serves as
    /// the identifier, and that email is empty if no profile has been loaded.
    /// </summary>
    public string GetUserID()
    {
        if (Manager<FacebookManager>.Instance.IsLoggedIn)
        {
            return Manager<FacebookManager>.Instance.UserId;
        }
        else
        {
            return Manager<ProfileInfoManager>.Instance.cachedProfile.email;
        }
    }

    /// <summary>
    /// Serves from the cache when it holds any country. In that case the event fires immediately
    /// with an empty error and no request is made.
    /// </summary>
    public void GetCountryStates(float timeout = 10f)
    {
        if (countriesInfo.Count > 0)
        {
            if (OnGetCountryStates != null) OnGetCountryStates(string.Empty);
        }
        else if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            // If the refresh succeeds, the whole request is repeated with the same arguments.
            // Otherwise subscribers receive "InvalidTokenException". This method registers its
            // retry on OnRefreshToken and passes Refresh_Token to ProcessWebCall.
            WebCallManager.OnRefreshToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    GetCountryStates(timeout);
                }
                else
                {
                    if (OnGetCountryStates != null) OnGetCountryStates("InvalidTokenException");
                }
            };

            // Uses the overload without a form and with empty headers. Authorization for these
            // user calls is left to WebCallManager.
            Manager<WebCallManager>.Instance.WebServiceCall(OnCountryStatesResponse, PATH_COUNTRY_STATES, new Dictionary<string, string>(), timeout);
        }
    }

    private void OnCountryStatesResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnCountryStatesProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Parses whatever data arrived, even when error is set. The event is raised before the busy
    /// flag is cleared. A subscriber that starts another request from inside the event therefore
    /// passes the guard only if IsChainingRequests is true.
    /// </summary>
    private void OnCountryStatesProcessed(string error, JsonData data)
    {
        if (data != null)
        {
            ParseCountries(data);
        }

        if (OnGetCountryStates != null) OnGetCountryStates(error);

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Expects "data" to map country codes to objects with an optional "name" and an optional
    /// "states" map. For {"data":{"CA":{"name":"Canada","states":{"QC":"Quebec"}}}}, the result is
    /// countriesInfo["CA"] with Code "CA", Name "Canada" and States["QC"] = "Quebec".
    /// </summary>
    private void ParseCountries(JsonData data)
    {
        try
        {
            JsonData dataNode = data[JSON_DATA];
            if (dataNode != null)
            {
                foreach (KeyValuePair<string, JsonData> countryIt in dataNode.Dictionary)
                {
                    CountryInfo countryInfo = new CountryInfo();
                    countryInfo.Code = countryIt.Key;

                    if (countryIt.Value[JSON_NAME] != null)
                    {
                        countryInfo.Name = countryIt.Value[JSON_NAME].ToString();
                    }

                    JsonData states = countryIt.Value[JSON_STATES];
                    if (states != null)
                    {
                        foreach (KeyValuePair<string, JsonData> stateIt in states.Dictionary)
                        {
                            countryInfo.States[stateIt.Key] = stateIt.Value.ToString();
                        }
                    }

                    // Entries are written by key into the existing dictionary, so a repeated parse
                    // overwrites countries with the same code and keeps the others.
                    countriesInfo[countryIt.Key] = countryInfo;
                }
            }
        }
        catch(System.Exception)
        {
            // Any exception discards every country parsed so far, including earlier entries. Count
            // drops to zero, so the next GetCountryStates call requests the list again.
            countriesInfo = new Dictionary<string, CountryInfo>();
        }
    }

    /// <summary>
    /// Uses the same guard and refresh-retry pattern as GetCountryStates.
    /// </summary>
    public void ChangePassword(string oldPassword, string newPassword, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnRefreshToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    ChangePassword(oldPassword, newPassword, timeout);
                }
                else
                {
                    if (OnChangePassword != null) OnChangePassword("InvalidTokenException");
                }
            };

            WWWForm form = new WWWForm();
            form.AddField(KEY_OLD_PASSWORD, oldPassword);
            form.AddField(KEY_NEW_PASSWORD, newPassword);
            // The server expects a confirmation field as well, so the new password is sent twice.
            form.AddField(KEY_CONFIRM_PASSWORD, newPassword);
            
            Manager<WebCallManager>.Instance.WebServiceCall(OnChangePasswordResponse, PATH_CHANGE_PASSWORD, form, new Dictionary<string, string>(), timeout);
        }
    }

    private void OnChangePasswordResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnChangePasswordProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    private void OnChangePasswordProcessed(string error, JsonData data)
    {
        if (OnChangePassword != null) OnChangePassword(error);

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Sends only country and state. Other profile fields are not part of this request.
    /// </summary>
    public void EditProfileInfo(string country, string subdivision, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnRefreshToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    EditProfileInfo(country, subdivision, timeout);
                }
                else
                {
                    if (OnEditProfileInfo != null) OnEditProfileInfo("InvalidTokenException");
                }
            };

            WWWForm form = new WWWForm();
            form.AddField(KEY_COUNTRY, country);
            form.AddField(KEY_SUBDIVISION, subdivision);

            Manager<WebCallManager>.Instance.WebServiceCall(OnEditProfileInfoResponse, PATH_EDIT_PROFILE_INFO, form, new Dictionary<string, string>(), timeout);
        }
    }

    private void OnEditProfileInfoResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnEditProfileInfoProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    private void OnEditProfileInfoProcessed(string error, JsonData data)
    {
        if (OnEditProfileInfo != null) OnEditProfileInfo(error);

        WebCallManager.IsProcessingRequest = false;
    }

    public void EditProfilePicture(string picture, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnRefreshToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    EditProfilePicture(picture, timeout);
                }
                else
                {
                    if (OnEditProfilePicture != null) OnEditProfilePicture("InvalidTokenException");
                }
            };

            WWWForm form = new WWWForm();
            form.AddField(KEY_PROFILE_PICTURE, picture);
            
            Manager<WebCallManager>.Instance.WebServiceCall(OnEditProfilePictureResponse, PATH_EDIT_PROFILE_PICTURE, form, new Dictionary<string, string>(), timeout);
        }
    }

    private void OnEditProfilePictureResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnEditProfilePictureProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Unlike the other Processed methods, this one clears the busy flag before raising the event.
    /// Subscribers can therefore start a new request from the handler without chaining.
    /// </summary>
    private void OnEditProfilePictureProcessed(string error, JsonData data)
    {
        WebCallManager.IsProcessingRequest = false;
        if (OnEditProfilePicture != null) OnEditProfilePicture(error);
    }

    /// <summary>
    /// Pre-login calls like this one send the stored admin token as a bearer header. They retry
    /// through OnGetAccessToken and pass Get_Access_Token to ProcessWebCall, instead of using the
    /// refresh pair.
    /// </summary>
    public void FacebookLogIn(string facebookToken, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnGetAccessToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    FacebookLogIn(facebookToken, timeout);
                }
                else
                {
                    if (OnFacebookLogin != null) OnFacebookLogin("InvalidTokenException");
                }
            };

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(KEY_AUTHORIZATION, VALUE_TOKEN_TYPE_BEARER + " " + GetAdminToken());

            WWWForm form = new WWWForm();
            form.AddField(KEY_FACEBOOK_TOKEN, facebookToken);

            Manager<WebCallManager>.Instance.WebServiceCall(OnFacebookLogInResponse, PATH_LOGIN_FACEBOOK, form, headers, timeout);
        }
    }

    private void OnFacebookLogInResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnFacebookLogInProcessed, WebCallManager.CallbackAction.Get_Access_Token);
    }

    private void OnFacebookLogInProcessed(string error, JsonData data)
    {
        // An "account_not_activated" error still comes with tokens, so they are saved in that case
        // as well as on success. The data object is indexed directly here, with no null check.
        if (string.Equals(error, "account_not_activated") == true || string.IsNullOrEmpty(error) == true)
        {
            PreferenceKeysManager.Save("ACCOUNT_REFRESH_TOKEN", data[JSON_REFRESH_TOKEN].ToString());
            PreferenceKeysManager.Save("ACCOUNT_TOKEN", data[JSON_ACCESS_TOKEN].ToString());
        }

        if (OnFacebookLogin != null) OnFacebookLogin(error);

        WebCallManager.IsProcessingRequest = false;
    }

    public void FacebookRegisterAccount(string facebookToken, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnGetAccessToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    FacebookRegisterAccount(facebookToken, timeout);
                }
                else
                {
                    if (OnFacebookRegister != null) OnFacebookRegister("InvalidTokenException");
                }
            };

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(KEY_AUTHORIZATION, VALUE_TOKEN_TYPE_BEARER + " " + GetAdminToken());

            WWWForm form = new WWWForm();
            form.AddField(KEY_FACEBOOK_TOKEN, facebookToken);

            Manager<WebCallManager>.Instance.WebServiceCall(OnFacebookRegisterAccountResponse, PATH_REGISTER_FACEBOOK, form, headers, timeout);
        }
    }

    private void OnFacebookRegisterAccountResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnFacebookRegisterAccountProcessed, WebCallManager.CallbackAction.Get_Access_Token);
    }

    private void OnFacebookRegisterAccountProcessed(string error, JsonData data)
    {
        // Same token-saving rule as Facebook login: tokens are saved on success or on
        // "account_not_activated".
        if (string.Equals(error, "account_not_activated") == true || string.IsNullOrEmpty(error) == true)
        {
            PreferenceKeysManager.Save("ACCOUNT_REFRESH_TOKEN", data[JSON_REFRESH_TOKEN].ToString());
            PreferenceKeysManager.Save("ACCOUNT_TOKEN", data[JSON_ACCESS_TOKEN].ToString());
        }

        if (OnFacebookRegister != null) OnFacebookRegister(error);

        WebCallManager.IsProcessingRequest = false;
    }

    public void GetAccountStatus(string emailToValidate, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnGetAccessToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    GetAccountStatus(emailToValidate, timeout);
                }
                else
                {
                    if (OnGetAccountStatus != null) OnGetAccountStatus("InvalidTokenException");
                }
            };

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(KEY_AUTHORIZATION, VALUE_TOKEN_TYPE_BEARER + " " + GetAdminToken());

            Manager<WebCallManager>.Instance.WebServiceCall(OnGetAccountStatusResponse, PATH_GET_ACCOUNT_STATUS + "/" + emailToValidate, headers, timeout);
        }
    }

    private void OnGetAccountStatusResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnGetAccountStatusProcessed, WebCallManager.CallbackAction.Get_Access_Token);
    }

    /// <summary>
    /// Only the error string reaches subscribers; the response data is not read.
    /// </summary>
    private void OnGetAccountStatusProcessed(string error, JsonData data)
    {
        if (OnGetAccountStatus != null) OnGetAccountStatus(error);

        WebCallManager.IsProcessingRequest = false;
    }

    public void GetProfileInfo(float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnRefreshToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    GetProfileInfo(timeout);
                }
                else
                {
                    if (OnGetProfileInfo != null) OnGetProfileInfo(null, "InvalidTokenException");
                }
            };

            // Builds "?fields=country,email,firstname,lastname,profilepicture,state,promocode".
            // The result is appended to "/api/profile/getprofile".
            string fields = PATH_MUTABLE_FIELDS + KEY_COUNTRY
                                                + "," + KEY_EMAIL
                                                + "," + KEY_FIRST_NAME
                                                + "," + KEY_LAST_NAME
                                                + "," + KEY_PROFILE_PICTURE
                                                + "," + KEY_SUBDIVISION
                                                + "," + KEY_PROMO_CODE;
            Manager<WebCallManager>.Instance.WebServiceCall(OnGetProfileInfoResponse, PATH_GET_PROFILE_INFO + fields, new Dictionary<string, string>(), timeout);
        }
    }

    private void OnGetProfileInfoResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnGetProfileInfoProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    /// <summary>
    /// Always builds a ProfileInfo. Fields missing from "data", or an empty "data" object, leave
    /// their defaults, so subscribers must still check error.
    /// </summary>
    private void OnGetProfileInfoProcessed(string error, JsonData data)
    {
        ProfileInfo profile = new ProfileInfo();

        try
        {
            if (data != null && data[JSON_DATA] != null && data[JSON_DATA].Count > 0)
            {
                JsonData profileData = data[JSON_DATA];

                if (profileData[JSON_COUNTRY] != null)
                {
                    profile.country = profileData[JSON_COUNTRY].ToString();
                }
                if (profileData[JSON_EMAIL] != null)
                {
                    profile.email = profileData[JSON_EMAIL].ToString();
                }
                if (profileData[JSON_FIRST_NAME] != null)
                {
                    profile.firstName = profileData[JSON_FIRST_NAME].ToString();
                }
                if (profileData[JSON_LAST_NAME] != null)
                {
                    profile.lastName = profileData[JSON_LAST_NAME].ToString();
                }
                if (profileData[JSON_PROFILE_PICTURE] != null)
                {
                    profile.encodedProfilePicture = profileData[JSON_PROFILE_PICTURE].ToString().Replace("http:", "https:");
                }
                if (profileData[JSON_SUBDIVISION] != null)
                {
                    profile.subdivision = profileData[JSON_SUBDIVISION].ToString();
                }
                if (profileData[JSON_PROMO_CODE] != null)
                {
                    profile.promocode = profileData[JSON_PROMO_CODE].ToString();
                }
            }
        }
        catch (System.Exception)
        {
            // On a parse exception, every subscriber of OnGetProfileInfo is removed, modal views
            // are closed and the maintenance screen is shown. Because the event is now null,
            // nobody receives the partial profile, but the busy flag is still cleared below.
            OnGetProfileInfo = null;
            UIManager.CloseAllViewOfLayer(ViewLayers.Modal);
            UIManager.ShowView<MaintenanceScreen>(ViewLayers.Main, null);
        }

        if (OnGetProfileInfo != null) OnGetProfileInfo(profile, error);

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Sends an OAuth password grant: client id and secret, grant_type "password", the email as
    /// username, the password and the regular-user scope. The pending credentials are stored first
    /// so OnLoginProcessed can save them.
    /// </summary>
    public void LogIn(string email, string password, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            _emailToSave = email;
            _passwordToSave = password;

            WebCallManager.OnGetAccessToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    LogIn(email, password, timeout);
                }
                else
                {
                    if (OnRegularLogin != null) OnRegularLogin("InvalidTokenException");
                }
            };

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(KEY_AUTHORIZATION, VALUE_TOKEN_TYPE_BEARER + " " + GetAdminToken());

            WWWForm form = new WWWForm();
            form.AddField(KEY_CLIENT_ID, VALUE_CLIENT_ID);
            form.AddField(KEY_CLIENT_SECRET, VALUE_CLIENT_SECRET);
            form.AddField(KEY_GRANT_TYPE, VALUE_GRANT_PASSWORD);
            form.AddField(KEY_USERNAME, email);
            form.AddField(KEY_PASSWORD, password);
            form.AddField(KEY_SCOPE, VALUE_SCOPE_REGULAR_USER);

            Manager<WebCallManager>.Instance.WebServiceCall(OnLoginResponse, PATH_LOGIN_REGULAR, form, headers, timeout);
        }
    }

    private void OnLoginResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnLoginProcessed, WebCallManager.CallbackAction.Get_Access_Token);
    }

    /// <summary>
    /// A request can succeed at the transport level while the body carries an "error" object. Its
    /// "name" then replaces the empty error. Credentials and tokens are saved when there is no
    /// error object, or when its name is "account_not_activated". Any other name is reported
    /// without saving anything.
    /// </summary>
    private void OnLoginProcessed(string error, JsonData data)
    {
        if (string.IsNullOrEmpty(error) == true)
        {
            if (data[JSON_ERROR] != null)
            {
                error = data[JSON_ERROR][JSON_NAME].ToString();
            }
            if (data[JSON_ERROR] == null || error == "account_not_activated")
            {
                PreferenceKeysManager.Save("ACCOUNT_PASSWORD", _passwordToSave);
                PreferenceKeysManager.Save("ACCOUNT_EMAIL", _emailToSave);
                PreferenceKeysManager.Save("ACCOUNT_REFRESH_TOKEN", data[JSON_REFRESH_TOKEN].ToString());
                PreferenceKeysManager.Save("ACCOUNT_TOKEN", data[JSON_ACCESS_TOKEN].ToString());
            }
        }

        if (OnRegularLogin != null) OnRegularLogin(error);

        WebCallManager.IsProcessingRequest = false;
    }
    
    /// <summary>
    /// Works entirely locally, with no web request. Only the token keys are deleted from the active
    /// profile; the stored email and password keys stay in place. The busy flag is not touched.
    /// </summary>
    public void LogOut(float timeout = 10f)
    {
        Preference.ActiveProfile.DeleteKey("ACCOUNT_REFRESH_TOKEN");
        Preference.ActiveProfile.DeleteKey("ACCOUNT_TOKEN");
        Manager<ProfileInfoManager>.Instance.ClearCachedProfile();

        if (Manager<FacebookManager>.Instance.IsLoggedIn)
        {
            Manager<FacebookManager>.Instance.LogOut();
        }

        // Raised synchronously with an empty error, so subscribers see a completed logout
        // immediately.
        if (OnLogout != null) OnLogout(string.Empty);
    }

    private void OnLogOutResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnLogOutProcessed, WebCallManager.CallbackAction.Refresh_Token);
    }

    private void OnLogOutProcessed(string error, JsonData data)
    {
        if (OnLogout != null) OnLogout(error);

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// The email is appended to the path, the same way as in GetAccountStatus, and the admin bearer
    /// token authorizes the call.
    /// </summary>
    public void RecoverPassword(string email, string locale = DEFAULT_LOCALE, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnGetAccessToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    RecoverPassword(email, locale, timeout);
                }
                else
                {
                    if (OnRecoverPassword != null) OnRecoverPassword("InvalidTokenException");
                }
            };

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(KEY_AUTHORIZATION, VALUE_TOKEN_TYPE_BEARER + " " + GetAdminToken());

            Manager<WebCallManager>.Instance.WebServiceCall(OnRecoverPasswordResponse, PATH_RECOVER_PASSWORD + "/" + email, headers, timeout);
        }
    }

    private void OnRecoverPasswordResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnRecoverPasswordProcessed, WebCallManager.CallbackAction.Get_Access_Token);
    }

    private void OnRecoverPasswordProcessed(string error, JsonData data)
    {
        if (OnRecoverPassword != null) OnRecoverPassword(error);

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// The newsletter choice is sent as the integer 1 or 0. Credentials are kept in the pending
    /// fields until the response arrives.
    /// </summary>
    public void RegisterAccount(string firstName, string lastName, string email, string password, bool subscribeToNewsletter, string locale = DEFAULT_LOCALE, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            _emailToSave = email;
            _passwordToSave = password;

            WebCallManager.OnGetAccessToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    RegisterAccount(firstName, lastName, email, password, subscribeToNewsletter, locale, timeout);
                }
                else
                {
                    if (OnRegularRegistration != null) OnRegularRegistration("InvalidTokenException");
                }
            };

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(KEY_AUTHORIZATION, VALUE_TOKEN_TYPE_BEARER + " " + GetAdminToken());

            WWWForm form = new WWWForm();
            form.AddField(KEY_EMAIL, email);
            form.AddField(KEY_FIRST_NAME, firstName);
            form.AddField(KEY_LAST_NAME, lastName);
            form.AddField(KEY_PASSWORD, password);
            form.AddField(KEY_SUBSCRIBE_TO_NEWSLETTER, subscribeToNewsletter ? 1 : 0);
            form.AddField(KEY_LOCALE, locale);

            Manager<WebCallManager>.Instance.WebServiceCall(OnRegisterAccountResponse, PATH_REGISTER_REGULAR, form, headers, timeout);
        }
    }

    private void OnRegisterAccountResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnRegisterAccountProcessed, WebCallManager.CallbackAction.Get_Access_Token);
    }

    /// <summary>
    /// Stricter than login: tokens and credentials are saved only with no error and both tokens
    /// present. An "account_not_activated" response saves nothing here.
    /// </summary>
    private void OnRegisterAccountProcessed(string error, JsonData data)
    {
        if (string.IsNullOrEmpty(error) == true && data[JSON_REFRESH_TOKEN] != null && data[JSON_ACCESS_TOKEN] != null)
        {
            PreferenceKeysManager.Save("ACCOUNT_EMAIL", _emailToSave);
            PreferenceKeysManager.Save("ACCOUNT_PASSWORD", _passwordToSave);
            PreferenceKeysManager.Save("ACCOUNT_REFRESH_TOKEN", data[JSON_REFRESH_TOKEN].ToString());
            PreferenceKeysManager.Save("ACCOUNT_TOKEN", data[JSON_ACCESS_TOKEN].ToString());
        }

        if (OnRegularRegistration != null) OnRegularRegistration(error);

        WebCallManager.IsProcessingRequest = false;
    }

    /// <summary>
    /// Builds the request like RecoverPassword: the email goes in the path and the admin bearer
    /// token goes in the header.
    /// </summary>
    public void SendConfirmationEmail(string email, string locale = DEFAULT_LOCALE, float timeout = 10f)
    {
        if (WebCallManager.IsProcessingRequest == false || WebCallManager.IsChainingRequests == true)
        {
            WebCallManager.OnGetAccessToken += (string error) =>
            {
                if (string.IsNullOrEmpty(error) == true)
                {
                    SendConfirmationEmail(email, locale, timeout);
                }
                else
                {
                    if (OnSendConfirmationEmail != null) OnSendConfirmationEmail("InvalidTokenException");
                }
            };
            
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(KEY_AUTHORIZATION, VALUE_TOKEN_TYPE_BEARER + " " + GetAdminToken());

            Manager<WebCallManager>.Instance.WebServiceCall(OnSendConfirmationEmailResponse, PATH_SEND_CONFIRMATION_EMAIL + "/" + email, headers, timeout);
        }
    }

    private void OnSendConfirmationEmailResponse(WebCall call)
    {
        Manager<WebCallManager>.Instance.ProcessWebCall(call, OnSendConfirmationEmailProcessed, WebCallManager.CallbackAction.Get_Access_Token);
    }

    /// <summary>
    /// Forwards only the error. A successful call leaves no stored state behind.
    /// </summary>
    private void OnSendConfirmationEmailProcessed(string error, JsonData data)
    {
        if (OnSendConfirmationEmail != null) OnSendConfirmationEmail(error);

        WebCallManager.IsProcessingRequest = false;
    }
}
