/*
 * Turns this grip into the water pump switch. A touch picked on the grip unlocks its rigidbody so
 * it can be dragged, and any vertical drag movement turns the water emitter on. A drag frame with
 * no vertical movement, or a touch release, starts a six-second timer that turns the water off
 * unless pumping resumed in the meantime. Tower events share the _pipeInTower flag, and while it
 * is set, dragging cannot pump.
 */
using System;
using System.Collections;
using UnityEngine;

public class PumpGripController : MonoBehaviour
{
    [SerializeField]
    private ParticleEmitter _water = null;
    [SerializeField]
    private float _maxEmissionValue = 300f;
    [SerializeField]
    private Transform _controlPoint = null;
    [SerializeField]
    private string _messageLastPipeInTower = "LastPipeNotInTower";

    private float _maxEmission;
    private bool _isWaterPumped = false;
    private bool _pipeInTower;

    protected void Awake()
    {
        _maxEmission = _water.particleEmitter.maxEmission;
        // A zero rate on the emitter would make pumping invisible, so the inspector value is used
        // instead; for example, an emitter at 0 gives 300 with the default.
        if (_maxEmission == 0)
        {
            _maxEmission = _maxEmissionValue;
        }
        // Water starts off; only Drag turns it back on.
        _water.particleEmitter.maxEmission = 0;
    }

    private void OnEnable()
    {
        WaterTowerCatcher.LastPipeInTower += PipeInTower;
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_Drag += Drag;
        EasyTouch.On_TouchUp += TouchUp;
        SceneMessenger.Instance.Subscribe(_messageLastPipeInTower, PipeNotInTower);
    }

    private void OnDisable()
    {
        WaterTowerCatcher.LastPipeInTower -= PipeInTower;
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_Drag -= Drag;
        EasyTouch.On_TouchUp -= TouchUp;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        WaterTowerCatcher.LastPipeInTower -= PipeInTower;
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_Drag -= Drag;
        EasyTouch.On_TouchUp -= TouchUp;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void PipeInTower()
    {
        _pipeInTower = true;
    }

    private void PipeNotInTower(SceneMessage message)
    {
        _pipeInTower = false;
    }

    
    private void Start()
    {
         // Until a touch lands on the grip, it cannot rotate at all.
         gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }

    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            CancelInvoke("TurnGripToStartState");
            // Leaves X/Y movement and Z rotation free, so the dragged grip can move in its plane
            // and turn about Z.
            gameObject.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        }
    }

    private void Drag(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (_pipeInTower)
            {
                return;
            }

            if (gesture.deltaPosition.y != 0)
            {
                _water.particleEmitter.maxEmission = _maxEmission;
                _isWaterPumped = true;
                // Stops every pending shutdown timer started by name, so a pause earlier in the
                // drag cannot cut the water.
                StopCoroutine("CancelWaterEmit");
            }
            else if (gesture.deltaPosition.y == 0)
            {
                StartCoroutine("CancelWaterEmit");
                _isWaterPumped = false;
            }
        }
    }

    private IEnumerator CancelWaterEmit()
    {
        yield return new WaitForSeconds(6.0f);
        // The flag is re-checked after the wait: a vertical drag within those six seconds sets it
        // true and keeps the water on.
        if (!_isWaterPumped)
        {
            _water.particleEmitter.maxEmission = 0;
        }
    }

    private void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            _isWaterPumped = false;
            StartCoroutine("CancelWaterEmit");
        }
    }
}
