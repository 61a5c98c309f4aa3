/*
 * Plays a show clip on Message at Start and whenever this object is touched, then after TimeToHide
 * seconds plays the hide clip.
 */
using UnityEngine;
using System.Collections;

public class PopUp : MonoBehaviour {

	public GameObject Message; 
	public float TimeToHide = 3;
	bool _hide = true;
	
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
	
	void Start () {
		ShowInfo();
	}
	
	void Update () {
		
	}
	void ShowInfo () {
		// Touches while Message animates are ignored. _hide stays false from show until HideInfo
		// runs, so a shown message is neither re-shown nor given a second timer.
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
