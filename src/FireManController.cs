/*
 * Lets a draggable figure ride in a car. Entering the door trigger snaps it to an offset from that
 * trigger, shrinks its sprites, disables its hand collider and parents it to the car. Grabbing it
 * undoes all of this, and the door trigger stays off while it is held.
 */
using UnityEngine;

public class FireManController : MonoBehaviour
{
	[SerializeField]
	private float _xAncor;
	
	[SerializeField]
	private float _yAncor;
	
	[SerializeField]
	private GameObject _doorCatchTrigger;
	[SerializeField]
	private GameObject _fireManTexture;
	[SerializeField]
	private GameObject _fireManHandTexture;
	[SerializeField]
	private GameObject _fireManHand;
	[SerializeField]
	private GameObject _car;
	
	public bool DriverInCar;
	
	private tk2dSprite _sprite;
	private tk2dSpriteCollection _collection;
	

	
	private void OnEnable()
	{
		EasyTouch.On_TouchStart += TouchStart;
		EasyTouch.On_TouchUp += TouchUp;
	}
	
	private void OnDisable()
	{
		EasyTouch.On_TouchStart -= TouchStart;
		EasyTouch.On_TouchUp -= TouchUp;
	}
	
	private void OnDestroy()
	{
		EasyTouch.On_TouchStart -= TouchStart;
		EasyTouch.On_TouchUp -= TouchUp;
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		// Matches by name, so any collider whose object shares the door trigger's name causes the
		// snap.
		if(collider.gameObject.name == _doorCatchTrigger.gameObject.name)
			{
			gameObject.transform.position = new Vector3 (
				_doorCatchTrigger.gameObject.transform.position.x + _xAncor, 
				_doorCatchTrigger.gameObject.transform.position.y + _yAncor,
				gameObject.transform.position.z);
			// Kinematic so physics does not pull it off its anchor while it rides with the car.
			gameObject.rigidbody.isKinematic = true;
			_fireManTexture.GetComponent<tk2dSprite>().scale = new Vector3 (0.5f, 0.5f, 1);
			_fireManHandTexture.GetComponent<tk2dSprite>().scale = new Vector3 (0.5f, 0.5f, 1);
			DriverInCar = true;
			
				_fireManHand.GetComponent<BoxCollider>().enabled = false;
			
			gameObject.transform.parent = _car.transform;
			
		}
	}
	
	private void TouchStart(Gesture gesture)
	{
		if (gesture.pickObject == gameObject)
		{


		 	// Keeps the figure from snapping back in mid-drag; TouchUp turns the trigger on again.
		 	_doorCatchTrigger.SetActive(false);
			gameObject.rigidbody.isKinematic = false;
			
			if(DriverInCar) 
			{
				DriverInCar = false;
				_fireManHand.GetComponent<BoxCollider>().enabled = true;
				_fireManTexture.GetComponent<tk2dSprite>().scale = new Vector3 (1, 1, 1);
				_fireManHandTexture.GetComponent<tk2dSprite>().scale = new Vector3 (1, 1, 1);
				
				// Moves to the car's own parent, so it stops following the car.
				gameObject.transform.parent = _car.transform.parent;
			}
			
		}
	}
	
	private void TouchUp(Gesture gesture)
	{
		if (gesture.pickObject == gameObject)
		{
		 	_doorCatchTrigger.SetActive(true);
			   
		}
	}	
}
