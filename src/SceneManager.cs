using UnityEngine;

/// <summary>
/// Loads the game's scenes. Created on first use and kept across scene loads, so it is there in
/// every scene.
/// </summary>
public class SceneManager : Singleton<SceneManager> {

	public string MainSceneName = "Main";

	public static SceneManager Instanse {
		get { return GetOrCreateInstance(); }
	}

	/// <summary>
	/// With fade the screen fades to black for 0.3 seconds, the game's fade (see
	/// ParentsButtonController), before the scene loads.
	/// </summary>
	public void LoadLevel(string name, bool fade) {
		if(fade) {
			LevelLoadFade.FadeAndLoadLevel(name, Color.black, .3f);
		} else {
			Application.LoadLevel(name);
		}
	}
}
