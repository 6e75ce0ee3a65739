/*
 * Wraps one remote image URL. It first creates a 4x4 transparent placeholder texture, then fills
 * it from a WWW download run as a coroutine on Universe.Instance. Load creates the placeholder if
 * needed and starts the download. Release destroys the texture and resets both flags, so the next
 * Load rebuilds it. Dispose stops an active download before releasing.
 */
using UnityEngine;


using System.Collections;
using System.Collections.Generic;

public class CachedImage
{
    public bool hasBeenInitialized = false;
    public bool isLoaded = false;
    public string url;

    public Coroutine loadingCoroutine = null;
    public Texture2D texture = null;

    /// <summary>
    /// The WWW request sends this user-agent header with every download.
    /// </summary>
    Dictionary<string, string> header = new Dictionary<string, string>()
    {
        {"user-agent", "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/535.1 (KHTML, like Gecko) Chrome/14.0.835.186 Safari/535.1" }
    };

    public CachedImage(string url, bool initializeTexture = false)
    {
        this.url = url;

        if (initializeTexture)
        {
            this.InitializeTexture();
        }
    }

    public void Dispose()
    {
        if (this.loadingCoroutine != null)
        {
            Universe.Instance.StopCoroutine(loadingCoroutine);
            loadingCoroutine = null;
        }

        Release();
    }

    public void InitializeTexture()
    {
        // The texture format is chosen from the URL's last dot-separated part. "a/B.PNG" gives
        // ARGB32, while a URL with no dot, or any other extension, gives DXT5.
        if (this.IsPng())
        {
            this.texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        }
        else
        {
            this.texture = new Texture2D(4, 4, TextureFormat.DXT5, false);
        }

        // 16 pixels cover the 4x4 placeholder. Each one is transparent until the download replaces
        // it.
        var pixels = new UnityEngine.Color32[16];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = Color.clear;
        }
        this.texture.SetPixels32(pixels);
        this.texture.Apply();

        this.hasBeenInitialized = true;
    }

    bool IsPng()
    {
        string[] urlParts = this.url.Split('.');
        if (urlParts.Length < 2)
        {
            return false;
        }
        return urlParts[urlParts.Length - 1].ToLower() == "png";
    }

	public void Load()
	{
        // isLoaded is also set after a failed download, so a failed image is not retried until
        // Release clears the flag.
        if (isLoaded)
            return;

        if (!this.hasBeenInitialized)
            this.InitializeTexture();

        this.loadingCoroutine = Universe.Instance.StartCoroutine(this.LoadAsync());
	}

    IEnumerator LoadAsync()
    {
        var www = new WWW(url, null, header);
        yield return www;

        // If the request errors or returns no texture, the transparent placeholder stays in place.
        if (www.error == null && www.texture != null && texture != null)
        {
            www.LoadImageIntoTexture(this.texture);
        }

        this.isLoaded = true;
        this.loadingCoroutine = null;
    }

    public void Release()
    {
        // The field still points at the destroyed texture afterwards. Load replaces it because
        // hasBeenInitialized is now false.
        GameObject.Destroy(this.texture);
        this.isLoaded = false;
        this.hasBeenInitialized = false;
    }
}
