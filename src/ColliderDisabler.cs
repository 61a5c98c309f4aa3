/*
 * Switches this object's collider off and on in response to two configurable messages. With sender
 * checking on, a message acts only when the GameObject in its data, or the first element of a
 * GameObject array, appears in the matching list. Subscriptions exist only while the component is
 * enabled, because both OnDisable and OnDestroy remove them.
 */
using UnityEngine;

public class ColliderDisabler : MonoBehaviour {

    [SerializeField]
    private bool _checkingDisableMessageSender;
    [SerializeField]
    private GameObject[] _goalDisableMessageSender;
    [SerializeField]
    private bool _checkingEnableMessageSender;
    [SerializeField]
    private GameObject[] _goalEnableMessageSender;

    [SerializeField]
    private string _messageDisableCollider = "DisableCollider";
    [SerializeField]
    private string _messageEnableCollider = "EnableCollider";

    void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_messageDisableCollider, DisableCollider);
        SceneMessenger.Instance.Subscribe(_messageEnableCollider, EnableCollider);
    }

    void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void DisableCollider(SceneMessage message)
    {
        if (_checkingDisableMessageSender == true)
        {
            GameObject go = MessageChecking(message);

            if (go == null)
            {
                return;
            }
            // A message whose object is not in the list leaves the collider unchanged.
            foreach (GameObject o in _goalDisableMessageSender)
            {
                if (o == go)
                {
                    collider.enabled = false;
                    return;
                }
            }
            return;
        }
        // Without checking, every disable message turns the collider off, whoever sent it.
        if (collider.enabled == true)
        {
            collider.enabled = false;
        }
        return;
    }

    private void EnableCollider(SceneMessage message)
    {
        if (_checkingEnableMessageSender == true)
        {
            GameObject go = MessageChecking(message);
            if (go == null)
            {
                return;
            }
            foreach (GameObject o in _goalEnableMessageSender)
            {
                if (o == go)
                {
                    collider.enabled = true;
                    return;
                }
            }
            return;
        }
            collider.enabled = true;
            return;
    }

    /// <summary>
    /// Returns the data's GameObject, or the first entry of a GameObject array; null message or any
    /// other data gives null, which callers treat as "ignore".
    /// </summary>
    private GameObject MessageChecking(SceneMessage message)
    {
        if (message == null)
        {
            Debug.Log("message is null");
            return null;
        }
        if ((message.Data as GameObject) != null)
        {
            Debug.Log("GameObject reference in message is null");
            return (message.Data as GameObject);
        }
        if (message.Data is GameObject[])
        {
            return (message.Data as GameObject[])[0];
        }
        return null;
    }
}
