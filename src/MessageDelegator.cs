/*
 * Forwards Unity's trigger and collision callbacks for this GameObject to C# events, so other
 * objects can react to its physics contacts by subscribing. Each callback passes its Collider or
 * Collision unchanged to the matching event.
 */
using UnityEngine;

public class MessageDelegator : MonoBehaviour {

	public delegate void ColliderArg (Collider collider);
	public event ColliderArg OnTriggerEnterMessage;
	public event ColliderArg OnTriggerExitMessage;
	public event ColliderArg OnTriggerStayMessage;
	
	public delegate void CollisionArg (Collision collision);
	public event CollisionArg OnCollisionEnterMessage;
	public event CollisionArg OnCollisionExitMessage;
	public event CollisionArg OnCollisionStayMessage;
	
	void OnTriggerEnter(Collider collider) {
		DelegateMessageWithColliderArg(OnTriggerEnterMessage, collider);
	}
	
	void OnTriggerExit(Collider collider) {
		DelegateMessageWithColliderArg(OnTriggerExitMessage, collider);
	}
	
	void OnTriggerStay(Collider collider) {
		DelegateMessageWithColliderArg(OnTriggerStayMessage, collider);
	}
	
	void OnCollisionEnter(Collision collision) {
		DelegateMessageWithCollisionArg(OnCollisionEnterMessage, collision);
	}
	
	void OnCollisionExit(Collision collision) {
		DelegateMessageWithCollisionArg(OnCollisionExitMessage, collision);
	}
	
	void OnCollisionStay(Collision collision) {
		DelegateMessageWithCollisionArg(OnCollisionStayMessage, collision);
	}
	
	/// <summary>
	/// The event arrives as a parameter, so the null check and the call use one delegate reference;
	/// with no subscribers nothing happens.
	/// </summary>
	void DelegateMessageWithColliderArg(ColliderArg handler, Collider arg) {
		if (handler != null) {
			handler(arg);
		}
	}
	
	void DelegateMessageWithCollisionArg(CollisionArg handler, Collision arg) {
		if (handler != null) {
			handler(arg);
		}
	}
}
