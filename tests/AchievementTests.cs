// Achievements: SocialManager, started by Universe, signs in on the local platform, loads the achievement
// assets, and keeps progress in the profile and on the platform.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Social;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class AchievementTests
{
    /// <summary>
    /// These tests run without a server: the app boots against a loopback address at which the
    /// tests expect nothing to answer.
    /// </summary>
    private const string NoServer = "http://127.0.0.1:1";

    // The app as it starts on this device: its profile in the given file, the scene's SocialManager settings.
    private static void Start(string prefs, bool useExternalSocial = false, bool useLogging = true)
    {
        Harness.Boot(NoServer);
        // The profile file is switched after boot. Passing the same file to a later Start is how
        // these tests imitate a restart.
        PlayerPrefs.Use(prefs);
        SocialManager manager = Manager<SocialManager>.Instance;
        // The two private settings are set by reflection to the values a scene would give them.
        typeof(SocialManager).GetField("useExternalSocial", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, useExternalSocial);
        typeof(SocialManager).GetField("useLogging", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, useLogging);
        // Waits up to five seconds for exactly two achievements to load; the tests use the ids
        // first_toy and trivia_champion.
        Assert.True(Harness.StepUntil(() => SocialManager.Achievements.Length == 2, 5f));
    }

    private static string NewPrefs()
    {
        // A new GUID in the file name gives every call a path no earlier call used, so each start
        // that uses it begins from an empty profile.
        return Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N") + ".json");
    }

    [Fact]
    public void AnAchievementCompletesRaisesItsEventsAndIsStillCompleteAfterARestart()
    {
        UnityEngine.Social.Active = new Local();
        string prefs = NewPrefs();
        Start(prefs);
        Assert.True(SocialManager.Initialized);
        Assert.Equal("0000", Preference.ActiveProfile.ID);
        List<string> events = new List<string>();
        SocialManager.OnAchievementUpdated += a => events.Add("updated " + a.Description.id);
        SocialManager.OnAchievementCompleted += a => events.Add("completed " + a.Description.id);

        // first_toy is a progress achievement. Setting 40 raises one update; setting 100 raises an
        // update and then a completion, in that order.
        AchievementBase achievement = SocialManager.GetAchievement("first_toy");
        Assert.Contains(achievement, SocialManager.GetAchievements<ProgressAchievement>());
        achievement.Progress = 40;
        achievement.Progress = 100;
        Assert.True(achievement.Completed);
        Assert.Equal(new[] { "updated first_toy", "updated first_toy", "completed first_toy" }, events);
        // Progress is stored in the profile as a float under "ACHIEVEMENT_" plus the id.
        Assert.Equal(100f, Preference.ActiveProfile.GetValue<float>("ACHIEVEMENT_first_toy"));
        Harness.Step(1f);

        // Restarting with the same prefs file brings back the stored completion. The other
        // achievement stays incomplete.
        Start(prefs);
        Assert.True(SocialManager.GetAchievement("first_toy").Completed);
        Assert.False(SocialManager.GetAchievement("trivia_champion").Completed);
    }

    [Fact]
    public void OfflineProgressOnlyRisesAndStopsAtComplete()
    {
        // With logging off, SocialManager is not initialized, yet progress is still kept in the
        // profile.
        Start(NewPrefs(), useLogging: false);
        Assert.False(SocialManager.Initialized);
        int completions = 0;
        SocialManager.OnAchievementCompleted += a => completions++;

        AchievementBase achievement = SocialManager.GetAchievement("trivia_champion");
        // A lower value is ignored, so progress stays at 60.
        achievement.Progress = 60;
        achievement.Progress = 30;
        Assert.Equal(60, achievement.Progress);
        // 250 is clamped to 100 and completes the achievement once. The later 300 raises no second
        // completion.
        achievement.Progress = 250;
        achievement.Progress = 300;
        Assert.Equal(100, achievement.Progress);
        Assert.Equal(1, completions);
        Assert.Equal(100f, Preference.ActiveProfile.GetValue<float>("ACHIEVEMENT_trivia_champion"));
    }

    [Fact]
    public void OnThePlatformProgressFromAnotherDeviceIsKeptAndAHiddenAchievementShowsOnProgress()
    {
        // The platform describes both achievements and marks trivia_champion as hidden.
        Local platform = new Local();
        platform.descriptions.Add(new AchievementDescription { id = "first_toy" });
        platform.descriptions.Add(new AchievementDescription { id = "trivia_champion", hidden = true });
        UnityEngine.Social.Active = platform;
        Start(NewPrefs(), useExternalSocial: true);
        SocialManager.GetAchievement("first_toy").Progress = 50;

        // Another device: an empty profile, the same platform account.
        Start(NewPrefs(), useExternalSocial: true);
        Assert.Equal(50, SocialManager.GetAchievement("first_toy").Progress);
        List<AchievementBase> shown = new List<AchievementBase>();
        SocialManager.OnAchievementShown += shown.Add;
        AchievementBase hidden = SocialManager.GetAchievement("trivia_champion");
        Assert.True(hidden.Hidden);
        // Any progress on a hidden achievement unhides it. OnAchievementShown fires once, with
        // that achievement.
        hidden.Progress = 10;
        Assert.False(hidden.Hidden);
        Assert.Equal(new[] { hidden }, shown);
        Assert.Equal(10, hidden.Progress);
    }
}
