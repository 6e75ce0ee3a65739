namespace Social {
    using Inspector;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    /// <summary>
    /// Base class for all achievements. Each achievement implementation stores
    /// some basic information, including: associated user progress, achievement information and additional custom logic.
    /// </summary>
    public abstract class AchievementBase : ScriptableObject {
        public const string KEY = "ACHIEVEMENT_";

        [Inspect]
        public TextureReference unachievedIcon;
        [Inspect]
        public TextureReference achievedIcon;
        [Inspect]
        public TextureReference notification;

        private IAchievement achievement;
        private IAchievementDescription description;

        [SerializeField]
        private AchievementDescription offlineDescription = new AchievementDescription();

        protected AchievementBase() {
        }

        /// <summary>
        /// Gets the icon based on the achievement's state.
        /// </summary>
        /// <value>Returns the unachieved icon when in progress, and the achieved icon when complete.</value>
        public Texture2D Icon {
            get {
                if(Completed) {
                    return achievedIcon;
                } else {
                    return unachievedIcon;
                }
            }
        }

        /// <summary>
        /// Gets the sprite notification.
        /// </summary>
        /// <value>The notification.</value>
        public Texture2D Notification {
            get {
                return notification;
            }
        }

        /// <summary>
        /// Gets or sets the description of this achievement.
        /// </summary>
        /// <value>The description.</value>
        [Inspect]
        [DisplayAsParent]
        public AchievementDescription OfflineDescription {
            get {
                return offlineDescription;
            }
            set {
                offlineDescription = value;
            }
        }

        /// <summary>
        /// Gets the online description if it exists, default no text description if not.
        /// </summary>
        /// <value>The description.</value>
        public IAchievementDescription Description {
            get {
                if(description != null) {
                    return description;
                } else {
                    return offlineDescription;
                }
            }
        }

        /// <summary>
        /// Gets the the progress percentage as a value between 0.0 (0%) and 100.0 (100%).
        /// </summary>
        /// <value>The progress.</value>
        public double Progress {
            get {
                return achievement.percentCompleted;
            }
            set {
                if(Completed)
                    return;

                if(achievement.percentCompleted < value) {
                    if(achievement.hidden && value >= 0.0) {
                        ForceShow();
                    }
                    if(value >= Achievement.COMPLETED) {
                        ForceComplete();
                        return;
                    }
                    achievement.percentCompleted = value;
                    UpdateProgress(true);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Social.AchievementBase"/> hidden.
        /// </summary>
        /// <value><c>true</c> if hidden; otherwise, <c>false</c>.</value>
        public bool Hidden {
            get {
                return achievement.hidden;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Social.AchievementBase"/> is completed.
        /// </summary>
        /// <value><c>true</c> if completed; otherwise, <c>false</c>.</value>
        public bool Completed {
            get {
                return achievement.completed || achievement.percentCompleted >= Achievement.COMPLETED;
            }
        }

        /// <summary>
        /// Gets the time when progress was last updated.
        /// </summary>
        /// <value>The reported time as UTC.</value>
        public System.DateTime ReportedTime {
            get {
                return achievement.lastReportedDate;
            }
        }

        public virtual void Start() { }

        /// <summary>
        /// Called periodically while the achievement is not completed. Use this to
        /// perform any additional methods of progressing achievements.
        /// </summary>
        public virtual void Update() { }

        public void Load() {
            achievement = SocialManager.GetIAchievement(offlineDescription);
            description = SocialManager.GetIDescription(offlineDescription);
            double progress = Preference.ActiveProfile.GetValue<float>(KEY + this.Description.id);
            if(progress >= achievement.percentCompleted) {
                achievement.percentCompleted = progress;
            } else {
                UpdateProgress(false);
            }
            Loaded(Progress);
        }

        /// <summary>
        /// Reveals the achievement
        /// </summary>
        public void ForceShow() {
            if(Hidden) {
                achievement.percentCompleted = 0.0;
                UpdateProgress(true);
                SocialManager.AchievementShown(this);
            }
        }

        /// <summary>
        /// Completes the achievement
        /// </summary>
        public void ForceComplete() {
            if(!Completed) {
                achievement.percentCompleted = Achievement.COMPLETED;
                NotifyCompletion();
                UpdateProgress(true);
                SocialManager.AchievementCompleted(this);
            }
        }

        /// <summary>
        /// Saves the progress of the current achievement and reports it when requested.
        /// </summary>
        private void UpdateProgress(bool report) {
            Preference.ActiveProfile.SetValue(KEY + Description.id, (float)achievement.percentCompleted);
            if(SocialManager.Initialized && report) {
                achievement.ReportProgress(ReportResult);
            }
            SocialManager.AchievementUpdated(this);
        }

        /// <summary>
        /// Called when the progress report of the achievement has finished.
        /// </summary>
        /// <param name="result">Whether the progress was reported successfully.</param>
        protected virtual void ReportResult(bool result) {}

        /// <summary>
        /// Called after the base Load method executes.
        /// </summary>
        /// <param name="progress">Progress saved from previous progress session.</param>
        protected virtual void Loaded(double progress) {}

        /// <summary>
        /// When overridden, use this to notify a user of completion.
        /// </summary>
        protected virtual void NotifyCompletion() {}
    }
}
