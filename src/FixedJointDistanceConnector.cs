/*
 * Snaps a target object onto a point in this object's local space once it comes within Distance.
 * It does so either by reparenting the target and making it kinematic, optionally tweening it into
 * place, or by teleporting it and holding it with a FixedJoint. Scene messages switch the
 * proximity check on and off and request a disconnect, and a connect message is sent on success.
 * _connected stops further checks until a joint break clears it.
 */
using UnityEngine;
using Holoville.HOTween;

public class FixedJointDistanceConnector : MonoBehaviour {
	public string OnDisconnectMessage = "fixedJointConnectorDisconnect";
	public string ConnectMessage = "fixedJointConnectorOnConnect";
	public string OnActivateMessage = "fixedJointConnectorActivate";
	public string OnDeactivateMessage = "fixedJointConnectorDeactivate";
	public GameObject Target;
	/// <summary>
	/// Used only on the joint path.
	/// </summary>
	public float BreakForce = 1;
	/// <summary>
	/// Compared in X and Y only, because the Vector2 conversion drops Z.
	/// </summary>
	public float Distance = 1;
	public bool MakeKinematic = true;
	public bool Animate = true;
	public bool Active = true;
	public float LocalTargetRotation;
	private bool _connected;
	public Vector2 LocalTargetPosition = Vector2.zero;
	private FixedJoint _joint;
	private GameObject _oldParent;

	void Start () {
		SceneMessenger.Instance.Subscribe(OnDisconnectMessage, Disconnect);
		SceneMessenger.Instance.Subscribe(OnActivateMessage, Activate);
		SceneMessenger.Instance.Subscribe(OnDeactivateMessage, Deactivate);
	}

	private void Disconnect(SceneMessage message) {
		// _connected stays true here, so Update does not reconnect after a disconnect; only
		// OnJointBreak clears it.
		if(!_connected) return;

		if(MakeKinematic) {
			Target.rigidbody.isKinematic = false;
			Target.transform.transform.parent = _oldParent.transform;
		} else {
			Destroy (_joint);
		}
	}

	private void Deactivate(SceneMessage message) {
		Active = false;
	}

	private void Activate(SceneMessage message) {
		Active = true;
	}

	void OnDestroy() {
		SceneMessenger.Instance.Unsubscribe(this);
	}
	
	// Update is called once per frame
	void Update () {
		if(Active && Target != null && !_connected && Target.activeSelf) {
			// Example: with LocalTargetPosition (1,0), this object unrotated at the origin and
			// Distance 1, a target at (1.5, 0.2) is about 0.54 away and connects.
			if(Vector2.Distance(Target.transform.position, gameObject.transform.localToWorldMatrix.MultiplyPoint(LocalTargetPosition)) < Distance) {
				_connected = true;
				DoConnect();
			}
		}
	}

	private void DoConnect () {
		Vector3 newPosition = transform.localToWorldMatrix.MultiplyPoint(LocalTargetPosition);

		// Keeps the target's own depth, so only X and Y snap.
		newPosition.z = Target.transform.position.z;

		if(MakeKinematic) {
			Vector3 oldPosition = Target.transform.position;
			Quaternion oldRotation = Target.transform.rotation;

			Target.rigidbody.isKinematic = true;
			// The target must have a parent; it is stored so Disconnect can restore it.
			_oldParent = Target.transform.parent.gameObject;
			Target.transform.parent = gameObject.transform;

			// Without Animate the target keeps its world pose under the new parent and is not
			// moved to the target point.
			if(Animate) {
				Target.transform.position = oldPosition;
				Target.transform.rotation = oldRotation;

				// Tweens over 0.2 seconds to the local target point, rotated LocalTargetRotation
				// degrees about Z.
				HOTween.To(Target.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(LocalTargetPosition.x, LocalTargetPosition.y, Target.transform.localPosition.z)).
				Prop("localRotation", Quaternion.AngleAxis(LocalTargetRotation, Vector3.forward)).Ease(EaseType.EaseInSine));
			}
		} else {
			Target.transform.position = newPosition;
			// LocalTargetRotation about Z is combined with this object's current rotation.
			Target.transform.rotation = Quaternion.AngleAxis(LocalTargetRotation, Vector3.forward) * gameObject.transform.rotation;
			_joint = gameObject.AddComponent<FixedJoint>();
			_joint.connectedBody = Target.rigidbody;
			// If the joint is loaded past this force, Unity breaks it and calls OnJointBreak.
			_joint.breakForce = BreakForce;
		}

		SceneMessenger.Instance.Send(ConnectMessage, this);
	}

    private void DelayedCall() {
        Debug.Log("wefef");
    }

	public void SetTargetWorldPosition(Vector3 worldPosition) {
		// Converts a world point into local space and keeps X and Y, the inverse of
		// GetTargetWorldPosition apart from the dropped Z.
		Vector3 newTargetPosition = gameObject.transform.worldToLocalMatrix.MultiplyPoint(worldPosition);
		LocalTargetPosition = new Vector2(newTargetPosition.x, newTargetPosition.y);
	}

	public Vector3 GetTargetWorldPosition() {
		return gameObject.transform.localToWorldMatrix.MultiplyPoint(LocalTargetPosition);
	}

	public void OnJointBreak(float breakForce) {
		_connected = false;
	}
}
