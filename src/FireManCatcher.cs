/*
 * Seats a firefighter character in a car and lets him get out again. When the door collider enters
 * this trigger, his sprite swaps to the sitting frame, shrinks, moves deeper in z and becomes a
 * kinematic child of the car. A touch on him, forwarded by RetroFireManController's events, stands
 * him back up. Releasing the touch re-arms this trigger only while the door is open and he is
 * outside. Door open and close scene messages toggle the colliders that make him grabbable while
 * seated. Start must run before any touch or trigger, because it caches the sprites, frame ids and
 * position the handlers use.
 */
using UnityEngine;

public class FireManCatcher : MonoBehaviour
{
    [SerializeField]
    private GameObject _car;

    [SerializeField]
    private GameObject _fireManTexture;

    [SerializeField]
    private GameObject _handTexture;

    [SerializeField]
    private GameObject _fireMan;

    [SerializeField]
    private GameObject _fireManHand;

    [SerializeField]
    private Collider _handCatchTrigger;

    [SerializeField]
    private Collider _fireManCollider;

    /// <summary>
    /// Door state taken from the open/close messages; TouchUp re-enables the seat trigger only
    /// while this is true.
    /// </summary>
    [SerializeField]
    private bool _doorNowOpen;

    [SerializeField]
    private Collider _colliderForDoor;

    private int _countOfTurning = 0;
    private float _angularVelocity = 0;
    private int _standingFiremanSpriteId;
    private int _sittingFiremanSpriteId;
    /// <summary>
    /// True from seating in OnTriggerEnter until TouchStart lifts him out; the door handlers and
    /// TouchUp branch on it.
    /// </summary>
    private bool _driverInCar = false;

    [SerializeField]
    private string _standingFiremanSpriteName = "Body";

    [SerializeField]
    private string _sittingFiremanSpriteName = "fireManSitting";

    /// <summary>
    /// Added to the texture's z when he sits; TouchStart undoes it by restoring the z cached in
    /// Start.
    /// </summary>
    [SerializeField]
    private float _sittingFiremanDeltaZPos = 0.7f;

    [SerializeField]
    private Vector3 _sittingFiremanScale = new Vector3(0.5f, 0.5f, 1f);

    [SerializeField]
    private string _messageWhenDoorOpens = "DoorNowOpen";

    [SerializeField]
    private string _messageWhenDoorClose = "DoorNowClose";

    [SerializeField]
    private string _messageStopTurning = "FireManSitDown";

    /// <summary>
    /// Cleared by the first seating that finds his collider enabled; later seatings skip that
    /// collider shutdown.
    /// </summary>
    [SerializeField]
    private bool _isFirstTimeSit = true;

    private tk2dSprite _handSprite;
    private tk2dSprite _fireManSprite;
    private tk2dSpriteCollection _collection;
    /// <summary>
    /// Starting texture position from Start; only its z is used, to put the sprite back at standing
    /// depth.
    /// </summary>
    private Vector3 _fireManTexturePosition;
    private float _angle;
    private float _angularForAdding;
    private float _sign;

    [SerializeField]
    private int _pointForFinish = 30;

    void OnEnable()
    {
        RetroFireManController.FireManTouchStart += TouchStart;
        RetroFireManController.FireManTouchUp += TouchUp;
        SceneMessenger.Instance.Subscribe(_messageWhenDoorClose, CloseDoor);
        SceneMessenger.Instance.Subscribe(_messageWhenDoorOpens, OpenDoor);
    }

    void OnDisable()
    {
        RetroFireManController.FireManTouchStart -= TouchStart;
        RetroFireManController.FireManTouchUp -= TouchUp;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDestroy()
    {
        RetroFireManController.FireManTouchStart -= TouchStart;
        RetroFireManController.FireManTouchUp -= TouchUp;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    /// <summary>
    /// Closing the door turns off this seat trigger. If he is seated and his collider is still on,
    /// his body, hand and door colliders are turned off as well, reversing what OpenDoor enables.
    /// </summary>
    void CloseDoor(SceneMessage message)
    {
        _doorNowOpen = false;
        collider.enabled = false;

        if (_fireManCollider != null)
        {
            if (_driverInCar && _fireManCollider.enabled)
            {
                _colliderForDoor.enabled = false;
                _fireManCollider.enabled = false;
                _fireManHand.collider.enabled = false;
                _colliderForDoor.enabled = false;
            }
        }
    }

    /// <summary>
    /// Mirror of CloseDoor. With him seated and his collider off, opening the door makes his body,
    /// hand and door colliders active again. The seat trigger is disabled here because he is
    /// already inside.
    /// </summary>
    void OpenDoor(SceneMessage message)
    {
        _doorNowOpen = true;

        if (_fireManCollider != null)
        {
            if (_driverInCar && !_fireManCollider.enabled)
            {
                collider.enabled = false;
                _fireManCollider.enabled = true;
                _fireManHand.collider.enabled = true;
                _colliderForDoor.enabled = true;
            }
        }
    }

    /// <summary>
    /// Only the door collider's object counts; any other entering collider is ignored. The
    /// parameter hides the component's own collider property, so the trigger itself is reached
    /// through gameObject.collider below.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == _colliderForDoor.gameObject)
        {
            if (_isFirstTimeSit)
            {
                if (_fireManCollider != null)
                {
                    if (_fireManCollider.enabled)
                    {
                        _fireManCollider.enabled = false;
                        _isFirstTimeSit = false;
                        _fireManHand.collider.enabled = false;
                        _colliderForDoor.enabled = false;
                    }
                }
            }

            // Announces that he has sat down, then freezes his physics so he rides with the car as
            // its child.
            SceneMessenger.Instance.Send(_messageStopTurning);

            _fireMan.rigidbody.isKinematic = true;

            _fireManTexture.transform.position = new Vector3(_fireManTexture.transform.position.x,
                _fireManTexture.transform.position.y, _fireManTexture.transform.position.z + _sittingFiremanDeltaZPos);

            _handTexture.renderer.enabled = false;

            // Snaps him to this trigger's XY position while keeping his own z.
            _fireMan.transform.position = new Vector3(gameObject.transform.position.x,
                gameObject.transform.position.y, _fireMan.transform.position.z);

            _fireManSprite.scale = _sittingFiremanScale;
            _fireManSprite.spriteId = _sittingFiremanSpriteId;

            _fireMan.transform.parent = _car.transform;

            // With the seat trigger and the hand catch trigger off, neither can fire again until
            // TouchStart and TouchUp re-enable them.
            gameObject.collider.enabled = false;
            _handCatchTrigger.gameObject.SetActive(false);

            _driverInCar = true;
        }
    }

    /// <summary>
    /// Called when the firefighter is touched. It turns the seat trigger off and makes his body
    /// physics-driven again. If he was seated, the sitting changes are reversed: z is restored from
    /// Start, rotations are zeroed, the hand is shown, both sprites go back to scale 1, the
    /// standing frame returns, the hand catch trigger reactivates and he ends with no parent.
    /// </summary>
    void TouchStart()
    {
        gameObject.collider.enabled = false;
        _fireMan.rigidbody.isKinematic = false;

        if (_driverInCar)
        {
            _fireManTexture.transform.position = new Vector3(_fireManTexture.transform.position.x,
                _fireManTexture.transform.position.y, _fireManTexturePosition.z);

            _fireManTexture.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            _fireMan.transform.eulerAngles = new Vector3(0f, 0f, 0f);

            _handTexture.renderer.enabled = true;

            _driverInCar = false;

            _fireManSprite.scale = Vector3.one;
            _handSprite.scale = Vector3.one;
            _fireManSprite.spriteId = _standingFiremanSpriteId;

            _fireMan.transform.parent = _car.transform.parent.transform;
            _handCatchTrigger.gameObject.SetActive(true);

            _fireMan.transform.parent = null;
        }
    }

    /// <summary>
    /// Re-arms the seat trigger on release only when he is outside the car and the door is open.
    /// For example, releasing him while the door is closed leaves the trigger off, so he cannot be
    /// seated.
    /// </summary>
    void TouchUp()
    {
        if (!_driverInCar && _doorNowOpen)
        {
            gameObject.collider.enabled = true;
        }
    }

    /// <summary>
    /// Caches both sprite components and looks up the standing and sitting frame ids by name once.
    /// It also stores the texture's starting position that TouchStart restores.
    /// </summary>
    void Start()
    {
        _fireManSprite = _fireManTexture.GetComponent<tk2dSprite>();
        _standingFiremanSpriteId = _fireManSprite.GetSpriteIdByName(_standingFiremanSpriteName);
        _sittingFiremanSpriteId = _fireManSprite.GetSpriteIdByName(_sittingFiremanSpriteName);

        _handSprite = _handTexture.GetComponent<tk2dSprite>();

        gameObject.SetActive(true);
        _fireManTexturePosition = _fireManTexture.transform.position;
    }


}
