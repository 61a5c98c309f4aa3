/*
 * When a touch starts on this object itself, sends the disconnect-pipe message with no payload and
 * turns off its own collider.
 */
using UnityEngine;

public class DisconnecterForPipe : MonoBehaviour
{
    [SerializeField]
    private string _disconnectPipeMessage = "DisconnectPipe";

    void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
    }

    void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            SceneMessenger.Instance.Send(_disconnectPipeMessage, null);

            // With the collider off, later touches are not expected to pick this object again, so
            // the message goes out once per enable of the collider.
            gameObject.collider.enabled = false;
        }
    }
}
