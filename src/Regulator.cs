/*
 * Watches a trigger for the last pipe's collider. It raises AttachPipe when that collider enters,
 * and DontAttachPipe when it leaves, the latter only if DisableJointingForExit is ticked.
 */
using System;
using UnityEngine;

public class Regulator : MonoBehaviour
{
    public delegate void EventHandler();

    public static event EventHandler AttachPipe;
    public static event EventHandler DontAttachPipe;

    [SerializeField]
    private bool DisableJointingForExit;
    [SerializeField]
    private Collider _lastPipe;

    private void OnTriggerEnter(Collider collider)
    {
        if (_lastPipe.gameObject != null && collider.gameObject == _lastPipe.gameObject)
        {
            AttachPipe();
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (_lastPipe.gameObject != null && collider.gameObject == _lastPipe.gameObject && DisableJointingForExit)
        {
            DontAttachPipe();
        }
    }
}
