/*
 * Turns the attached particle emitter's emit flag on and off in response to shower-start and
 * shower-stop messages, but only while the controller is active. Activate and deactivate messages
 * add or remove those two shower subscriptions. Awake starts with emission off and, if Active is
 * set, subscribes at once.
 */
using UnityEngine;

public class HydrantMessagingController : MonoBehaviour {
    public string ShowerStartMessage = "showerStartMessage";
    public string ShowerStopMessage = "showerStopMessage";
    public string OnActivateMessage = "hydrantControllerActivate";
    public string OnDeactivateMessage = "hydrantControllerDeactivate";
    public bool Active = true;
    
    private ParticleEmitter _waterEmitter = null;
    
    protected void Awake() {
        _waterEmitter = gameObject.GetComponent<ParticleEmitter>();
        _waterEmitter.emit = false;

        // Called with a null message; the handler does not read its argument.
        if(Active) {
            Activate(null);
        }

        SceneMessenger.Instance.Subscribe(OnActivateMessage, Activate);
        SceneMessenger.Instance.Subscribe(OnDeactivateMessage, Deactivate);
    }

    private void Deactivate(SceneMessage message) {
        Active = false;
        SceneMessenger.Instance.Unsubscribe(ShowerStartMessage, ShowerStart);
        SceneMessenger.Instance.Unsubscribe(ShowerStopMessage, ShowerStop);
    }

    /// <summary>
    /// Deactivate removes exactly these two handlers and keeps the activate and deactivate
    /// subscriptions, so a later activate message can turn the controller back on.
    /// </summary>
    private void Activate(SceneMessage message) {
        Active = true;
        SceneMessenger.Instance.Subscribe(ShowerStartMessage, ShowerStart);
        SceneMessenger.Instance.Subscribe(ShowerStopMessage, ShowerStop);
    }

    private void ShowerStop(SceneMessage message) {
        _waterEmitter.emit = false;
    }

    private void ShowerStart(SceneMessage message) {
        _waterEmitter.emit = true;
    }

    public void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);
    }
}
