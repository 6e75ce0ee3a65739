/*
 * Contract for an app screen: modal, permanent and path properties, a settable visual object and
 * analytics tag, and setup and teardown calls.
 */
using UnityEngine;
using System.Collections;


namespace UI
{

    public interface IView
    {
        bool Modal
        {
            get;
        }
        string Path
        {
            get;
        }
        bool Permanent
        {
            get;
        }
        string AnalyticsScreenTag
        {
            get;
            set;
        }
        GameObject Visual
        {
            get;
            set;
        }
        void Destroy();
        /// <summary>
        /// Intro, Outro and Load return IEnumerator, so callers can run them as Unity coroutines
        /// spread over several frames.
        /// </summary>
        IEnumerator Intro();
        IEnumerator Outro();
        IEnumerator Load();
        void Init(IViewInfo viewInfo);
    }
}
