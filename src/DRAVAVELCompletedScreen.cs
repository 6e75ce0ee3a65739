/*
 * Shows the end-of-trivia reward screen. It fills texts and the logo from the active trivia
 * campaign, picks a brand pass image, then requests the profile so it can show the promo code or
 * an error popup that leads to the profile. The call-to-action saves a capture of the screen on
 * its first press and closes the screen after a successful save. Saving is a chain of callbacks: a
 * plugin permission check, a frame-end capture to PNG, a free-space check, a file write, and a
 * plugin transfer to the camera roll. The buttons stay disabled while any step or popup is
 * pending.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using Localization;
using System.Collections.Generic;

public class DRAVAVELCompletedScreen : View {

    /// <summary>
    /// The saved image goes to Application.persistentDataPath/PhotoAlbum/, with a name built from
    /// these pieces and the current time in GetFilePath.
    /// </summary>
    const string DIRECTORY_NAME = "PhotoAlbum";
    const string FILE_NAME = "PulseExclusivePass";
    const string FILE_EXT = ".png";

    #region Public API

    #endregion


    
    #region Inspector API
    [SerializeField]
    RawImage logoImg;
    
    [SerializeField] 
    TMPro.TextMeshProUGUI titleTmp;

    [SerializeField]
    TMPro.TextMeshProUGUI codeTmp;

    /// <summary>
    /// Filled by getBrandTexture with the selected trivia brand, or with a random one of the four
    /// when the screen is opened from the profile.
    /// </summary>
    [SerializeField] 
    RawImage brandImg; // The random winning brand pass

    /// <summary>
    /// One texture per brand; getBrandTexture maps EBrand values to these four fields.
    /// </summary>
    [SerializeField]
    Texture transformerTex;

    [SerializeField]
    Texture mlpTex;

    [SerializeField]
    Texture starWarsTex;

    [SerializeField]
    Texture marvelTex;

    /// <summary>
    /// Enabled only after the file has reached the camera roll.
    /// </summary>
    [SerializeField]
    GameObject savedAnim;

    [SerializeField] 
    TMPro.TextMeshProUGUI instructionTmp;

    [SerializeField] 
    TMPro.TextMeshProUGUI ctaTmp;

    [SerializeField]
    UButton closeBtn;

    [SerializeField]
    UButton ctaBtn;

    [SerializeField]
    UButton profileBtn;

    #endregion

    #region Private
    
    /// <summary>
    /// Set at the start of Start_routine; SaveToDevice and GetFilePath build paths from it.
    /// </summary>
    string DIRECTORY_PATH;
    /// <summary>
    /// Copied from the view info in Init. When true, the close button replaces the profile button,
    /// the campaign image is loaded here, the brand is random, and the call-to-action is hidden
    /// after saving.
    /// </summary>
    bool fromProfile;

    /// <summary>
    /// Decides what the call-to-action does: false saves, true closes. Only a successful
    /// camera-roll transfer sets it to true.
    /// </summary>
    bool isSaved;

    #endregion

    #region View implementation

    /// <summary>
    /// Tags the screen view, reads fromProfile, and starts the setup coroutine. The info must be a
    /// DRAVAVELCompletedScreenInfo; any other type makes the as-cast null, and the field read then
    /// throws.
    /// </summary>
    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        LocalyticsManager.TagScreen("trivia_completed_screen");

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("screen_views", "trivia_completed_screen");
        LocalyticsManager.TagEvent("screen_views", attributes);

        DRAVAVELCompletedScreenInfo info = viewInfo as DRAVAVELCompletedScreenInfo;
        fromProfile = info.fromProfile;

        // The coroutine runs on this MonoBehaviour, so the view's GameObject must be active at
        // this point.
        StartCoroutine(Start_routine());
    }

    #endregion


    /// <summary>
    /// Fills the screen from the campaign's completed item, then requests the profile with a 10
    /// second argument; the promo code arrives later in OnGetProfileInfo.
    /// </summary>
    System.Collections.IEnumerator Start_routine ()
    {
        DIRECTORY_PATH = Application.persistentDataPath + "/" + DIRECTORY_NAME + "/";

        PromoCampaign campaign = Manager<PromoManager>.Instance.ActiveTriviaCampaign;
        CampaignItem item = campaign.campaignCompleted;

        // From the profile, the campaign image is loaded before the logo is read below.
        if (fromProfile)
        {
            closeBtn.gameObject.SetActive(true);
            profileBtn.gameObject.SetActive(false);

            yield return StartCoroutine(campaign.LoadImage());
        }

        titleTmp.text = item.title;
        instructionTmp.text = item.description;
        ctaTmp.text = item.ctaTitle;

        // Without a logo, logoImg keeps its prefab texture and colour.
        if(campaign.logo != null)
        {
            logoImg.texture = campaign.logo.texture;
            logoImg.color = Color.white;
        }

        // EBrand.NONE falls to the default branch of getBrandTexture, so the pass is picked at
        // random.
        if (fromProfile)
        {
            brandImg.texture = getBrandTexture(EBrand.NONE);
        }
        else
        {
            brandImg.texture = getBrandTexture(Manager<TriviaManager>.Instance.SelectedBrand);
        }
       
        brandImg.color = Color.white;
       
        isSaved = false;

        // The handler is added before the request so that an early reply is caught; it removes
        // itself when called.
        AccountManager.OnGetProfileInfo += OnGetProfileInfo;
        Manager<AccountManager>.Instance.GetProfileInfo(10f);
    }


    /// <summary>
    /// Returns the field for a named brand. Any other value, such as NONE, picks one of the four
    /// with Random.Range(0, 4), whose upper bound is exclusive, and recurses once; that call always
    /// lands on a named case.
    /// </summary>
    private Texture getBrandTexture ( EBrand brand )
    {
        switch (brand)
        {
            case EBrand.MARVEL:
                return marvelTex;

            case EBrand.MY_LITTLE_PONY:
                return mlpTex;

            case EBrand.STAR_WARS:
                return starWarsTex;

            case EBrand.TRANSFORMERS:
                return transformerTex;

            default:
                List<EBrand> brandCache = new List<EBrand> (new EBrand[]{ EBrand.MARVEL, EBrand.MY_LITTLE_PONY, EBrand.STAR_WARS, EBrand.TRANSFORMERS});
                return getBrandTexture(brandCache[Random.Range(0, brandCache.Count)]);
        }
    }

    /// <summary>
    /// Called by AccountManager with a profile or an error. It clears the processing flag and
    /// unsubscribes first, so later replies do not reach this screen. A valid profile is cached and
    /// saved, and its promocode fills codeTmp; an empty code or any error goes to ShowCodeError.
    /// </summary>
    void OnGetProfileInfo (ProfileInfo profile, string error)
    {
        ProcessingModal.ForceDisplay = false;
        AccountManager.OnGetProfileInfo -= OnGetProfileInfo;

        if (string.IsNullOrEmpty(error) && profile != null)
        {
            Manager<ProfileInfoManager>.Instance.cachedProfile = profile;
            Manager<ProfileInfoManager>.Instance.SaveCachedProfile();

            if (!string.IsNullOrEmpty(profile.promocode))
            {
                codeTmp.text = profile.promocode;
            }
            else
            {
                ShowCodeError();
            }
        }
        else
        {
            ShowCodeError();
        }
    }

    /// <summary>
    /// Locks the buttons and shows an error popup; closing that popup sends the user to the profile
    /// and closes this screen.
    /// </summary>
    void ShowCodeError ()
    {
        LockInput(true);

        DRAVAVELGenericPopupInfo info = new DRAVAVELGenericPopupInfo(LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Error_Title"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Code_Error_Msg"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Code_Error_Cta"));
        // OnClosedView fires for every view, so the handler checks the type before it acts.
        UIManager.OnClosedView += OnCodeErrorClosed;
        UIManager.ShowView<DRAVAVELGenericPopup>(ViewLayers.Modal, info);
    }

    void OnCodeErrorClosed (IView screen, IViewInfo viewInfo)
    {
        // Any DRAVAVELGenericPopup closing counts, not only the one opened here.
        if (screen.GetType() == typeof(DRAVAVELGenericPopup))
        {
            UIManager.OnClosedView -= OnCodeErrorClosed;

            GoToProfile();
        }
    }

    #region GameObject API

    /// <summary>
    /// Releases the campaign image on teardown, including the one loaded in Start_routine for the
    /// profile case.
    /// </summary>
    void OnDestroy () {
        Manager<PromoManager>.Instance.ActiveTriviaCampaign.ReleaseImage();
    }

    /// <summary>
    /// First press saves; after a successful save, the next press closes the screen.
    /// </summary>
    public void OnCtaClicked () {

        if (isSaved)
        {
            Close();
        }
        else {

            Save();
        }

    }
    
    /// <summary>
    /// Asks for confirmation before leaving for the profile; the buttons stay locked until the
    /// popup answers.
    /// </summary>
    public void OnProfileClicked ()
    {
        LockInput(true);

        DRAVAVELGenericPopupInfo info = new DRAVAVELGenericPopupInfo(LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Warning_Title"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Warning_Msg"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Warning_Cta"));
        // The handler reaches the popup instance through the shown-view event so that it can hook
        // OnClosePopup.
        UIManager.OnShowedView += OnProfileWarningShowed;
        UIManager.ShowView<DRAVAVELGenericPopup>(ViewLayers.Modal,info);

    }

    void OnProfileWarningShowed ( IView screen, IViewInfo viewInfo)
    {
        // Removes itself on the first popup of this type and subscribes to that popup's answer.
        if (screen.GetType() == typeof(DRAVAVELGenericPopup))
        {
            UIManager.OnShowedView -= OnProfileWarningShowed;
           
            (screen as DRAVAVELGenericPopup).OnClosePopup += OnProfileWarningClosed;
        }
    }

    /// <summary>
    /// A true answer goes to the profile and closes this screen; false only unlocks the buttons.
    /// </summary>
    void OnProfileWarningClosed ( object sender, bool answer)
    {
        (sender as DRAVAVELGenericPopup).OnClosePopup -= OnProfileWarningClosed;

        if (answer)
        {
            GoToProfile();
        }
        else
        {
            LockInput(false);
        }
    }

    /// <summary>
    /// Opens the profile when a NavigationMenu instance exists, and closes this screen either way.
    /// </summary>
    void GoToProfile ()
    {
        NavigationMenu navMenu = UIManager.GetInstance<NavigationMenu>();
        if (navMenu != null)
        {
            navMenu.OpenProfile();
        }

        Close();
    }

    public void OnClose () {
        Close();
    }
    #endregion

    /// <summary>
    /// Locks the buttons first so that no click reaches the screen while it closes.
    /// </summary>
    void Close () {
        LockInput(true);

        UIManager.CloseView(this);
    }

    /// <summary>
    /// Starts the save chain: lock the buttons, show the processing modal, then ask the plugin
    /// about storage permissions.
    /// </summary>
    void Save () {
        LockInput(true);

        StartProcessing();

        // Check if we need specific android permissions
        ValidateAndroidPermission();
    }

    void ValidateAndroidPermission ()
    {
        string[] permissions = new string[] {
            "android.permission.READ_EXTERNAL_STORAGE",
            "android.permission.WRITE_EXTERNAL_STORAGE"
        };

        // The plugin answers asynchronously by messaging the GameObject with this name and the
        // method named CanWriteOnDevice; renaming either breaks the callback.
        MiscWrapper.HasAndroidPermissions(permissions, gameObject.name, "CanWriteOnDevice");
    }

    // Called by the plugin
    void CanWriteOnDevice ( string success)
    {
        // bool.Parse accepts True or False in any letter case and throws FormatException for any
        // other text.
        bool hasPermission = bool.Parse(success);
        if (hasPermission)
        {
            StartCoroutine(SaveToDevice());
        }
        else
        {
            // On refusal the processing flag is cleared, and closing the error popup unlocks the
            // buttons through OnErrorClosed.
            StopProcessing();

            DRAVAVELGenericPopupInfo info = new DRAVAVELGenericPopupInfo(LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Error_Title"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Permission_Error_Msg"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Permission_Error_Cta"));
            UIManager.OnClosedView += OnErrorClosed;
            UIManager.ShowView<DRAVAVELGenericPopup>(ViewLayers.Modal, info);
        }
    }

    System.Collections.IEnumerator SaveToDevice () {
        // Waiting for the end of the frame lets the current frame finish before the camera is
        // rendered again for the capture.
        yield return new WaitForEndOfFrame();

        // Captures at screen size in pixels; the Texture2D is destroyed right after encoding
        // because only the PNG bytes are kept.
        Texture2D tex = GetTexture2D(Camera.main, new Vector2(Screen.width, Screen.height));
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        int offset = 3145728; // 3Go = 3145728Ko = 3221225472b
        // Free space must exceed the PNG size plus the offset, as reported by
        // DiskSpaceInfo.FreeSpaceInfo. For a 2000000 byte PNG, the save goes ahead only when
        // FreeSpaceInfo is above 5145728.
        if (DiskSpaceInfo.FreeSpaceInfo <= bytes.Length + offset )
        {
            StopProcessing();

            DRAVAVELGenericPopupInfo info = new DRAVAVELGenericPopupInfo(LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Error_Title"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Storage_Error_Msg"), LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Storage_Error_Cta"));
            UIManager.OnClosedView += OnErrorClosed;
            UIManager.ShowView<DRAVAVELGenericPopup>(ViewLayers.Modal, info);
        }
        else
        {
            // The folder is created on the first save.
            if (!System.IO.Directory.Exists(DIRECTORY_PATH))
            {
                System.IO.Directory.CreateDirectory(DIRECTORY_PATH);
            }

            string filePath = GetFilePath();
            // An existing file with the same timestamp text is deleted before the new bytes are
            // written.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            // After the write, the plugin reports back by messaging DidTransferFile on this
            // GameObject.
            System.IO.File.WriteAllBytes(filePath, bytes);

            // Call the plugin to save the file to the camera roll
            MiscWrapper.TransferToCameraRoll(filePath, gameObject.name, "DidTransferFile");
        }
    }
    
    // Called by the plugin
    void DidTransferFile ( string success)
    {
        // Stop the waiting
        StopProcessing();

        // Success logs an analytics event, shows the saved animation and hides the profile button.
        // It then hides the call-to-action when opened from the profile, or relabels it otherwise;
        // isSaved makes the next press close the screen.
        bool didSave = bool.Parse(success);
        if(didSave)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("status", "saved_to_device");
            LocalyticsManager.TagEvent("trivia_code_saved", attributes);

            isSaved = true;

            savedAnim.SetActive(true);
            profileBtn.gameObject.SetActive(false);

            if (fromProfile)
                ctaBtn.gameObject.SetActive(false);
            else
                ctaTmp.text = LocalizationManager.GetText("DRAVAVEL", "DRAVAVEL_Won_Home");

            LockInput(false);
        }
        else
        {
            // On failure the buttons stay locked until this popup, shown on the Prompt layer, is
            // closed.
            DRAVAVELGenericPopupInfo info = new DRAVAVELGenericPopupInfo(LocalizationManager.GetText("DRAVAVEL","DRAVAVEL_Error_Title"),LocalizationManager.GetText("DRAVAVEL","DRAVAVEL_Error_Msg"), LocalizationManager.GetText("DRAVAVEL","DRAVAVEL_Error_Cta"));
            UIManager.OnClosedView += OnErrorClosed;
            UIManager.ShowView<DRAVAVELGenericPopup>(ViewLayers.Prompt, info);
        }
    }

    /// <summary>
    /// Shared by the permission, storage and transfer error popups; it re-enables the buttons when
    /// a generic popup closes.
    /// </summary>
    void OnErrorClosed ( IView screen, IViewInfo viewInfo)
    {
        if (screen.GetType() == typeof(DRAVAVELGenericPopup))
        {
            UIManager.OnClosedView -= OnErrorClosed;

            LockInput(false);
        }
    }

    /// <summary>
    /// Gets the file path.
    /// </summary>
    /// <returns>The file path.</returns>
    string GetFilePath() {
        string filePath = DIRECTORY_PATH + FILE_NAME + "_";
        
        // DateTime.Now.ToString uses the current culture's format. Slashes and colons are removed
        // and spaces become underscores, so the text fits in a single file name.
        string date = System.DateTime.Now.ToString();
        date = date.Replace("/", string.Empty);
        date = date.Replace(" ", "_");
        date = date.Replace(":", string.Empty);
        
        filePath += date;
        filePath += FILE_EXT;
        
        return filePath;
    }

    /// <summary>
    /// Gets the texture2 d.
    /// </summary>
    /// <returns>The texture2 d.</returns>
    /// <param name="cam">Cam.</param>
    /// <param name="size">Size.</param>
    Texture2D GetTexture2D(Camera cam, Vector2 size) {
        // Renders the camera into a temporary render texture with a 32-bit depth buffer, copies it
        // into a new RGB24 texture with no alpha, and returns it; the caller must destroy that
        // texture.
        Texture2D tex;

        // The Render Texture in RenderTexture.active is the one 
        // that will be read by ReadPixels.
        RenderTexture currentRT = RenderTexture.GetTemporary((int)size.x, (int)size.y, 32);
        RenderTexture.active = currentRT;

        // Render the camera's view.
        cam.targetTexture = currentRT;
        cam.Render();
        // Resetting targetTexture makes the camera draw to the screen again.
        cam.targetTexture = null;

        // Make a new texture and read the active Render Texture into it.
        tex = new Texture2D((int)size.x, (int)size.y, TextureFormat.RGB24, false);
        // ReadPixels copies from RenderTexture.active, which is why the temporary texture was made
        // active; Apply uploads the pixels.
        tex.ReadPixels(new Rect(0, 0, (int)size.x, (int)size.y), 0, 0);
        tex.Apply();

        // Replace the original active Render Texture.
        RenderTexture.active = null;
        // Temporary render textures go back to Unity's pool instead of being destroyed.
        RenderTexture.ReleaseTemporary(currentRT);

        return tex;
    }

    /// <summary>
    /// ForceDisplay is set before the modal is shown; StopProcessing and the popups clear it.
    /// </summary>
    void StartProcessing () {
        ProcessingModal.ForceDisplay = true;
        UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);
    }

    /// <summary>
    /// Only the flag is cleared; this class never closes the modal view itself.
    /// </summary>
    void StopProcessing () {
        ProcessingModal.ForceDisplay = false;
    }

    /// <summary>
    /// Toggles the button components, not their GameObjects, so the buttons stay visible while
    /// locked.
    /// </summary>
    void LockInput ( bool isLocked)
    {
        ctaBtn.enabled = !isLocked;
        profileBtn.enabled = !isLocked;
        closeBtn.enabled = !isLocked;
    }
}

/// <summary>
/// Carries the screen's only launch option into Init.
/// </summary>
public class DRAVAVELCompletedScreenInfo : IViewInfo
{
    public bool fromProfile;

    public DRAVAVELCompletedScreenInfo ( bool fromProfile ) 
    {
        this.fromProfile = fromProfile;
    }
}
