using UnityEngine;

/// <summary>
/// Easy touch message controller is EasyTouch disables/enables controller, receive messages from other controllers.
/// </summary>
public class EasyTouchMessageController : MonoBehaviour
{
    private EasyTouch _easyTouch;

    public string EnableMessage = "easyTouchEnable";
    public string DisableMessage = "easyTouchDisable";

    /// <summary>
    /// Subscribes in Start and never unsubscribes, so the handlers live as long as the messenger
    /// keeps them.
    /// </summary>
    private void Start ()
    {
        _easyTouch = gameObject.GetComponent<EasyTouch>();

        SceneMessenger.Instance.Subscribe(EnableMessage, EnableEasyTouch);
        SceneMessenger.Instance.Subscribe(DisableMessage, DisableEasyTouch);
    }

    private void DisableEasyTouch (SceneMessage message)
    {
        _easyTouch.enable = false;
    }

    private void EnableEasyTouch (SceneMessage message)
    {
        _easyTouch.enable = true;
    }
}
