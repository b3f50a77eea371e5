// Stand-in for Microsoft.AppCenter.Analytics (not served here): only the members Evrelor calls. Tracked
// events are kept in memory (AppCenter is never started, so nothing is sent anywhere).
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static readonly List<KeyValuePair<string, IDictionary<string, string>>> events = new List<KeyValuePair<string, IDictionary<string, string>>>();

        /// <summary>
        /// Every event tracked so far (name and properties), oldest first.
        /// </summary>
        public static IReadOnlyList<KeyValuePair<string, IDictionary<string, string>>> Events
        {
            get
            {
                lock (events)
                {
                    return events.ToArray();
                }
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var copy = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            lock (events)
            {
                events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, copy));
            }
        }
    }
}
