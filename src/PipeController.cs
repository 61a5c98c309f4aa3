/*
 * Handles dragging an ordinary pipe segment through EasyTouch. Touching it closes the car and hand
 * catch triggers and raises the static PipeDragStart. Releasing reopens the car catch trigger,
 * opens the hand catch trigger for 0.1 s and raises PipeDragFinish. Dragging sets the roll's
 * constraints the same way LustPipeController does.
 */
using UnityEngine;

public class PipeController : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _roll;

    [SerializeField]
    private Collider _carCatchTrigger;

    [SerializeField]
    private Collider _handCatchTrigger;

    public delegate void EventHandler();

    public static event EventHandler PipeDragStart;

    public static event EventHandler PipeDragFinish;

    void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;
        EasyTouch.On_Drag += Drag;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        EasyTouch.On_Drag -= Drag;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        EasyTouch.On_Drag -= Drag;
    }

    void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            // Both catch triggers are closed while the pipe is held, so it cannot be caught
            // mid-drag.
            _carCatchTrigger.enabled = false;

            if (_handCatchTrigger != null)
            {
                _handCatchTrigger.enabled = false;
            }

            if (PipeDragStart != null)
            {
                PipeDragStart();
            }
        }
    }

    void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (_handCatchTrigger != null)
            {
                _handCatchTrigger.enabled = true;
            }

            // For example, a release at t = 5.0 s allows a hand catch until about 5.1 s, while the
            // car catch trigger stays on.
            Invoke("DisableHandCatchTrigger", 0.1f);

            _carCatchTrigger.enabled = true;

            if (PipeDragFinish != null)
            {
                PipeDragFinish();
            }
        }
    }

    void DisableHandCatchTrigger()
    {
        if (_handCatchTrigger != null)
        {
            _handCatchTrigger.enabled = false;
        }
    }

    void Drag(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            // Zero delta freezes all roll rotation; movement leaves only Z rotation free. Position
            // Z is frozen either way.
            if (gesture.deltaPosition.Equals(Vector2.zero))
            {
                _roll.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
            }
            else
            {
                _roll.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            }           
        }
    }
}
