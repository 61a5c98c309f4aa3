/*
 * While this object is touched, every rigidbody in _holderParts gets the drag value _drag; a
 * touch-up on this object sets their drag back to zero.
 */
using UnityEngine;

public class FanHolderController : MonoBehaviour 
{
    [SerializeField]
    private Rigidbody[] _holderParts;
    [SerializeField]
    private float _drag;

    void OnEnable() 
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_TouchUp += OnTouchUp;
    }
    void OnDisable() 
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
    }
    void OnDestroy() 
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
    }

    private void OnTouchStart(Gesture gesture)
    {
        if (gesture.pickObject == this.gameObject)
        {
            foreach (var item in _holderParts)
                item.drag = _drag;
        }
    }
    private void OnTouchUp(Gesture gesture)
    {
        if (gesture.pickObject == this.gameObject)
        {
            // Drag goes to zero, not to a stored earlier value, so any drag the parts had before
            // the first touch is not restored.
            foreach (var item in _holderParts)
                item.drag = 0;
        }
    }
}
