using UI;

public class RegistrationConfirmationScreen : View
{
	public override void Init(IViewInfo info)
	{
	}

	public void Explore()
	{
		LocalyticsManager.TagEvent("explore_ralrelia_new_products_click");
		UIManager.ShowView<HomeScreen>(ViewLayers.Main);
	}
}
