/*
 * Sends a scene message when a collider enters or leaves this trigger, for any collider when
 * Target is unset and only for Target otherwise.
 */
using UnityEngine;

public class TriggerMessenger : MonoBehaviour
{
    public Collider Target;
    public bool DeactivateOnEnter;

    public string TriggerEnterMessage = "triggerEnter";
    public string TriggerExitMessage = "triggerExit";

    void OnTriggerEnter(Collider other)
    {
        if (Target == null || Target != null && other == Target)
        {
            SceneMessenger.Instance.Send(TriggerEnterMessage, this, other);
            if (DeactivateOnEnter)
            {
                // Deactivating after the send stops further trigger callbacks from this object
                // until it is reactivated.
                gameObject.SetActive(false);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (Target == null || Target != null && other == Target)
        {
            SceneMessenger.Instance.Send(TriggerExitMessage, this, other);
        }
    }
}
