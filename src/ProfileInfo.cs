/*
 * The signed-in account's data as the server gives it (names, email, country and state codes,
 * picture URL, promo code). It is kept in the Profile under CACHED_PROFILE; the picture texture is
 * runtime only and is left out when the Profile is saved.
 */
using UnityEngine;

public class ProfileInfo
{
    public string firstName;
    public string lastName;
    public string email;
    public string country;
    public string subdivision;
    public string encodedProfilePicture;
    public string promocode;

    public Texture2D profilePictureTexture;

    /// <summary>
    /// Empties every field and drops the texture.
    /// </summary>
    public void Clear()
    {
        firstName = null;
        lastName = null;
        email = null;
        country = null;
        subdivision = null;
        encodedProfilePicture = null;
        promocode = null;
        profilePictureTexture = null;
    }
}
