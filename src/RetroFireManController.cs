/*
 * Turns touches on the fireman, his hand or the hand catch trigger into the static
 * FireManTouchStart and FireManTouchUp events. It also enables the fireman's collider when the
 * door-open scene message arrives.
 */
using System;
using UnityEngine;

public class RetroFireManController : MonoBehaviour
{
    public delegate void EventHandler();
    public static event EventHandler FireManTouchStart;
    public static event EventHandler FireManTouchUp;

    [SerializeField]
    private GameObject _hand = null;
    [SerializeField]
    private GameObject _handCatchTrigger = null;
    [SerializeField]
    private Collider _firemanCollider = null;
    [SerializeField]
    private string _messageWhenDoorOpens = "DoorNowOpen";
    [SerializeField]
    private string _messageStopTurning = "FireManSitDown";


    private void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;
        SceneMessenger.Instance.Subscribe(_messageWhenDoorOpens, EnableFiremanCollider);
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void EnableFiremanCollider(SceneMessage message)
    {
        // There is nothing to do when no collider is assigned or it is already on, so repeated
        // door messages are harmless.
        if (_firemanCollider == null || _firemanCollider.enabled)
        {
            return;
        }

        _firemanCollider.enabled = true;
    }

    private void TouchStart(Gesture gesture)
    {
        // Any of the three objects counts as touching the fireman; the null check below lets the
        // event fire with no listeners.
        if (gesture.pickObject == gameObject || gesture.pickObject == _hand || gesture.pickObject == _handCatchTrigger)
        {
            if (FireManTouchStart != null)
            {
                FireManTouchStart();
            }
        }
        return;
    }

    private void TouchUp(Gesture gesture)
    {
        // Uses the same three-object test as TouchStart, so a release anywhere on the fireman
        // raises the up event.
        if (gesture.pickObject == gameObject || gesture.pickObject == _hand || gesture.pickObject == _handCatchTrigger)
        {
            if (FireManTouchUp != null)
            {
                FireManTouchUp();
            }
        }
        return;
    }
}
