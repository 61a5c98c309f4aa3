/*
 * Turns a hydrant's water emitter on while the hydrant is touched and off on release, and
 * meanwhile asks the scene to follow a point.
 */
using UnityEngine;

public class HydrantController : MonoBehaviour
{
    [SerializeField]
    private GameObject _water;

    [SerializeField]
    private Transform _pointToFollow;

    private float _maxEmission;

    [SerializeField]
    private float _maxEmissionValue = 300f;
    
    /// <summary>
    /// The emitter's configured maximum is kept for touches, falling back to _maxEmissionValue (300
    /// by default) when it is 0. Emission then starts at 0, so no water flows until the hydrant is
    /// touched.
    /// </summary>
    protected void Awake()
    {
        _maxEmission = _water.particleEmitter.maxEmission;
        if (_maxEmission == 0f)
            _maxEmission = _maxEmissionValue;
        _water.particleEmitter.maxEmission = 0f;
    }

    public void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;
    }

    public void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
    }

    public void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
    }

    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == null)
            return;
        if (gesture.pickObject == gameObject)
        {
            // Following is requested only when a point is assigned; the water turns on either way.
            _water.particleEmitter.maxEmission = _maxEmission;

            if (_pointToFollow == null)
                return;
            SceneMessenger.Instance.Send("OnFollowPoint", _pointToFollow);
        }
    }

    private void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == null)
            return;
        // Only a release picked on the hydrant itself stops the water and returns following to the
        // player.
        if (gesture.pickObject == gameObject)
        {
            _water.particleEmitter.maxEmission = 0f;
            SceneMessenger.Instance.Send("OnFollowPlayer");
        }
    }
}
