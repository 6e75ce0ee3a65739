namespace Social {
    using Inspector;
    using Localization;
    using System;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    /// <summary>
    /// An implentation of IAchievementDescription.
    /// The very informative class describing the achievement to the end user.
    /// </summary>
    [Serializable]
    [AdvancedInspector]
    public sealed class AchievementDescription : IAchievementDescription {
        /// <summary>
        /// Achievement's identifier
        /// </summary>
        [Inspect]
        [SerializeField]
        private string _id = string.Empty;

        /// <summary>
        /// Achievment title that will be shown in leaderboard.
        /// </summary>
        [Inspect(-3)]
        [SerializeField]
        private TextID _title = new TextID();

        /// <summary>
        /// If true, the current achievment won't be listed.     
        /// </summary>
        [SerializeField]
        private bool _hidden;

        /// <summary>
        /// An image for the current achievment.
        /// </summary>
        [SerializeField]
        private UnityEngine.Texture2D _image;

        /// <summary>
        /// Text that will be displayed when the achievement is unlocked.
        /// </summary>
        [SerializeField]
        [Inspect(-2)]
        private TextID _achievedDescription = new TextID();

        /// <summary>
        /// Text that will be displayed before the current achievement is archived.
        /// </summary>
        [SerializeField]
        [Inspect(-1)]
        private TextID _unachievedDescription = new TextID();

        /// <summary>
        /// How many points the current achievement should be worth.
        /// </summary>
        [SerializeField]
        private int _points;

        /// <summary>
        /// Gets the title of the achievement.
        /// </summary>
        /// <value>The title.</value>
        public string title {
            get {
                return _title;
            }
            set {
                _title.temporary = value;
            }
        }

        /// <summary>
        /// Gets the identifier of the achievement.
        /// </summary>
        /// <value>The identifier.</value>
        public string id {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }

        /// <summary>
        /// Gets the achieved description.
        /// </summary>
        /// <value>The achieved description.</value>
        public string achievedDescription {
            get {
                return _achievedDescription;
            }
            set {
                _achievedDescription.temporary = value;
            }
        }

        /// <summary>
        /// Gets the unachieved description.
        /// </summary>
        /// <value>The unachieved description.</value>
        public string unachievedDescription {
            get {
                return _unachievedDescription;
            }
            set {
                _unachievedDescription.temporary = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Social.AchievementDescription"/> is hidden.
        /// </summary>
        /// <value><c>true</c> if hidden; otherwise, <c>false</c>.</value>
        [Inspect]
        public bool hidden {
            get {
                return _hidden;
            }
            set {
                _hidden = value;
            }
        }

        /// <summary>
        /// Gets the image associated with the achievement.
        /// </summary>
        /// <value>The image.</value>
        [Inspect]
        public UnityEngine.Texture2D image {
            get {
                return _image;
            }
            set {
                _image = value;
            }
        }

        /// <summary>
        /// Gets the points associated with the achievement.
        /// </summary>
        /// <value>The points.</value>
        [Inspect]
        public int points {
            get {
                return _points;
            }
            set {
                _points = value;
            }
        }
    }
}
