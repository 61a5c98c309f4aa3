using System.Collections.Generic;
using UnityEngine;

namespace AssetsCore
{
    /// <summary>
    /// Writes the app's analytics events to the log. A timed event is written when it ends, with
    /// the seconds since LogTimed.
    /// </summary>
    public static class EventTracker
    {
        private static readonly Dictionary<string, float> _started = new Dictionary<string, float>();

        public static void Log(string e)
        {
            Debug.Log("Event: " + e);
        }

        public static void LogTimed(string e)
        {
            _started[e] = Time.time;
        }

        /// <summary>
        /// An event that is not running, e.g. ended already, is not written again.
        /// </summary>
        public static void EndTimed(string e)
        {
            float start;
            if (_started.TryGetValue(e, out start))
            {
                _started.Remove(e);
                Log(e + " (" + (Time.time - start) + " s)");
            }
        }
    }
}
