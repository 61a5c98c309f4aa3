/*
 * Freezes every state of this object's Animation at speed 0 when a touch starts on the object or
 * on any listed child. All states resume at speed 1 on the next touch-up.
 */
using UnityEngine;
[RequireComponent(typeof(Animation))]
public class CheeseAnimationStopper : MonoBehaviour {
    [SerializeField]
    GameObject[] _cheeseChilds;

    Animation _animation;
    bool _isCheeseTouched = false;

    private void OnEnable() {
        EasyTouch.On_TouchStart += StopCheese;
        EasyTouch.On_TouchUp += StartCheese;
    }

    private void OnDisable() {
        EasyTouch.On_TouchStart -= StopCheese;
        EasyTouch.On_TouchUp -= StartCheese;
    }

    private void OnDestroy() {
        EasyTouch.On_TouchStart -= StopCheese;
        EasyTouch.On_TouchUp -= StartCheese;
    }

    // Use this for initialization
    void Start() {
        _animation = gameObject.GetComponent<Animation>();
    }

    /// <summary>
    /// The flag is only set here and never cleared. A touch-start elsewhere leaves an existing
    /// freeze in place, and only StartCheese clears it.
    /// </summary>
    private void StopCheese(Gesture gesture) {
        if (gesture.pickObject == gameObject) {
            _isCheeseTouched = true;
        }

        foreach (var item in _cheeseChilds) {
            if (gesture.pickObject == item) {
                _isCheeseTouched = true;
            }
        }

        if (_isCheeseTouched) {
            foreach (AnimationState state in _animation) {
                state.speed = 0;
            }
        }
    }

    private void StartCheese(Gesture gesture) {
        if (_isCheeseTouched) {
            _isCheeseTouched = false;
            // Every state gets speed 1, whatever speed it had before the freeze.
            foreach (AnimationState state in _animation) {
                state.speed = 1;
            }
        }
    }
}
