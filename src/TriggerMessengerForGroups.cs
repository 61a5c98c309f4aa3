/*
 * Sends scene messages when one of the listed Targets enters or leaves this trigger; colliders
 * outside the list are ignored.
 */
using UnityEngine;

public class TriggerMessengerForGroups : MonoBehaviour
{

    public Collider[] Targets;
    public bool DeactivateOnEnter;

    public string TriggerEnterMessage = "triggerEnter";
    public string TriggerExitMessage = "triggerExit";

    void OnTriggerEnter(Collider other)
    {
        // A collider listed twice matches twice and sends the message twice.
        foreach (var target in Targets)
        {
            if (other == target)
            {
                SceneMessenger.Instance.Send(TriggerEnterMessage, this, other);
                if (DeactivateOnEnter)
                {
                    // Deactivating does not end the loop, so later duplicate matches still send
                    // their messages.
                    gameObject.SetActive(false);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        foreach (var target in Targets)
        {
            if (other == target)
            {
                SceneMessenger.Instance.Send(TriggerExitMessage, this, other);
            }
        }
    }
}
