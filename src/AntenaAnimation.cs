/*
 * Plays a named sprite animation and a sound while this object is touched, and stops both on
 * touch-up or five seconds after the latest press. Touch handlers are attached only while the
 * component is enabled. Start fetches the animator and sets the clip's frame rate. It also reuses
 * an existing AudioSource or adds one with linear rolloff.
 */
using UnityEngine;

public class AntenaAnimation : MonoBehaviour {
    [SerializeField]
    private string _animationName = "Antena";
    [SerializeField]
    private float _fps = 10;

    private tk2dSpriteAnimator _animation;

    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip _sound;

    private void OnEnable() {
        EasyTouch.On_TouchDown += TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    private void OnDisable() {
        EasyTouch.On_TouchDown -= TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    private void OnDestroy() {
        EasyTouch.On_TouchDown -= TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    void Start() {
        _animation = this.GetComponent<tk2dSpriteAnimator>();
        _animation.GetClipByName(_animationName).fps = _fps;

        _audioSource = this.gameObject.GetComponent<AudioSource>();
        if (!_audioSource) {
            _audioSource = this.gameObject.AddComponent<AudioSource>();
            _audioSource.rolloffMode = AudioRolloffMode.Linear;
            _audioSource.maxDistance = 10000;
            
        }
    }

    void TouchDown(Gesture gesture) {
        if (gesture.pickObject != null && gesture.pickObject == gameObject) {
            // Touch events are subscribed in OnEnable, before Start runs, so a press can arrive
            // before the animator has been fetched.
            if (_animation == null) {
                return;
            }

            if (!_animation.IsPlaying(_animationName)) {
                _animation.Play(_animationName);
            }

            if (!_audioSource.isPlaying) {
                _audioSource.clip = _sound;
                _audioSource.Play();
            }

            // Cancelling first restarts the timer on every press. Stop then runs five seconds
            // after the latest press, unless a touch-up calls it sooner.
            CancelInvoke("Stop");

            Invoke("Stop", 5);
        }

    }

    void On_TouchUp(Gesture gesture) {
        if (gesture.pickObject != null && gesture.pickObject == gameObject) {
            Stop();
        }
    }

    void Stop() {
        if (_animation == null) {
            return;
        }

        _animation.StopAndResetFrame();
        _audioSource.Stop();
    }
}
