/*
 * Toggles a hatch door when its own object is tapped. Each tap plays the opening or closing sprite
 * clip and the hatch sound, flips the open state, and sends the open or close message with the
 * hatch itself as sender. A lock set on each tap and cleared when the animator reports a finished
 * clip ignores taps made mid-animation. Other code reads the state through GetDoorState and
 * GetAffectsEngine.
 */
using UnityEngine;

/// <summary>
/// Hatch controller is hatch door controller. Control sound and animation states. On click opens and closes door
/// animation. Send events about openning and closing door.
/// </summary>
public class HatchController : MonoBehaviour, IDoor
{
    private bool _isOpen;
    private bool _locked;
    private bool _affectsEngine;
    private tk2dSpriteAnimator _animatedSprite;
    private AudioSource _audioSource;

    [SerializeField] private string _onDoorOpenMessage = "HatchOpen";
    [SerializeField] private string _onDoorCloseMessage = "HatchClose";
    [SerializeField] private string _openingClipName;
    [SerializeField] private string _closingClipName;
    [SerializeField] private AudioClip _hatchSound;

    protected void OnEnable()
    {
        EasyTouch.On_SimpleTap += OnSimpleTap;
    }

    protected void OnDisable()
    {
        EasyTouch.On_SimpleTap -= OnSimpleTap;
    }

    protected void OnDestroy()
    {
        EasyTouch.On_SimpleTap -= OnSimpleTap;
    }

    protected void Start()
    {
        _animatedSprite = gameObject.GetComponent<tk2dSpriteAnimator>();
        _animatedSprite.AnimationCompleted = AnimationCompleteDelegate;

        // The source is created here, so the hatch sound plays from this object once per tap, with
        // linear fall-off up to 500 units.
        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.rolloffMode = AudioRolloffMode.Linear;
        _audioSource.maxDistance = 500f;
        _audioSource.loop = false;

        if (_hatchSound != null)
        {
            _audioSource.clip = _hatchSound;
        }
        else
        {
            Debug.Log("Hatch audio clip not set in " + gameObject.name);
        }
    }

    private void OnSimpleTap(Gesture gesture)
    {
        if (gesture.pickObject != gameObject)
        {
            return;
        }

        if (_locked)
        {
            return;
        }

        if (!_isOpen)
        {
            _animatedSprite.Play(_openingClipName);
            _audioSource.Play();
        }
        else
        {
            _animatedSprite.Play(_closingClipName);
            _audioSource.Play();
        }

        // Stays locked until AnimationCompleteDelegate runs, so a second tap during the clip
        // cannot flip the state out of step with the animation.
        _locked = true;
        _isOpen = !_isOpen;

        // The state flips before the message is sent. For example, a closed hatch that is tapped
        // plays the opening clip, becomes open and sends the open message.
        if (_isOpen)
        {
            SceneMessenger.Instance.Send(_onDoorOpenMessage, this, null);
        }
        else
        {
            SceneMessenger.Instance.Send(_onDoorCloseMessage, this, null);
        }
    }

    private void AnimationCompleteDelegate(tk2dSpriteAnimator tk2DSpriteAnimator,
        tk2dSpriteAnimationClip tk2DSpriteAnimationClip)
    {
        _locked = false;
    }

    /// <summary>
    /// Gets current state of door.
    /// </summary>
    /// <returns>true - open.</returns>
    public bool GetDoorState()
    {
        return _isOpen;
    }

    /// <summary>
    /// Returnes true if controlled door affects the engine.
    /// </summary>
    /// <returns>true - door affects the engine.</returns>
    public bool GetAffectsEngine()
    {
        return _affectsEngine;
    }
}
