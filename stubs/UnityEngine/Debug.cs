// Stand-in for the Unity engine: Debug prints to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        // Texts given to LogError, so a host can check that a run logged none.
        internal static readonly List<string> Errors = new List<string>();

        static Debug()
        {
            EngineHost.ResetHooks.Add(Errors.Clear);
        }

        public static void Log(object o)
        {
            Console.WriteLine(o);
        }

        public static void LogWarning(object o)
        {
            Console.WriteLine("Warning: " + o);
        }

        public static void LogError(object o)
        {
            Errors.Add(Convert.ToString(o));
            Console.WriteLine("Error: " + o);
        }
    }
}
