/*
 * The same touch-to-show, timed-hide popup as PopUp but with no Start call, so Message appears
 * only when this object is touched.
 */
using UnityEngine;
using System.Collections;

public class PopUpControlHelp : MonoBehaviour {
	public GameObject Message; 
	public float TimeToHide = 3;
	bool _hide = true;
	static bool _notShowAtStart = false;

	[SerializeField]
	private string ShowAnimationName = "InfoPopUpShow";
	[SerializeField]
	private string HideAnimationName = "InfoPopUpHide";

	private void OnEnable() {
		EasyTouch.On_TouchStart += TouchStart;
	}
	
	private void OnDisable() {
		EasyTouch.On_TouchStart -= TouchStart;
	}
	
	private void OnDestroy() {
		EasyTouch.On_TouchStart -= TouchStart;
	}

	void TouchStart (Gesture gesture){
		if(gesture.pickObject == gameObject) {
			ShowInfo();
		}
	}
	
	

	void Update () {
		
	}
	void ShowInfo () {
		// Touches while Message animates are ignored. _hide stays false from the show until
		// HideInfo plays the hide clip, so a visible message is not re-shown or rescheduled.
		if(!Message.animation.isPlaying) {
			if (_hide) {
			Message.animation.Play(ShowAnimationName);
			StartCoroutine("HideInfo");
		}
		_hide = false;
		}
	}
	
	IEnumerator HideInfo () {
		yield return new WaitForSeconds(TimeToHide);
		Message.animation.Play(HideAnimationName);
		_hide = true;
	}
}
