/*
 * Picks the tk2d asset platform at startup. It defaults to "1x" and switches to "2x" only when
 * retina is allowed, textures of 4096 are supported, the shorter screen side is at least 1500
 * pixels, and memory exceeds 1000 MB.
 */
using UnityEngine;

 public class tk2dPlatformSwitcher : MonoBehaviour
 {
    private void Awake()
    {
        // Set first, so every early return leaves "1x".
        tk2dSystem.CurrentPlatform = "1x";

        if (BuildConfigLoader.LoadConfiguration().WithoutRetina)
        {
            return;
        }

        if (SystemInfo.maxTextureSize < 4096)
        {
            return;
        }
        var shortestSide = Mathf.Min(Screen.height, Screen.width);
        if (shortestSide >= 1500f && SystemInfo.systemMemorySize > 1000f)
        {
            tk2dSystem.CurrentPlatform = "2x";
        }
    }
 }
