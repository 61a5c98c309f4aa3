/*
 * Runs the same fire sequence for several egg-and-fire pairs. When the car enters, the
 * trees-on-fire animation starts once, and each frame checks whether any pair still emits fire. If
 * none do, the animation stops and the check ends. If some still burn when the animation finishes,
 * a failure message is sent and the burning eggs are hidden one after another.
 */
using UnityEngine;
using System.Collections;

public class EggFailureController : MonoBehaviour {

    [System.Serializable]
    public class EggFirePair {
        public tk2dSprite EggUp;
        public tk2dSprite EggDown;
        public ParticleSystem Fire;
        public ParticleSystem Smoke;
        public ParticleSystem FailEffect;
    }

    [SerializeField]
    private EggFirePair [] _eggFirePair;
    [SerializeField]
    private Collider _car;
    [SerializeField]
    private Animation _treesOnFireAnimation;

    private bool _isEnter = false;
    private bool _isFireEnds = false;
    private bool _isStillOnFire;

    [SerializeField]
    private string _smallTreesFailure = "OnSmallTreesFailure";
    [SerializeField]
    private string _turnEggBoundsOnMessage = "TurnEggBoundsOn";

    private void OnTriggerEnter(Collider collider) {
        if (collider == _car && !_isEnter) {
            SceneMessenger.Instance.Send(_turnEggBoundsOnMessage, this);
            _treesOnFireAnimation.Play();
            _isEnter = true;
        }
    }

    private void Update() {
        if (_isEnter && !_isFireEnds) {
            _isStillOnFire = false;
            // A single pair with a positive rate keeps the scene on fire; an empty array counts as
            // put out at once.
            foreach (EggFirePair pair in _eggFirePair) {
                if (pair.Fire.emissionRate > 0) {
                    _isStillOnFire = true;
                }
            }

            // This is tested before isPlaying, so an animation stopped for water is not taken as
            // having run out.
            if (!_isStillOnFire) {
                _treesOnFireAnimation.Stop();
                _isFireEnds = true;
            }
            else if (!_treesOnFireAnimation.isPlaying) {
                SceneMessenger.Instance.Send(_smallTreesFailure, this);
                // Started by name, so the method name must stay StartFailure.
                StartCoroutine("StartFailure");
                _isFireEnds = true;
            }
        }
    }

    private IEnumerator StartFailure() {
        foreach (EggFirePair currPair in _eggFirePair) {
            // Only pairs still burning fail, with a half-second pause after each one; pairs
            // already put out add no delay.
            if (currPair.Fire.emissionRate > 0) {
                currPair.EggUp.renderer.enabled = false;
                currPair.EggDown.renderer.enabled = false;
                currPair.FailEffect.Emit(20);
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
