// Stand-in for UnityEngine.SocialPlatforms.IAchievementDescription: an achievement as the platform defines it.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievementDescription
    {
        string id { get; set; }
        string title { get; }
        bool hidden { get; }
    }
}
