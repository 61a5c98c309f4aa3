using UnityEngine;

/// <summary>
/// Sits on the car's body with a trigger collider. When the AttractedObject's TargetCollider enters the
/// trigger while it is active, a HingeJoint on this body links it to that collider's body, anchored at
/// AnchorPoint; the "DestroyCarLinkJoint" message removes the joint again.
/// </summary>
public class HingeJointAttractor : MonoBehaviour
{
    public AttractedObject AttractedObject;

    [SerializeField]
    private string _destroyJointMessage = "DestroyCarLinkJoint";

    private HingeJoint _joint;

    private void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_destroyJointMessage, DestroyJoint);
    }

    private void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (_joint != null || AttractedObject == null || !AttractedObject.IsActive || collider != AttractedObject.TargetCollider)
        {
            return;
        }
        _joint = gameObject.AddComponent<HingeJoint>();
        _joint.connectedBody = collider.attachedRigidbody;
        _joint.anchor = transform.InverseTransformPoint(AttractedObject.AnchorPoint.position);
        // The scene is 2D: the link turns about z.
        _joint.axis = Vector3.forward;
    }

    private void DestroyJoint(SceneMessage message)
    {
        if (_joint != null)
        {
            Destroy(_joint);
            _joint = null;
        }
    }
}
