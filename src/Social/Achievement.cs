namespace Social {
    using System;
    using UnityEngine.SocialPlatforms;

    /// <summary>
    /// A custom implementation of Unity's IAchievement that utilizes the progress instead of isComplete flag,
    /// and works offline.
    /// </summary>
    public class Achievement : IAchievement {
        /// <summary>
        /// Percentage complete value that signifies the achievement is hidden.
        /// </summary>
        public const double HIDDEN = -1.0;
        /// <summary>
        /// Percentage value that signifies the achievement is complete.
        /// <remarks>There is no over 100% complete.</remarks>
        /// </summary>
        public const double COMPLETED = 100.0;

        private string _id = string.Empty;
        private double _percentCompleted = HIDDEN;

        public Achievement(string id) {
            this.id = id;
        }

        public string id {
            get { return _id; }
            set { _id = value; }
        }

        public bool completed {
            get { return _percentCompleted >= COMPLETED; }
        }

        public bool hidden {
            get { return _percentCompleted < 0; }
        }

        /// <summary>
        /// Gets or sets the progress of this achievement.
        /// </summary>
        public double percentCompleted {
            get { return _percentCompleted; }
            set {
                if(value > COMPLETED) {
                    _percentCompleted = COMPLETED;
                } else if(value < 0) {
                    _percentCompleted = HIDDEN;
                } else {
                    _percentCompleted = value;
                }
            }
        }

        public DateTime lastReportedDate {
            get { return DateTime.MinValue; }
        }

        public void ReportProgress(Action<bool> callback) {
            callback(false);
        }
    }
}
