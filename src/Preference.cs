/*
 * Keeps the user's active Profile and stores it in PlayerPrefs as JSON under USER plus the user
 * id. Load swaps in the local profile, writes it back at once and subscribes to its change event.
 * A change sets one pending save, which a coroutine performs 0.6 seconds later, so a burst of
 * edits causes a single write. While Suspended is true the request waits and is flushed when
 * suspension ends. ProfileLoaded chooses between the local profile and the one a web call returned
 * by comparing timestamps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static class representing the current Preference of the user.
/// </summary>
public static class Preference
{
    #region Variable

    /// <summary>
    /// Event triggered when a Profile has been succesfully loaded.
    /// </summary>
    public static event GenericEventHandler OnProfileLoaded;

    // Current Profile of the user.
    private static Profile activeProfile = null;

    // PlayerPref userkey.
    private const string USER = "USER_";
    // Used for debug, used to identify a Preference saved after
    // a Profile modification.
    private const string AUTOSAVE = "AutoSave";

    // Saving delay.
    private const float SAVEDELAY = 0.6f;

    // Is a save request pending ?
    private static bool saveRequested;
    // Is the Save function suspended ?
    private static bool suspended;

    #endregion

    #region Property

    /// <summary>
    /// Return the current ActiveProfile.
    /// </summary>
    public static Profile ActiveProfile
    {
        get
        {
            return activeProfile;
        }
    }

    /// <summary>
    /// Set if the Save function is suspended or not.
    /// Only a Save Request will be saved after this call.
    /// Conceptually suited to avoid overflowing Save request.
    /// </summary>
    public static bool Suspended
    {
        get { return suspended; }
        set
        {
            if (suspended == value)
                return;

            suspended = value;

            // Leaving suspension writes out a request that was queued while saves were held back.
            if (!suspended && saveRequested)
                Save();
        }
    }

    #endregion

    #region Method

    /// <summary>
    /// Load yhe local Profile associated with the user id.
    /// Create a new Profile if necessary.
    /// The Preference are always gtrieved locally to insure higher performance, but
    /// should be synchronized when needed.
    /// </summary>
    /// <param name="id">user id</param>
    public static void Load(string id)
    {
        // Unhooks the previous profile so its later changes no longer save over the new one.
        if (activeProfile != null)
            activeProfile.OnChanged -= Changed;

        activeProfile = GetLocal(id);
        // Writes at once so a newly created profile exists in PlayerPrefs; this also clears any
        // pending request.
        Save();

        activeProfile.OnChanged += Changed;

        if (OnProfileLoaded != null)
            OnProfileLoaded();// Callback to indicate a successful loading.
    }

    /// <summary>
    /// Called after requesting the remote Profile.
    /// Keeps the local profile if the remote one is missing or older
    /// than the local one, otherwise uses the remote profile.
    /// </summary>
    private static void ProfileLoaded(WebCall call)
    {
        // Tag carries the user id of the request. The local profile is loaded or created so there
        // is always a fallback.
        string id = (string)call.Tag;
        Profile local = GetLocal(id);
        Profile remote = null;
        if (call.CheckCall())
        {
            WWW data = call.WWW;
            remote = Profile.FromJSon(data.text);
        }

        // Example: local timestamp 200 against remote 150 keeps the local profile, while equal
        // timestamps pick the remote one.
        if (remote == null || remote.TimeStamp < local.TimeStamp)
            activeProfile = local;
        else
            activeProfile = remote;

        Save();// Ensure the saved Profile is the one chosen.

        activeProfile.OnChanged += Changed;

        if (OnProfileLoaded != null)
            OnProfileLoaded();// Callback to indicate a successful loading.
    }

    /// <summary>
    /// Load a local Profile, and create it if needed.
    /// </summary>
    /// <param name="id">user id.</param>
    /// <returns>Corresponding Profile.</returns>
    private static Profile GetLocal(string id)
    {
        // Create new Profile.
        if (!PlayerPrefs.HasKey(USER + id))
        {
            // A fresh profile opts into autosave so Changed will schedule saves for it; a profile
            // read from JSON keeps its stored flag.
            Profile profile = new Profile(id);
            profile.SetValue(AUTOSAVE, true);
            return profile;
        }

        // Load existing Profile.
        return Profile.FromJSon(PlayerPrefs.GetString(USER + id));
    }

    /// <summary>
    /// Save the Profile locally.
    /// </summary>
    public static void Save()
    {
        // Needs a loaded profile; the key is USER plus its ID, for example USER_42 for id 42.
        string value = activeProfile.ToJSon();
        PlayerPrefs.SetString(USER + activeProfile.ID, value);
        // Flushes to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();

        // Avoid spamming save events.
        saveRequested = false;
    }

    /// <summary>
    /// Called upon the active Profile modification.
    /// </summary>
    private static void Changed()
    {
        // Only save if the profile manage this value, in case this is a non
        // saving profile.
        if (activeProfile.GetValue<bool>(AUTOSAVE))
        {
            // A save is already pending, so this change joins it and no extra coroutine starts.
            if (saveRequested)
                return;

            saveRequested = true;

            // The pending request is saved once the suspension ends.
            if (suspended)
                return;

            // A static class cannot start a coroutine itself, so Universe.Instance runs it.
            Universe.Instance.StartCoroutine(SaveDelay());
        }
    }

    /// <summary>
    /// Save the local Profile after SAVEDELAY seconds if save is available.
    /// Avoid spamming Save call.
    /// </summary>
    private static IEnumerator SaveDelay()
    {
        yield return new WaitForSeconds(SAVEDELAY);

        // Checked again because a direct Save during the wait clears the flag, which makes this
        // write unneeded.
        if (saveRequested)
            Save();
    }

    #endregion
}
