/*
 * Tracks a water level that rises by one on each WaterLineUp from ValveController. Each step
 * shrinks the sprite by 0.01 in y and reports the new level through WaterLine. At level 499 it
 * plays a sound and disconnects the pipe 0.1 s later. At 500 the level stops, and each call
 * instead bobs the sprite between about 2.2 and 2.37 in y. Disconnecting is also reached from the
 * _disconnectPipeMessage scene message. It releases the pipe, car and roll from kinematic mode,
 * briefly deactivates the tower catcher, raises ChangeRollTouch and LastPipePullFromTower, and
 * enables the pipe colliders.
 */
using UnityEngine;

public class WaterController : MonoBehaviour
{
    public delegate void EventWaterLine(float _waterLine);
    public static event EventWaterLine WaterLine;
    public delegate void EventHandler();
    public static event EventHandler ChangeRollTouch;
    public static event EventHandler LastPipePullFromTower;

    [SerializeField]
    private GameObject _towerCatcher;
    [SerializeField]
    private Rigidbody _lastPipe;
    [SerializeField]
    private Rigidbody _car;
    [SerializeField]
    private Collider _handCatcher;
    [SerializeField]
    private Collider _pipeCover;
    [SerializeField]
    private Collider _pipeTweaker;
    [SerializeField]
    private Collider _regulator;
    [SerializeField]
    private Collider _pipePuller;
    [SerializeField]
    private Rigidbody _rollRigidbody;
    private float _waterLine;
    private tk2dSprite _waterSprite;
    [SerializeField]
    private string _messageLastPipeInTower = "LastPipeNotInTower";
    [SerializeField]
    private string _disconnectPipeMessage = "DisconnectPipe";
    private float _sign = 1f;
   
    void OnEnable()
    {

        ValveController.WaterLineUp += WaterLineDown;
        
        SceneMessenger.Instance.Subscribe(_disconnectPipeMessage, DisconnectPipe);
    }

    void OnDisable()
    {
        ValveController.WaterLineUp -= WaterLineDown;

        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDestroy()
    {
        ValveController.WaterLineUp -= WaterLineDown;

        SceneMessenger.Instance.Unsubscribe(this);
    }


    void WaterLineDown()
    {
        // Exact float comparison holds because the level moves only in whole steps of 1 from 0.
        if (_waterLine == 500f)
        {
            _waterSprite.scale = new Vector3(_waterSprite.scale.x, _waterSprite.scale.y + _sign * 0.007f, _waterSprite.scale.z);

            // Each call moves scale.y by 0.007, and _sign flips at the bounds, so the sprite
            // pulses while the valve keeps turning.
            if (_waterSprite.scale.y > 2.37f)
            {
                _sign = -1f;
            }
            if (_waterSprite.scale.y < 2.2f)
            {
                _sign = 1f;
            }
            return;
        }

        // 499 is checked before the increment, so the disconnect is scheduled on the call that
        // brings the level to 500.
        if (_waterLine == 499)
        {
            audio.Play();
            Invoke("DisconnectPipe", 0.1f);
        }
        
        _waterLine++;
        _waterSprite.scale = new Vector3(_waterSprite.scale.x, _waterSprite.scale.y - 0.01f, _waterSprite.scale.z);
        if (WaterLine != null)
        {
            WaterLine(_waterLine);
        }
    }

    
    /// <summary>
    /// The scene message path plays the same sound and schedules the same delayed disconnect as
    /// reaching level 499.
    /// </summary>
    private void DisconnectPipe(SceneMessage message)
    {
        audio.Play();
        Invoke("DisconnectPipe", 0.1f);
    }

    private void DisconnectPipe()
    {
        SceneMessenger.Instance.Send(_messageLastPipeInTower);
        _lastPipe.rigidbody.isKinematic = false;
        _towerCatcher.SetActive(false);
        // The tower catcher is reactivated 1 s later.
        Invoke("EnableTowerCatcher", 1f);
        _car.isKinematic = false;


        ChangeRollTouch();
        LastPipePullFromTower();

        _pipeCover.enabled = true;
        _pipeTweaker.enabled = true;
        _regulator.enabled = true;
        _rollRigidbody.isKinematic = false;
        // _pipePuller may be left unassigned; when set, it is turned off.
        if (_pipePuller != null)
        {
            _pipePuller.enabled = false;
        }
    }

    private void EnableTowerCatcher()
    {
        _towerCatcher.SetActive(true);
    }
    
    void Start()
    {
        _waterLine = 0;
        _waterSprite = GetComponent<tk2dSprite>();
    }
}
