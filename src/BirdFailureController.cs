/*
 * When the car enters this trigger, starts a burning-tree animation once, then watches the fire
 * every frame. If the fire's emission rate has fallen to zero, the animation stops and the bird is
 * spared. If the animation ends on its own, a failure message is sent and the bird sprites are
 * swapped for the fail animation. Three flags make each stage happen only once.
 */
using UnityEngine;

public class BirdFailureController : MonoBehaviour {

    [SerializeField]
    private Collider _carCollider;
    [SerializeField]
    private Animation _firedTreeAnimation;
    
    [SerializeField]
    private ParticleSystem _fire;
    [SerializeField]
    private ParticleSystem _smoke;
    [SerializeField]
    private ParticleSystem _finalEffect;

    [SerializeField]
    private tk2dSprite _birdBody;
    [SerializeField]
    private tk2dSprite _birdEyes;
    [SerializeField]
    private tk2dSpriteAnimator _birdFail;

    private bool _isAnimationPlayed = false;
    private bool _isStoppedByWater = false;
    private bool _isBirdFailHappens = false;

    [SerializeField]
    private string _bigTreeFailure = "OnBigTreeFailure";
    [SerializeField]
    private string _bigTreeBoundsOnMessage = "TurnBigTreeBoundsOn";

    private void Start() {
        Debug.Log(gameObject.name);
    }

    private void OnTriggerEnter(Collider collider) {
        // _isAnimationPlayed keeps later car entries from restarting the sequence.
        if (collider == _carCollider && !_isAnimationPlayed) {
            SceneMessenger.Instance.Send(_bigTreeBoundsOnMessage, this);
            _firedTreeAnimation.Play();
            _isAnimationPlayed = true;
        }
    }

    private void Update() {
        if (_isAnimationPlayed) {
            // A rate of zero or less counts as put out; nothing in this class lowers it.
            if (_fire.emissionRate <= 0) {
                _isStoppedByWater = true;
                _firedTreeAnimation.Stop();
            }

            // Stopping the animation for water also makes isPlaying false, so _isStoppedByWater
            // must already be set to keep this branch from running.
            if (!_firedTreeAnimation.isPlaying && !_isStoppedByWater && !_isBirdFailHappens) {
                SceneMessenger.Instance.Send(_bigTreeFailure, this);
                _finalEffect.Emit(30);
                _fire.enableEmission = false;
                _smoke.enableEmission = false;
                _birdBody.renderer.enabled = false;
                _birdEyes.renderer.enabled = false;
                // The body and eyes are hidden and the fail sprite takes their place.
                _birdFail.renderer.enabled = true;
                _isBirdFailHappens = true;
                _birdFail.Play();
            }
        }
    }
}
