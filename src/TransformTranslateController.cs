/*
 * Moves its transform toward a goal in the XY plane after a start delay, covering a fraction of
 * the remaining offset each frame, and raises GoalArchived on arrival. Reset, Play, Pause and Stop
 * set the _translateOnStart flag and the _time counter that Update reads. Acceleration picks the
 * step rule: zero uses a divisor that shrinks by one each frame, a negative value uses the fixed
 * speed, and a positive value scales the divisor by an exponential of the offset.
 */
using System;
using UnityEngine;

public class TransformTranslateController: MonoBehaviour
{
   #region Fields

    [SerializeField]
    private Transform _goal;
    [SerializeField]
    private float _acceleration;
    [SerializeField]
    private float _delay = 5;
    [SerializeField]
    private float _speed = 10;
    [SerializeField]
    private bool _translateOnStart;

    private float _tmpSpeed;
    private float _time;
    /// <summary>
    /// Arrival tolerance, applied separately to x and y.
    /// </summary>
    private float _distanceEps = 0.05f;
    /// <summary>
    /// An acceleration whose absolute value is below this counts as zero.
    /// </summary>
    private float _nullEps = 0.00000001f;
    private bool _initTranslateOnStart;

    #endregion 

    #region Events

    public event GoalArchivedHandler GoalArchived;

    public delegate void GoalArchivedHandler(Transform obj, Transform goal);
 

    #endregion

    #region Properties

    public float DistanceToGoal
    {
        get
        {
            return Vector2.Distance(_goal.position, transform.position);
        }
    }

    public GameObject Goal
    {
        get
        {
            return _goal.gameObject;
        }
    }

    public bool Moving
    {
        get 
        { 
            // True only while movement is enabled and the delay has passed.
            return _translateOnStart && _time > _delay;
        }
    }

    #endregion

    #region Methods

    void OnEnable(){
        // Stores the serialized start flag so that Stop can restore it.
        _initTranslateOnStart = _translateOnStart;
        _tmpSpeed = _speed;
    }

    void Update()
    {
        if (_translateOnStart && _goal != null)
        {
            _time += Time.deltaTime;

            if (_time > _delay)
            {
                if (Math.Abs(_acceleration) < _nullEps)
                {
                    // The divisor drops by one each frame but not to 1 or below; with speed 10 it
                    // goes 9, 8, and so on down to 2, then stays at 2, so each frame covers half
                    // the remaining offset.
                    _tmpSpeed = _tmpSpeed - 1.0f > 1 ? _tmpSpeed - 1.0f : _tmpSpeed;

                    Vector3 dist = _goal.position - transform.position;

                    // Each step covers 1/_tmpSpeed of the remaining offset, so the object eases in
                    // and does not overshoot while the divisor is above 1.
                    transform.Translate(dist.x / _tmpSpeed, dist.y / _tmpSpeed, 0);
                }
                else if (_acceleration < _nullEps)
                {
               
                    Vector3 dist = _goal.position - transform.position;
      
                    // A negative acceleration moves a fixed fraction 1/_speed of the remaining
                    // offset each frame.
                    transform.Translate(dist.x / _speed, dist.y / _speed, 0);
                }
                else
                {

                    Vector3 dist = _goal.position - transform.position;

                    // Grows exponentially with |dx - dy|; for example, dx equal to dy gives exp(0)
                    // = 1, so the divisor is _speed times _acceleration, and larger differences
                    // shrink the step.
                    float tempSpeed = Mathf.Abs(Mathf.Exp(Mathf.Abs(dist.x - dist.y)) * _acceleration);

                    transform.Translate(dist.x / (_speed * tempSpeed), dist.y / (_speed * tempSpeed), 0);
                }
            }

            // Arrival is checked every frame, even during the delay, so an object already within
            // tolerance finishes at once.
            Vector3 newDist = _goal.position - transform.position;
            if (Math.Abs(newDist.x) <= _distanceEps && Math.Abs(newDist.y) <= _distanceEps)
            {
                _time = 0;
                _translateOnStart = false;
                _tmpSpeed = _speed;

                // A local copy keeps the delegate from turning null between the check and the
                // call.
                var archivedHandler = GoalArchived;

                if (archivedHandler != null)
                {
                    archivedHandler(transform, _goal);
                }
            }
        }
    }

    public void Stop()
    {
        _time = 0;
        _tmpSpeed = _speed;
        // Restores the flag captured in OnEnable instead of forcing movement on or off.
        _translateOnStart = _initTranslateOnStart;
    }

    /// <summary>
    /// Elapsed time restarts from zero. Movement resumes only if autoPlay is true or Play is
    /// called later.
    /// </summary>
    public void Reset(Transform goal, float delay = 0, float speed = 10, float asseleration = 0, bool autoPlay = false)
    {
        Pause(true);
        _time = 0;

        _goal = goal;
        _delay = delay;
        _speed = speed;
        _tmpSpeed = _speed;
        _acceleration = asseleration;
        _translateOnStart = autoPlay;
    }

    public void Play()
    {
        _translateOnStart = true;
    }

    public void Pause(bool isPaused)
    {
        // Pause(false) resumes movement, the same as Play.
        _translateOnStart = !isPaused;
    }

#endregion
}
