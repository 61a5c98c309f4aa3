/*
 * Plays this object's AudioSource when it collides with any object listed in _collisionObject.
 */
using UnityEngine;

public class CandyContorller : MonoBehaviour 
{
    [SerializeField]
    private GameObject[] _collisionObject;

    void OnEnable() 
    {
        EasyTouch.On_TouchStart += TouchStart;
    }
    void OnDisable() 
    {
        EasyTouch.On_TouchStart -= TouchStart; 
    }
    /// <summary>
    /// Removing the handler in both OnDisable and OnDestroy is harmless, because removing a
    /// delegate that is not subscribed does nothing.
    /// </summary>
    void OnDestroy() 
    {
        EasyTouch.On_TouchStart -= TouchStart; 
    }
    
    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == this.gameObject)
        {
        }
    }

    private void OnCollisionEnter(Collision collision)    
    {
        foreach (var item in _collisionObject)
        {
            if (collision.gameObject == item)
            {
                // The isPlaying check keeps repeated hits from restarting the clip while it is
                // still sounding.
                if (!audio.isPlaying)
                    audio.Play();
            }
        }
    }
}
