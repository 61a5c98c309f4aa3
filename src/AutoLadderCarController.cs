/*
 * Wires a scene's small door, hint sprite and pipe shaft together. Scene messages show or hide a
 * hint sprite that fades in. A door-open message is passed on as a pipe-activate message. Touching
 * the shaft toggles a hinge motor. Start also tweens the hint sprite's color to opaque white over
 * one second with HOTween, and OnDestroy removes the message and touch subscriptions.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class AutoLadderCarController : MonoBehaviour {
    public string DoorOpenMessage = "smallDoorOpened";
    public string ShowSmallDoorHintMessage = "showSmallDoorHint";
    public string HideSmallDoorHintMessage = "hideSmallDoorHint";
    public string OnPipeActivateMessage = "activatePipe";
    public GameObject SmallDoorTransparent;
    public GameObject PipeShaft;
    public HingeJoint PipeShaftJoint;

    private bool _pipeShaftSpin;

    void Start() {
        SceneMessenger.Instance.Subscribe(DoorOpenMessage, DoorOpened);
        SceneMessenger.Instance.Subscribe(ShowSmallDoorHintMessage, SmallDoorTransparentShow);
        SceneMessenger.Instance.Subscribe(HideSmallDoorHintMessage, SmallDoorTransparentHide);
        UnityEngine.Color targetColor = new UnityEngine.Color(1, 1, 1, 1);
        HOTween.To(SmallDoorTransparent.GetComponent<tk2dSprite>(), 1.0f, new TweenParms().Prop("color", new PlugColor(targetColor)));

        EasyTouch.On_TouchStart += TouchStarted;

    }

    /// <summary>
    /// Each touch on the shaft flips the spin flag. On, the motor drives toward -300 with force
    /// 100000. Off, the target velocity goes to 0 with force 0.01, so the motor barely acts.
    /// </summary>
    private void TouchStarted(Gesture gesture) {
        if (gesture.pickObject == PipeShaft) {
            _pipeShaftSpin = !_pipeShaftSpin;
            // JointMotor is a struct, so this is a copy: the edits only reach the joint when it is
            // assigned back to PipeShaftJoint.motor.
            JointMotor motor = PipeShaftJoint.motor;
            if (_pipeShaftSpin) {
                motor.force = 100000;
                motor.freeSpin = false;
                motor.targetVelocity = -300;
            }
            else {
                motor.force = 0.01f;
                motor.targetVelocity = 0;
            }
            PipeShaftJoint.motor = motor;
        }
    }

    private void SmallDoorTransparentHide(SceneMessage message) {
        SmallDoorTransparent.SetActive(false);
    }

    private void SmallDoorTransparentShow(SceneMessage message) {
        SmallDoorTransparent.SetActive(true);
        // Alpha is reset to 0 before the tween, so each show fades in from fully transparent.
        SmallDoorTransparent.GetComponent<tk2dSprite>().color = new UnityEngine.Color(1, 1, 1, 0);
        UnityEngine.Color targetColor = new UnityEngine.Color(1, 1, 1, 1);
        HOTween.To(SmallDoorTransparent.GetComponent<tk2dSprite>(), 1.0f, new TweenParms().Prop("color", new PlugColor(targetColor)));
    }

    private void DoorOpened(SceneMessage message) {
        SceneMessenger.Instance.Send(OnPipeActivateMessage, this, null);
    }

    void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);
        EasyTouch.On_TouchStart -= TouchStarted;
    }
}
