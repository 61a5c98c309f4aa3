/*
 * When the last pipe enters this trigger, fixes it to the roll with a new FixedJoint and raises
 * StopRoll. PipeCatch and PullPipe later destroy that joint.
 */
using UnityEngine;

public class PipeCover : MonoBehaviour
{
    [SerializeField]
    private GameObject _lastPipe;

    [SerializeField]
    private Rigidbody _roll;

    private FixedJoint fixedJoint;

    public delegate void EventHandler();

    public static event EventHandler StopRoll;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == _lastPipe)
        {
            fixedJoint = _lastPipe.AddComponent<FixedJoint>();
            fixedJoint.connectedBody = _roll;
            StopRoll();
        }
    }
}
