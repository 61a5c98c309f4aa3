/*
 * Drives the menu and repeat buttons. A touch down on either plays its fade-out clip if it has
 * one, and any touch up plays the fade-in on whichever is pressed. A touch up over a button then
 * loads a scene: menu loads the main menu scene and repeat reloads the current level, both through
 * SceneManager.
 */
using UnityEngine;

public class PopupButtonsController : MonoBehaviour {
	
	[SerializeField]
	private GameObject _repeatButton;
	[SerializeField]
	private GameObject _menuButton;
	
	private bool _isRepeatButtonTappedNow;
	private bool _isMenuButtonTappedNow;

	[SerializeField]
	private string _mainMenuSceneName = "Main";
	[SerializeField]
	private bool _backToMainScene = true;

	[SerializeField]
	private string _fadeInAnimation = "BackButtonFadeIn";
	[SerializeField]
	private string _fadeOutAnimation = "BackButtonFadeOut";

	private void OnEnable() {
		// With _backToMainScene on, each enable replaces the inspector scene name with
		// SceneManager's main scene.
		if(_backToMainScene) {
			_mainMenuSceneName = SceneManager.Instanse.MainSceneName;
		}
		EasyTouch.On_TouchDown += ButtonTouch;
		EasyTouch.On_TouchUp += ButtonRelease;
	}
	
	private void OnDisable() {
		EasyTouch.On_TouchDown -= ButtonTouch;
		EasyTouch.On_TouchUp -= ButtonRelease;
	}
	
	private void OnDestroy() {
		EasyTouch.On_TouchDown -= ButtonTouch;
		EasyTouch.On_TouchUp -= ButtonRelease;
	}
	

	private void ButtonTouch (Gesture gesture){
		// The pressed flag stops a second touch down from replaying the fade-out while the button
		// is held.
		if(gesture.pickObject == _menuButton && (!_isMenuButtonTappedNow)){
			if(_menuButton.animation.GetClip(_fadeOutAnimation) != null) {
				_menuButton.animation.Play(_fadeOutAnimation);
			}
			_isMenuButtonTappedNow = true;
		}
		if(gesture.pickObject == _repeatButton && !_isRepeatButtonTappedNow) {
			if(_repeatButton.animation.GetClip(_fadeOutAnimation) != null) {
				_repeatButton.animation.Play(_fadeOutAnimation);
			}
			_isRepeatButtonTappedNow = true;
		}
	}
	
	private void ButtonRelease (Gesture gesture){
		// Release restores each pressed button wherever the finger lifts; ButtonTap then loads a
		// scene only when the lift lands over a button.
		if(_isMenuButtonTappedNow) {
			if(_menuButton.animation.GetClip(_fadeInAnimation) != null) {
				_menuButton.animation.Play(_fadeInAnimation);
			}
			_isMenuButtonTappedNow = false;
		}
		if(_isRepeatButtonTappedNow) {
			if(_repeatButton.animation.GetClip(_fadeInAnimation) != null) {
				_repeatButton.animation.Play(_fadeInAnimation);
			}
			_isRepeatButtonTappedNow = false;
		}
		ButtonTap(gesture);
	}
	
	
	private void ButtonTap(Gesture gesture) {
		if(gesture.pickObject == _menuButton) {
			SceneManager.Instanse.LoadLevel(_mainMenuSceneName, true);
		}
		if(gesture.pickObject == _repeatButton) {
			// Reloads the level that is currently loaded, by name.
			SceneManager.Instanse.LoadLevel(Application.loadedLevelName, true);
		}
	}
}
