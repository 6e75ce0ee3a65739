// Stand-in for UnityEngine.SocialPlatforms.ISocialPlatform: what Social forwards to.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// The platform interface that Social forwards to. Unity's interface also reports progress and
    /// scores, which this stub leaves out.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        IAchievement CreateAchievement();
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}
