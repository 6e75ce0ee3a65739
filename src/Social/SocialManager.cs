/*
 * Runs the achievement lifecycle. On Start it either authenticates the platform user or loads a
 * fixed local profile. Loading is then triggered from one of two places: the profile-loaded
 * handler when external social is off, or the platform achievement and description callbacks when
 * it is on. Either way, LoadAchievements merges Resources and bundle assets, instantiates and
 * loads each achievement, then starts a periodic update loop. Its static arrays are shared state:
 * AchievementBase.Load reads them through GetIAchievement and GetIDescription, and calls back into
 * the internal event methods.
 */
namespace Social {
    using Inspector;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;
    using Bundles;

    [AdvancedInspector]
    public class SocialManager : Manager<SocialManager> {
        /// <summary>
        /// These events are static, so listeners subscribe without a manager instance; they are
        /// raised only through the internal callback methods at the end of the class.
        /// </summary>
        public delegate void AchievementEventHandler(AchievementBase achievement);
        public static event AchievementEventHandler OnAchievementShown;
        public static event AchievementEventHandler OnAchievementUpdated;
        public static event AchievementEventHandler OnAchievementCompleted;

        /// <summary>
        /// Seconds between update passes over incomplete achievements.
        /// </summary>
        private const float UPDATE_DELAY = 5f;

        private static ILocalUser user;

        [SerializeField]
        [Inspect]
        private bool useExternalSocial = false;

        [Inspect]
        [SerializeField]
        private bool useLogging = true;

        [Inspect]
        [SerializeField]
        private bool showDefaultBanner = true;

        [Inspect]
        public ILocalUser User {
            get {
                return user;
            }
        }

        /// <summary>
        /// The platform arrays start empty, so before any platform data arrives every lookup falls
        /// back to offline objects.
        /// </summary>
        private static AssetBundle bundle = null;
        private static AchievementBase[] achievements = new AchievementBase[] {};
        private static IAchievement[] iAchievements = new IAchievement[] {};
        private static IAchievementDescription[] iDescriptions = new IAchievementDescription[] {};

        public static AchievementBase[] Achievements {
            get {
                return achievements;
            }
        }

        /// <summary>
        /// Gates progress reporting in AchievementBase.UpdateProgress and both UI calls; it is
        /// false until the user has authenticated.
        /// </summary>
        public static bool Initialized {
            get {
                return user != null && user.authenticated;
            }
        }

        /// <summary>
        /// A single cached wait object, reused on every update pass.
        /// </summary>
        private WaitForSeconds updateDelay = new WaitForSeconds(UPDATE_DELAY);

        #region Manager methods

        /// <summary>
        /// Subscribing here puts both handlers in place before Start begins authentication and
        /// profile loading.
        /// </summary>
        private void Awake() {
            AssetBundleDatabase.OnUpdated += RetrieveAchievementBundle;
            Preference.OnProfileLoaded += ProfileLoaded;
        }

        private void Start() {
            Authenticate();
        }
        #endregion

        /// <summary>
        /// Loops forever, skipping completed achievements, so an achievement's Update stops being
        /// called once it completes.
        /// </summary>
        private IEnumerator UpdateAchievements() {
            while(true) {
                for(int i = 0, count = achievements.Length; i < count; ++i) {
                    AchievementBase achievement = achievements[i];
                    if(!achievement.Completed) {
                        achievement.Update();                        
                    }
                }
                yield return updateDelay;
            }
        }

        private void RetrieveAchievementBundle() {
            // The bundle is taken only when exactly one achievement descriptor exists; with none
            // or several, the field stays as it was.
            List<AssetBundleDescriptor> descriptors = AssetBundleDatabase.GetDescriptorsByType(AssetBundleType.Achievement);
            if(descriptors != null && descriptors.Count == 1) {
                bundle = AssetBundleDatabase.GetBundleByDescriptor(descriptors[0]);
            }
        }

        private void Authenticate() {
            // Without logging no platform user is created, and a fixed profile key is loaded
            // instead.
            if(useLogging) {
                user = Social.localUser;
                user.Authenticate(UserAuthenticated);
            } else {
                Preference.Load("0000");
                if(useExternalSocial) {
                    Social.LoadAchievements(AchievementsLoaded);
                }
            }
            
        }
        
        private void UserAuthenticated(bool result) {
            // The profile is loaded by user id even when authentication fails; platform
            // achievements are fetched only on success with external social enabled.
            Preference.Load(user.id);
            if(result && useExternalSocial) {
                Social.LoadAchievements(AchievementsLoaded);
            }
        }

        private void ProfileLoaded() {
            // With external social enabled, loading waits for DescriptionsLoaded instead, so
            // achievements are not loaded twice.
            if(!useExternalSocial) {
                StartCoroutine(LoadAchievements());
            }
        }

        private void AchievementsLoaded(IAchievement[] loadedAchievements) {
            // Achievements are fetched first, then descriptions, and only then loaded, so both
            // arrays are filled before any Load runs.
            iAchievements = loadedAchievements;
            Social.LoadAchievementDescriptions(DescriptionsLoaded);
        }

        private void DescriptionsLoaded(IAchievementDescription[] loadedDescriptions) {
            iDescriptions = loadedDescriptions;
            StartCoroutine(LoadAchievements());
        }

        private IEnumerator LoadAchievements() {
            // Waits one frame at a time until the bundle database is loaded, so the achievement
            // bundle has had its chance to be retrieved.
            while(!AssetBundleDatabase.Loaded) {
                yield return null;
            }

            // Fills the gap when the platform returns fewer achievement objects than descriptions.
            // For example, 2 achievements and 5 descriptions give 3 new objects, each carrying the
            // id of a description that had no match.
            if(iAchievements.Length < iDescriptions.Length) {
                List<IAchievement> created = new List<IAchievement>(iAchievements);
                for(int i = 0; i < iDescriptions.Length; ++i) {
                    IAchievementDescription description = iDescriptions[i];
                    if(created.Exists(loaded => loaded.id == description.id)) continue;
                    IAchievement achievement = Social.Active.CreateAchievement();
                    created.Add(achievement);
                    achievement.id = description.id;
                }
                iAchievements = created.ToArray();
            }

            // Resources assets come first. A bundle asset with the same description id replaces
            // the matching entry in place; otherwise it is appended. Because Load has not run yet,
            // Description falls back to the offline description, so matching is by offline ids.
            List<AchievementBase> loadedAchievements = new List<AchievementBase>(Resources.LoadAll<AchievementBase>("Achievements/"));
            if(bundle != null) {
                AchievementBase[] bundledAchievements = bundle.LoadAllAssets<AchievementBase>();
                for(int i = 0; i < bundledAchievements.Length; ++i) {
                    AchievementBase achievement = bundledAchievements[i];
                    achievement.achievedIcon.bundle = bundle;
                    achievement.unachievedIcon.bundle = bundle;
                    achievement.notification.bundle = bundle;
                    bool replaced = false;
                    for(int j = 0, count = loadedAchievements.Count; j < count; ++j) {
                        if(loadedAchievements[j].Description.id == achievement.Description.id) {
                            loadedAchievements[j] = achievement;
                            replaced = true;
                            break;
                        }
                    }
                    if(!replaced) {
                        loadedAchievements.Add(achievement);
                    }
                }
            }
            
            // Load runs on each instantiated copy, not the asset, and reads the platform arrays
            // filled above.
            achievements = new AchievementBase[loadedAchievements.Count];
            for(int i = 0; i < loadedAchievements.Count; ++i) {
                achievements[i] = Instantiate(loadedAchievements[i]);
                achievements[i].Load();
            }

            StartCoroutine(UpdateAchievements());
        }

        /// <summary>
        /// Matches the exact runtime type only, so subclasses of T are not returned; gives the
        /// first match, or null before loading or when nothing matches.
        /// </summary>
        public static T GetAchievement<T>() where T : AchievementBase {
            foreach(AchievementBase achievement in achievements) {
                if(achievement.GetType() == typeof(T)) {
                    return achievement as T;
                }
            }
            return null;
        }

        public static T[] GetAchievements<T>() where T : AchievementBase {
            List<T> typedAchievements = new List<T>();
            foreach(AchievementBase achievement in achievements) {
                if(achievement.GetType() == typeof(T)) {
                    typedAchievements.Add(achievement as T);
                }
            }
            return typedAchievements.ToArray();
        }

        /// <summary>
        /// Linear search; returns the first achievement whose current description id matches, or
        /// null.
        /// </summary>
        public static AchievementBase GetAchievement(string id) {
            foreach(AchievementBase achievement in achievements) {
                if(achievement.Description.id == id) {
                    return achievement;
                }
            }
            return null;
        }

        public static IAchievement GetIAchievement(AchievementDescription offline) {
            foreach(IAchievement achievement in iAchievements) {
                if(achievement.id == offline.id) {
                    return achievement;
                }
            }
            // The offline fallback starts hidden at -1 and always reports failure from
            // ReportProgress.
            return new Achievement(offline.id);
        }

        public static IAchievementDescription GetIDescription(AchievementDescription offline) {
            foreach(IAchievementDescription description in iDescriptions) {
                if(description.id == offline.id)
                    return description;
            }
            // When no platform description shares the id, the serialized offline description is
            // used.
            return offline;
        }

        #region User interface

        public static void ShowAchievementUI() {
            // UI calls are skipped silently unless a user is authenticated.
            if(Initialized) {
                Social.ShowAchievementsUI();
            }
        }

        public static void ShowLeaderboardUI() {
            if(Initialized) {
                Social.ShowLeaderboardUI();
            }
        }

        #endregion

        #region Callbacks

        internal static void AchievementShown(AchievementBase achievement) {
            // The null check skips raising the event when it has no subscribers.
            if(OnAchievementShown != null) {
                OnAchievementShown(achievement);
            }
        }

        internal static void AchievementUpdated(AchievementBase achievement) {
            if(OnAchievementUpdated != null) {
                OnAchievementUpdated(achievement);
            }
        }

        internal static void AchievementCompleted(AchievementBase achievement) {
            if(OnAchievementCompleted != null) {
                OnAchievementCompleted(achievement);
            }
        }
        #endregion
    }
}
