/*
 * Freezes the cheese animation when the mouse-caught message arrives, by setting the speed of
 * every AnimationState in it to zero so that it holds its current frame. The subscription is added
 * on enable and removed on disable.
 */
using System;
using UnityEngine;

public class RescueGameController : MonoBehaviour {
    [SerializeField]
    private string _mouseRescueMessage;

    [SerializeField]
    private string _mouseCatchedMessage;

    [SerializeField]
    private Animation _cheeseAnimation; 

    private void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_mouseCatchedMessage, StopAnimation);
    }

    private void OnDisable() {
        SceneMessenger.Instance.Unsubscribe(this);    
    }

    private void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this); 
    }

    private void StopAnimation(SceneMessage message)
    {
        foreach (AnimationState item in _cheeseAnimation) {
            item.speed = 0;
        }
    }
    
}
