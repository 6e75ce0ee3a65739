/*
 * Keeps one ProfileInfo in memory and mirrors it under the CACHED_PROFILE preference key: loading
 * reads it only when PreferenceKeysManager reports that key valid, saving writes it, and clearing
 * empties both copies.
 */
using Inspector;
using UnityEngine;
using Serialization.Json;

public class ProfileInfoManager : Manager<ProfileInfoManager>
{
    [Inspect, System.NonSerialized]
    public ProfileInfo cachedProfile;

    public void ClearCachedProfile()
    {
        if (cachedProfile != null)
        {
            cachedProfile.Clear();
            cachedProfile = null;
        }
        // Runs even when nothing is cached in memory, so a stored copy is removed either way.
        Preference.ActiveProfile.DeleteKey("CACHED_PROFILE");
    }
    
    public void LoadCachedProfile()
    {
        if (PreferenceKeysManager.HasValidKey("CACHED_PROFILE"))
        {
            this.cachedProfile = Preference.ActiveProfile.GetValue<ProfileInfo>("CACHED_PROFILE");
        }
    }
    
    public void SaveCachedProfile()
    {
        PreferenceKeysManager.Save("CACHED_PROFILE", cachedProfile);
    }
}
