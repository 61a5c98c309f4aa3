/*
 * When the car enters this trigger while the last pipe holds a FixedJoint, destroys that joint,
 * freeing the pipe from the roll. It also disables the tweaker, cover, regulator and bound
 * colliders. If there is no joint, the car's entry does nothing.
 */
using UnityEngine;

public class PullPipe : MonoBehaviour
{
    [SerializeField] private Rigidbody _lastPipe;
    [SerializeField] private Collider _pipeTweaker;
    [SerializeField] private Collider _pipeCover;
    [SerializeField] private Collider _regulator;
    [SerializeField] private GameObject _car;
    [SerializeField] private Collider _bound;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == _car & _lastPipe.GetComponent<FixedJoint>() != null)
        {
            Destroy(_lastPipe.GetComponent<FixedJoint>());

            _pipeTweaker.enabled = false;
            _pipeCover.enabled = false;
            _regulator.enabled = false;
            _bound.enabled = false;
        }
    }
}
