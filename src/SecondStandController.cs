/*
 * Each tap on the launcher object toggles a set of stand sprite animations between up and down.
 * Pressing and releasing the launcher play zoom animations on a light. The stand collider becomes
 * a trigger when the stands go down, so it blocks only while they are up.
 */
using UnityEngine;

public class SecondStandController : MonoBehaviour {

    [SerializeField]
    private tk2dSpriteAnimator [] _standsAnimaitons;

    [SerializeField]
    private GameObject _animationLauncher;
    [SerializeField]
    private Collider _standCollider;

    [SerializeField]
    private Animation _lightAnimation;

    /// <summary>
    /// Starts false, so the first tap plays the up animations.
    /// </summary>
    private bool _isStandUp;
    [SerializeField]
    private string _upAnimaionPrefix = "StandUp";
    [SerializeField]
    private string _downAnimaionPrefix = "StandDown";

    [SerializeField]
    private string _zoomInAnimationName = "ZoomIn";
    [SerializeField]
    private string _zoomOutAnimaitonName = "ZoomOut";

    protected void OnEnable() {
        EasyTouch.On_SimpleTap += AnimaitonController;
        EasyTouch.On_TouchStart += ButtonTouch;
        EasyTouch.On_TouchUp += ButtonRelease;
    }

    protected void OnDisable() {
        EasyTouch.On_SimpleTap -= AnimaitonController;
        EasyTouch.On_TouchStart -= ButtonTouch;
        EasyTouch.On_TouchUp -= ButtonRelease;
    }

    protected void OnDestroy() {
        EasyTouch.On_SimpleTap -= AnimaitonController;
        EasyTouch.On_TouchStart -= ButtonTouch;
        EasyTouch.On_TouchUp -= ButtonRelease;

    }

    private void ButtonRelease(Gesture gesture) {
        if (gesture.pickObject != _animationLauncher) {
            return;
        }
        // Release plays the zoom-in clip and press plays zoom-out.
        _lightAnimation.Play(_zoomInAnimationName);
    }

    private void ButtonTouch(Gesture gesture) {
        if (gesture.pickObject != _animationLauncher) {
            return;
        }
        _lightAnimation.Play(_zoomOutAnimaitonName);
    }

    protected void AnimaitonController(Gesture gesture) {
        if (gesture.pickObject != _animationLauncher) {
            return;
        }

        if (_isStandUp) {
            // Clip names take a one-based index, so element 0 plays StandDown1 and element 2 plays
            // StandDown3; null slots are skipped but still use their number.
            for (int i = 0; i < _standsAnimaitons.Length; i++) {
                if (_standsAnimaitons[i] != null) {
                    _standsAnimaitons[i].Play(_downAnimaionPrefix + (i + 1));
                }
            }            
        } else {
            for (int i = 0; i < _standsAnimaitons.Length; i++) {
                if (_standsAnimaitons[i] != null) {
                    _standsAnimaitons[i].Play(_upAnimaionPrefix + (i + 1));
                }
            }            
        }

        // Uses the value before the flip: going down makes the collider a trigger, and going up
        // makes it solid.
        _standCollider.isTrigger = _isStandUp;
        _isStandUp = !_isStandUp;
    }
}
