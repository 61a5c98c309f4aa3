/*
 * Opens and closes a big door on messages by tweening only the x of its local scale over half a
 * second: -0.5 mirrors it and halves its width, and 1 restores it. The y and z values are left
 * alone.
 */
using UnityEngine;
using Holoville.HOTween.Plugins;
using Holoville.HOTween;

public class BigDoorController : MonoBehaviour {

    public string DoorOpenMessage = "bigDoorOpen";
    public string DoorCloseMessage = "bigDoorClose";

	// Use this for initialization
	void Start () {
        SceneMessenger.Instance.Subscribe(DoorOpenMessage, OpenDoor);
        SceneMessenger.Instance.Subscribe(DoorCloseMessage, CloseDoor);
	}


    private void CloseDoor(SceneMessage message)
    {
        HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new PlugVector3X(1f)));
    }

    private void OpenDoor(SceneMessage message)
    {
        HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new PlugVector3X(-0.5f)));
    }

    void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

}
