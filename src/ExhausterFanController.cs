/*
 * Runs a movable fan that sucks smoke puffs. Touching the fan removes the FixedJoint that holds it
 * to the car body, and releasing it adds a new joint, so the fan is free only while held. Tapping
 * the fan toggles suction and the blade animation. While active, Update sends each tagged puff
 * inside the trigger to the working blades, snaps its depth to theirs near arrival and plays a
 * resize animation within 2 units. On arrival, SmokeGoalArchived hides the puff and untags it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExhausterFanController : MonoBehaviour 
{
    [SerializeField] private GameObject _fan;
    [SerializeField] private GameObject _fanWork;
    [SerializeField] private Rigidbody _carBody;
    [SerializeField] private GameObject _smokeTrigger;

    /// <summary>
    /// Joint that fixes the fan to the car body. It is null while the fan is held and before the
    /// first release.
    /// </summary>
    private FixedJoint _fixer;
	private bool _active;
    private List<Transform> _smokeInArea = new List<Transform>();
    private List<Transform> _smokeToSwamp = new List<Transform>();
    private List<Transform> _smokeToResizeForTube = new List<Transform>();

    private void OnEnable()
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_TouchUp += OnTouchUp;
        EasyTouch.On_SimpleTap += OnSimpleTap;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerEnterMessage += OnSmokeAreaEnter;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerExitMessage += OnSmokeAreaExit;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerEnterMessage -= OnSmokeAreaEnter;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerExitMessage -= OnSmokeAreaExit;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerEnterMessage -= OnSmokeAreaEnter;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerExitMessage -= OnSmokeAreaExit;
    }

    private void OnSimpleTap(Gesture gesture)
    {
        if (gesture.pickObject == _fan)
        {
            ToggleActiveState();
        }
    }

    private void OnTouchStart(Gesture gesture)
    {
        if (gesture.pickObject == _fan && _fixer != null)
        {
            Destroy(_fixer);
            _fixer = null;
        }
    }

    private void OnTouchUp(Gesture gesture)
    {
        if (gesture.pickObject == _fan && _fixer == null)
        {
            _fixer = _fan.AddComponent<FixedJoint>();
            _fixer.connectedBody = _carBody;
        }
    }

    private void OnSmokeAreaEnter(Collider collider)
    {
        if (collider.tag == "ExhausterSmoke")
        {
            _smokeInArea.Add(collider.transform);
        }
    }

    private void OnSmokeAreaExit(Collider collider)
    {
        if (_smokeInArea.Contains(collider.transform))
        {
            _smokeInArea.Remove(collider.transform);
        }
    }

    private void ToggleActiveState()
    {
        _active = !_active;

        if (_active)
        {
            _fanWork.GetComponent<tk2dSpriteAnimator>().Play();
        }
        else
        {
            _fanWork.GetComponent<tk2dSpriteAnimator>().Stop();
        }
    }

    private void SmokeGoalArchived(Transform obj, Transform goal)
    {
        if (goal == _fanWork.transform)
        {
            _smokeToSwamp.Remove(obj);
            // A hidden puff leaves no trigger, so it is taken off the area list here.
            _smokeInArea.Remove(obj);

            // Untagging stops the area enter handler from listing the puff again.
            obj.gameObject.SetActive(false);
            obj.tag = "Untagged";
        }
    }

    private void Update()
    {
        // Suction smoke in area
        foreach (Transform smoke in _smokeInArea)
        {
            // Each puff is started only once: it is detached, sent to the blades with
            // Random.Range(0, 4), and the arrival callback is hooked. Because that is the int
            // overload, the first argument is 0, 1, 2 or 3.
            if (!_smokeToSwamp.Contains(smoke) && _active)
            {
                smoke.parent = null;
                smoke.GetComponent<TransformTranslateController>().Reset(_fanWork.transform, UnityEngine.Random.Range(0, 4), 20f, 0.1f, true);
                _smokeToSwamp.Add(smoke);
                _smokeToResizeForTube.Add(smoke);
                smoke.GetComponent<TransformTranslateController>().GoalArchived += SmokeGoalArchived;
            }
            else if (_smokeToSwamp.Contains(smoke) && !_active)
            {
                // Turning suction off stops every puff on the path that is still in the area and
                // forgets it, so turning suction back on starts it again.
                smoke.GetComponent<TransformTranslateController>().Stop();
                _smokeToSwamp.Remove(smoke);
                _smokeToResizeForTube.Remove(smoke);
            }
        }

        // Align position of the smoke
        foreach (Transform smoke in _smokeToSwamp)
        {
            // Within 0.2 of the blades, a puff whose z differs from theirs by more than 0.001 gets
            // its z set to match; for example, z 0.5 against 0 becomes 0.
            if (smoke.GetComponent<TransformTranslateController>().Goal == _fanWork)
            {
                if ((Math.Abs(smoke.position.z - _fanWork.transform.position.z) > 0.001) && smoke.GetComponent<TransformTranslateController>().DistanceToGoal < 0.2)
                {
                    smoke.position = new Vector3(smoke.position.x, smoke.position.y, _fanWork.transform.position.z);
                }
            }
        }

        TransformTranslateController controller = null;

        //Scale smoke near fan
        foreach (Transform smoke in new List<Transform>(_smokeToResizeForTube))
        {
            controller = smoke.GetComponent<TransformTranslateController>();

            // Within 2 units of the blades, the resize animation plays, SmokeMovement is stopped,
            // and the puff leaves the list so this happens only once. Looping over a copy allows
            // that removal.
            if (controller.Goal == _fanWork && controller.Moving && controller.DistanceToGoal < 2)
            {
                smoke.animation.Play("SmokeResizeForTube");
                smoke.GetComponent<SmokeMovement>().Stop();
                _smokeToResizeForTube.Remove(smoke);
            }
        }
    }
}
