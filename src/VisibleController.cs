/*
 * Toggles the sprite's renderer on or off each time a touch is lifted over the configured
 * collider.
 */
using UnityEngine;

public class VisibleController : MonoBehaviour {
	[SerializeField]
	private Collider _collider;

	[SerializeField]
	private tk2dSprite _sprite;

	#region Event_handler
	
	private void OnEnable() {
		EasyTouch.On_TouchUp += On_TouchUp;


	}
	
	private void OnDisable() {
		EasyTouch.On_TouchUp -= On_TouchUp;
		
	}
	
	private void OnDestroy() {
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
	
	#endregion
		
	private void On_TouchUp(Gesture gesture){
		// The null check keeps a touch lifted over nothing from reading a collider.
		if( gesture.pickObject != null && gesture.pickObject.collider == _collider) {
			_sprite.renderer.enabled = !_sprite.renderer.enabled;
		}
	}
}
