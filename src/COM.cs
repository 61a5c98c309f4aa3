/*
 * Moves the car rigidbody's centre of mass to this object's local position at start.
 */
using UnityEngine;

public class COM : MonoBehaviour 
{
    [SerializeField]
    private Rigidbody _car;

	void Start () 
    {
        _car.centerOfMass = this.gameObject.transform.localPosition;
	}
}
