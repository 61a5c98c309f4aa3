/*
 * Moves the two wing objects outward and toward the back, then starts the bat's wing animation,
 * with sound if an AudioSource exists. CancelSpreading only stops the animation.
 */
using UnityEngine;

public class WingsController : MonoBehaviour {

    [SerializeField]
    private GameObject _rightWings;
    [SerializeField]
    private GameObject _lefttWings;
    [SerializeField]
    private GameObject _bat;

    private void SpreadWings() {
        // The offsets are added, not set, so each call shifts the wings further: right +0.5 in X,
        // left −0.4 in X, both +0.1 in Z.
        _rightWings.transform.localPosition = new Vector3(_rightWings.transform.localPosition.x + 0.5f, _rightWings.transform.localPosition.y, _rightWings.transform.localPosition.z + 0.1f);
        _lefttWings.transform.localPosition = new Vector3(_lefttWings.transform.localPosition.x - 0.4f, _lefttWings.transform.localPosition.y, _lefttWings.transform.localPosition.z + 0.1f);

        _bat.animation.Play("WingsAnimation");
        if (audio != null) {
            audio.Play();
        }
    }

    private void CancelSpreading() {
        // The wing positions are not restored here.
        _bat.animation.Stop();
    }
}
