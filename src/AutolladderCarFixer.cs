/*
 * While a touch that began on any listed collider is held, every listed wheel's brake torque is
 * set to _maxBreakTorque. The next touch-up restores the brake torque read from the first wheel at
 * Start.
 */
using UnityEngine;

public class AutolladderCarFixer : MonoBehaviour {
    [SerializeField]
    Collider[] _fixedElements;
    [SerializeField]
    WheelCollider[] _wheels;
    [SerializeField]
    float _maxBreakTorque = 15;

    bool _isTouched = false;
    float _brake;
    // Use this for initialization
    protected void Start() {
        // With no wheels, _brake keeps its default of 0 and both wheel loops do nothing.
        if(_wheels.Length > 0) {
            _brake = _wheels[0].brakeTorque;
        }
    }

    protected void OnEnable() {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;
    }

    protected void OnDisable() {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
    }

    protected void OnDestroy() {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
    }

    protected void TouchStart(Gesture gesture) {
        foreach (var item in _fixedElements) {
            if(gesture.pickObject == item.gameObject) {
                foreach (var wheel in _wheels) {
                    wheel.brakeTorque = _maxBreakTorque;
                }
                _isTouched = true;
                return;
            }
        }
    }

    /// <summary>
    /// Any touch-up restores the brakes, wherever it lands; the flag ensures this only happens
    /// after a press on a fixed element.
    /// </summary>
    protected void TouchUp(Gesture gesture) {
        if (_isTouched) {
            foreach (var wheel in _wheels) {
                wheel.brakeTorque = _brake;
            }
            _isTouched = false;
        }
    }
}
