/*
 * Shows the signed-in user's profile and hosts actions for editing it, changing the picture,
 * logging out and opening prompts. Init requests the country states first and fills the fields
 * only in FinishInit, because country and subdivision names come from CountriesInfo. The profile
 * comes from the view info, the cache or a server request, and its picture is downloaded when no
 * texture is held. A picked image is cropped square, scaled to 250 by 250, reoriented and uploaded
 * as base64 PNG, and the profile is then fetched again.
 */
using System;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

using UI;
using Localization;
using ImageAndVideoPicker;

public class ProfileScreen : View
{
	/// <summary>
	/// Side length of the uploaded picture; the rotate and mirror helpers assume arrays of exactly
	/// this many pixels squared.
	/// </summary>
	private readonly int IMAGE_RESOLUTION = 250;

	[SerializeField]
	private TextID countryTextID;

	[SerializeField]
	private TextID dateOfBirthTextID;

	[SerializeField]
	private TextID emailTextID;

	[SerializeField]
	private TextID genderTextID;

	[SerializeField]
	private TextID provinceTextID;

	[SerializeField]
	private TextID stateTextID;

	[SerializeField]
	private TextMeshProUGUI countryField;

	[SerializeField]
	private TextMeshProUGUI countrySubdivisionField;

	[SerializeField]
	private TextMeshProUGUI emailField;

	[SerializeField]
	private TextMeshProUGUI nameField;

	[SerializeField]
	private RawImage profilePicture;

	[SerializeField]
	private UButton logoutBtn;

	[SerializeField]
	private UButton editBtn;

	[SerializeField]
	private UButton pictureBtn;

	[SerializeField]
	private UButton websiteBtn;

	[SerializeField]
	private UButton promoBtn;

	[SerializeField]
	private UButton termsBtn;

	[SerializeField]
	private UButton policyBtn;

	[SerializeField]
	private GameObject errorPanel;

	/// <summary>
	/// info is kept between Init and FinishInit; profile is the one last passed to InitProfileInfo,
	/// which AttemptGetProfilePicture updates.
	/// </summary>
	IViewInfo info;
	ProfileInfo profile;
	#region View implementation

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("profile_screen");
		this.info = info;
		// Fields stay hidden until a profile is shown.
		ClearProfileInfo();
		AccountManager.OnGetCountryStates += AttemptGetCountryStates;
		Manager<AccountManager>.Instance.GetCountryStates();
	}

	/// <summary>
	/// Runs whether or not error is set; InitProfileInfo then skips the country lines when
	/// CountriesInfo is empty.
	/// </summary>
	private void AttemptGetCountryStates(string error)
	{
		AccountManager.OnGetCountryStates -= AttemptGetCountryStates;
		WebCallManager.IsProcessingRequest = false;

		FinishInit();
	}

	private void FinishInit()
	{
		bool profileParamRetrieved = false;

		// These picker subscriptions are removed in OnDestroy.
		PickerEventListener.onImageLoad += OnImageLoad;
		PickerEventListener.onError += OnError;
		PickerEventListener.onCancel += OnCancel;

		// A non-null profile in the view info is shown and its picture downloaded. Otherwise the
		// cached profile is used, downloading only when no texture is cached, and with no cache
		// the profile is requested.
		if (info != null)
		{
			ProfileViewInfo viewInfo = info as ProfileViewInfo;
			if (viewInfo.Profile != null)
			{
				InitProfileInfo(viewInfo.Profile);
				profileParamRetrieved = true;
				WebService.Call(viewInfo.Profile.encodedProfilePicture, AttemptGetProfilePicture, null);
			}
		}

		if (!profileParamRetrieved)
		{
			if (Manager<ProfileInfoManager>.Instance.cachedProfile != null)
			{
				InitProfileInfo(Manager<ProfileInfoManager>.Instance.cachedProfile);
				if( Manager<ProfileInfoManager>.Instance.cachedProfile.profilePictureTexture == null )
				{
					WebService.Call(Manager<ProfileInfoManager>.Instance.cachedProfile.encodedProfilePicture, AttemptGetProfilePicture, null);
				}
				else
				{
					profilePicture.texture = Manager<ProfileInfoManager>.Instance.cachedProfile.profilePictureTexture;
				}
			}
			else
			{
				AccountManager.OnGetProfileInfo += AttemptGetProfile;
				Manager<AccountManager>.Instance.GetProfileInfo();
			}
		}

		// Clears the modal's processing flag once the fields are set or the request is sent.
		ProcessingModal.IsProcessingRequest = false;
	}

	public void OnDestroy()
	{
		PickerEventListener.onImageLoad -= OnImageLoad;
		PickerEventListener.onError -= OnError;
		PickerEventListener.onCancel -= OnCancel;
	}

	#endregion

	public void EditProfile()
	{
		LockInput(true);
		UIManager.ShowView<ProfileEditScreen>(ViewLayers.Main);
		
	}

	/// <summary>
	/// The modal stays forced visible until OnCancel, OnError or AttemptEditProfilePicture clears
	/// ForceDisplay; the same three paths unlock the buttons.
	/// </summary>
	public void ChangePicture()
	{
		LockInput(true);

		ProcessingModal.ForceDisplay = true;
		UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);
		AndroidPicker.BrowseImage();
	}

	/// <summary>
	/// Example: a 640×480 image gives croppedSquare 480, x 80 and y 0, so the central 480×480 block
	/// is kept and then blitted down to 250×250.
	/// </summary>
	private void OnImageLoad(string imgPath, Texture2D tex, ImageOrientation orientation)
	{
		// crop a square picture
		int croppedSquare = 0;
		if(tex.width <= tex.height)
		{
			croppedSquare = tex.width;
		}
		else
		{
			croppedSquare = tex.height;
		}

		// get a texture (copy texture) from out picture
		RenderTexture rt = RenderTexture.GetTemporary(tex.width, tex.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
		// Blit leaves rt as the active render target, which ReadPixels reads from, giving a
		// readable copy of the picked texture.
		Graphics.Blit(tex,rt);
		Texture2D originalCopyPic = new Texture2D(tex.width, tex.height);
		originalCopyPic.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		originalCopyPic.Apply();
		RenderTexture.ReleaseTemporary(rt);
		
		// crop picture to square
		int y = Mathf.FloorToInt((originalCopyPic.height - croppedSquare) / 2);
		// Integer division already floors, so the larger side loses half its surplus on each edge.
		int x = Mathf.FloorToInt((originalCopyPic.width - croppedSquare) / 2);
		
		Texture2D croppedSquarePic = new Texture2D(croppedSquare, croppedSquare);
		croppedSquarePic.SetPixels(originalCopyPic.GetPixels(x, y, croppedSquare, croppedSquare));
		croppedSquarePic.Apply();

		// scale picture
		rt = RenderTexture.GetTemporary(IMAGE_RESOLUTION, IMAGE_RESOLUTION, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB); 
		Graphics.Blit(croppedSquarePic,rt);
		Texture2D scaledPic = new Texture2D(IMAGE_RESOLUTION, IMAGE_RESOLUTION);
		scaledPic.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		scaledPic.Apply();
		RenderTexture.ReleaseTemporary(rt);

		// rotate picture
		Color [] pixelsArr = scaledPic.GetPixels();
		
		// Reorders the 250×250 pixels by the picker's orientation value.
		pixelsArr = ChangeOrientationAndroid(scaledPic.GetPixels(), orientation);
		
		scaledPic.SetPixels(pixelsArr);
		scaledPic.Apply();
		
		// upload picture to server
		AccountManager.OnEditProfilePicture += AttemptEditProfilePicture;
        // The reply to this upload reaches AttemptEditProfilePicture, subscribed just above.
        string picForUpload = Convert.ToBase64String(scaledPic.EncodeToPNG());
		Manager<AccountManager>.Instance.EditProfilePicture(picForUpload);
	}

	/// <summary>
	/// Maps each plain orientation to a rotation and each mirrored one to the same rotation
	/// followed by a horizontal flip; any other value returns the input array unchanged.
	/// </summary>
	private Color[] ChangeOrientationIOS(Color[] pixels, ImageOrientation orientation)
	{
		Color[] newPixels = pixels;

		if (orientation == ImageOrientation.LandscapeLeft)        newPixels = RotateRight(pixels);
		else if (orientation == ImageOrientation.LandscapeRight)  newPixels = RotateLeft(pixels);
		else if (orientation == ImageOrientation.Portrait)        newPixels = RotateDown(pixels);

		else if (orientation == ImageOrientation.LandscapeMirrored)         newPixels = Mirror(pixels);
		else if (orientation == ImageOrientation.LandscapeLeftMirrored)     { newPixels = RotateRight(pixels); newPixels = Mirror(newPixels); }
		else if (orientation == ImageOrientation.LandscapeRightMirrored)    { newPixels = RotateLeft(pixels); newPixels = Mirror(newPixels); }
		else if (orientation == ImageOrientation.PortraitMirrored)          { newPixels = RotateDown(pixels); newPixels = Mirror(newPixels); }
		
		return newPixels;
	}

	/// <summary>
	/// LandscapeLeft and LandscapeRight take the opposite rotations to ChangeOrientationIOS; other
	/// values return the input unchanged.
	/// </summary>
	private Color[] ChangeOrientationAndroid(Color[] pixels, ImageOrientation orientation)
	{
		Color[] newPixels = pixels;
		
		if (orientation == ImageOrientation.LandscapeLeft)		newPixels = RotateLeft(pixels);
		else if (orientation == ImageOrientation.LandscapeRight) newPixels = RotateRight(pixels);
		else if (orientation == ImageOrientation.Portrait)      newPixels = RotateDown(pixels);
		
		return newPixels;
	}
	/// <summary>
	/// Pixels are row-major, with row i and column j at i*250+j; this keeps each row and reverses
	/// its columns, so (i, j) moves to (i, 249−j).
	/// </summary>
	private Color[] Mirror(Color[] pixels)
	{
		Color [] newPixels = new Color[IMAGE_RESOLUTION * IMAGE_RESOLUTION];
		for (int i = 0; i < IMAGE_RESOLUTION; i++)
		{
			for (int j = 0; j < IMAGE_RESOLUTION; j++)
			{
				newPixels[(IMAGE_RESOLUTION-j-1) + IMAGE_RESOLUTION * i] = pixels[i * IMAGE_RESOLUTION + j];
			}
		}
		return newPixels;
	}

	/// <summary>
	/// Moves (row i, column j) to (row j, column 249−i); for example index 0 lands at index 249.
	/// </summary>
	private Color[] RotateLeft(Color[] pixels)
	{
		Color [] newPixels = new Color[IMAGE_RESOLUTION * IMAGE_RESOLUTION];
		for (int i = 0; i < IMAGE_RESOLUTION; i++)
		{
			for (int j = 0; j < IMAGE_RESOLUTION; j++)
			{
				newPixels[IMAGE_RESOLUTION * j + (IMAGE_RESOLUTION-i-1)] = pixels[i * IMAGE_RESOLUTION + j];
			}
		}
		return newPixels;
	}
	/// <summary>
	/// Moves (row i, column j) to (row 249−j, column i), the inverse of RotateLeft; index 0 lands
	/// at 249×250 = 62250.
	/// </summary>
	private Color[] RotateRight(Color[] pixels)
	{
		Color [] newPixels = new Color[IMAGE_RESOLUTION * IMAGE_RESOLUTION];
		for (int i = 0; i < IMAGE_RESOLUTION; i++)
		{
			for (int j = 0; j < IMAGE_RESOLUTION; j++)
			{
				newPixels[i + (IMAGE_RESOLUTION-j-1)*IMAGE_RESOLUTION] = pixels[i * IMAGE_RESOLUTION + j];
			}
		}
		return newPixels;
	}
	/// <summary>
	/// Moves (i, j) to (249−i, 249−j), a half turn, so index 0 becomes the last index, 62499.
	/// </summary>
	private Color[] RotateDown(Color[] pixels)
	{
		Color [] newPixels = new Color[IMAGE_RESOLUTION * IMAGE_RESOLUTION];
		for (int i = 0; i < IMAGE_RESOLUTION; i++)
		{
			for (int j = 0; j < IMAGE_RESOLUTION; j++)
			{
				newPixels[(IMAGE_RESOLUTION-i-1) * IMAGE_RESOLUTION + (IMAGE_RESOLUTION-j-1)] = pixels[i * IMAGE_RESOLUTION + j];
			}
		}
		return newPixels;
	}

	/// <summary>
	/// Undoes the lock and forced modal set in ChangePicture; nothing is uploaded.
	/// </summary>
	private void OnCancel()
	{
		LockInput(false);
		ProcessingModal.ForceDisplay = false;
	}

	/// <summary>
	/// Same as OnCancel after logging the picker's message.
	/// </summary>
	private void OnError(string error)
	{
		Debug.Log(error);
		LockInput(false);
		ProcessingModal.ForceDisplay = false;
	}

	private void ClearProfileInfo()
	{
		nameField.gameObject.SetActive(false);
		countryField.gameObject.SetActive(false);
		countrySubdivisionField.gameObject.SetActive(false);
		emailField.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the field when data is null or empty; otherwise shows "label: data", or data alone
	/// when no label is given.
	/// </summary>
	private void DisplayIfNotNull(TextMeshProUGUI textmesh, string data, TextID label = null)
	{
		bool shouldBeDisplayed = !String.IsNullOrEmpty(data);
		textmesh.gameObject.SetActive(shouldBeDisplayed);
		if (shouldBeDisplayed)
		{
			if (label != null)
			{
				textmesh.text = label + ": " + data;
			}
			else
			{
				textmesh.text = data;
			}
		}
	}

	private void InitProfileInfo(ProfileInfo profile)
	{
		this.profile = profile;
		// The joined name is at least a single space, so the name field is always shown.
		DisplayIfNotNull(nameField, profile.firstName+" "+profile.lastName);
		// With an empty CountriesInfo or an unknown code, the country and subdivision lines keep
		// their previous state, hidden on first display.
		if (Manager<AccountManager>.Instance.CountriesInfo.Count > 0)
		{
   			if (!String.IsNullOrEmpty(profile.country) && Manager<AccountManager>.Instance.CountriesInfo.ContainsKey(profile.country))
			{
				DisplayIfNotNull(countryField, Manager<AccountManager>.Instance.CountriesInfo[profile.country].Name, countryTextID);
			}

			if (!String.IsNullOrEmpty(profile.country) && !String.IsNullOrEmpty(profile.subdivision))
			{
				// The country is compared ignoring case but looked up under the exact keys "CA"
				// and "US"; the subdivision must be a key of that country's States.
				if (String.Equals(profile.country, "CA", StringComparison.OrdinalIgnoreCase))
				{
					if (Manager<AccountManager>.Instance.CountriesInfo.ContainsKey("CA") && Manager<AccountManager>.Instance.CountriesInfo["CA"].States.ContainsKey(profile.subdivision))
					{
						DisplayIfNotNull(countrySubdivisionField, Manager<AccountManager>.Instance.CountriesInfo["CA"].States[profile.subdivision], provinceTextID);
					}
				}
				else if (String.Equals(profile.country, "US", StringComparison.OrdinalIgnoreCase))
				{
					if (Manager<AccountManager>.Instance.CountriesInfo.ContainsKey("US") && Manager<AccountManager>.Instance.CountriesInfo["US"].States.ContainsKey(profile.subdivision))
					{
						DisplayIfNotNull(countrySubdivisionField, Manager<AccountManager>.Instance.CountriesInfo["US"].States[profile.subdivision], stateTextID);
					}
				}
			}
		}
		DisplayIfNotNull(emailField, profile.email, emailTextID);
		// The white default texture counts as no picture, so the RawImage keeps its current
		// texture.
		if (profile.profilePictureTexture != null && profile.profilePictureTexture != Texture2D.whiteTexture)
		{
			profilePicture.texture = profile.profilePictureTexture;
		}

		// The promo button is shown for an active trivia campaign and a promocode other than empty
		// or "0"; nothing here hides it again.
		if (Manager<PromoManager>.Instance.ActiveTriviaCampaign != null && ! String.IsNullOrEmpty(profile.promocode) && profile.promocode != "0")
		{
			promoBtn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Buttons stay locked, since both outcomes in AttemptLogOut move to SignInScreen.
	/// </summary>
	public void LogOut()
	{
		LockInput(true);

		AccountManager.OnLogout += AttemptLogOut;
		Manager<AccountManager>.Instance.LogOut();
	}

	#region AccountManager

	private void AttemptGetProfile(ProfileInfo profile, string error)
	{
		AccountManager.OnGetProfileInfo -= AttemptGetProfile;

		if (String.IsNullOrEmpty(error))
		{
			if (profile != null)
			{
				InitProfileInfo(profile);
				Manager<ProfileInfoManager>.Instance.cachedProfile = profile;
				Manager<ProfileInfoManager>.Instance.SaveCachedProfile();

				// A missing or white texture means the picture still has to be downloaded;
				// AttemptGetProfilePicture then redraws the fields.
				if (profile.profilePictureTexture == null || profile.profilePictureTexture == Texture2D.whiteTexture)
				{
					WebService.Call(profile.encodedProfilePicture, AttemptGetProfilePicture, null);
				}
			}
		}
	}

	/// <summary>
	/// Stores the download on the last shown profile and saves the cache only when that profile is
	/// the cached object itself, compared by reference.
	/// </summary>
	private void AttemptGetProfilePicture(WebCall call)
	{
		if (call.WWW.texture != null)
		{
			profile.profilePictureTexture = call.WWW.texture;
			if (profile == Manager<ProfileInfoManager>.Instance.cachedProfile)
				Manager<ProfileInfoManager>.Instance.SaveCachedProfile();

			InitProfileInfo(profile);
		}
	}

	private void AttemptEditProfilePicture(string error)
	{
		LockInput(false);
		ProcessingModal.ForceDisplay = false;
		AccountManager.OnEditProfilePicture -= AttemptEditProfilePicture;

		// After a successful upload the profile is fetched again, so AttemptGetProfile can
		// download the new picture when no texture is held.
		if (String.IsNullOrEmpty(error))
		{
			AccountManager.OnGetProfileInfo += AttemptGetProfile;
			Manager<AccountManager>.Instance.GetProfileInfo();
		}
	}

	private void AttemptLogOut(string error)
	{
		AccountManager.OnLogout -= AttemptLogOut;
		if (String.IsNullOrEmpty(error))
		{
			// On success the stored tokens and cached profile are removed and the navigation menu
			// closed; in both cases the sign-in screen is shown and prompts and modals are closed.
			Preference.ActiveProfile.DeleteKey("ACCOUNT_REFRESH_TOKEN");
			Preference.ActiveProfile.DeleteKey("ACCOUNT_TOKEN");

			Manager<ProfileInfoManager>.Instance.ClearCachedProfile();

			UIManager.ForceCloseAllViewOfType<NavigationMenu>();
			UIManager.ShowView<SignInScreen>(ViewLayers.Main);
			UIManager.CloseAllViewOfLayer(ViewLayers.Prompt);
			UIManager.CloseAllViewOfLayer(ViewLayers.Modal);
		}
		else
		{
			UIManager.ShowView<SignInScreen>(ViewLayers.Main);
			UIManager.CloseAllViewOfLayer(ViewLayers.Prompt);
			UIManager.CloseAllViewOfLayer(ViewLayers.Modal);
		}
	}

	#endregion

	#region Buttons

	public void OnVisitWebsiteClicked()
	{
		// Opens the frontPage address held by WebCallManager.
		Application.OpenURL(Manager<WebCallManager>.Instance.frontPage);
	}

	public void OnPrivacyPolicyClicked()
	{
		LockInput(true);
		UIManager.OnClosedView += OnPromptedViewClosed;
		UIManager.ShowView<PrivacyPolicyScreen>(ViewLayers.Prompt);
	}

	public void OnTermsAndConditionsClicked()
	{
		LockInput(true);
		UIManager.OnClosedView += OnPromptedViewClosed;
		UIManager.ShowView<TermsAndConditionsPrompt>(ViewLayers.Prompt);
	}

	public void OnPromoClicked()
	{
		LockInput(true);

		var viewInfo = new DRAVAVELCompletedScreenInfo(true);
		UIManager.OnClosedView += OnPromptedViewClosed;
		UIManager.ShowView<DRAVAVELCompletedScreen>(ViewLayers.Prompt, viewInfo);
	}

	/// <summary>
	/// OnClosedView fires for any view, so the handler unsubscribes and unlocks only when one of
	/// the three prompts opened here closes.
	/// </summary>
	private void OnPromptedViewClosed(IView screen, IViewInfo viewInfo)
	{
		if (screen.GetType() == typeof(PrivacyPolicyScreen) ||
		    screen.GetType() == typeof(TermsAndConditionsPrompt) ||
		    screen.GetType() == typeof(DRAVAVELCompletedScreen))
		{
			UIManager.OnClosedView -= OnPromptedViewClosed;
			LockInput(false);
		}
	}

	/// <summary>
	/// Toggles the enabled flag of all seven buttons together.
	/// </summary>
	private void LockInput(bool isLocked)
	{
		logoutBtn.enabled = ! isLocked;
		editBtn.enabled = ! isLocked;
		pictureBtn.enabled = ! isLocked;
		websiteBtn.enabled = ! isLocked;
		promoBtn.enabled = ! isLocked;
		termsBtn.enabled = ! isLocked;
		policyBtn.enabled = ! isLocked;
	}

	#endregion
}
