/*
 * Raises the static LastPipeNotCatched event whenever an object with the last pipe's name enters
 * this trigger. The match is by name, so any object sharing that name also raises it.
 */
using UnityEngine;

public class LustPipeTweaking : MonoBehaviour
{
    [SerializeField]
    private GameObject _lastPipe;

    public delegate void EventHandler();
    
    public static event EventHandler LastPipeNotCatched;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.name == _lastPipe.name)
        {
            LastPipeNotCatched();
        }
    }
}
