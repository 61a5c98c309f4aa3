/*
 * Shows or hides its own GameObject in response to two scene messages, applies the inspector's
 * Active flag once at Start and drops its subscriptions when destroyed.
 */
using UnityEngine;

public class ActivatorRecursive : MonoBehaviour {

	public string ActivateMessage = "activateThing";
	public string DeactivateMessage = "deactivateThing";
	public bool Active = true;
	// Use this for initialization
	void Start () {
		SceneMessenger.Instance.Subscribe( ActivateMessage, Activate );
		SceneMessenger.Instance.Subscribe( DeactivateMessage, Deactivate );

		if (Active) {
			Activate();
		} else {
			Deactivate();
		}
	}
	/// <summary>
	/// The message argument is optional so Start can call these handlers directly.
	/// </summary>
	void Deactivate( SceneMessage message = null ) {
		gameObject.SetActive( false );
		Active = false;
	}
	void Activate( SceneMessage message = null ) {
		gameObject.SetActive( true );
		Active = true;
	}
	void OnDestroy() {
		SceneMessenger.Instance.Unsubscribe(this);
	}
}
