/*
 * Drives the last pipe segment. Touching it parents it to _bonesTransform and raises
 * LustPipeDragStart, and dragging switches the roll's rotation constraints. Releasing raises
 * LustPipeDragFinish and opens the hand catch trigger for 0.1 s. If the pipe enters that hand
 * trigger, it snaps into the firefighter's hand at a 30-degree tilt and becomes kinematic. It also
 * turns off the door, hydrant and its own colliders and sends messages to brake and freeze the car
 * and to follow the firefighter.
 */
using UnityEngine;

public class LustPipeController : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _roll;

    [SerializeField]
    private Collider _handCatchTrigger;

    [SerializeField]
    private Collider _fireManCollider;

    [SerializeField]
    private GameObject _fireManHand;

    [SerializeField]
    private Transform _bonesTransform;

    [SerializeField]
    private Collider _carCatchTrigger;

    [SerializeField]
    private GameObject _doorCatchTrigger;

    [SerializeField]
    private Collider _hydrants;

    [SerializeField]
    private string _kinemateCarMessage = "KinemateCar";

    public delegate void EventHandler();

    /// <summary>
    /// Static events for drag start, hand catch and drag finish; PipeCatch listens to drag start to
    /// remove its roll hinge.
    /// </summary>
    public static event EventHandler LustPipeDragStart;

    public static event EventHandler LustPipeInHand;

    public static event EventHandler LustPipeDragFinish;

    private bool _lustPipeInTower = false;

    private float _delatPosition = 0;

    private bool _spin;
    private WaterDisabler _waterDisablerScript;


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

    /// <summary>
    /// Only the hand catch trigger's object counts. The pipe is made kinematic before it is moved
    /// and parented, so physics no longer moves it away from the hand.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == _handCatchTrigger.gameObject)
        {
            if (LustPipeInHand != null)
            {
                LustPipeInHand();
            }

            SceneMessenger.Instance.Send("brakeCar", this);

            if (_doorCatchTrigger != null)
            {
                _doorCatchTrigger.collider.enabled = false;
            }

            _hydrants.enabled = false;

            gameObject.collider.enabled = false;

            // The pipe may have no Rigidbody, so the rigidbody property is used only when one
            // exists.
            if (gameObject.GetComponent<Rigidbody>() != null)
            {
                rigidbody.isKinematic = true;
            }

            transform.position = new Vector3(_handCatchTrigger.gameObject.transform.position.x,
                        _handCatchTrigger.gameObject.transform.position.y,
                        transform.position.z);

            transform.eulerAngles = new Vector3(0f, 0f, 30f);

            if (_fireManHand != null)
            {
                transform.parent = _fireManHand.transform;
            }

            _fireManCollider.gameObject.tag = "Untouchable";

            SceneMessenger.Instance.Send(_kinemateCarMessage);

            // The firefighter's collider object is retagged above, and its transform is sent as
            // the OnFollowPoint payload.
            SceneMessenger.Instance.Send("OnFollowPoint", _fireManCollider.gameObject.transform);
            
        }
    }

    /// <summary>
    /// Starting a touch closes the hand catch trigger, so the pipe cannot be caught while it is
    /// held; a catch can only happen in the short window after release.
    /// </summary>
    void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (_handCatchTrigger != null)
            {
                _handCatchTrigger.enabled = false;
            }

            transform.parent = _bonesTransform;

            if (LustPipeDragStart != null)
            {
                LustPipeDragStart();
            }
        }
    }

    void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (LustPipeDragFinish != null)
            {
                LustPipeDragFinish();
            }


            if (_handCatchTrigger != null)
            {
                _handCatchTrigger.enabled = true;
            }

            // The hand trigger stays on for 0.1 s after release. For example, a release at t = 2.0
            // s allows a catch until about 2.1 s.
            Invoke("DisableHandCatchTrigger", 0.1f);
        }
    }

    void DisableHandCatchTrigger()
    {
        if (_handCatchTrigger != null)
        {
            _handCatchTrigger.enabled = false;
        }
    }

    /// <summary>
    /// While the finger is still (zero delta), all roll rotation is frozen. While it moves, only X
    /// and Y rotation are frozen, so the roll can turn about Z. Position Z stays frozen in both
    /// cases.
    /// </summary>
    void Drag(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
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
