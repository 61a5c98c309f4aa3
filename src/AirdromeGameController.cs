/*
 * Coordinates an airport level through scene messages. Connecting the ramp starts the passenger's
 * rescue. Rescued or caught mice, completed plane transports and finished extinction pairs each
 * send IncrementScore. Subscriptions exist only between OnEnable and OnDisable. On Awake the
 * controller hands its fire and smoke pairs to the extinction script so both work on the same
 * array.
 */
using UnityEngine;

public class AirdromeGameController : MonoBehaviour
{
    [SerializeField]
    private AirdromeMouse _passenger;

    [SerializeField]
    private Extintion _extintionScript;

    [SerializeField]
    private Extintion.FireSmokePair[] _fireSmokePairs;

    [SerializeField]
    private string _connectRamp = "connectRamp";

    [SerializeField]
    private string _mouseRescueMessage = "MouseRescue";

    [SerializeField]
    private string _mouseCatchedMessage = "MouseCatched";

    [SerializeField]
    private string _transportPlaneCompleted = "TransportPlaneCompleted";

    [SerializeField]
    private string _extintoinFinishMessage = "ExtintionFinish";

    private bool _missionStatus;

    protected void Awake()
    {
        InitFire();
    }


    void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_connectRamp, ConnectRamp);
        SceneMessenger.Instance.Subscribe(_extintoinFinishMessage, ExtintoinFinish);
        SceneMessenger.Instance.Subscribe(_mouseRescueMessage, MouseRescued);
        // Rescue and catch messages share one handler, so either adds one point.
        SceneMessenger.Instance.Subscribe(_mouseCatchedMessage, MouseRescued);
        SceneMessenger.Instance.Subscribe(_transportPlaneCompleted, TransportPlaneCompleted);
    }

    void TransportPlaneCompleted(SceneMessage message){
        SceneMessenger.Instance.Send("IncrementScore");
        // Besides scoring, a completed transport also asks for the car link joint to be removed.
        SceneMessenger.Instance.Send("DestroyCarLinkJoint");
    }

    void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);

    }

    void ConnectRamp(SceneMessage message)
    {
        StartCoroutine(SavePassengers());
    }

    void MouseRescued(SceneMessage message)
    {
        SceneMessenger.Instance.Send("IncrementScore");
    }

    void ExtintoinFinish(SceneMessage message)
    {
        // Stops at the first matching pair, so one message adds at most one point.
        foreach (Extintion.FireSmokePair pair in _fireSmokePairs)
        {
            if ((object)pair == message.Sender)
            {
                SceneMessenger.Instance.Send("IncrementScore");
                break;
            }
        }
    }

    System.Collections.IEnumerator SavePassengers()
    {
        // An already completed passenger is skipped; disabling its collider stops further
        // collisions while it is being saved.
        if (!_passenger.IsComplete)
        {
             _passenger.StartSaving();
            _passenger.gameObject.collider.enabled = false;
        }
        yield break;
    }

    void InitFire()
    {
        // Because the array is shared, senders checked in ExtintoinFinish come from the same pairs
        // the extinction script uses.
        _extintionScript.FireSmokePairs = _fireSmokePairs;
    }

}
