// The app's own framework: the profile store (Profile, Preference) and screen navigation (UIManager).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    private const string NoServer = "http://127.0.0.1:9";

    // Boots with no server; the splash fails its status call and settles on the maintenance screen.
    private static void BootSettled()
    {
        Harness.Boot(NoServer);
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(MaintenanceScreen) && !UIManager.Transitioning, 60f));
    }

    [Fact]
    public void ProfileRoundTripKeepsTypesAndValuesAndRaisesChanges()
    {
        Profile profile = new Profile("7");
        int changes = 0;
        profile.OnChanged += () => changes++;
        profile.SetValue("flag", true);
        profile.SetValue("name", "Ann");
        profile.SetValue("ratio", 0.25f);
        profile.SetValue("counts", new Dictionary<string, int> { { "a", 1 }, { "b", 2 } });
        profile.SetValue("info", new ProfileInfo { firstName = "Ann", email = "ann@example.com", profilePictureTexture = new Texture2D(2, 2) });
        profile.SetValue("nothing", null);
        profile.SetValue("gone", 3);
        profile.DeleteKey("gone");
        profile.DeleteKey("never there");
        Assert.Equal(8, changes);
        Assert.False(profile.HasKey("gone"));

        Profile back = Profile.FromJSon(profile.ToJSon());

        Assert.Equal("7", back.ID);
        Assert.Equal(profile.TimeStamp, back.TimeStamp);
        Assert.True(Assert.IsType<bool>(back.GetValue("flag")));
        Assert.Equal("Ann", Assert.IsType<string>(back.GetValue("name")));
        Assert.Equal(0.25f, Assert.IsType<float>(back.GetValue("ratio")));
        Assert.Equal(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }, Assert.IsType<Dictionary<string, int>>(back.GetValue("counts")));
        ProfileInfo info = Assert.IsType<ProfileInfo>(back.GetValue("info"));
        Assert.Equal("Ann", info.firstName);
        Assert.Equal("ann@example.com", info.email);
        Assert.Null(info.profilePictureTexture);
        Assert.True(back.HasKey("nothing"));
        Assert.Null(back.GetValue("nothing"));
        Assert.False(back.HasKey("gone"));
        Assert.False(back.GetValue<bool>("absent"));
        Assert.Equal(0, back.GetValue<int>("absent"));
        Assert.Null(back.GetValue<string>("absent"));
        Assert.Null(Profile.FromJSon("not a profile"));
    }

    [Fact]
    public void PreferenceSavesOnceAfterTheDelayHoldsWhileSuspendedAndHonoursAutoSave()
    {
        BootSettled();
        // Lets a delayed save the boot's own profile changes started run out first: it would write
        // the next profile's changes early (see report).
        Harness.Step(1f);
        Preference.Load("42");
        Profile profile = Preference.ActiveProfile;
        Func<Profile> stored = () => Profile.FromJSon(PlayerPrefs.GetString("USER_42"));
        Assert.True(stored().GetValue<bool>("AutoSave"));

        // A burst: written 0.6 s after its first change, both changes together, then no more writes.
        profile.SetValue("a", 1);
        Harness.Step(0.25f);
        profile.SetValue("b", 2);
        Harness.Step(0.2f);
        Assert.False(stored().HasKey("a"));
        Harness.Step(0.3f);
        Assert.True(stored().HasKey("a") && stored().HasKey("b"));
        PlayerPrefs.SetString("USER_42", "marker");
        Harness.Step(1f);
        Assert.Equal("marker", PlayerPrefs.GetString("USER_42"));

        // Suspended: nothing is written until suspension ends, then the pending change at once.
        Preference.Save();
        Preference.Suspended = true;
        profile.SetValue("c", 3);
        Harness.Step(1f);
        Assert.False(stored().HasKey("c"));
        Preference.Suspended = false;
        Assert.True(stored().HasKey("c"));

        // Loading again reads the stored profile back.
        Preference.Load("42");
        Assert.Equal(3, Preference.ActiveProfile.GetValue<int>("c"));

        // A profile stored with autosave off is not written on change.
        Preference.ActiveProfile.SetValue("AutoSave", false);
        Preference.Save();
        Preference.ActiveProfile.SetValue("d", 4);
        Harness.Step(1f);
        Assert.False(stored().HasKey("d"));
    }

    [Fact]
    public void UIManagerNavigatesMainViewsAndStacksOthersOnLayers()
    {
        BootSettled();
        List<KeyValuePair<Type, IViewInfo>> shown = new List<KeyValuePair<Type, IViewInfo>>();
        UIManager.OnShowedView += (view, info) => shown.Add(new KeyValuePair<Type, IViewInfo>(view.GetType(), info));
        Func<bool> settled = () => !UIManager.Transitioning;

        UIManager.ShowView<NetworkUnavailableScreen>(ViewLayers.Main);
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(NetworkUnavailableScreen) && settled()));
        MaintenanceViewInfo maintenance = new MaintenanceViewInfo("Closed", "Back at five");
        UIManager.ShowView<MaintenanceScreen>(ViewLayers.Main, maintenance);
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(MaintenanceScreen) && settled()));
        UIManager.ShowView<UnexpectedErrorScreen>(ViewLayers.Main);
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(UnexpectedErrorScreen) && settled()));
        Assert.Null(UIManager.GetInstance<MaintenanceScreen>());
        Assert.Null(UIManager.GetInstance<NetworkUnavailableScreen>());

        // The same main type again is ignored.
        UIManager.ShowView<UnexpectedErrorScreen>(ViewLayers.Main);
        Harness.Step(0.5f);
        Assert.Single(shown, s => s.Key == typeof(UnexpectedErrorScreen));
        UnexpectedErrorScreen main = UIManager.GetInstance<UnexpectedErrorScreen>();

        // Prompts stack over the main view; CloseView closes them but never the main view.
        UIManager.ShowView<GenericPrompt>(ViewLayers.Prompt, new GenericViewInfo("T1", "first"));
        Assert.True(Harness.StepUntil(() => UIManager.GetInstances<GenericPrompt>().Length == 1 && settled()));
        UIManager.ShowView<GenericPrompt>(ViewLayers.Prompt, new GenericViewInfo("T2", "second"));
        Assert.True(Harness.StepUntil(() => UIManager.GetInstances<GenericPrompt>().Length == 2 && settled()));
        Assert.True(UIManager.PromptOnScreen);
        Assert.Equal(typeof(UnexpectedErrorScreen), UIManager.CurrentMainViewType);
        Assert.True(main != null && main.gameObject.activeInHierarchy);
        UIManager.CloseView(main);
        UIManager.CloseView(UIManager.GetInstances<GenericPrompt>()[0]);
        Assert.True(Harness.StepUntil(() => UIManager.GetInstances<GenericPrompt>().Length == 1 && settled()));
        Harness.Step(0.5f);
        Assert.Same(main, UIManager.GetInstance<UnexpectedErrorScreen>());
        Assert.True(main != null);

        int confirmed = 0;
        GenericPrompt.OnConfirm += () => confirmed++;
        UIManager.GetInstance<GenericPrompt>().Confirm();
        Assert.Equal(1, confirmed);

        UIManager.CloseAllViewOfType<GenericPrompt>();
        Assert.True(Harness.StepUntil(() => UIManager.GetInstances<GenericPrompt>().Length == 0 && settled()));
        Assert.False(UIManager.PromptOnScreen);

        // ForceCloseAllViewOfType closes every instance at once, without a frame.
        UIManager.ShowView<GenericPrompt>(ViewLayers.Prompt, new GenericViewInfo("T3", "third"));
        Assert.True(Harness.StepUntil(() => UIManager.GetInstances<GenericPrompt>().Length == 1 && settled()));
        UIManager.ShowView<GenericPrompt>(ViewLayers.Modal, new GenericViewInfo("T4", "fourth"));
        Assert.True(Harness.StepUntil(() => UIManager.GetInstances<GenericPrompt>().Length == 2 && settled()));
        GenericPrompt[] prompts = UIManager.GetInstances<GenericPrompt>();
        UIManager.ForceCloseAllViewOfType<GenericPrompt>();
        Assert.Empty(UIManager.GetInstances<GenericPrompt>());
        Assert.All(prompts, p => Assert.True(p == null));
        Assert.False(UIManager.PromptOnScreen || UIManager.ModalOnScreen);

        // Previous main views come back in order, each with the info it was first shown with.
        shown.Clear();
        UIManager.PreviousMainView();
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(MaintenanceScreen) && settled()));
        Assert.Same(maintenance, shown.Single().Value);
        Assert.Equal("Back at five", UIManager.GetInstance<MaintenanceScreen>().GetComponentsInChildren<TextMeshProUGUI>().Single().text);
        UIManager.PreviousMainView();
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(NetworkUnavailableScreen) && settled()));
        Assert.Null(UIManager.GetInstance<MaintenanceScreen>());
    }

    [Fact]
    public void AMainViewWhosePrefabHasNoCanvasLeavesLaterMainViewsFreeToShow()
    {
        BootSettled();
        UnityEngine.Object.DestroyImmediate(Resources.Load<GameObject>("UI/CanvaslessView/CanvaslessView").GetComponent<Canvas>());

        UIManager.ShowView<CanvaslessView>(ViewLayers.Main);
        Harness.Step(0.5f);
        Assert.False(UIManager.Transitioning);
        UIManager.ShowView<UnexpectedErrorScreen>(ViewLayers.Main);
        Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(UnexpectedErrorScreen), 5f));
    }

    [Fact]
    public void ForceCloseClosesAPromptOverTheMainViewAtOnce()
    {
        BootSettled();
        UIManager.ShowView<GenericPrompt>(ViewLayers.Prompt, new GenericViewInfo("T", "text"));
        GenericPrompt prompt = Harness.Shown<GenericPrompt>();

        UIManager.ForceClose(prompt);
        Assert.Empty(UIManager.GetInstances<GenericPrompt>());
        Assert.False(UIManager.PromptOnScreen);
        Assert.NotNull(UIManager.GetInstance<MaintenanceScreen>());
    }
}

// A view whose prefab has lost its Canvas.
public class CanvaslessView : View
{
}
