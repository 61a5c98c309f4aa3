/*
 * Each physics step, turns this wheel about its X axis by the car's horizontal velocity times
 * _coef, so the wheel spins with the car's motion.
 */
using UnityEngine;

public class LazyWheelTurner : MonoBehaviour {

    [SerializeField]
    private Rigidbody _carRigidBody;
    [SerializeField]
    private float _coef;

    private void FixedUpdate() {
        transform.Rotate(_carRigidBody.velocity.x * _coef, 0, 0);
    }
}
