/*
 * Decides the depth at which a dragged item is dropped, either inside a truck or back at its
 * starting depth. Trigger messages carry a Collider in Data and set or clear doDinoReplace for
 * this object. On touch the inside trigger is enabled and the side triggers are disabled; on
 * release the z is set and the side triggers return 0.07 s later.
 */
using UnityEngine;

public class StuffControll : MonoBehaviour
{
	
	[SerializeField]
	private string _triggerEnterMessage;
	[SerializeField]
	private string _triggerExitMessage;
	[SerializeField]
	private string _lowerTriggerExitMessage = "triggerExit";
	[SerializeField]
	private string _sideTriggerExitMessage = "UnloadStuff"; 
	[SerializeField]
	private string _onJointMessage = "DontReplace";	
	
	[SerializeField]
	private GameObject _ground;
	
	[SerializeField]
	private MeshCollider _textureMeshCollider;
	
	[SerializeField]
	private GameObject _truckBottom;
	[SerializeField]
	private float _zCoordinateTranslate;
	
	
	[SerializeField]
	private Collider _truckInsideTrigger;
	
	[SerializeField]
	private Collider _side1Trigger;
	[SerializeField]
	private Collider _side2Trigger;
	
	private Collider _coll;
	
	/// <summary>
	/// True while a trigger-enter message has named this object and no exit or DontReplace message
	/// has cleared it since.
	/// </summary>
	private bool doDinoReplace = false;
	
	/// <summary>
	/// Captured in Start; only its z is used, as the out-of-truck depth.
	/// </summary>
	private Vector3 _outOfCarPosition;
	
	private void OnEnable()
	{
		EasyTouch.On_TouchStart += TouchStart;
		EasyTouch.On_TouchUp += TouchUp;

		SceneMessenger.Instance.Subscribe(_triggerEnterMessage, TriggerEnter);
		SceneMessenger.Instance.Subscribe(_triggerExitMessage, TriggerExit);
		SceneMessenger.Instance.Subscribe(_lowerTriggerExitMessage, TriggerExit);
		SceneMessenger.Instance.Subscribe(_sideTriggerExitMessage, TriggerExit);
		SceneMessenger.Instance.Subscribe(_onJointMessage, DontReplace);	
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
	
	private void DontReplace(SceneMessage message)
	{
		doDinoReplace = false;
	}
	
	private void TriggerEnter(SceneMessage message)
	{
		// Data must be a Collider; otherwise _coll is null and the next line throws.
		_coll = message.Data as Collider;
		if(_coll.gameObject == gameObject)
			doDinoReplace = true;
	}
	
	private void TriggerExit(SceneMessage message)
	{
		_coll = message.Data as Collider;
		if(_coll.gameObject == gameObject) {
			doDinoReplace = false;
			gameObject.transform.position = new Vector3 (
				gameObject.transform.position.x, 
				gameObject.transform.position.y,
				_outOfCarPosition.z);
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	
	{
		if(collision.gameObject == _ground)
			gameObject.transform.position = new Vector3 (
				gameObject.transform.position.x, 
				gameObject.transform.position.y,
				_outOfCarPosition.z);
	}

	private void TouchStart(Gesture gesture)
	{
		if (gesture.pickObject == gameObject)
		{
			// The inside trigger comes on after a short delay, while the side triggers go off at
			// once.
			Invoke("EnableTrigger", 0.005f);
			_side1Trigger.enabled = false;
			_side2Trigger.enabled = false;	
		}
	}	
	
	private void EnableTrigger()
	{
		_truckInsideTrigger.enabled = true;
	}
	private void TouchUp(Gesture gesture)
	{
		if (gesture.pickObject == gameObject)
		{
			// A flag set inside the truck drops the item at the truck bottom's z plus the offset;
			// otherwise it returns to its starting z.
			if (doDinoReplace)
				gameObject.transform.position = new Vector3 (
					gameObject.transform.position.x, 
					gameObject.transform.position.y,
					_truckBottom.transform.position.z + _zCoordinateTranslate);
			else
				gameObject.transform.position = new Vector3 (
					gameObject.transform.position.x, 
					gameObject.transform.position.y,
					_outOfCarPosition.z);
			
			_truckInsideTrigger.enabled = false;
			// Delayed re-enable, so the side triggers come back only after the inside trigger is
			// off.
			Invoke("EnableSideTrigger", 0.07f);
		}
	}	
	
	private void EnableSideTrigger()
	{
		_side1Trigger.enabled = true;
		_side2Trigger.enabled = true;
	}
	
	private void Start()
	{
		if(_textureMeshCollider != null)
			_textureMeshCollider.sharedMesh = null;
		
		_outOfCarPosition = gameObject.transform.position;
	}
	
}
