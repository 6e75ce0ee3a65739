/*
 * Carries the email address that ForgotPasswordPrompt.Init copies into its field.
 */
using UI;

public class ForgotPasswordViewInfo : IViewInfo
{
    readonly string email;

    public ForgotPasswordViewInfo(string email)
    {
	    this.email = email;
    }

	public string Email
	{
		get { return email; }
	}
}
