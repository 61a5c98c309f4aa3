/*
 * Drives a draggable hose that sucks smoke puffs away. Dragging the nozzle loosens the holder's
 * spring joint, and releasing it while inactive with no smoke nearby rolls the hose up by pulling
 * the joint tight. Tapping the button toggles suction, opening the hatch and running the fan.
 * While suction is on and the hose is out, Update sends each puff inside the trigger area to the
 * nozzle, and SmokeGoalArchived then walks it bone by bone along the tube. The tube trigger
 * reroutes the puff to the fan, where it is hidden and untagged. The smoke lists are shared by the
 * trigger handlers, Update and the goal callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExhausterCarHosePipeController : MonoBehaviour
{
    [SerializeField] private GameObject _holder;
    [SerializeField] private GameObject _nozzle;
    [SerializeField] private GameObject _activateButton;
    [SerializeField] private GameObject _fan;
    [SerializeField] private GameObject _tube;
    [SerializeField] private GameObject _smokeTrigger;
    [SerializeField] private tk2dSpriteAnimator _door;
    [SerializeField] private float _startScalingForTubeFromDistance = 1.0f;
    [SerializeField] private string _scaleForTubeAnimationName = "SmokeResizeForTube";

    /// <summary>
    /// Spring settings read in Start. They are restored on each drag start because RollUpTheHose
    /// overwrites them.
    /// </summary>
    private float _initionMaxDistace;
    private float _initionSpring;

    /// <summary>
    /// Body the holder's spring joint pulls towards; Update treats the holder as docked once it is
    /// within 0.5 of it.
    /// </summary>
    private GameObject _connectedBone;

    private bool _dragging;
    private bool _active;
    private bool _hoseRolledUp = true;

    /// <summary>
    /// _smokeToSwamp holds puffs on the suction path, _smokeToResizeForTube holds those whose
    /// resize animation has not played yet, and _smokeInArea holds tagged puffs inside the trigger.
    /// </summary>
    private List<Transform> _smokeToSwamp = new List<Transform>();
    private List<Transform> _smokeToResizeForTube = new List<Transform>();
    private List<Transform> _tubeBones = new List<Transform>();
    private List<Transform> _smokeInArea = new List<Transform>();
     
    private void Start()
    {
        _initionMaxDistace = _holder.GetComponent<SpringJoint>().maxDistance;
        _initionSpring = _holder.GetComponent<SpringJoint>().spring;
        _connectedBone = _holder.GetComponent<SpringJoint>().connectedBody.gameObject;

        // Collects every child of the connected bone's parent in child order, the connected bone
        // included. SmokeGoalArchived relies on this order to step puffs from bone to bone.
        for (int i = 0; i < _connectedBone.transform.parent.childCount; i++)
        {
            _tubeBones.Add(_connectedBone.transform.parent.GetChild(i));
        }
    }

    private void OnEnable()
    {
        EasyTouch.On_DragStart += OnDragStart;
        EasyTouch.On_DragEnd += OnDragEnd;
        EasyTouch.On_SimpleTap += OnSimpleTap;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerEnterMessage += OnSmokeAreaEnter;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerExitMessage += OnSmokeAreaExit;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerStayMessage += OnSmokeInArea;
        _tube.GetComponent<MessageDelegator>().OnTriggerEnterMessage += OnSmokeEntersIntoTube;
    }

    private void OnDisable()
    {
        EasyTouch.On_DragStart -= OnDragStart;
        EasyTouch.On_DragEnd -= OnDragEnd;
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerEnterMessage -= OnSmokeAreaEnter;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerExitMessage -= OnSmokeAreaExit;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerStayMessage -= OnSmokeInArea;
        _tube.GetComponent<MessageDelegator>().OnTriggerEnterMessage -= OnSmokeEntersIntoTube;
    }

    private void OnDestroy()
    {
        EasyTouch.On_DragStart -= OnDragStart;
        EasyTouch.On_DragEnd -= OnDragEnd;
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerEnterMessage -= OnSmokeAreaEnter;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerExitMessage -= OnSmokeAreaExit;
        _smokeTrigger.GetComponent<MessageDelegator>().OnTriggerStayMessage -= OnSmokeInArea;
        _tube.GetComponent<MessageDelegator>().OnTriggerEnterMessage -= OnSmokeEntersIntoTube;
    }

    private void OnSimpleTap(Gesture gesture)
    {
        if (gesture.pickObject == _activateButton)
        {
            ToggleActiveState();
        }
    }

    private void OnDragEnd(Gesture gesture)
    {
        if (gesture.pickObject == _nozzle)
        {
            _dragging = false;

            // While suction is on or smoke is still near, the hose stays out; Update rolls it up
            // later once both conditions clear.
            if (!_active && _smokeInArea.Count == 0)
            {
                RollUpTheHose();
            }
        }
    }

    private void OnDragStart(Gesture gesture)
    {
        if (gesture.pickObject == _nozzle)
        {
            _dragging = true;

            // Undoes the tight settings from RollUpTheHose so the hose can be pulled out again.
            _holder.GetComponent<SpringJoint>().maxDistance = _initionMaxDistace;
            _holder.GetComponent<SpringJoint>().spring = _initionSpring;

            _hoseRolledUp = false;
        }
    }

    private void OnSmokeAreaEnter(Collider collider)
    {
        if (collider.tag == "ExhausterSmoke" && !_smokeInArea.Contains(collider.transform))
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

    private void OnSmokeInArea(Collider collider)
    {
        // Stay fires repeatedly while a collider remains inside, so the Contains check keeps each
        // puff listed once; it also adds any tagged puff that is inside but not yet listed.
        if (collider.tag == "ExhausterSmoke" && !_smokeInArea.Contains(collider.transform))
        {
            _smokeInArea.Add(collider.transform);
        }
    }

    private void OnSmokeEntersIntoTube(Collider collider)
    {
        // Only puffs already on the suction path are taken. Parenting a puff to the tube and
        // setting its local z to 0.01 fixes its depth in the tube's space while it travels to the
        // fan and fades out.
        if (_smokeToSwamp.Contains(collider.transform))
        {
            Transform collidedTransform = collider.transform;
            collidedTransform.parent = _tube.transform;
            collidedTransform.localPosition = new Vector3(collidedTransform.localPosition.x, collidedTransform.localPosition.y, 0.01f);
            collidedTransform.GetComponent<TransformTranslateController>().Reset(_fan.transform, 0, 50, 0, true);
            collidedTransform.animation.Play("SmokeFadeOut");
        }
    }

    private void SmokeGoalArchived(Transform obj, Transform goal)
    {
        // Reaching the fan ends the path. Untagging stops the area handlers from re-adding the
        // puff, and Update drops the deactivated puff from _smokeInArea.
        if (goal == _fan.transform)
        {
            _smokeToSwamp.Remove(obj);

            obj.gameObject.SetActive(false);
            obj.tag = "Untagged";

            return;
        }

        Transform newGoal = null;

        // Path order is nozzle, then tubeBones[0], then the next bone by index. A puff reaching
        // the connected bone, or any other goal, gets no new goal here; its move to the fan comes
        // from OnSmokeEntersIntoTube.
        if (goal == _nozzle.transform)
        {
            newGoal = _tubeBones[0];
        }
        else if (_tubeBones.Contains(goal) && goal != _connectedBone.transform)
        {
            newGoal = _tubeBones[_tubeBones.IndexOf(goal) + 1];
        }
        else
        {
            return;
        }

        obj.localPosition = new Vector3(obj.localPosition.x, obj.localPosition.y, 0.01f);
        obj.GetComponent<TransformTranslateController>().Reset(newGoal, 0, 5, 0, true);
    }

    private void RollUpTheHose()
    {
        // Setting maxDistance to 0 with a spring of 10 pulls the holder back onto the connected
        // bone. _hoseRolledUp then blocks new suction starts in Update.
        _holder.GetComponent<SpringJoint>().maxDistance = 0;
        _holder.GetComponent<SpringJoint>().spring = 10;

        _hoseRolledUp = true;
    }

    private void ToggleActiveState()
    {
        if (_active)
        {
            _active = false;
            // The slightly grey tint marks the button as on, and white marks it off.
            _activateButton.GetComponent<tk2dSprite>().color = new Color(1, 1, 1);
            _door.Play("SmallHatchClose");
            _fan.animation.Stop();
        }
        else
        {
            _active = true;
            _activateButton.GetComponent<tk2dSprite>().color = new Color(0.9f, 0.9f, 0.9f);
            _door.Play("SmallHatchOpen");
            _fan.animation.Play();
        }
    }

    private void Update()
    {
        if (!_dragging)
        {
            // Once the holder is within 0.5 of the bone, the spring returns to its initial
            // strength while maxDistance stays 0, which keeps the holder docked.
            if (Vector3.Distance(_holder.transform.position, _connectedBone.transform.position) < 0.5)
            {
                _holder.GetComponent<SpringJoint>().maxDistance = 0;
                _holder.GetComponent<SpringJoint>().spring = _initionSpring;
            }

            if (!_active && !_hoseRolledUp && _smokeInArea.Count == 0)
            {
                RollUpTheHose();
            }
        }

        // Iterates over a copy because entries are removed inside the loop, and enumerating the
        // list itself would then throw.
        foreach (Transform smoke in new List<Transform>(_smokeInArea))
        {
            if (!smoke.gameObject.activeSelf)
            {
                _smokeInArea.Remove(smoke);
                continue;
            }

            // Each puff is started only once: it is detached from its parent, sent to the nozzle
            // with a random value in 0–4 as the first argument, and the goal callback is hooked so
            // that arrival advances it.
            if (!_smokeToSwamp.Contains(smoke) && _active && !_hoseRolledUp)
            {
                smoke.parent = null;
                smoke.GetComponent<TransformTranslateController>().Reset(_nozzle.transform, Random.Range(0f, 4f), 80f, 0.1f, true);
                _smokeToSwamp.Add(smoke);
                _smokeToResizeForTube.Add(smoke);
                smoke.GetComponent<TransformTranslateController>().GoalArchived += SmokeGoalArchived;
            }
            else if (_smokeToSwamp.Contains(smoke) && !_active && smoke.GetComponent<TransformTranslateController>().Goal == _nozzle)
            {
                // Switching suction off stops only the puffs still heading for the nozzle; puffs
                // already past it keep moving.
                smoke.GetComponent<TransformTranslateController>().Stop();
                _smokeToSwamp.Remove(smoke);
                _smokeToResizeForTube.Remove(smoke);
            }
        }

        TransformTranslateController controller = null;

        // Scale smoke near nozzle
        foreach (Transform smoke in new List<Transform>(_smokeToResizeForTube))
        {
            controller = smoke.GetComponent<TransformTranslateController>();

            // Plays the resize animation once per puff, when the puff is moving to the nozzle and
            // is closer than _startScalingForTubeFromDistance (1.0 by default), then drops it from
            // the list.
            if (controller.Goal == _nozzle && controller.Moving && controller.DistanceToGoal < _startScalingForTubeFromDistance)
            {
                smoke.animation.Play(_scaleForTubeAnimationName);
                _smokeToResizeForTube.Remove(smoke);
            }
        }
    }
}
