/*
 * On Awake, creates an active AttractedObject aimed at _collider1 and anchored on its transform,
 * and hands it to the car's hinge joint attractor.
 */
using UnityEngine;

public class LinkController : MonoBehaviour
{
    [SerializeField]
    private Collider _collider1;

    [SerializeField]
    private HingeJointAttractor _carJointAttractor;

    protected void Awake()
    {
        AttractedObject attractedObject = gameObject.AddComponent<AttractedObject>();
        attractedObject.TargetCollider = _collider1;
        attractedObject.AnchorPoint = _collider1.transform;
        attractedObject.IsActive = true;

        _carJointAttractor.AttractedObject = attractedObject;
    }
}
