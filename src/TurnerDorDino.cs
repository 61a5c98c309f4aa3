/*
 * Holds a dino in this object's slot: on entering the trigger it is snapped to this object's x and
 * y, tilted, made kinematic, parented here and a sound plays. Grabbing the dino releases it, and
 * this trigger stays off until the touch ends.
 */
using UnityEngine;

public class TurnerDorDino : MonoBehaviour
{
	[SerializeField]
	private GameObject _dino;
	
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
		if(collider.gameObject == _dino){
			// A z angle of 350 tilts it 10 degrees clockwise while seated.
			_dino.transform.eulerAngles = new Vector3(0,0,350);
			_dino.transform.position = new Vector3 ( gameObject.transform.position.x,
			 	gameObject.transform.position.y,
				_dino.transform.position.z);
			_dino.rigidbody.isKinematic = true;
			_dino.transform.parent = gameObject.transform;
			audio.Play();
		}
	}
	private void TouchStart(Gesture gesture)
	{
		if(gesture.pickObject == _dino)
		{
			// Disabled so the dragged dino does not re-enter and snap back at once; TouchUp
			// restores it.
			gameObject.collider.enabled = false;
			_dino.transform.eulerAngles = new Vector3(0,0,0);
			_dino.transform.parent = null;
		}	
	}
	private void TouchUp(Gesture gesture)
	{
		if(gesture.pickObject == _dino)
		{
			gameObject.collider.enabled = true;
		}	
	}
	
	private void Start()
	{
		
	}
}
