/*
 * Error screen that closes the navigation menu when initialized and restarts from SplashScreen on
 * retry.
 */
using UnityEngine;

using UI;

public class UnexpectedErrorScreen : View {

    public override void Init(IViewInfo info)
    {
        UIManager.ForceCloseAllViewOfType<NavigationMenu>();
    }

    public void OnTryAgain ()
	{
        UIManager.ShowView<SplashScreen>(ViewLayers.Main);
	}
}
