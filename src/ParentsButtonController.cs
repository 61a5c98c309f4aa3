/*
 * A parents' area button guarded by MathUnlocker. Tapping it sends ShowMessage with itself as
 * sender. When RemoveProtectionMessage comes back, it loads _loadingSceneName, with a black fade
 * if _isGuessTheDress is set and through SceneManager otherwise.
 */
using UnityEngine;

public class ParentsButtonController : MonoBehaviour {

	[SerializeField]
	private bool _isGuessTheDress;
	[SerializeField]
	private string _loadingSceneName = "ForParents";

	private void OnEnable() {
		EasyTouch.On_SimpleTap += OnSimpleTap;
		SceneMessenger.Instance.Subscribe(MathUnlocker.RemoveProtectionMessage, ChildProtectionRemoved);
	}

	private void OnSimpleTap(Gesture gesture) {
		if(gesture.pickObject == gameObject) {
			SceneMessenger.Instance.Send(MathUnlocker.ShowMessage, this, null);
		}
	}

	private void OnDisable() {
		EasyTouch.On_SimpleTap -= OnSimpleTap;
		SceneMessenger.Instance.Unsubscribe(MathUnlocker.RemoveProtectionMessage, ChildProtectionRemoved);
	}
	
	private void OnDestroy() {
		EasyTouch.On_SimpleTap -= OnSimpleTap;
		SceneMessenger.Instance.Unsubscribe(MathUnlocker.RemoveProtectionMessage, ChildProtectionRemoved);
	}

	void ChildProtectionRemoved(SceneMessage m) {

		// Only the button that opened the gate reacts, because MathUnlocker returns the requester
		// as the message sender.
		if(m.Sender == (object)this) {
			if(_isGuessTheDress) {
				LevelLoadFade.FadeAndLoadLevel(_loadingSceneName, Color.black, .3f);
			} else {
				SceneManager.Instanse.LoadLevel(_loadingSceneName, true);
			}
		}
	}
}
