/*
 * Enables the truck exit trigger only while the truck collider's object is inside this trigger.
 */
using UnityEngine;

public class TriggerSwitcher : MonoBehaviour 
{
	[SerializeField]
	private Collider _truckTriggerForExit;
	[SerializeField]
	private Collider _trukCollider;
	
	private void OnTriggerEnter(Collider collider)
	{
		if(collider.gameObject == _trukCollider.gameObject) 
			_truckTriggerForExit.enabled = true;
	}
	
	private void OnTriggerExit(Collider collider)
	{
		if(collider.gameObject == _trukCollider.gameObject) 
			_truckTriggerForExit.enabled = false;
	}
}
