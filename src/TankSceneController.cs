/*
 * On enable, hands its fire-and-smoke pairs to an Extintion component and turns that component's
 * finish message into a score increment.
 */
using UnityEngine;

public class TankSceneController : MonoBehaviour {

    [SerializeField]
    private Extintion _extintionScript;
    [SerializeField]
    private Extintion.FireSmokePair [] _fireSmokePairs;

    [SerializeField] 
    private string _onExtintionFinish = "ExtintionFinish";
    [SerializeField]
    private string _incrementScoreMessage = "IncrementScore";

    private void OnEnable() {
        // Assigned on every enable, before the finish message can arrive.
        _extintionScript.FireSmokePairs = _fireSmokePairs;
        SceneMessenger.Instance.Subscribe(_onExtintionFinish, IncrementScore);
    }
    private void OnDisable() {
        // The subscription made in OnEnable is dropped here and made again on the next enable.
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void IncrementScore(SceneMessage message) {
        SceneMessenger.Instance.Send(_incrementScoreMessage);
    }
}
