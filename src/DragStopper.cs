/*
 * Sends "DropBody" when a touch held on this object lands farther than _maxDistance from the
 * object's position. The distance is measured in the XY plane at the object's own depth.
 */
using UnityEngine;

public class DragStopper : MonoBehaviour
{
    [SerializeField]
    private float _maxDistance = 1f;

    void OnEnable()
    {
        EasyTouch.On_TouchDown += TouchDown;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchDown -= TouchDown;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchDown -= TouchDown;
    }

    void TouchDown(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            Vector3 mousePosition = gesture.GetTouchToWordlPoint(gameObject.transform.position.z);

            // Planar distance, ignoring z. For example, a touch at (1.2, 0.5) with the object at
            // (0, 0) gives sqrt(1.44 + 0.25) ≈ 1.3, which exceeds the default 1 and sends the
            // message.
            if (Mathf.Sqrt(Mathf.Pow(mousePosition.x - gameObject.transform.position.x, 2) + Mathf.Pow(mousePosition.y - gameObject.transform.position.y, 2)) > _maxDistance)
            {
                SceneMessenger.Instance.Send("DropBody", null);
            }
        }
    }
}
