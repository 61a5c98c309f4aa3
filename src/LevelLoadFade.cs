using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen to a colour, then loads a level. Nothing is drawn on this host, so the fade
/// is its wait of fadeLength seconds.
/// </summary>
public static class LevelLoadFade {

	public static void FadeAndLoadLevel(string level, Color color, float fadeLength) {
		AssetsCore.CoroutineUtil.Start(FadeAndLoad(level, fadeLength));
	}

	private static IEnumerator FadeAndLoad(string level, float fadeLength) {
		yield return new WaitForSeconds(fadeLength);
		Application.LoadLevel(level);
	}
}
