/*
 * On every physics step that the last pipe stays inside this trigger, pushes it with a force of
 * (600, 400, 0), toward positive x and y.
 */
using UnityEngine;

public class PipeTweaker : MonoBehaviour
{
    [SerializeField]
    private Collider _lastPipe;

    [SerializeField]
    private Collider _pipeCover;

    void OnTriggerStay(Collider collider)
    {
        if (collider.gameObject == _lastPipe.gameObject)
        {
            _lastPipe.rigidbody.AddForce(600f, 400f, 0f);
        }
    }
}
