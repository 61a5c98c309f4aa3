/*
 * Pushes a car rigidbody with a velocity-change force while a named input button is held, or when
 * this object is touched. Touches count only after the engine has been running for 0.5 seconds.
 * The engine and touch events are subscribed in OnEnable and removed on disable or destroy.
 */
using UnityEngine;

public class CarButtonController : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _caRigidbody;
    [SerializeField]
    public Vector3 _force;
    [SerializeField]
    private bool _useCaMaxSpeed;

    private Vector3 _newXForce;
    public string ButtonName;
    private bool _carWorked;

    void OnEnable()
	{
		EasyTouch.On_TouchDown += On_TouchDown;

        CarEngine.OnEngineStart += CarWorked;
        CarEngine.OnEngineStop += CarDrowned;
	}
	void OnDisable ()
	{
        EasyTouch.On_TouchDown -= On_TouchDown;

        CarEngine.OnEngineStart -= CarWorked;
        CarEngine.OnEngineStop -= CarDrowned;
	}

	void OnDestroy()
	{
        EasyTouch.On_TouchDown -= On_TouchDown;

        CarEngine.OnEngineStart -= CarWorked;
        CarEngine.OnEngineStop -= CarDrowned;
	}

    void CarWorked()
    {
        // The delay is cancelled by CarDrowned, so an engine that stops within half a second never
        // enables touch.
        Invoke("SetCarWorked", 0.5f);
    }

    void CarDrowned()
    {
        CancelInvoke("SetCarWorked");
        _carWorked = false;
    }

    void SetCarWorked()
    {
        _carWorked = true;
    }

    private void Update()
    {
        // An empty name turns off the button path; that path, unlike touch, does not check
        // _carWorked.
        if (ButtonName == string.Empty)
        {
            return;
        }

        if (Input.GetButton(ButtonName))
        {
            Move();
        }
    }

    private void Move()
    {
        // limit speed
        if (_useCaMaxSpeed == true)
        {
            // Below the engine's max speed, one call applies _force times 3 and then _force again,
            // four times _force in all. At or above the cap it returns without any push.
            if (Mathf.Abs(_caRigidbody.velocity.x) < Mathf.Abs(_caRigidbody.gameObject.GetComponent<CarEngine>()._MaxSpeed))
            {
                _caRigidbody.AddForce(_force * 3f, ForceMode.VelocityChange);
            }
            else
            {
                return;
            }
        }

        _caRigidbody.AddForce(_force, ForceMode.VelocityChange);
    }

	void On_TouchDown(Gesture gesture)
	{
        if (gesture.pickObject == gameObject && _carWorked == true)
        {
            Move();
        }
	}
}
