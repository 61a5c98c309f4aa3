/*
 * Sends the finish message, with this as sender, every time the configured car collider enters
 * this trigger; there is no once-only guard.
 */
using UnityEngine;

public class FinishController : MonoBehaviour {

    [SerializeField]
    private Collider _carCollider;

    [SerializeField]
    private string _finishAchievedMessage = "OnFinishAchieved";

    private void OnTriggerEnter(Collider collider) {
        if (collider == _carCollider) {
            SceneMessenger.Instance.Send(_finishAchievedMessage, this);
        }
    }
}
