/*
 * Handles a ladder used to rescue a mouse. A Salvate message freezes the ladder and raises the
 * static LetSaveYourself event. It also sends the score and "Saving" messages, tags the ladder
 * "Untouchable", turns off its collider and the car catch trigger, and plays the rescue clip on
 * the mouse object. Touching the ladder re-enables the salvation and car catch triggers and
 * detaches it from its parent. A LadderInCar message turns the salvation trigger off, and
 * MouseSalvated makes the ladder physics-driven again with its collider on and its tag cleared.
 */
using UnityEngine;

public class LadderController : MonoBehaviour
{
    [SerializeField]
    private Collider _carCatchTrigger;

    [SerializeField]
    private Collider _placeOfSalvationTrigger;

    [SerializeField]
    private GameObject _planerMouse;

    [SerializeField]
    private AudioClip _mouseSalvationSound;

    private float _ladderZStartCoordinate;

    [SerializeField]
    private string _salvationMessage = "SalvateMouse";

    [SerializeField]
    private string _ladderInCarMessage = "LadderInCar";

    [SerializeField]
    private string _mouseSalvatedMessage = "MouseSalvated";

    public delegate void EventHandler();

    /// <summary>
    /// Static, so subscribers hear it from any ladder instance; it is null-checked before raising
    /// because it may have no listeners.
    /// </summary>
    public static event EventHandler LetSaveYourself;

    void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;

        SceneMessenger.Instance.Subscribe(_ladderInCarMessage, DisableSalvationTrigger);
        SceneMessenger.Instance.Subscribe(_salvationMessage, Salvate);
        SceneMessenger.Instance.Subscribe(_mouseSalvatedMessage, ActivateLadder);
    }

    void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;

        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;

        SceneMessenger.Instance.Unsubscribe(this);
    }
    
    /// <summary>
    /// The salvation trigger can be left empty in the inspector; every use of it is null-checked.
    /// </summary>
    void DisableSalvationTrigger(SceneMessage message)
    {
        if (_placeOfSalvationTrigger != null)
        {
            _placeOfSalvationTrigger.enabled = false;
        }
    }

    /// <summary>
    /// Undoes Salvate's freeze: physics and the collider come back, and the tag returns to
    /// "Untagged".
    /// </summary>
    void ActivateLadder(SceneMessage message)
    {
        rigidbody.isKinematic = false;

        collider.enabled = true;

        tag = "Untagged";
    }

	void Start ()
	{	
	}

    void Salvate(SceneMessage message)
    {
        rigidbody.isKinematic = true;

        if (LetSaveYourself != null)
        {
            LetSaveYourself();
        }

        // Detached from its parent so it keeps its world position instead of following that
        // parent.
        transform.parent = null;

        // The ladder passes itself as the payload of the score message.
        SceneMessenger.Instance.Send("IncrementScore", this);

        gameObject.tag = "Untouchable";

        SceneMessenger.Instance.Send("Saving");

        gameObject.collider.enabled = false;
        // The clip is assigned before Play, and loop is cleared so the clip ends after a single
        // pass.
        _planerMouse.audio.clip = _mouseSalvationSound;
        _planerMouse.audio.Play();
        _planerMouse.audio.loop = false;
        _carCatchTrigger.enabled = false;
    }

    void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (_placeOfSalvationTrigger != null)
            {
                _placeOfSalvationTrigger.enabled = true;
            }

            _carCatchTrigger.enabled = true;
            transform.parent = null;
            
            if (!rigidbody.isKinematic)
            {
                rigidbody.isKinematic = false;
            }
        }
    }

    void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {

        }
    }
}
