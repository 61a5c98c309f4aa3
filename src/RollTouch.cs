/*
 * Turns a touch on this object into two signals. It raises the static RollTouchStart event when
 * the event has subscribers. It also sends the disconnect message, but only after a scene message
 * named by _messageLastPipeInTower has set _pipeInTower. Subscriptions are made in OnEnable and
 * dropped on disable or destroy.
 */
using UnityEngine;

public class RollTouch : MonoBehaviour {
    public delegate void TouchStartHandler();
    public static event TouchStartHandler RollTouchStart;
	
    private bool _pipeInTower;

    [SerializeField]
    private string _disconnectPipeMessage = "DisconnectPipe";

    [SerializeField]
    private string _messageLastPipeInTower = "LastPipeInTower";

    private void OnEnable()
	{
        EasyTouch.On_TouchStart += TouchStart;
        SceneMessenger.Instance.Subscribe(_messageLastPipeInTower, PipeInTower);
	}

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        SceneMessenger.Instance.Unsubscribe(this);
    }
	
    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (RollTouchStart != null)
            {
                RollTouchStart();
            }
            // The flag is cleared after sending, so a second touch sends nothing until another
            // last-pipe message arrives. With the default names, WaterController handles the
            // DisconnectPipe message this sends.
            if (_pipeInTower)
            {
                SceneMessenger.Instance.Send(_disconnectPipeMessage);
                _pipeInTower = false;
            }
        }
    }

    private void PipeInTower(SceneMessage message)
    {
        _pipeInTower = true;
    }
}
