/*
 * Holds the key names for profile preferences and thin helpers that write and test them on
 * Preference.ActiveProfile, which must exist before any helper is called.
 */
using UnityEngine;

public class PreferenceKeysManager : Manager<PreferenceKeysManager>
{
    public const string ADMIN_TOKEN_KEY = "ACCOUNT_ADMIN_TOKEN";

	public const string EMAIL_KEY = "ACCOUNT_EMAIL";
	public const string TOKEN_KEY = "ACCOUNT_TOKEN";
	public const string REFRESH_TOKEN_KEY = "ACCOUNT_REFRESH_TOKEN";
	public const string EXPIRATION_KEY = "ACCOUNT_EXPIRATION";
	public const string PASSWORD_KEY = "ACCOUNT_PASSWORD";
	public const string LOCALE_KEY = "ACCOUNT_LOCALE";

    public const string BRAND_PREFERENCE = "BRAND_PREFERENCE";
    public const string INITIAL_ONBOARDING = "INITIAL_ONBOARDING";
    public const string SCANNER_ONBOARDING = "SCANNER_ONBOARDING";
    public const string HOME_ONBOARDING = "HOME_ONBOARDING";
    public const string FILTERS_SELECTED = "FILTERS_SELECTED";
    public const string CACHED_PROFILE = "CACHED_PROFILE";

    /// <summary>
    /// Marker stored by the one-argument Save for flags whose presence is all that matters, such as
    /// the onboarding keys.
    /// </summary>
    public const string DEFAULT_KEY_SAVE = "OK";

    public bool allowLogs = false;

    public static void Save(string key)
    {
        Preference.ActiveProfile.SetValue(key, DEFAULT_KEY_SAVE);
    }

    public static void Save(string key, object value)
    {
        Preference.ActiveProfile.SetValue(key, value);
    }

    /// <summary>
    /// True only when the key exists and its stored value is not null; a key saved with null reads
    /// as invalid.
    /// </summary>
    public static bool HasValidKey(string key)
    {
        bool value = false;

        if (Preference.ActiveProfile.HasKey(key))
        {
            if (Preference.ActiveProfile.GetValue(key) != null)
            {
                value = true;
            }
        }

        return value;
    }
}
