/*
 * Connects the extinguishing logic to scoring: when enabled it hands the inspector-set fire and
 * smoke pairs to the Extintion component and subscribes to the finish message. Every finish
 * message it receives is answered by sending the score increment message with null data. Disabling
 * or destroying the component drops its subscriptions.
 */
using UnityEngine;

/// <summary>
/// Curved ladder game scene controller.
/// </summary>
public class CurvedLadderCarSceneController: MonoBehaviour
{
    [SerializeField] private string _onExtintionFinish = "ExtintionFinish";
    [SerializeField] private string _incrementScoreMessage = "IncrementScore";

    [SerializeField] private Extintion _extintionScript;
    [SerializeField] private Extintion.FireSmokePair[] _fireSmokePairs;

    private void OnEnable()
    {
        //passing fire and smoke pairs to the logic
        _extintionScript.FireSmokePairs = _fireSmokePairs;
        SceneMessenger.Instance.Subscribe(_onExtintionFinish, IncrementScore);
    }

    private void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void IncrementScore(SceneMessage message)
    {
        SceneMessenger.Instance.Send(_incrementScoreMessage, null);
    }
}
