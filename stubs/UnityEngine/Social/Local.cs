// Stand-in for UnityEngine.SocialPlatforms.Local, the platform Social uses on this machine: a local user
// that signs in on the next frame, the achievements the platform defines (descriptions, which its host adds) and the
// progress reported on them, all in memory. The native screens are logged.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Authenticate spawns a GameObject whose Answer component, in its Start, destroys that object
    /// and then marks the user authenticated and calls back true. ReportProgress counts only after
    /// that, and only for an id that has a description: it stores a snapshot in reported, and
    /// otherwise answers false. LoadAchievements hands out new copies, so changing them alters
    /// nothing until they are reported again.
    /// </summary>
    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public string id { get { return "0000"; } }
            public bool authenticated { get; private set; }

            // As on a phone, the answer comes on a later frame.
            public void Authenticate(Action<bool> callback)
            {
                Answer answer = new GameObject("SocialAuthentication").AddComponent<Answer>();
                answer.callback = () => { authenticated = true; callback(true); };
            }
        }

        class Answer : MonoBehaviour
        {
            public Action callback;

            void Start()
            {
                Destroy(gameObject);
                callback();
            }
        }

        class Progress : IAchievement
        {
            public Local platform;
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
            // A hidden achievement shows once progress on it is reported.
            public bool hidden
            {
                get
                {
                    IAchievementDescription description = platform.Find(id);
                    return lastReportedDate == DateTime.MinValue && description != null && description.hidden;
                }
            }
            public DateTime lastReportedDate { get; set; }

            public void ReportProgress(Action<bool> callback)
            {
                bool known = platform.localUser.authenticated && platform.Find(id) != null;
                if (known)
                {
                    lastReportedDate = DateTime.UtcNow;
                    platform.reported[id] = new Progress { platform = platform, id = id, percentCompleted = percentCompleted, lastReportedDate = lastReportedDate };
                }
                callback(known);
            }
        }

        public readonly List<IAchievementDescription> descriptions = new List<IAchievementDescription>();
        readonly Dictionary<string, Progress> reported = new Dictionary<string, Progress>();
        readonly ILocalUser user = new User();

        public ILocalUser localUser
        {
            get { return user; }
        }

        IAchievementDescription Find(string id)
        {
            return descriptions.Find(d => d.id == id);
        }

        public IAchievement CreateAchievement()
        {
            return new Progress { platform = this };
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> copies = new List<IAchievement>();
            foreach (Progress p in reported.Values)
            {
                copies.Add(new Progress { platform = this, id = p.id, percentCompleted = p.percentCompleted, lastReportedDate = p.lastReportedDate });
            }
            callback(copies.ToArray());
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            callback(descriptions.ToArray());
        }

        public void ShowAchievementsUI()
        {
            foreach (IAchievementDescription d in descriptions)
            {
                Progress p;
                reported.TryGetValue(d.id, out p);
                Debug.Log("Achievement " + d.title + ": " + (p == null ? 0.0 : p.percentCompleted) + "%");
            }
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards: none");
        }
    }
}
