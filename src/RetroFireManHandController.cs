/*
 * Aims the fireman's hand and controls its water once the last pipe is in hand. LustPipeInHand
 * clears _lastPipeNotTakedByHand and RollMotor's event sets it again; while it is set, touch
 * starts and held touches do nothing. A held touch on a hand-control object raises ThrowPipe, and
 * a held touch elsewhere rotates the hand towards the touch.
 */
using System;
using UnityEngine;

public class RetroFireManHandController : MonoBehaviour
{
    public delegate void EventHandler();
    public static event EventHandler ThrowPipe;

    [SerializeField]
    private GameObject[] _gameObjectsForHandControl = null;
    [SerializeField]
    private ParticleEmitter _water = null;
    [SerializeField]
    private float _minAngle = 0f;
    [SerializeField]
    private float _maxAngle = 0f;
    [SerializeField]
    private float _maxEmissionValue = 300f;

    private BoxCollider _fireManCollider;
    private Vector3 _touchStartCoordiante;
    private float _maxEmission;
    /// <summary>
    /// Starts true, so touch starts and held touches are ignored until the pipe is taken.
    /// </summary>
    private bool _lastPipeNotTakedByHand = true;


    private void Start()
    {
        _maxEmission = _water.particleEmitter.maxEmission;
        if (_maxEmission == 0)
        {
            _maxEmission = _maxEmissionValue;
        }
    }

    private void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;
        EasyTouch.On_TouchDown += TouchDown;
        RollMotor.LastPipeNotTakedByHand += LastPipeNotTakedByHand;
        LustPipeController.LustPipeInHand += LustPipeInHand;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        EasyTouch.On_TouchDown -= TouchDown;
        RollMotor.LastPipeNotTakedByHand -= LastPipeNotTakedByHand;
        LustPipeController.LustPipeInHand -= LustPipeInHand;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        EasyTouch.On_TouchDown -= TouchDown;
        RollMotor.LastPipeNotTakedByHand -= LastPipeNotTakedByHand;
        LustPipeController.LustPipeInHand -= LustPipeInHand;
    }

    private void TouchStart(Gesture gesture)
    {
        if (_lastPipeNotTakedByHand)
        {
            return;
        }
        // Water turns on for any touch start, not only for touches on the hand objects.
        _water.particleEmitter.maxEmission = _maxEmission;
       
        foreach (var gameObjectForHandControl in _gameObjectsForHandControl)
        {
            if (gesture.pickObject == gameObjectForHandControl)
            {
                _touchStartCoordiante = gesture.GetTouchToWordlPoint(0); 
            }
        }
    }

    private void TouchUp(Gesture gesture)
    {
        // Released touches switch the water off whatever the pipe state.
        _water.particleEmitter.maxEmission = 0;
        foreach (var gameObjectForHandControl in _gameObjectsForHandControl)
        {
            if (gesture.pickObject == gameObjectForHandControl)
            {

            }
        }
    }

    private void TouchDown(Gesture gesture)
    {
        if (_lastPipeNotTakedByHand)
        {
            return;
        }

        foreach (var gameObjectForHandControl in _gameObjectsForHandControl)
        {
            if (gesture.pickObject == gameObjectForHandControl)
            {
                // RollMotor subscribes its TouchStart here, and that call releases the pipe.
                ThrowPipe();
                return;
            }
        }

	    Vector3 touchPos = gesture.GetTouchToWordlPoint(0);
        // Gives the angle in degrees from the hand to the touch, in the range -180 to 180.
        float angle = Mathf.Atan2(touchPos.y - gameObject.transform.position.y, touchPos.x - gameObject.transform.position.x) * 180f / Mathf.PI;
        // The 30-degree offset is applied and the result must lie strictly between -60 and 60, so
        // raw angles from -30 to 90 (exclusive) are accepted. For example, a touch at 45 degrees
        // sets Z to 15, while one straight above (90) gives 60 and is ignored.
        if ((angle - 30f < 60f) && (angle - 30f > -60f))
        {
            gameObject.transform.eulerAngles = new Vector3(gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, angle - 30f);
	    }
        return;
    }

    private void LastPipeNotTakedByHand()
    {
        _lastPipeNotTakedByHand = true;
    }

    private void LustPipeInHand()
    {
        _lastPipeNotTakedByHand = false;
    }
}
