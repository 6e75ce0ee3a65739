/*
 * Sends the app's requests to the server through WebService and turns the answers into an error
 * name and a JsonData body. User calls carry the user's bearer token unless the caller gives an
 * authorization header. An answer refusing the token (401, invalid_token) renews it (refresh grant
 * for user calls, client-credentials grant for app calls) and then raises OnRefreshToken or
 * OnGetAccessToken, whose subscribers are the callers' retries; each event is raised once and then
 * cleared. The retries a caller subscribed just before a request travel with that request, so they
 * run only if that request needs a new token. A request still pending after its timeout is
 * finished with "TimeoutException". Also reads the server status (maintenance mode and message).
 */
using System;
using System.Collections.Generic;
using System.Text;
using Serialization.Json;
using UnityEngine;

public class WebCallManager : Manager<WebCallManager>
{
    public delegate void WebServiceCallbackEventHandler(string error);
    public delegate void WebCallProcessedHandler(string error, JsonData data);

    public enum CallbackAction
    {
        Refresh_Token,
        Get_Access_Token
    }

    /// <summary>
    /// Builds "?key=value&key=value" with escaped keys and values; a key may repeat (brands[]).
    /// </summary>
    public class QueryString
    {
        private StringBuilder builder = new StringBuilder();

        public string stringValue
        {
            get { return builder.ToString(); }
        }

        public void AddParameter(string key, object value)
        {
            builder.Append(builder.Length == 0 ? "?" : "&");
            builder.Append(Uri.EscapeDataString(key));
            builder.Append("=");
            builder.Append(Uri.EscapeDataString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// One request sent by this manager, with the retries subscribed for it.
    /// </summary>
    private class Request
    {
        public WebCall call;
        public WebServiceCallback callback;
        public bool finished;
        public WebServiceCallbackEventHandler onRefreshToken;
        public WebServiceCallbackEventHandler onGetAccessToken;
    }

    public static event WebServiceCallbackEventHandler OnRefreshToken;
    public static event WebServiceCallbackEventHandler OnGetAccessToken;
    public static event WebServiceCallbackEventHandler OnGetServerStatus;

    public static bool IsProcessingRequest { get; set; }
    public static bool IsChainingRequests { get; set; }

    public bool AllowAuxiliaryLogs = false;

    public string frontPage = string.Empty;
    public string privacyPolicy = string.Empty;
    public string privacyPolicy_what = string.Empty;
    public string privacyPolicy_why = string.Empty;
    public string privacyPolicy_whom = string.Empty;
    public string privacyPolicy_contact = string.Empty;

    /// <summary>
    /// 1 while the server is in maintenance; set by GetServerStatus.
    /// </summary>
    [NonSerialized]
    public int maintenanceMode;
    [NonSerialized]
    public string maintenanceMessage;

    public const string TIMEOUT_EXCEPTION = "TimeoutException";
    public const string UNEXPECTED_ERROR_EXCEPTION = "UnexpectedErrorException";
    public const string INVALID_TOKEN_EXCEPTION = "InvalidTokenException";
    private const string INVALID_TOKEN = "invalid_token";
    private const int STATUS_UNAUTHORIZED = 401;

    private const string PATH_TOKEN = "/oauth/token";
    private const string PATH_SERVER_STATUS = "/api/serverstatus";

    private const string KEY_AUTHORIZATION = "authorization";
    private const string KEY_CLIENT_ID = "client_id";
    private const string KEY_CLIENT_SECRET = "client_secret";
    private const string KEY_GRANT_TYPE = "grant_type";
    private const string KEY_SCOPE = "scope";
    private const string KEY_REFRESH_TOKEN = "refresh_token";
    private const string VALUE_CLIENT_ID = "<CLIENT_ID>";
    private const string VALUE_CLIENT_SECRET = "<CLIENT_SECRET>";
    private const string VALUE_GRANT_CREDENTIAL = "client_credentials";
    private const string VALUE_GRANT_REFRESH = "refresh_token";
    private const string VALUE_SCOPE_API = "pulse_api";
    private const string VALUE_TOKEN_TYPE_BEARER = "Bearer";

    private const string JSON_ACCESS_TOKEN = "access_token";
    private const string JSON_REFRESH_TOKEN = "refresh_token";
    private const string JSON_ERROR = "error";
    private const string JSON_NAME = "name";
    private const string JSON_MAINTENANCE_MODE = "maintenanceMode";
    private const string JSON_MAINTENANCE_MESSAGE = "maintenanceMessage";

    // Requests sent and not finished yet.
    private List<Request> requests = new List<Request>();
    // The request whose callback is running, so ProcessWebCall finds its retries.
    private Request current;
    // Token renewals in flight; a second renewal joins the first.
    private Request refreshing;
    private Request gettingAccess;
    private bool chainingAccess;

    #region Requests

    /// <summary>
    /// GET path; the answer goes to callback.
    /// </summary>
    public void WebServiceCall(WebServiceCallback callback, string path, Dictionary<string, string> headers, float timeout)
    {
        WebServiceCall(callback, path, null, headers, timeout);
    }

    /// <summary>
    /// POST form to path (GET when form is null); the answer goes to callback.
    /// </summary>
    public void WebServiceCall(WebServiceCallback callback, string path, WWWForm form, Dictionary<string, string> headers, float timeout)
    {
        IsProcessingRequest = true;

        if (headers == null)
            headers = new Dictionary<string, string>();
        if (!HasHeader(headers, KEY_AUTHORIZATION))
            headers[KEY_AUTHORIZATION] = VALUE_TOKEN_TYPE_BEARER + " " + Preference.ActiveProfile.GetValue<string>(PreferenceKeysManager.TOKEN_KEY);

        Request request = Send(callback, path, form, headers, timeout);

        // The retries the caller has just subscribed belong to this request.
        request.onRefreshToken = OnRefreshToken;
        request.onGetAccessToken = OnGetAccessToken;
        OnRefreshToken = null;
        OnGetAccessToken = null;
    }

    /// <summary>
    /// Reads the answer of a request made by WebServiceCall and gives processed its error name
    /// (empty on success) and body. When the server refuses the token, the token is renewed
    /// instead (action tells which one) and the request's retries run afterwards.
    /// </summary>
    public void ProcessWebCall(WebCall call, WebCallProcessedHandler processed, CallbackAction action)
    {
        Request request = current != null && current.call.WWW == call.WWW ? current : null;

        JsonData data;
        int status;
        string error = ReadCall(call, out data, out status);

        if (status == STATUS_UNAUTHORIZED && error == INVALID_TOKEN)
        {
            if (action == CallbackAction.Refresh_Token)
            {
                if (request != null)
                    OnRefreshToken += request.onRefreshToken;
                RefreshToken(call.timeout);
            }
            else
            {
                if (request != null)
                    OnGetAccessToken += request.onGetAccessToken;
                GetAccessToken(call.timeout);
            }
            return;
        }

        processed(error, data);
    }

    private Request Send(WebServiceCallback callback, string path, WWWForm form, Dictionary<string, string> headers, float timeout)
    {
        Request request = new Request();
        request.callback = callback;
        WebServiceCallback done = (WebCall call) => Finish(request);

        WWW www;
        if (form == null)
        {
            www = WebService.Call(path, headers, null, done, null, timeout);
        }
        else
        {
            foreach (KeyValuePair<string, string> header in form.headers)
            {
                if (!HasHeader(headers, header.Key))
                    headers[header.Key] = header.Value;
            }
            www = WebService.Call(path, form, headers, done, null, timeout);
        }

        request.call = new WebCall(www, callback, null, timeout);
        requests.Add(request);
        return request;
    }

    /// <summary>
    /// Gives the request to its callback once, when the answer came or the time ran out.
    /// </summary>
    private void Finish(Request request)
    {
        if (request.finished)
            return;

        request.finished = true;
        requests.Remove(request);

        Request previous = current;
        current = request;
        try
        {
            if (request.callback != null)
                request.callback(request.call);
        }
        finally
        {
            current = previous;
        }
    }

    private void Update()
    {
        foreach (Request request in requests.ToArray())
        {
            if (request.call.timeout <= 0 || request.call.WWW.isDone)
                continue;

            request.call.timer += Time.unscaledDeltaTime;
            if (request.call.timer >= request.call.timeout)
                Finish(request);
        }
    }

    /// <summary>
    /// The error name of a finished request (empty on success) and its parsed body (null when there
    /// is none). status is the HTTP status of a failed answer, 0 otherwise.
    /// </summary>
    private string ReadCall(WebCall call, out JsonData data, out int status)
    {
        data = null;
        status = 0;

        WWW www = call.WWW;
        if (!www.isDone)
            return TIMEOUT_EXCEPTION;

        string text = null;
        try
        {
            text = www.text;
            if (!string.IsNullOrEmpty(text))
                data = JSonManager.ToData(text);
        }
        catch (Exception)
        {
            data = null;
            if (string.IsNullOrEmpty(www.error))
                return UNEXPECTED_ERROR_EXCEPTION;
        }

        if (string.IsNullOrEmpty(www.error))
            return string.Empty;

        // "401 Unauthorized": an answer from the server; no status code: the server was not reached.
        int digits = 0;
        while (digits < www.error.Length && char.IsDigit(www.error[digits]))
            digits++;
        if (digits == 0)
            return TIMEOUT_EXCEPTION;
        status = int.Parse(www.error.Substring(0, digits));

        JsonData errorData = data != null ? data[JSON_ERROR] : null;
        if (errorData != null && errorData[JSON_NAME] != null)
            return errorData[JSON_NAME].ToString();
        return UNEXPECTED_ERROR_EXCEPTION;
    }

    private static bool HasHeader(Dictionary<string, string> headers, string key)
    {
        foreach (string name in headers.Keys)
        {
            if (string.Equals(name, key, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    #endregion

    #region Tokens and status

    /// <summary>
    /// Gets the app's token (client-credentials grant), stores it under ACCOUNT_ADMIN_TOKEN and
    /// raises OnGetAccessToken. forceChain lets other requests run meanwhile.
    /// </summary>
    public void GetAccessToken(float timeout, bool forceChain = false)
    {
        if (forceChain)
        {
            IsChainingRequests = true;
            chainingAccess = true;
        }

        if (gettingAccess != null)
        {
            gettingAccess.onGetAccessToken += OnGetAccessToken;
            OnGetAccessToken = null;
            return;
        }

        IsProcessingRequest = true;

        WWWForm form = new WWWForm();
        form.AddField(KEY_CLIENT_ID, VALUE_CLIENT_ID);
        form.AddField(KEY_CLIENT_SECRET, VALUE_CLIENT_SECRET);
        form.AddField(KEY_GRANT_TYPE, VALUE_GRANT_CREDENTIAL);
        form.AddField(KEY_SCOPE, VALUE_SCOPE_API);

        gettingAccess = Send(OnGetAccessTokenResponse, PATH_TOKEN, form, new Dictionary<string, string>(), timeout);
        gettingAccess.onGetAccessToken = OnGetAccessToken;
        OnGetAccessToken = null;
    }

    private void OnGetAccessTokenResponse(WebCall call)
    {
        JsonData data;
        int status;
        string error = ReadCall(call, out data, out status);

        if (string.IsNullOrEmpty(error))
        {
            if (data != null && data[JSON_ACCESS_TOKEN] != null)
                PreferenceKeysManager.Save(PreferenceKeysManager.ADMIN_TOKEN_KEY, data[JSON_ACCESS_TOKEN].ToString());
            else
                error = UNEXPECTED_ERROR_EXCEPTION;
        }

        WebServiceCallbackEventHandler listeners = gettingAccess.onGetAccessToken + OnGetAccessToken;
        gettingAccess = null;
        OnGetAccessToken = null;

        if (chainingAccess)
        {
            IsChainingRequests = false;
            chainingAccess = false;
        }
        IsProcessingRequest = false;

        if (listeners != null)
            listeners(error);
    }

    /// <summary>
    /// Renews the user's token with the stored refresh token, stores the new pair and raises
    /// OnRefreshToken ("InvalidTokenException" at once when no refresh token is stored).
    /// </summary>
    public void RefreshToken(float timeout)
    {
        if (refreshing != null)
        {
            refreshing.onRefreshToken += OnRefreshToken;
            OnRefreshToken = null;
            return;
        }

        string refreshToken = Preference.ActiveProfile.GetValue<string>(PreferenceKeysManager.REFRESH_TOKEN_KEY);
        if (string.IsNullOrEmpty(refreshToken))
        {
            WebServiceCallbackEventHandler listeners = OnRefreshToken;
            OnRefreshToken = null;
            IsProcessingRequest = false;
            if (listeners != null)
                listeners(INVALID_TOKEN_EXCEPTION);
            return;
        }

        IsProcessingRequest = true;

        WWWForm form = new WWWForm();
        form.AddField(KEY_CLIENT_ID, VALUE_CLIENT_ID);
        form.AddField(KEY_CLIENT_SECRET, VALUE_CLIENT_SECRET);
        form.AddField(KEY_GRANT_TYPE, VALUE_GRANT_REFRESH);
        form.AddField(KEY_REFRESH_TOKEN, refreshToken);

        refreshing = Send(OnRefreshTokenResponse, PATH_TOKEN, form, new Dictionary<string, string>(), timeout);
        refreshing.onRefreshToken = OnRefreshToken;
        OnRefreshToken = null;
    }

    private void OnRefreshTokenResponse(WebCall call)
    {
        JsonData data;
        int status;
        string error = ReadCall(call, out data, out status);

        if (string.IsNullOrEmpty(error))
        {
            if (data != null && data[JSON_ACCESS_TOKEN] != null && data[JSON_REFRESH_TOKEN] != null)
            {
                PreferenceKeysManager.Save(PreferenceKeysManager.TOKEN_KEY, data[JSON_ACCESS_TOKEN].ToString());
                PreferenceKeysManager.Save(PreferenceKeysManager.REFRESH_TOKEN_KEY, data[JSON_REFRESH_TOKEN].ToString());
            }
            else
            {
                error = UNEXPECTED_ERROR_EXCEPTION;
            }
        }

        WebServiceCallbackEventHandler listeners = refreshing.onRefreshToken + OnRefreshToken;
        refreshing = null;
        OnRefreshToken = null;
        IsProcessingRequest = false;

        if (listeners != null)
            listeners(error);
    }

    /// <summary>
    /// Reads maintenanceMode and maintenanceMessage from the server and raises OnGetServerStatus.
    /// </summary>
    public void GetServerStatus(float timeout)
    {
        Send(OnGetServerStatusResponse, PATH_SERVER_STATUS, null, new Dictionary<string, string>(), timeout);
    }

    private void OnGetServerStatusResponse(WebCall call)
    {
        JsonData data;
        int status;
        string error = ReadCall(call, out data, out status);

        // A failed answer may still describe the maintenance.
        if (data != null)
        {
            maintenanceMode = data[JSON_MAINTENANCE_MODE] != null ? (int)data[JSON_MAINTENANCE_MODE] : 0;
            maintenanceMessage = data[JSON_MAINTENANCE_MESSAGE] != null ? data[JSON_MAINTENANCE_MESSAGE].ToString() : string.Empty;
        }

        WebServiceCallbackEventHandler listeners = OnGetServerStatus;
        OnGetServerStatus = null;
        if (listeners != null)
            listeners(error);
    }

    #endregion
}
