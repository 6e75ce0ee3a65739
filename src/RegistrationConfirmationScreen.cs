/*
 * Shown after registration. Explore logs an analytics event and makes a manual loading transition
 * into the home main flow.
 */
using UI;

public class RegistrationConfirmationScreen : View
{
	public override void Init(IViewInfo info)
	{
	}

	public void Explore()
	{
		LocalyticsManager.TagEvent("explore_ralrelia_new_products_click");
		LoadingScreenManager.ManualTransition(typeof(HomeLoadingScreen), new HomeLoadingScreenInfo(HomeLoadingScreenInfo.EHomeLoading.MAIN_FLOW));
	}
}
