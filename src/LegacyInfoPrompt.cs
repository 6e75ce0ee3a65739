using UI;

/// <summary>
/// View for displaying legacy workflow
/// </summary>
public class LegacyInfoPrompt : View {

	public void OnCloseClicked()
	{
		UIManager.CloseView(this);
	}
}
