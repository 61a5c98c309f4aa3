// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is shown, shows are only counted.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool _initialized;

        internal static int ShownCount;

        static Advertisement()
        {
            EngineHost.ResetHooks.Add(() =>
            {
                _initialized = false;
                ShownCount = 0;
            });
        }

        public static void Initialize(string appId)
        {
            _initialized = !string.IsNullOrEmpty(appId);
        }

        public static bool IsReady()
        {
            // True as soon as Initialize got a non-empty id. Unity Ads reports ready only once an
            // ad has loaded.
            return _initialized;
        }

        public static void Show()
        {
            ShownCount++;
            Debug.Log("Advertisement shown");
        }
    }
}
