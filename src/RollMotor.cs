/*
 * Drives the hose roll and the release of the last pipe. Two flags gate it: _spin lets Update keep
 * the rigidbody turning, and _touch lets a roll touch or a ThrowPipe act at all. Pipe, tower and
 * water events switch these flags through SpinOn, SpinOff, RollTouchOn and RollTouchOff. Scene
 * messages track whether the last pipe sits in the tower and whether the door is open. With the
 * last pipe in hand, a touch releases it back into physics and restarts the car and camera;
 * otherwise the touch restarts spinning.
 */
using System;
using UnityEngine;

public class RollMotor : MonoBehaviour
{
    public delegate void EventHandler();

    /// <summary>
    /// Raised when the last pipe leaves the hand; the hand controller uses it to stop aiming.
    /// </summary>
    public static event EventHandler LastPipeNotTakedByHand;

    private const string _fireBlockMaskName = "Ground";
    
    [SerializeField]
    private Vector3 _angularRollVelocity = new Vector3(0, 0, -3);
    [SerializeField]
    private GameObject _lastPipe = null;
    [SerializeField]
    private Transform _bonesTransform = null;
    [SerializeField]
    private Collider _handCatchTrigger = null;
    [SerializeField]
    private GameObject _hand = null;
    [SerializeField]
    private GameObject _fireMan = null;
    [SerializeField]
    private GameObject _doorCatchTrigger = null;
    [SerializeField]
    private GameObject _pipes = null;
    [SerializeField]
    private Rigidbody _firstPipe = null;
    [SerializeField]
    private Collider _hydrants = null;
    [SerializeField]
    private Collider _pipeCatcher = null;
    [SerializeField]
    private ParticleEmitter _waterEmitter = null;
    [SerializeField]
    private bool _isDoorOpenOnStart = true;
    [SerializeField]
    private AudioClip _rollSound = null;
    [SerializeField]
    private string _messageWhenDoorOpens = "DoorNowOpen";
    [SerializeField]
    private string _messageWhenDoorClose = "DoorNowClose";
    [SerializeField]
    private string _unKinemateCarMessage = "UnKinemateCar";
    [SerializeField]
    private string _messageLastPipeInTower = "LastPipeInTower";
    [SerializeField]
    private string _messageLastPipeNotInTower = "LastPipeNotInTower";

    private AudioSource _audioSource;
    /// <summary>
    /// Starts true, so Update spins the roll until an event calls SpinOff.
    /// </summary>
    private bool _spin = true;
    /// <summary>
    /// Stays false until a drag finishes or the last pipe is taken, so earlier roll touches are
    /// ignored.
    /// </summary>
    private bool _touch;
    private bool _lastPipeInHand;
    private HingeJoint[] _hingeJoint;
    private bool _lustPipeInTower;
	private LayerMask _easyTouchInitMask;
	private int _fireBlockMask;

    private void OnEnable()
    {
        RollTouch.RollTouchStart += TouchStart;
        PipeCatch.LastPipeCatched += SpinOff;
        // Handlers run in subscription order. When the last pipe is taken, the roll stops first,
        // then the in-hand flag is set and the camera scroll locked, then roll touches are
        // allowed.
        LustPipeController.LustPipeInHand += SpinOff;
        LustPipeController.LustPipeInHand += LustPipeInHand;
        LustPipeController.LustPipeInHand += RollTouchOn;
        LustPipeController.LustPipeDragFinish += RollTouchOn;
        LustPipeController.LustPipeDragFinish += SpinOff;
        LustPipeController.LustPipeDragStart += SpinOff;
        PipeController.PipeDragFinish += RollTouchOn;
        PipeController.PipeDragFinish += SpinOff;
        PipeController.PipeDragStart += SpinOff;
        PipeCatch.LastPipeCatched += RollTouchOff;
        WaterTowerCatcher.LastPipeInTower += SpinOff;
        WaterTowerCatcher.ChangeRollTouch += RollTouchOff;
        WaterController.ChangeRollTouch += RollTouchOff;
        WaterController.LastPipePullFromTower += SpinOn;
        RetroFireManHandController.ThrowPipe += TouchStart;
        SceneMessenger.Instance.Subscribe(_messageWhenDoorOpens, EnableDoorTrigger);
        SceneMessenger.Instance.Subscribe(_messageWhenDoorClose, DisableDoorTrigger);
        SceneMessenger.Instance.Subscribe(_messageLastPipeInTower, LastPipeInTower);
        SceneMessenger.Instance.Subscribe(_messageLastPipeNotInTower, LastPipeNotInTower);
    }

    private void OnDisable()
    {
        RollTouch.RollTouchStart -= TouchStart;
        PipeCatch.LastPipeCatched -= SpinOff;
        LustPipeController.LustPipeInHand -= SpinOff;
        LustPipeController.LustPipeInHand -= LustPipeInHand;
        LustPipeController.LustPipeInHand -= RollTouchOn;
        LustPipeController.LustPipeDragFinish -= RollTouchOn;
        LustPipeController.LustPipeDragFinish -= SpinOff;
        LustPipeController.LustPipeDragStart -= SpinOff;
        PipeController.PipeDragFinish -= RollTouchOn;
        PipeController.PipeDragFinish -= SpinOff;
        PipeController.PipeDragStart -= SpinOff;
        PipeCatch.LastPipeCatched -= RollTouchOff;
        WaterTowerCatcher.LastPipeInTower -= SpinOff;
        WaterTowerCatcher.ChangeRollTouch -= RollTouchOff;
        WaterController.ChangeRollTouch -= RollTouchOff;
        WaterController.LastPipePullFromTower -= SpinOn;
        RetroFireManHandController.ThrowPipe -= TouchStart;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        RollTouch.RollTouchStart -= TouchStart;
        PipeCatch.LastPipeCatched -= SpinOff;
        LustPipeController.LustPipeInHand -= SpinOff;
        LustPipeController.LustPipeInHand -= LustPipeInHand;
        LustPipeController.LustPipeInHand -= RollTouchOn;
        LustPipeController.LustPipeDragFinish -= RollTouchOn;
        LustPipeController.LustPipeDragFinish -= SpinOff;
        LustPipeController.LustPipeDragStart -= SpinOff;
        PipeController.PipeDragFinish -= RollTouchOn;
        PipeController.PipeDragFinish -= SpinOff;
        PipeController.PipeDragStart -= SpinOff;
        PipeCatch.LastPipeCatched -= RollTouchOff;
        WaterTowerCatcher.LastPipeInTower -= SpinOff;
        WaterTowerCatcher.ChangeRollTouch -= RollTouchOff;
        WaterController.ChangeRollTouch -= RollTouchOff;
        WaterController.LastPipePullFromTower -= SpinOn;
        RetroFireManHandController.ThrowPipe -= TouchStart;
        SceneMessenger.Instance.Unsubscribe(this);
    }
    
    private void LastPipeInTower(SceneMessage message)
    {
        _lustPipeInTower = true;
    }

    private void LastPipeNotInTower(SceneMessage message)
    {
        _lustPipeInTower = false;
    }
    
    private void DisableDoorTrigger(SceneMessage message)
    {
        // Only the flag clears; an already active door trigger stays active, but TouchStart will
        // no longer reopen it.
        _isDoorOpenOnStart = false;
    }

    private void EnableDoorTrigger(SceneMessage message)
    {
        _isDoorOpenOnStart = true;
        // Activates the trigger immediately rather than waiting for the next release.
        _doorCatchTrigger.SetActive(true);
    }

    private void LustPipeInHand()
    {
        _lastPipeInHand = true;
        (Camera.main).GetComponent<Ortho2dCamera>().DeactivateScroll();
        return;
    }

    private void TouchStart()
    {
        if (!_touch)
        {
            return;
        }

        // SpinOn leaves _lastPipeInHand alone, so exactly one of these two branches runs per call.
        if (!_lastPipeInHand)
        {
            SpinOn();
        }

        if (_lastPipeInHand)
        {
            Camera.main.GetComponent<Ortho2dCamera>().ActivateScroll();
            if (LastPipeNotTakedByHand != null)
            {
                LastPipeNotTakedByHand();
            }
            SceneMessenger.Instance.Send("unBrakeCar", this, null);
            SceneMessenger.Instance.Send(_unKinemateCarMessage, null);
            SceneMessenger.Instance.Send("OnFollowPlayer", this, null);
            _handCatchTrigger.enabled = false;
            _lastPipe.collider.enabled = true;
            _hydrants.enabled = true;
            // Turning kinematic off and reparenting under _bonesTransform hands the pipe back to
            // physics.
            _lastPipe.rigidbody.isKinematic = false;
            _lastPipe.transform.parent = _bonesTransform;
            // Cleared last, so the next touch takes the SpinOn branch.
            _lastPipeInHand = false;
            _hand.transform.eulerAngles = new Vector3(0, 0, 0);
            _fireMan.tag = "Untagged";
            _waterEmitter.maxEmission = 0;
            // The door trigger is reopened only while the door is marked open.
            if (_doorCatchTrigger != null && _isDoorOpenOnStart)
            {
                _doorCatchTrigger.SetActive(true);
                _doorCatchTrigger.collider.enabled = true;
            }
        }
    }

    private void SpinOff()
    {
        // Relies on Start having created _audioSource.
        _audioSource.Stop();
        // Freezing Z rotation as well holds the roll still once Update stops driving it.
        rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
        _spin = false;
        _pipeCatcher.enabled = false;
    }

    private void SpinOn()
    {
        // While the last pipe is in the tower, the roll cannot restart.
        if (!_lustPipeInTower)
        {
            _pipeCatcher.enabled = true;
            _audioSource.Play();
            // Leaves only Z rotation free, which is the axis Update drives.
            rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            _spin = true;
        }
    }

    private void RollTouchOff()
    {
        _touch = false;
    }

    private void RollTouchOn()
    {
        _touch = true;
    }
    
    private void Update()
    {
        if (!_spin)
        {
            return;
        }

        // Set every frame so that collisions cannot slow the roll; the default (0, 0, -3) is -3
        // radians per second about Z.
        rigidbody.angularVelocity = _angularRollVelocity;
    }

    private void Start()
    {
        _pipes.SetActive(true);
        _hingeJoint = gameObject.GetComponents<HingeJoint>();
        // Needs at least two HingeJoints on this object; the one at index 1 is joined to the first
        // pipe.
        _hingeJoint[1].connectedBody = _firstPipe;
        _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.loop = true;
        _audioSource.rolloffMode = AudioRolloffMode.Linear;
        // Linear rolloff makes the roll sound fade to silence at 500 units.
        _audioSource.maxDistance = 500;
        _audioSource.volume = 0.7f;
        if (_rollSound != null)
        {
            _audioSource.clip = _rollSound;
        }

		// Builds a one-bit mask for the Ground layer; for example, layer 8 gives 1 << 8 = 256.
		_fireBlockMask = 1 << LayerMask.NameToLayer(_fireBlockMaskName);
		// Keeps EasyTouch's pickable layers as they were at startup.
		_easyTouchInitMask = EasyTouch.instance.pickableLayers;
    }
}
