/*
 * Lets a mouse be rescued by the ladder. When the ladder trigger reports the mouse's collider, the
 * mouse is parented to the ladder so it moves with it, plays "GoDown" and loses its collider.
 * Update then waits for the animation to end, destroys the mouse, sends the saved message and
 * unsubscribes.
 */
using UnityEngine;

public class AutoLadderSaveController : MonoBehaviour {

    public string MouseSavedMessage = "mouseSaved";
    public string LadderTriggerMessage = "ladderTrigger";

    public string MouseGOName = "Mouse";
    public string LadderName = "Ladder2";

    private GameObject _mouse;
    private GameObject _ladder;
    private bool _mouseStartedToWalk = false;

    // Use this for initialization
    void Start () {
        _mouse = GameObject.Find(MouseGOName);
        _ladder = GameObject.Find(LadderName);
        SceneMessenger.Instance.Subscribe(LadderTriggerMessage, LadderTouchedSomething);
	}

    private void LadderTouchedSomething(SceneMessage message)
    {
        Collider obj = (Collider)message.Data;
        if (obj == _mouse.collider)
        {
            // Unsubscribing first and destroying the collider stop any later trigger messages from
            // restarting the rescue.
            SceneMessenger.Instance.Unsubscribe(LadderTriggerMessage, LadderTouchedSomething);
            _mouse.transform.parent = _ladder.transform;
            _mouse.animation.Play("GoDown");
            Destroy(_mouse.collider);
            _mouseStartedToWalk = true;
        }
    }

    void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

	// Update is called once per frame
	void Update () {
        // The flag ensures the mouse is destroyed and the message is sent exactly once, after
        // "GoDown" finishes.
        if (_mouseStartedToWalk == true && _mouse.animation.isPlaying == false)
        {
            _mouseStartedToWalk = false;
            Destroy(_mouse);
            SceneMessenger.Instance.Send(MouseSavedMessage, this, null);
            SceneMessenger.Instance.Unsubscribe(this);
        }
	}
}
