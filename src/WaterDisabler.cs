/*
 * Switches a water emitter while this object is held. A touch activates the _waterDisabler
 * collider; 0.2 s later emission is set to 0 if that collider has entered this object's trigger,
 * and to 300 otherwise. Trigger enter and exit only update the flag, so emission is decided once
 * per touch. Releasing cancels a pending check, sends _waterEnableMessage, deactivates the
 * collider and stops the spray.
 */
using UnityEngine;

public class WaterDisabler : MonoBehaviour 
{
    [SerializeField]
    private ParticleEmitter _water;

    [SerializeField]
    private Collider _waterDisabler;

    private bool _pipeEntered;

    [SerializeField]
    private string _waterEnableMessage = "DisableWater";

    private void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
    }

    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            // The flag is reset before the collider is activated, so only an entry during this
            // touch counts.
            _pipeEntered = false;
            _waterDisabler.gameObject.SetActive(true);
            // The 0.2 s wait lets OnTriggerEnter set _pipeEntered first. A release before then
            // cancels the check, and emission stays 0.
            Invoke("PipeChecking", 0.2f);
        }

    }

    private void PipeChecking()
    {
        if (_pipeEntered)
        {
            _water.maxEmission = 0;
        }
        else
        {
            _water.maxEmission = 300;
        }
    }

    private void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            // When the touch is released, the pending pipe check is dropped, the message is sent,
            // the collider is turned off and the spray stops.
            CancelInvoke("PipeChecking");
            SceneMessenger.Instance.Send(_waterEnableMessage);
            _waterDisabler.gameObject.SetActive(false);
            _water.maxEmission = 0;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == _waterDisabler.gameObject)
        {
            _pipeEntered = true;
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject == _waterDisabler.gameObject)
        {
            // Leaving after the check does not restart the spray; it only affects the next check.
            _pipeEntered = false;
        }
    }
}
