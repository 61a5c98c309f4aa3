/*
 * Turns three scene messages into one score-increment message: fire extinguishing finished, mouse
 * caught, and mouse rescued. OnEnable also hands the serialized fire and smoke pairs to the
 * Extintion script. Subscriptions are removed on disable and on destroy.
 */
using UnityEngine;

public class AutoLadderGameController : MonoBehaviour {
    [SerializeField]
    string _onExtintionFinish = "ExtintionFinish";
    [SerializeField]
    string _incrementScoreMessage = "IncrementScore";
    [SerializeField]
    string _mouseCatchedMessage = "MouseCathed";
    [SerializeField]
    string _savingMessage = "MouseRescue";

    [SerializeField]
    Extintion _extintionScript;
    [SerializeField]
    Extintion.FireSmokePair[] _fireSmokePairs;
    [SerializeField]
    Animation _cheeseAnimaiton;

    void OnEnable() {
        _extintionScript.FireSmokePairs = _fireSmokePairs;
        SceneMessenger.Instance.Subscribe(_onExtintionFinish, IncrementScore);

        SceneMessenger.Instance.Subscribe(_mouseCatchedMessage, IncrementScore);
        SceneMessenger.Instance.Subscribe(_savingMessage, IncrementScore);
    }

    void OnDisable() {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    /// <summary>
    /// Each of the three messages sends one increment and stops the cheese Animation when one is
    /// assigned.
    /// </summary>
    private void IncrementScore(SceneMessage message) {
        SceneMessenger.Instance.Send(_incrementScoreMessage);
        if (_cheeseAnimaiton != null) {
            _cheeseAnimaiton.Stop();
        }
    }
}
