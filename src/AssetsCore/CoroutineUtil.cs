/*
 * Runs coroutines from static code by handing them to a hidden, persistent MonoBehaviour that
 * Singleton.GetOrCreateInstance creates on first use.
 */
using System.Collections;
using AssetsCore;

namespace AssetsCore
{
    public static class CoroutineUtil
    {
        public static void Start(IEnumerator callable)
        {
            Singleton<RunFactory>.GetOrCreateInstance().StartCoroutine(callable);
        }

        class RunFactory : Singleton<RunFactory>
        {
        }
    }
}
