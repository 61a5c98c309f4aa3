/*
 * Forwards Unity's trigger enter and exit callbacks on this object as C# events that other scripts
 * can subscribe to; nothing is raised when no handler is attached.
 */
using UnityEngine;

public class TriggerEventsTranslator : MonoBehaviour
{
    public event OnTriggerHandler On_TriggerEnter;

    public event OnTriggerHandler On_TriggerExit;

    public delegate void OnTriggerHandler(Collider collider);

    void OnTriggerEnter(Collider collider)
    {
        if (On_TriggerEnter != null)
        {
            On_TriggerEnter(collider);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (On_TriggerExit != null)
        {
            On_TriggerExit(collider);
        }
    }
}
