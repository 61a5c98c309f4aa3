/*
 * Pulls a body into place when its collider enters this trigger. The body is made kinematic, then
 * moved and turned in _countPointForFinish equal steps, each scheduled with Invoke one
 * frame-length after the last, until it sits at this object's x and y at the finish angle. The
 * last step removes any leftover error, can push the texture along z, and can send IncrementScore
 * and a message. Touching the body releases it, cancels pending steps and, if the finish step
 * already ran, restores the texture z and takes the score back. Start must run first, since it
 * caches the transforms the trigger uses.
 */
using UnityEngine;

public class BodyAttractor : MonoBehaviour 
{
    [SerializeField]
    private Collider _attractedCollider;
    [SerializeField]
    private GameObject _textureObject;
    [SerializeField]
    private Collider _truckInsideTrigger;
    [SerializeField]
    private bool _giveStarForJointing;
    [SerializeField]
    private bool _translateTexture;
    [SerializeField]
    private bool _changeParent;
    [SerializeField]
    private Transform _parentAfterJointed;
    [SerializeField]
    private bool _sendPreventJointMessage;
    [SerializeField]
    private bool _sendAfterJointMessage;
    [SerializeField]
    private bool _sendAfterBreakJointMessage;
    [SerializeField]
    private float _zTextureCoordinateIfJointed = 10;
    [SerializeField]
    private float _angularOfFinishState;
    [SerializeField]
    private string _preventJointMessage = "SalvateMouse";
    [SerializeField]
    private string _afterJointMessage = "SalvateMouse";
    [SerializeField]
    private string _afterBreakJointMessage = "SalvateMouse";
    [SerializeField]
    private int _countPointForFinish = 100;

    /// <summary>
    /// True from trigger entry until a touch; while it is set, further trigger entries are ignored.
    /// </summary>
    private bool _bodyJointed = false;
    /// <summary>
    /// Set by the finish step; TouchStart checks it to decide whether to restore the texture and
    /// send the undo messages.
    /// </summary>
    private bool _textureTranslated = false;
    private int _timesForMove = 0;
    /// <summary>
    /// Per-step x and y offsets: the gap from the body to this object divided by
    /// _countPointForFinish, so the steps add up to the whole gap.
    /// </summary>
    private float _xDistanceForFinish;
    private float _yDistanceForFinish;
    private float _angle;
    private float _angularForAdding;
    private float _sign;
    private float _angularVelocity;
    private Transform _attractedColliderTransform;
    private Transform _attractedColliderTextureTransform;
    /// <summary>
    /// Texture z cached in Start; a touch sets z back to this value rather than subtracting the
    /// offset.
    /// </summary>
    private float _attractedColliderTextureStartZCoordinate;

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
    
    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == _attractedCollider.gameObject)
        {
            if (_textureTranslated)
            {
                _textureObject.transform.position = new Vector3(_textureObject.transform.position.x, _textureObject.transform.position.y, _attractedColliderTextureStartZCoordinate);
                _textureTranslated = false;

                if (_giveStarForJointing)
                {
                    SceneMessenger.Instance.Send("DecrementScore", null);
                }
                if (_sendAfterBreakJointMessage)   
                {
                    SceneMessenger.Instance.Send(_afterBreakJointMessage, null);
                }
            }
            _bodyJointed = false;
            // Physics takes over the body again from wherever the scripted steps left it.
            _attractedCollider.attachedRigidbody.isKinematic = false;

            // Stopping the pending step and zeroing the counter means the next trigger entry
            // starts a fresh run of steps.
            CancelInvoke("TurnAndMoveToFinishState");
            _timesForMove = 0;
        }
    }

    void OnTriggerEnter(Collider collider) 
    {
        if (collider.gameObject == _attractedCollider.gameObject)
        {
            if (_bodyJointed)
                return;

            if (_sendPreventJointMessage)
                SceneMessenger.Instance.Send(_preventJointMessage, null);

            _bodyJointed = true;
            if (_changeParent)
                _attractedCollider.gameObject.transform.parent = _parentAfterJointed;

            // The optional truck trigger is switched off here, and a touch does not switch it back
            // on.
            if (_truckInsideTrigger != null)
                _truckInsideTrigger.enabled = false;
            // Kinematic keeps gravity and collisions from fighting the scripted steps.
            _attractedCollider.attachedRigidbody.isKinematic = true;
            _angle = _attractedColliderTransform.eulerAngles.z;
            _angularForAdding = _angularOfFinishState - _angle;

            _sign = 1.0f;
            // Angles above 180 degrees turn the other way, by what is left of the full turn, so the
            // rotation takes the shorter route. For example, at 10 degrees with a finish of 200,
            // it turns by -170 degrees.
            if (_angularForAdding > 180.0f)
            {
                _angularForAdding = 360.0f - _angularForAdding;
                _sign = -1.0f;
            }
            _timesForMove = 0;
            // Degrees turned per step; for example, a 90-degree difference over 100 steps turns
            // 0.9 degrees on each call.
            _angularVelocity = _angularForAdding / _countPointForFinish;
            // Invoke only schedules the first step, so the x and y offsets computed below are
            // ready before it runs.
            Invoke("TurnAndMoveToFinishState", Time.deltaTime);
            _angularVelocity = _angularForAdding / _countPointForFinish;
            // Example: with this object at x 5, the body at x 3 and 100 steps, each step moves
            // 0.02 along x.
            _xDistanceForFinish = (gameObject.transform.position.x - _attractedColliderTransform.gameObject.transform.position.x) / _countPointForFinish;
            _yDistanceForFinish = (gameObject.transform.position.y - _attractedColliderTransform.gameObject.transform.position.y) / _countPointForFinish;
        }
    }

	void Start () 
    {
        // OnTriggerEnter and the step method read these cached transforms.
        _attractedColliderTransform = _attractedCollider.gameObject.transform;
        _attractedColliderTextureTransform = _textureObject.transform;
        _attractedColliderTextureStartZCoordinate = _attractedColliderTextureTransform.position.z;        
    }
	
    private void TurnAndMoveToFinishState()
    {
        // With _countPointForFinish at zero, the first call goes straight to the final branch
        // below.
        if (_timesForMove < _countPointForFinish)
        {
            ++_timesForMove;
            _attractedColliderTransform.position = new Vector3(_attractedColliderTransform.position.x + _xDistanceForFinish, _attractedColliderTransform.position.y + _yDistanceForFinish, _attractedColliderTransform.position.z);
            // Euler x and y are forced to zero, so only rotation about z is kept.
            _attractedColliderTransform.eulerAngles = new Vector3(0, 0, _attractedColliderTransform.eulerAngles.z + _sign * _angularVelocity);
            Invoke("TurnAndMoveToFinishState", Time.deltaTime);
        }
        else
        {
            // If float rounding over the steps left the body more than 0.001 units away, it is
            // placed exactly at the target position and angle.
            if (Mathf.Sqrt(Mathf.Pow((gameObject.transform.position.x - _attractedColliderTransform.gameObject.transform.position.x), 2) +
                Mathf.Pow((gameObject.transform.position.y - _attractedColliderTransform.gameObject.transform.position.y), 2)) > 0.001f)
            {
                _attractedColliderTransform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, _attractedColliderTransform.position.z);
                _attractedColliderTransform.eulerAngles = new Vector3(0, 0, _angularOfFinishState);
            }
            if (_translateTexture)
            {
                // Adds the offset on top of the current z; TouchStart later restores the cached
                // start z.
                _textureObject.transform.position += new Vector3(0, 0, _zTextureCoordinateIfJointed);
            }
            // Marks the finish step as done, translated or not, so a touch takes back its star.
            _textureTranslated = true;
            if (_giveStarForJointing)
            {
                SceneMessenger.Instance.Send("IncrementScore", null);
            }
            if (_sendAfterJointMessage)   
            {
                SceneMessenger.Instance.Send(_afterJointMessage, null);
            }
        }
    }
}
