/*
 * Lets the user pick a country and, for the "CA" and "US" codes only, a province or state, then
 * sends both codes to the account manager. Init fills the country list first. It then selects the
 * profile's values from the view info, or from the cached profile while a fresh copy is requested
 * from the server. InitProfileInfo and CheckCountry both rebuild the subdivision dropdown through
 * RefreshSubdivisionField, so a subdivision can only be selected after its country. A successful
 * save copies the chosen codes into the cached profile and returns to ProfileScreen.
 */
using UnityEngine;
using UI;
using Localization;
using System;
using System.Collections.Generic;

public class ProfileEditScreen : View
{
	/// <summary>
	/// Label text put on the subdivision dropdown for "CA"; stateTextID below is the one used for
	/// "US".
	/// </summary>
	[SerializeField]
	private TextID provinceTextID;

	[SerializeField]
	private TextID stateTextID;

	[SerializeField]
	private UButton saveButton;

	[SerializeField]
	private UDropdown countryDropdown;

	[SerializeField]
	private UDropdown countrySubdivisionDropdown;

	#region View implementation

	/// <summary>
	/// A non-null profile in the view info wins. Otherwise the cached profile, if any, is shown at
	/// once and a server request is also made, whose reply in AttemptGetProfile overwrites both the
	/// fields and the cache.
	/// </summary>
	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("edit_profile_screen");

		bool profileParamRetrieved = false;

		FillCountries();

		if (info != null)
		{
			ProfileEditViewInfo viewInfo = info as ProfileEditViewInfo;
			if (viewInfo.Profile != null)
			{
				InitProfileInfo(viewInfo.Profile);
				profileParamRetrieved = true;
			}
		}

		if (!profileParamRetrieved)
		{
			if (Manager<ProfileInfoManager>.Instance.cachedProfile != null)
			{
				InitProfileInfo(Manager<ProfileInfoManager>.Instance.cachedProfile);
			}

			// Subscribed before the request so the reply reaches AttemptGetProfile even if
			// GetProfileInfo raises the event right away; the handler unsubscribes itself.
			AccountManager.OnGetProfileInfo += AttemptGetProfile;
			Manager<AccountManager>.Instance.GetProfileInfo();
		}
	}

	#endregion

	/// <summary>
	/// Only a real change of country rebuilds the subdivision list, because rebuilding clears the
	/// current subdivision choice.
	/// </summary>
	public void CheckCountry()
	{
		if (countryDropdown.HasChanged)
		{
			RefreshSubdivisionField();
		}
	}

	/// <summary>
	/// Order matters: the country is selected first, then the subdivision list is rebuilt for it,
	/// then the subdivision is picked, since the rebuild's ClearList would wipe an earlier pick. A
	/// null or empty field leaves that dropdown as it is.
	/// </summary>
	public void InitProfileInfo(ProfileInfo profile)
	{
		if (!String.IsNullOrEmpty(profile.country))
		{
			countryDropdown.Find(profile.country, true, true);
		}

		RefreshSubdivisionField();
			
		if (!String.IsNullOrEmpty(profile.subdivision))
		{
			countrySubdivisionDropdown.Find(profile.subdivision, true, true);
		}
	}

	/// <summary>
	/// Builds two parallel lists so each displayed name carries its code as the dropdown's hidden
	/// value, which HiddenValue later returns; order follows the dictionary's enumeration.
	/// </summary>
	private void FillCountries()
	{
		countryDropdown.ClearList();
		countryDropdown.Reset();

		Dictionary<string, CountryInfo> countryInfo = Manager<AccountManager>.Instance.CountriesInfo;

		List<string> countryCodes = new List<string>();
		List<string> countryNames = new List<string>();
		foreach(KeyValuePair<string, CountryInfo> country in countryInfo)
		{
			countryCodes.Add(country.Value.Code);
			countryNames.Add(country.Value.Name);
		}

		countryDropdown.FillWithStrings(countryNames, countryCodes);
	}
	
	/// <summary>
	/// Exact, case-sensitive match on the selected code. For "CA" or "US" the dropdown is shown
	/// with that country's States entries and the matching label, and it is shown empty if the code
	/// is missing from CountriesInfo. Any other code hides it.
	/// </summary>
	private void RefreshSubdivisionField()
	{
		countrySubdivisionDropdown.ClearList();
		countrySubdivisionDropdown.Reset();

		if (countryDropdown.HiddenValue == "CA")
		{
			Dictionary<string, CountryInfo> countryInfo = Manager<AccountManager>.Instance.CountriesInfo;

			List<string> countryStateCodes = new List<string>();
			List<string> countryStateNames = new List<string>();

			if (countryInfo.ContainsKey("CA"))
			{
				foreach(KeyValuePair<string, string> state in countryInfo["CA"].States)
				{
					countryStateCodes.Add(state.Key);
					countryStateNames.Add(state.Value);
				}
			}

			countrySubdivisionDropdown.gameObject.SetActive(true);
			countrySubdivisionDropdown.FillWithStrings(countryStateNames, countryStateCodes);
			countrySubdivisionDropdown.Label.text = provinceTextID;
		}
		else if (countryDropdown.HiddenValue == "US")
		{
			Dictionary<string, CountryInfo> countryInfo = Manager<AccountManager>.Instance.CountriesInfo;

			List<string> countryStateCodes = new List<string>();
			List<string> countryStateNames = new List<string>();

			if (countryInfo.ContainsKey("US"))
			{
				foreach(KeyValuePair<string, string> state in countryInfo["US"].States)
				{
					countryStateCodes.Add(state.Key);
					countryStateNames.Add(state.Value);
				}
			}

			countrySubdivisionDropdown.gameObject.SetActive(true);
			countrySubdivisionDropdown.FillWithStrings(countryStateNames, countryStateCodes);
			countrySubdivisionDropdown.Label.text = stateTextID;
		}
		else
		{
			countrySubdivisionDropdown.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sends the selected codes, not the display names; the result arrives in
	/// AttemptEditProfileInfo.
	/// </summary>
	public void SaveChanges()
	{
		AccountManager.OnEditProfileInfo += AttemptEditProfileInfo;
		Manager<AccountManager>.Instance.EditProfileInfo(countryDropdown.HiddenValue, countrySubdivisionDropdown.HiddenValue);
	}

	/// <summary>
	/// Success writes the same dropdown values into the cached profile, which must exist by then,
	/// saves it and shows ProfileScreen; an error disables the save button.
	/// </summary>
	private void AttemptEditProfileInfo(string error)
	{
		AccountManager.OnEditProfileInfo -= AttemptEditProfileInfo;

		if (String.IsNullOrEmpty(error))
		{
			Manager<ProfileInfoManager>.Instance.cachedProfile.country = countryDropdown.HiddenValue;
			Manager<ProfileInfoManager>.Instance.cachedProfile.subdivision = countrySubdivisionDropdown.HiddenValue;

			Manager<ProfileInfoManager>.Instance.SaveCachedProfile();

			UIManager.ShowView<ProfileScreen>(ViewLayers.Main);
		}
		else
		{
			saveButton.Interactable = false;
		}
	}

	/// <summary>
	/// Reply to the request made in Init; an error or a null profile leaves the fields and cache
	/// untouched.
	/// </summary>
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
			}
		}
	}
}
