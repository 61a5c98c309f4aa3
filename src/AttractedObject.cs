using UnityEngine;

/// <summary>
/// What a HingeJointAttractor links to: when TargetCollider reaches the attractor's trigger while
/// IsActive, the attractor hinges its body to TargetCollider's body at AnchorPoint.
/// </summary>
public class AttractedObject : MonoBehaviour
{
    public Collider TargetCollider;
    public Transform AnchorPoint;
    public bool IsActive;
}
