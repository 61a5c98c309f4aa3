/*
 * Spins a target marker every frame, moves it to the tapped point and announces it through
 * OnTargetChose. When a rocket reports a hit, it drops the oldest target collider currently
 * overlapping the marker. The trigger callbacks keep _targets up to date, and _rocketOnRoute
 * blocks new taps from a launch until RocketDestroyed clears it and hides the cross. A score
 * increment is sent on the third hit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AdvancedTargetController : MonoBehaviour {
    public delegate void TargetChosenHandler(Transform target);

    /// <summary>
    /// Static, so listeners hear taps from every instance of this controller.
    /// </summary>
    public static event TargetChosenHandler OnTargetChose;

    [SerializeField]
    private GameObject _screen;
    [SerializeField]
    private Collider [] _targetsColliders;
    [SerializeField]
    private GameObject [] _lamps;
    [SerializeField]
    private tk2dSprite _cross;
    [SerializeField]
    private Transform _fallDownTarget;

    /// <summary>
    /// Assigned target colliders now inside this trigger, oldest first and without duplicates;
    /// TargetDestroyed always takes element 0.
    /// </summary>
    private List<Collider> _targets = new List<Collider>();
    private Transform _transform;
    private int _winsCount = 0;
    private bool _rocketOnRoute = false;

    protected void Start() {
        _transform = transform;
        _cross.renderer.enabled = false;
    }

    protected void Update() {
        // One degree about Z per frame, so the spin speed depends on the frame rate.
        _transform.Rotate(new Vector3(0, 0, 1));
    }

    #region interface for RocketController

    protected void OnEnable() {
        EasyTouch.On_SimpleTap += TargetChosen;
        RocketController.OnTargetDestroyed += TargetDestroyed;
        RocketController.OnRocketDestroyed += RocketDestroyed;
    }

    protected void OnDisable() {
        EasyTouch.On_SimpleTap -= TargetChosen;
        RocketController.OnTargetDestroyed -= TargetDestroyed;
        RocketController.OnRocketDestroyed -= RocketDestroyed;
    }

    protected void OnDestroy() {
        EasyTouch.On_SimpleTap -= TargetChosen;
        RocketController.OnTargetDestroyed -= TargetDestroyed;
        RocketController.OnRocketDestroyed -= RocketDestroyed;
    }

    private void TargetChosen(Gesture gesture) {                
        // A tap on either the screen background or the marker itself counts.
        if (gesture.pickObject == _screen || gesture.pickObject == gameObject) {
            // With no subscriber the tap is ignored entirely: the marker does not move and the
            // cross stays hidden.
            if (OnTargetChose != null && !_rocketOnRoute) {
                _transform.position = new Vector3(gesture.GetTouchToWordlPoint(0).x, gesture.GetTouchToWordlPoint(0).y, _transform.position.z);
                _cross.renderer.enabled = true;
                // Handlers get this transform, so a rocket heads for the marker while it keeps
                // spinning.
                OnTargetChose(_transform);
                _rocketOnRoute = true;
            }
        }
    }

    /// <summary>
    /// Returns the parent of the hit target so the rocket can ride along with it. Returns null when
    /// the event is for another marker or when nothing overlaps.
    /// </summary>
    private Transform TargetDestroyed(GameObject target) {
        if (target != gameObject) {
            return null;
        }
        if (_targets.Count > 0) {
            Transform targetTransform = _targets[0].transform.parent;
            // The lamp index is the collider's index in _targetsColliders, so both arrays must
            // line up; for example, the collider at index 2 lights _lamps[2].
            _lamps[Array.IndexOf(_targetsColliders, _targets[0])].SetActive(true);
            _targets.RemoveAt(0);

            // Fires only when the count reaches exactly 3; later hits do not send again.
            if (++_winsCount == 3) {
                SceneMessenger.Instance.Send("IncrementScore");
            }

            targetTransform.animation.Stop();
            // Only X is copied, so the fall goal keeps its own height and depth and lies straight
            // below the target.
            _fallDownTarget.position = new Vector3(targetTransform.position.x, _fallDownTarget.position.y, _fallDownTarget.position.z);
            targetTransform.GetComponent<TransformTranslateController>().Reset(_fallDownTarget, 0, 60.0f, 0.1f, true);
            // When the target reaches the fall point, the rocket parented under it is reset and
            // the target is hidden.
            targetTransform.GetComponent<TransformTranslateController>().GoalArchived += delegate(Transform obj, Transform goal) {
                obj.GetComponentInChildren<RocketController>().DestroyTheRocket();
                obj.gameObject.SetActive(false);
            };
            return targetTransform;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Frees the marker for the next tap.
    /// </summary>
    private void RocketDestroyed() {
        _cross.renderer.enabled = false;
        _rocketOnRoute = false;
    }
    #endregion

    #region collider forwarding
    /// <summary>
    /// Only colliders listed in _targetsColliders are tracked, and Contains stops a repeated enter
    /// from adding a duplicate.
    /// </summary>
    private void OnTriggerEnter(Collider collider) {
        if (Array.IndexOf(_targetsColliders, collider) != -1 && !_targets.Contains(collider)) {
            _targets.Add(collider);
        }
    }

    private void OnTriggerExit(Collider collider) {
        if (Array.IndexOf(_targetsColliders, collider) != -1 && _targets.Contains(collider)) {
            _targets.Remove(collider);
        }
    }
    #endregion
}
