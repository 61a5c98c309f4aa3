/*
 * Makes a draggable ramp: touching it shifts it toward negative z and hands it to physics, and
 * releasing it tweens it back to its start pose with HOTween. A safe-collider message instead
 * detaches it and flies it to _attractPoint, then plays Deploy, scales the sprite up and sends the
 * start message.
 */
using Holoville.HOTween;
using UnityEngine;

public class RampController : MonoBehaviour
{
    private tk2dSpriteAnimator _animator;
    private bool _isOpen;

    [SerializeField]
    private Transform _attractPoint;

    [SerializeField]
    private AudioClip _deploySound;

    [SerializeField]
    private string _onSafeColliderEnter;

    [SerializeField]
    private string _startSafeMessage;
    
    [SerializeField]
    private Vector3 _endSpriteScale;

    private AudioSource _audioSource;

    private Vector3 _initPosition;

    private Vector3 _initLocalAngle;
    private bool _safe;

    protected void Start()
    {
        _animator = GetComponent<tk2dSpriteAnimator>();
        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.loop = false;
        _audioSource.rolloffMode = AudioRolloffMode.Linear;
        _audioSource.maxDistance = 500f;
        _audioSource.volume = 0.7f;
        // The initial local angles and position are the pose each release returns to; OnSafe and
        // BigForm restore the same angles.
        _initLocalAngle = transform.localEulerAngles;
        _initPosition = transform.localPosition;
    }

    private void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;

        SceneMessenger.Instance.Subscribe(_onSafeColliderEnter, OnSafe);
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;

        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;

        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == gameObject && !_safe)
        {
            // Kinematic, so the tween rather than physics moves it. The collider stays off until
            // ColliderEnabled runs at the tween's end, so the ramp can't be grabbed mid-return.
            // Once OnSafe has set _safe, this branch is skipped.
            rigidbody.isKinematic = true;
            Holoville.HOTween.HOTween.To(transform,
                                            1f,
                                            new TweenParms().
                                                Prop("localPosition", _initPosition).
                                                Prop("localEulerAngles", _initLocalAngle).
                                                OnComplete(ColliderEnabled));
            collider.enabled = false;
        }
    }

    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            // Moves the ramp 5 units toward negative z before physics takes over.
            transform.position -= new Vector3(0f, 0f, 5f);
            rigidbody.isKinematic = false;
        }
    }

    /// <summary>
    /// Detaching from the parent and setting _safe stop a parent from carrying the ramp and a
    /// release from sending it back while it tweens in world space to _attractPoint.
    /// </summary>
    private void OnSafe(SceneMessage message)
    {
        rigidbody.isKinematic = true;
        transform.parent = null;
        _safe = true;
        collider.enabled = false;
        Holoville.HOTween.HOTween.To(transform,
                                        1f,
                                        new TweenParms().
                                            Prop("position", _attractPoint.position).
                                            Prop("localEulerAngles", _initLocalAngle).
                                            OnComplete(BigForm));
    }

    private void ColliderEnabled()
    {
        collider.enabled = true;
    }

    private void BigForm()
    {
        var sprite = GetComponent<tk2dSpriteAnimator>();
        sprite.Play("Deploy");

        // Invoked by name after 0.1 s, so SendStartMessage must keep its name.
        Invoke("SendStartMessage", 0.1f);

        // The sprite scale and the angles tween in parallel, over 0.7 s and 1 s.
        Holoville.HOTween.HOTween.To(GetComponent<tk2dSprite>(), 0.7f, new TweenParms().
                                        Prop("scale", _endSpriteScale));

        Holoville.HOTween.HOTween.To(transform, 1f, new TweenParms().
                                        Prop("localEulerAngles", _initLocalAngle));
    }

    private void SendStartMessage()
    {
        SceneMessenger.Instance.Send(_startSafeMessage, null);
    }
}
