/*
 * Plays a beep sound when this object is touched or the Beep button is pressed, and uses beeps to
 * wake a sparrow in two stages. Scene messages switch on and off whether beeping may currently
 * wake it. The first allowed beep plays the sparrow's rest animation and locks waking for four
 * seconds. A later allowed beep, once that animation has ended, announces that the sparrow must
 * fly, then after three seconds plays its fly animation and requests a score increment.
 */
using System;
using UnityEngine;

public class BeepController : MonoBehaviour
{
    [SerializeField]
    private GameObject _sparrow;

    [SerializeField] 
    private ParticleSystem _confetti;
	
	[SerializeField]
	private GameObject _tnt;
	
	[SerializeField]
	private GameObject _wakeUpSparrowTrigger;

    /// <summary>
    /// Gates every wake step; each stage clears it, so further beeps only make sound until a
    /// message or the four-second Invoke sets it again.
    /// </summary>
    private bool _mayAwakeSparrow;
    
    /// <summary>
    /// Stays at 1 after the first stage, which routes later allowed beeps to the fly stage.
    /// </summary>
    private int _countOfBeeping;

    [SerializeField]
    private string _sparrowMustFlyMessage = "SparrowMustFlyMessage";

    [SerializeField]
    private bool _useKeyControl = true;

    private void OnEnable () {
        EasyTouch.On_TouchDown += TouchDown;
        SceneMessenger.Instance.Subscribe("MayAwakeSparrow", MayAwakeSparrow);
        SceneMessenger.Instance.Subscribe("SparrowNotMayAwake", SparrowNotMayAwake);
    }

    private void OnDisable() {
        EasyTouch.On_TouchDown -= TouchDown;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy() {
        EasyTouch.On_TouchDown -= TouchDown;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void MayAwakeSparrow(SceneMessage message) {
        _mayAwakeSparrow = true;
    }

    private void SparrowNotMayAwake(SceneMessage message) {
        _mayAwakeSparrow = false;
    }

    private void TouchDown(Gesture gesture)
    {
        // Only touches whose picked object is this GameObject count as a beep.
        if (gesture.pickObject == gameObject) {
            Beep();
        }
    }

    private void Beep() {
        if (_mayAwakeSparrow) {
            if (_countOfBeeping == 0) {
                _sparrow.animation.Play("SparrowRest");
                _mayAwakeSparrow = false;
                _countOfBeeping += 1;
                Invoke("EnabledAwakingSparrow", 4);
            }
            // Runs only once the rest animation started by the first stage is no longer playing,
            // so the beep that starts that animation does not also run the fly stage.
            if (_countOfBeeping == 1 & !_sparrow.animation.IsPlaying("SparrowRest")) {
                SceneMessenger.Instance.Send(_sparrowMustFlyMessage, null);
                _sparrow.animation.Play("SparrowRest");   
                Invoke("SparrowFly", 3);
                _mayAwakeSparrow = false;
                _wakeUpSparrowTrigger.SetActive(false);
            }
        }
		// The sound plays on every beep, allowed or not, but is not restarted while it is still
		// playing.
		if (!audio.isPlaying) {
			audio.Play();
		}
    }

    private void EnabledAwakingSparrow() {
        _mayAwakeSparrow = true;
    }

    private void Update() {
        // _useKeyControl can switch off button beeps; touch beeps are not affected.
        if (Input.GetButtonDown("Beep") && _useKeyControl) {
            Beep();
        }
    }

    private void SparrowFly() {
        _sparrow.animation.Play("SparrowFly");
        SceneMessenger.Instance.Send("IncrementScore", this);
    }
}
