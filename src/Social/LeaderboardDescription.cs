namespace Social {
    using Inspector;
    using UnityEngine;

    [AdvancedInspector]
    public class LeaderboardDescription : ScriptableObject {

        [SerializeField]
        [Inspect]
        private string iPhoneID = string.Empty;

        [SerializeField]
        [Inspect]
        private string androidID = string.Empty;

        public string IPhoneID {
            get {
                return iPhoneID;
            }
        }

        public string AndroidID {
            get {
                return androidID;
            }
        }

        public string ID {
            get {
#if UNITY_IOS
                return iPhoneID;
#else
                return androidID;
#endif
            }
            set {
#if UNITY_IOS
                iPhoneID = value;
#else
                androidID = value;
#endif
            }
        }
    }
}
