/*
 * Turns the launcher about Z to face a touch that lands on any of the listed objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class RocketLauncherController : MonoBehaviour {

    [SerializeField]
    private List<GameObject> _objectsToRotate;

    private void OnEnable() {
        EasyTouch.On_TouchDown += OnTouchDown;
    }

    private void OnDisable() {
        EasyTouch.On_TouchDown -= OnTouchDown;
    }

    private void OnDestroy() {
        EasyTouch.On_TouchDown -= OnTouchDown;
    }

    private void OnTouchDown(Gesture gesture) {
        if (_objectsToRotate.Contains(gesture.pickObject)) {
            Vector3 touch = gesture.GetTouchToWordlPoint(0);        
            // Atan2 gives radians, which are converted to degrees; a touch 1 up and 1 right of the
            // launcher gives 45.
            float angle = Mathf.Atan2(touch.y - transform.position.y, touch.x - transform.position.x) * 180 / 3.1415927f;

            // Only Z changes; the X and Y Euler angles are kept.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, angle);
        }
    }
}
