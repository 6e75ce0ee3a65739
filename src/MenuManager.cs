/*
 * Shows the splash screen at start and, once a profile finishes loading, picks the first real
 * screen from saved flags.
 */
using UnityEngine;
using UI;
using Inspector;

public class MenuManager : Manager<MenuManager>
{
    public const string ABOVE_EVERYTHING_LAYER = "Above Everything";
    private void Start()
    {
        UIManager.ShowView<SplashScreen>(ViewLayers.Main);
    }

    void OnProfileLoaded()
    {
        // Unsubscribes itself so the choice is made once per subscription.
        Preference.OnProfileLoaded -= OnProfileLoaded;

        // Only key presence is tested: a missing onboarding flag means onboarding, then a missing
        // token means sign-in.
        if (Preference.ActiveProfile == null || !Preference.ActiveProfile.HasKey("INITIAL_ONBOARDING"))
        {
            UIManager.ShowView<OnboardingScreen>(ViewLayers.Main);
        }
        else
        {
            if (!Preference.ActiveProfile.HasKey("ACCOUNT_TOKEN"))
            {
                UIManager.ShowView<SignInScreen>(ViewLayers.Main);
            }else
            {
                UIManager.ShowView<HomeScreen>(ViewLayers.Main);
            }
        }
    }
}
