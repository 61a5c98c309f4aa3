/*
 * Sends the FinishAchieved scene message with true when the assigned car collider enters this
 * trigger.
 */
using UnityEngine;

public class RetroFinish : MonoBehaviour
{
    [SerializeField]
    private Collider _car = null;

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == _car.gameObject)
        {
            SceneMessenger.Instance.Send("FinishAchieved", this, (true));
        }
    }
}
