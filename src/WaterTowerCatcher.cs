/*
 * Catches the last pipe in a tower. Its trigger collider is on only between PipeController's drag
 * start and drag finish events. When an object named like _lastPipe enters, it sends
 * _messageLastPipeInTower and stops the water. It makes the car, pipe and roll kinematic, snaps
 * the pipe to the catcher's x and y turned 180° about z, raises ChangeRollTouch and
 * LastPipeInTower, and enables the disconnecter's collider.
 */
using UnityEngine;

public class WaterTowerCatcher : MonoBehaviour 
{
    public delegate void EventHand();
    public static event EventHand LastPipeInTower;
    public static event EventHand ChangeRollTouch;

    [SerializeField]
    private GameObject _disconnecter;

    [SerializeField]
    private GameObject _lastPipe;

    [SerializeField]
    private GameObject _focusDot;

    [SerializeField]
    private Rigidbody _car;
    
    [SerializeField]
    private Rigidbody _rollRigidbody;

    [SerializeField]
    private ParticleEmitter _water;

    [SerializeField]
    private string _messageLastPipeInTower = "LastPipeInTower";

    private void OnEnable()
    {
        PipeController.PipeDragStart += EnableTrigger;
        PipeController.PipeDragFinish += DisableTrigger;
    }

    private void OnDisable()
    {
        PipeController.PipeDragStart -= EnableTrigger;
        PipeController.PipeDragFinish -= DisableTrigger;
    }

    private  void OnDestroy()
    {
        PipeController.PipeDragStart -= EnableTrigger;
        PipeController.PipeDragFinish -= DisableTrigger;
    }

    void EnableTrigger()
    {
        collider.enabled = true;
    }

    void DisableTrigger()
    {
        collider.enabled = false;
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Matching is by name, so any object sharing the last pipe's name triggers the catch.
        if (collider.gameObject.name == _lastPipe.name)
        {
            // With the default names, RollTouch subscribes to this message, so the next touch on
            // the roll sends the disconnect message.
            SceneMessenger.Instance.Send(_messageLastPipeInTower);
            _water.particleEmitter.maxEmission = 0;
            _car.isKinematic = true;
            ChangeRollTouch();
            // ValveController listens to LastPipeInTower. From then on its spray stays at 0 and
            // the score star can be earned.
            LastPipeInTower();

            _lastPipe.rigidbody.isKinematic = true;
            // Keeps the pipe's own z, so only x and y are aligned with the catcher.
            _lastPipe.transform.position = new Vector3(transform.position.x, transform.position.y, _lastPipe.transform.position.z);
            _lastPipe.transform.eulerAngles = new Vector3(0, 0, 180);
            _rollRigidbody.isKinematic = true;
            _disconnecter.collider.enabled = true;
        }
    }
}
