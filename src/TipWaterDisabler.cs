/*
 * Controls a water emitter while this object or _tip is held. A touch activates the _waterDisabler
 * collider; 0.1 s later the spray starts at emission 300, unless that collider has entered this
 * object's trigger, in which case emission stays 0. While held, trigger enter and exit switch
 * emission off and on directly. Releasing stops everything again.
 */
using UnityEngine;


public class TipWaterDisabler : MonoBehaviour 
{
    [SerializeField]
    private ParticleEmitter _water;

    [SerializeField]
    private Collider _waterDisabler;

    [SerializeField]
    private bool _waterStateChanging;

    [SerializeField]
    private string _waterEnableMessage = "DisableWater";

    [SerializeField]
    private GameObject _tip;

    private bool _pipeEntered;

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
        if (gesture.pickObject == gameObject || gesture.pickObject == _tip)
        {
            // The flag is reset before the collider is activated, so only an entry during this
            // touch counts.
            _pipeEntered = false;
            _waterDisabler.gameObject.SetActive(true);
            // The 0.1 s wait lets OnTriggerEnter set _pipeEntered before PipeChecking reads it.
            Invoke("PipeChecking", 0.1f);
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
        if (gesture.pickObject == gameObject || gesture.pickObject == _tip)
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

            _water.maxEmission = 0;
        }
    }

    /// <summary>
    /// Leaving the trigger restores the spray at 300 while the touch lasts.
    /// </summary>
    private void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject == _waterDisabler.gameObject)
        {
            _pipeEntered = false;
            _water.maxEmission = 300;
        }
    }
}
