/*
 * Debug panel that fires single backend requests from buttons and reports each outcome in a log
 * field. Each public request method first attaches a handler to the matching static event on the
 * account, products or web-call manager, then issues the call with the value 10f. Each handler
 * detaches itself and logs its message, tinted green on success or red on error. Search and
 * wishlist results replace the shared products list and reset ActiveToyIndex, whose setter
 * refreshes the toy label and the next and previous toy buttons. ActivePage shows one of the
 * serialized page objects at a time.
 */
using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug view for trying the backend calls.
/// </summary>
public class BackendTestingScreen : View {

	#region InspectorProperties
	[SerializeField] private GameObject nextPageButton = null;
	[SerializeField] private GameObject nextToyButton = null;
	[SerializeField] private GameObject previousPageButton = null;
	[SerializeField] private GameObject previousToyButton = null;

	[SerializeField] private Image logFieldImage = null;
	[SerializeField] private TextMeshProUGUI logField = null;
	[SerializeField] private TextMeshProUGUI productField = null;

	[SerializeField] private UDropdown brandDropdown = null;
	[SerializeField] private UInputField emailField = null;
	[SerializeField] private UInputField passwordField = null;
	[SerializeField] private UInputField searchField = null;

	/// <summary>
	/// Page objects shown one at a time by ActivePage; a page's index in this list is its page
	/// number.
	/// </summary>
	[SerializeField] private List<GameObject> pages;
	#endregion

	int activePage = 0;
	int activeToyIndex = 0;
	/// <summary>
	/// Product list from the latest search or wishlist response; it starts empty, so the first
	/// ActiveToyIndex assignment shows "No toy found".
	/// </summary>
	List<Product> products = new List<Product>();

	public int ActivePage
	{
		get { return activePage; }
		set
		{
			activePage = value;
			// Activates only the page whose index matches. With three pages, setting 2 shows the
			// last page, hides the next button (2 < 2 is false) and shows the previous button.
			for (int i = 0; i < pages.Count; i++)
			{
				pages[i].SetActive(activePage == i);
			}
			nextPageButton.SetActive(activePage < pages.Count - 1);
			previousPageButton.SetActive(activePage > 0);
		}
	}

	public int ActiveToyIndex
	{
		get { return activeToyIndex; }
		set
		{
			activeToyIndex = value;

			// A toy counts only if the list is non-empty, the index is below its count and the
			// entry is not null. With five products at index 4, the previous button shows but the
			// next one hides; with an empty list, both hide and the label reads "No toy found".
			bool isValidProduct = products.Count > 0 && activeToyIndex < products.Count && products[activeToyIndex] != null;

			productField.text = isValidProduct ? "Toy: " + products[activeToyIndex].title : "No toy found";
			nextToyButton.SetActive(isValidProduct && activeToyIndex < products.Count - 1);
			previousToyButton.SetActive(isValidProduct && activeToyIndex > 0);
		}
	}

	public override void Init(IViewInfo info)
	{
		// Runs both setters on each Init, so page and toy button visibility is correct before any
		// request is made.
		ActivePage = 0;
		ActiveToyIndex = 0;
	}

	public void AddToCollection()
	{
		// The handler is attached before the request, so it is already listening if the event is
		// raised during the call; AttemptAddToCollection removes it again.
		ProductsManager.OnAddToyToCollection += AttemptAddToCollection;
		Manager<ProductsManager>.Instance.AddToyToCollection(string.Empty, 10f);
	}

	public void AddToWishlist()
	{
		ProductsManager.OnAddToyToWishlist += AttemptAddToWishlist;
		Manager<ProductsManager>.Instance.AddToyToWishlist(string.Empty, 10f);
	}

	public void GetAccountStatus()
	{
		AccountManager.OnGetAccountStatus += AttemptGetAccountStatus;
		// Sends whatever the email field holds, empty or not.
		Manager<AccountManager>.Instance.GetAccountStatus(emailField.CurrentText, 10f);
	}

	public void GetAccessToken()
	{
		WebCallManager.OnGetAccessToken += AttemptGetAccessToken;
		// Passes false as the second argument, whereas the loading screen passes true for its
		// first token request.
		Manager<WebCallManager>.Instance.GetAccessToken(10f, false);
	}

	public void GetBrands()
	{
		ProductsManager.OnGetBrands += AttemptGetBrands;
		Manager<ProductsManager>.Instance.GetBrands(10f);
	}

	public void GetServerStatus()
	{
		WebCallManager.OnGetServerStatus += AttemptGetServerStatus;
		Manager<WebCallManager>.Instance.GetServerStatus(10f);
	}

	public void GetToys()
	{
		ProductsManager.OnSearchToys += AttemptGetCollection;
		// Requests the first PRODUCTS_PER_PAGE entries from offset 0 with the fourth argument
		// true; SearchToy sends the same request with it false and routes the result to a
		// different handler.
		Manager<ProductsManager>.Instance.SearchToys(new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), null, string.Empty, true, 10f, "searchstring", false);
	}

	public void GetWishlist()
	{
		ProductsManager.OnGetWishlist += AttemptGetWishlist;
		Manager<ProductsManager>.Instance.GetWishlist(false, null, 10f);
	}

	public void LogIn()
	{
		AccountManager.OnRegularLogin += AttemptLogIn;
		// The fixed test credentials are used only when both fields are empty; if either field has
		// text, both typed values are sent as they are.
		if (string.IsNullOrEmpty(emailField.CurrentText) && string.IsNullOrEmpty(passwordField.CurrentText))
			Manager<AccountManager>.Instance.LogIn("ValidEmail@mailinator.com", "ValidPassword", 10f);
		else
			Manager<AccountManager>.Instance.LogIn(emailField.CurrentText, passwordField.CurrentText, 10f);
	}

	public void LogOut()
	{
		AccountManager.OnLogout += AttemptLogOut;
		Manager<AccountManager>.Instance.LogOut(10f);
	}

	public void NextPage()
	{
		ActivePage++;
	}

	public void NextToy()
	{
		ActiveToyIndex++;
	}

	public void OpenProductPage()
	{
		// Opens the detail prompt for the labelled toy and passes the current main view type;
		// nothing happens when the index is past the end or the entry is null.
		if (activeToyIndex < products.Count && products[activeToyIndex] != null)
		{
			ProductDetailViewInfo viewInfo = new ProductDetailViewInfo(products[activeToyIndex], UIManager.CurrentMainViewType, null);
			UIManager.ShowView<ProductDetailPrompt>(ViewLayers.Prompt, viewInfo);
		}
	}

	public void PreviousPage()
	{
		ActivePage--;
	}

	public void PreviousToy()
	{
		ActiveToyIndex--;
	}

	public void RecoverPassword()
	{
		AccountManager.OnRecoverPassword += AttemptRecoverPassword;
		Manager<AccountManager>.Instance.RecoverPassword(emailField.CurrentText, "en", 10f);
	}

	public void RefreshToken()
	{
		WebCallManager.OnRefreshToken += AttemptRefreshToken;
		Manager<WebCallManager>.Instance.RefreshToken(10f);
	}

	public void Register()
	{
		AccountManager.OnRegularRegistration += AttemptRegister;
		// Registers with fixed first and last names "Test", the typed email and password, and
		// language "en".
		Manager<AccountManager>.Instance.RegisterAccount("Test", "Test", emailField.CurrentText, passwordField.CurrentText, true, "en", 10f);
	}

	public void SearchToy()
	{
		ProductsManager.OnSearchToys += AttemptSearchToys;
		Manager<ProductsManager>.Instance.SearchToys(new SearchOffset(0, SearchOffset.EOffsetType.ENTRY, ProductsManager.PRODUCTS_PER_PAGE), null, string.Empty, false, 10f, "searchstring", false);
	}

	public void SendConfirmationEmail()
	{
		AccountManager.OnSendConfirmationEmail += AttemptSendConfirmationEmail;
		Manager<AccountManager>.Instance.SendConfirmationEmail(emailField.CurrentText, "en", 10f);
	}

	/// <summary>
	/// Helper method to display logs in the log field.
	/// </summary>
	private void Log(string text, bool isPositive = true)
	{
		// Replaces the previous message instead of appending, so only the latest result is
		// visible.
		logField.text = text;
		logFieldImage.color = isPositive ? Color.green : Color.red;
	}

	private void AttemptAddToCollection(string error)
	{
		// Each Attempt handler removes one subscription of itself before logging, so a single
		// button press produces a single handled response.
		ProductsManager.OnAddToyToCollection -= AttemptAddToCollection;
		if (string.IsNullOrEmpty(error))
		{
			Log("Added to collection");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptAddToWishlist(string error)
	{
		ProductsManager.OnAddToyToWishlist -= AttemptAddToWishlist;
		if (string.IsNullOrEmpty(error))
		{
			Log("Added to wishlist");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptGetAccessToken(string error)
	{
		WebCallManager.OnGetAccessToken -= AttemptGetAccessToken;
		if (string.IsNullOrEmpty(error))
		{
			Log("Access token granted");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptGetAccountStatus(string error)
	{
		AccountManager.OnGetAccountStatus -= AttemptGetAccountStatus;
		if (string.IsNullOrEmpty(error))
		{
			Log("Account Status");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptGetBrands(Dictionary<EBrand, int> brandDictionary, string error)
	{
		ProductsManager.OnGetBrands -= AttemptGetBrands;
		if (string.IsNullOrEmpty(error))
		{
			Log("Get Brands OK");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptGetServerStatus(string error)
	{
		WebCallManager.OnGetServerStatus -= AttemptGetServerStatus;
		if (string.IsNullOrEmpty(error))
		{
			Log("Server OK");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptGetCollection(List<Product> products, int totalCount, string error)
	{
		ProductsManager.OnGetBrands -= AttemptGetBrands;
		ProductsManager.OnSearchToys -= AttemptGetCollection;
		if (string.IsNullOrEmpty(error))
		{
			Log("Get Brands OK");
		}
		else
		{
			Log(error, false);
		}
		// The list is replaced whatever the error value; resetting ActiveToyIndex to 0 then
		// refreshes the label and buttons for the new list.
		this.products = products;
		ActiveToyIndex = 0;
	}

	private void AttemptGetWishlist(List<Product> products, int totalCount, string error)
	{
		ProductsManager.OnGetWishlist -= AttemptGetWishlist;
		if (string.IsNullOrEmpty(error))
		{
			// A successful but empty result is still logged in green, with a message that tells it
			// apart from a list with toys.
			if (products.Count > 0)
			{
				Log("Toys Found");
			}
			else
			{
				Log("No product found");
			}
		}
		else
		{
			Log(error, false);
		}
		this.products = products;
		// Wishlist results share the products list with searches, so the toy navigation browses
		// whichever list arrived last.
		ActiveToyIndex = 0;
	}

	private void AttemptLogIn(string error)
	{
		AccountManager.OnRegularLogin -= AttemptLogIn;
		if (string.IsNullOrEmpty(error))
		{
			Log("Sign in successful!");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptLogOut(string error)
	{
		AccountManager.OnLogout -= AttemptLogOut;
		if (string.IsNullOrEmpty(error))
		{
			Log("Logged out");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptRecoverPassword(string error)
	{
		AccountManager.OnRecoverPassword -= AttemptRecoverPassword;
		if (string.IsNullOrEmpty(error))
		{
			Log("Sent recovery email");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptRefreshToken(string error)
	{
		WebCallManager.OnRefreshToken -= AttemptRefreshToken;
		if (string.IsNullOrEmpty(error))
		{
			Log("Token refreshed");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptRegister(string error)
	{
		AccountManager.OnRegularRegistration -= AttemptRegister;
		if (string.IsNullOrEmpty(error))
		{
			Log("Registration successful");
		}
		else
		{
			Log(error, false);
		}
	}

	private void AttemptSearchToys(List<Product> products, int totalCount, string error)
	{
		// Same handling as the wishlist response: the outcome message depends on the error and the
		// count, then the list is replaced and browsing restarts at index 0.
		ProductsManager.OnSearchToys -= AttemptSearchToys;
		if (string.IsNullOrEmpty(error))
		{
			if (products.Count > 0)
			{
				Log("Toys Found");
			}
			else
			{
				Log("No product found");
			}
		}
		else
		{
			Log(error, false);
		}
		this.products = products;
		ActiveToyIndex = 0;
	}

	private void AttemptSendConfirmationEmail(string error)
	{
		AccountManager.OnSendConfirmationEmail -= AttemptSendConfirmationEmail;

		if (string.IsNullOrEmpty(error))
		{
			Log("Sent confirmation email");
		}
		else
		{
			Log(error, false);
		}
	}
}
