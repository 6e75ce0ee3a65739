/*
 * Base screen component that plays animator-triggered intro and outro coroutines, offers
 * overridable load and init hooks, and reports analytics through static events. Start stores the
 * real time since startup in timeSpent, and OnDestroy turns it into elapsed seconds before raising
 * OnCloseView, so the field holds a duration only after destruction. Both events are skipped while
 * the tag is empty.
 */
using System.Collections;
using UnityEngine;

using Inspector;


namespace UI
{
    public abstract class View : MonoBehaviour, IView
    {
        private const string DEFAULT_SCREEN_TAG = "[DEFAULT]";

        private float timeSpent;

        public delegate void ScreenAnalyticEventHandler(string tag);
        public delegate void TimeAnalyticEventHandler(string tag, float time);

        public static event ScreenAnalyticEventHandler OnShowView;
        public static event TimeAnalyticEventHandler OnCloseView;

        /// <summary>
        /// Left as the default marker, the tag falls back to the type name; set it empty to send no
        /// events.
        /// </summary>
        public string analyticsScreenTag = DEFAULT_SCREEN_TAG;
        [Expandable(false)] public Animator animator;

        public virtual bool Modal { get { return false; } }
        /// <summary>
        /// A SettingsView subclass resolves to UI/SettingsView/SettingsView.
        /// </summary>
        public virtual string Path
        {
            get
            {
                string viewName = this.GetType().Name;
                return "UI/" + viewName + "/" + viewName;
            }
        }

        public virtual bool Permanent
        {
            get
            {
                return false;
            }
        }

        public string AnalyticsScreenTag
        {
            get
            {
                if (analyticsScreenTag == DEFAULT_SCREEN_TAG)
                {
                    // ToString gives the namespace-qualified name, so a UI.SettingsView reports
                    // UI.SettingsView.
                    return this.GetComponent<View>().GetType().ToString();
                }
                else
                {
                    return analyticsScreenTag;
                }
            }
            set
            {
                analyticsScreenTag = value;
            }
        }

        public GameObject Visual { get { return gameObject; } set { } }

        public virtual IEnumerator Intro()
        {
            // Without an animator the transition finishes at once.
            if (this.animator == null)
            {
                yield break;
            }

            this.animator.SetTrigger("Intro");

            // Relays every value WaitForAnimatorState yields for the Idle state, so the caller's
            // coroutine keeps waiting for as long as it does.
            foreach (object o in new WaitForAnimatorState(this.animator, "Idle", 0))
            {
                yield return o;
            }
        }

        public virtual IEnumerator Outro()
        {
            if (this.animator == null)
            {
                yield break;
            }

            this.animator.SetTrigger("Outro");

            foreach (object o in new WaitForAnimatorState(this.animator, "Done", 0))
            {
                yield return o;
            }
        }

        public virtual IEnumerator Load()
        {
            yield return null;
        }

        public void Destroy()
        {
            // Removes only this component, not its GameObject.
            Destroy(this);
        }

        public void Start()
        {
            timeSpent = Time.realtimeSinceStartup;

            if (OnShowView != null && AnalyticsScreenTag != string.Empty)
            {
                OnShowView(AnalyticsScreenTag);
            }
        }

        public void OnDestroy()
        {
            // Elapsed seconds, e.g. started at 12.5 and destroyed at 40.0 gives 27.5.
            timeSpent = Time.realtimeSinceStartup - timeSpent;

            if (OnCloseView != null && AnalyticsScreenTag != string.Empty)
            {
                OnCloseView(AnalyticsScreenTag, timeSpent);
            }
        }

		public virtual void Init(IViewInfo viewInfo)
		{
		}
    }
}
