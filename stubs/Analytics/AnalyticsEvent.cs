// Stand-in for Unity's UnityEngine.Analytics.AnalyticsEvent: each event is written to the log instead of being sent.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        /// <summary>
        /// Returns nothing in this stub, while Unity's version returns an AnalyticsResult.
        /// </summary>
        public static void Custom(string customEventName, IDictionary<string, object> eventData)
        {
            StringBuilder line = new StringBuilder("Analytics event " + customEventName);
            if (eventData != null)
            {
                string separator = ": ";
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    line.Append(separator).Append(pair.Key).Append('=').Append(pair.Value);
                    separator = ", ";
                }
            }
            Debug.Log(line.ToString());
        }
    }
}
