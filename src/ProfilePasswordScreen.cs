/*
 * Checks a three-field change-password form as the user edits it and submits it through the
 * account manager. Each Check method updates one of three flags. newPasswordOk turns true only in
 * CheckConfirmNewPassword, when the confirmation equals a non-empty new password, and editing the
 * new password resets it. SaveChanges marks empty fields with errors and calls ChangePassword only
 * when both flags hold and no web request is in progress.
 */
using UnityEngine;
using UI;
using Localization;
using System;

public class ProfilePasswordScreen : View
{
	[SerializeField]
	private TextID confirmPasswordRequiredTextID;

	[SerializeField]
	private TextID currentPasswordRequiredTextID;

	[SerializeField]
	private TextID newPasswordRequiredTextID;
	
	[SerializeField]
	private TextID invalidPasswordFormatTextID;

	[SerializeField]
	private TextID passwordsMismatchTextID;

	[SerializeField]
	private TextID wrongPasswordTextID;

	[SerializeField]
	private UButton saveButton;

	[SerializeField]
	private UInputField confirmNewPasswordField;

	[SerializeField]
	private UInputField currentPasswordField;

	[SerializeField]
	private UInputField newPasswordField;

	/// <summary>
	/// Flags read by SaveChanges; newPasswordOk stands for the new password together with its
	/// matching confirmation.
	/// </summary>
	bool confirmNewPasswordOk = false;
	bool currentPasswordOk = false;
	bool newPasswordOk = false;

	#region View implementation

	public override void Init(IViewInfo info)
	{
	}

	#endregion
	
	public void CheckConfirmNewPassword()
	{
		if (confirmNewPasswordField.HasChanged)
		{
			// The mismatch message appears only when both fields have text, so a half-filled form
			// shows no error, but the flag still drops.
			if (newPasswordField.CurrentText != confirmNewPasswordField.CurrentText)
			{
				if (!String.IsNullOrEmpty(newPasswordField.CurrentText) && !String.IsNullOrEmpty(confirmNewPasswordField.CurrentText))
				{
					confirmNewPasswordField.ShowError(true, passwordsMismatchTextID);
				}
				newPasswordOk = false;
			}
			else
			{
				confirmNewPasswordField.ShowError(false);
				newPasswordOk = !String.IsNullOrEmpty(newPasswordField.CurrentText);
			}

			ValidateSubmit();
		}
	}

	public void CheckCurrentPassword()
	{
		if (currentPasswordField.HasChanged)
		{
			currentPasswordField.ShowError(false);
			currentPasswordOk = !String.IsNullOrEmpty(currentPasswordField.CurrentText);
		}

		ValidateSubmit();
	}

	public void CheckNewPassword()
	{
		if (newPasswordField.HasChanged)
		{
			// Invalidate old password confirmation
			confirmNewPasswordField.Reset();
			newPasswordOk = false;
			newPasswordField.ShowError(false);

			// Empty text gets no format error here, since SaveChanges reports it as required
			// instead. The value 5 is formatted into the message text.
			if (!String.IsNullOrEmpty(newPasswordField.CurrentText) && !Manager<AccountManager>.Instance.IsValidPassword(newPasswordField.CurrentText))
			{
				newPasswordField.ShowError(true, string.Format(invalidPasswordFormatTextID, 5));
			}

			ValidateSubmit();
		}
	}

	public void SaveChanges()
	{
		// Display errors when trying to submit empty fields
		if (String.IsNullOrEmpty(newPasswordField.CurrentText))
		{
			newPasswordField.ShowError(true, newPasswordRequiredTextID);
			newPasswordOk = false;
		}

		if (String.IsNullOrEmpty(confirmNewPasswordField.CurrentText))
		{
			confirmNewPasswordField.ShowError(true, confirmPasswordRequiredTextID);
			newPasswordOk = false;
		}

		if (String.IsNullOrEmpty(currentPasswordField.CurrentText))
		{
			currentPasswordField.ShowError(true, currentPasswordRequiredTextID);
			currentPasswordOk = false;
		}

		// Both flags must already be true from the Check methods; the checks above can only turn
		// them false.
		if (!WebCallManager.IsProcessingRequest && currentPasswordOk && newPasswordOk)
		{
			AccountManager.OnChangePassword += AttemptChangePassword;
			Manager<AccountManager>.Instance.ChangePassword(currentPasswordField.CurrentText, newPasswordField.CurrentText);
		}
	}

	private void ValidateSubmit()
	{
	}

	/// <summary>
	/// Only the "save_account_validation_error" reply is shown, on the current-password field; any
	/// other error leaves the form unchanged.
	/// </summary>
	private void AttemptChangePassword(string error)
	{
		AccountManager.OnChangePassword -= AttemptChangePassword;

		if (String.IsNullOrEmpty(error))
		{
			UIManager.ShowView<ProfileScreen>(ViewLayers.Main);
		}
		else
		{
			if (String.Equals(error, "save_account_validation_error"))
			{
				currentPasswordField.ShowError(true, wrongPasswordTextID);
			}
		}
	}
}
