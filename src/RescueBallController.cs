/*
 * Plays the ball's jump-down or failure animation when the matching scene message arrives, and
 * reports when that animation ends. Update polls the Animation component and sends the finished
 * message once, with the name of the clip that ran as its data.
 */
using System;
using UnityEngine;

public class RescueBallController : MonoBehaviour {
    public string JumpDownMessage = "jumpDown";

    public string OnAnimationFinishedMessage = "rescueBallAnimationFinished";

    public string FailMessage = "failBall";

    public string OnFailCompleteMessage = "failCompete";

    public ParticleSystem Explode;

    /// <summary>
    /// Name of the clip started by the last message, or null once its end has been reported.
    /// </summary>
    private string _currentPlaying;


    // Subscribe on messages
    private void Start() {
        SceneMessenger.Instance.Subscribe(JumpDownMessage, JumpDown);
        SceneMessenger.Instance.Subscribe(FailMessage, DoFail);
    }

    private void DoFail(SceneMessage message) {
        _currentPlaying = "BallJumpDownFail";
        gameObject.animation.Play(_currentPlaying);
    }

    private void JumpDown(SceneMessage message) {
        _currentPlaying = "JumpDown";
        gameObject.animation.Play(_currentPlaying);
    }
    
    // Send message that animation finished
    private void Update()
    {
        // Clearing _currentPlaying afterwards means the finished message goes out exactly once for
        // each started clip.
        if (!gameObject.animation.isPlaying && _currentPlaying != null) {
            SceneMessenger.Instance.Send(OnAnimationFinishedMessage, this, _currentPlaying);
            _currentPlaying = null;
        }
    }
    
    /// <summary>
    /// Sends the fail-complete message, starts the explosion particles and hides the ball by
    /// disabling the MeshRenderer on its first child, which must exist.
    /// </summary>
    public void FailAnimationComplete() {
        SceneMessenger.Instance.Send(OnFailCompleteMessage, this);
        Explode.Play();
        Explode.enableEmission = true;
        gameObject.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
    }

    private void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);
    }
}
