/*
 * Switches the car's rigidbody between kinematic and physics-driven. Two scene messages, whose
 * names are set in the inspector, trigger the switch, and the handlers stay subscribed while the
 * component is enabled.
 */
using UnityEngine;

public class CarController : MonoBehaviour
{
    [SerializeField]
    private string _kinemateCarMessage = "KinemateCar";

    [SerializeField]
    private string _unKinemateCarMessage = "UnKinemateCar";

    void Start()
    {
        
    }

    void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_kinemateCarMessage, KinemateCar);
        SceneMessenger.Instance.Subscribe(_unKinemateCarMessage, UnKinemateCar);
    }

    void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    /// <summary>
    /// A kinematic body is not moved by physics. LustPipeController sends a message with this same
    /// default name when the last pipe is caught in the hand.
    /// </summary>
    void KinemateCar(SceneMessage message)
    {
        gameObject.rigidbody.isKinematic = true;
    }

    void UnKinemateCar(SceneMessage message)
    {
        gameObject.rigidbody.isKinematic = false;
    }
}
