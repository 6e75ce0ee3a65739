// Stand-in for the Localytics analytics SDK: every tagged event and screen is logged through Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LocalyticsUnity
{
    public static class Localytics
    {
        public static void TagEvent(string eventName)
        {
            Debug.Log("Localytics event: " + eventName);
        }

        public static void TagEvent(string eventName, Dictionary<string, string> attributes)
        {
            if (attributes == null || attributes.Count == 0)
            {
                TagEvent(eventName);
                return;
            }
            Debug.Log("Localytics event: " + eventName + " {" + string.Join(", ", attributes.Select(pair => pair.Key + "=" + pair.Value)) + "}");
        }

        public static void TagScreen(string screen)
        {
            Debug.Log("Localytics screen: " + screen);
        }

        /// <summary>
        /// Empty here, unlike the SDK, whose Upload sends the stored events to its servers.
        /// </summary>
        public static void Upload()
        {
        }
    }
}
