/*
 * Destroys its own object once its world y position drops below YLimit, checked every frame.
 */
using UnityEngine;

public class SelfDestroyer : MonoBehaviour 
{
    public float YLimit = -5;

	void Start () 
    {
	}

	void Update()
    {
	    if (gameObject.transform.position.y < YLimit)
	    {
	        Destroy(gameObject);
	    }
	}
}
