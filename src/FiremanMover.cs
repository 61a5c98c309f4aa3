/*
 * Brings the fireman's collider-bearing object forward or back in depth while it is inside this
 * trigger. On entering, both the fireman and the trigger move to the fireman's starting z minus
 * _deltaZ. On leaving, each returns to its own starting z.
 */
using UnityEngine;

public class FiremanMover : MonoBehaviour {

    [SerializeField]
    private GameObject _fireman;
    [SerializeField]
    private float _deltaZ;

    private Collider _firemanCollider;
    private Transform _firemanTransform;
    private float _initialZPos;
    private float _moveZPos;
    private Transform _triggerTransform;
    private float _initialTriggerZ;

    // Use this for initialization
    void Start () {
        _firemanTransform = _fireman.GetComponent<Transform>();
        _firemanCollider = _fireman.GetComponent<Collider>();
        _triggerTransform = gameObject.transform;
        _initialZPos = _firemanTransform.position.z;
        _initialTriggerZ = _triggerTransform.position.z;
        // For example, a fireman at z 0 with _deltaZ 2 moves to z -2, and the trigger moves to -2
        // as well.
        _moveZPos = _initialZPos - _deltaZ;
	}

    void OnTriggerEnter(Collider collider)
    {
        if (collider == _firemanCollider)
        {
            _firemanTransform.position = new Vector3(_firemanTransform.position.x, _firemanTransform.position.y, _moveZPos);
            // The trigger follows the fireman so that it still contains him after the move and no
            // exit fires at once.
            _triggerTransform.transform.position = new Vector3(_triggerTransform.position.x, _triggerTransform.position.y, _moveZPos);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider == _firemanCollider)
        {
            _firemanTransform.position = new Vector3(_firemanTransform.position.x, _firemanTransform.position.y, _initialZPos);
            _triggerTransform.transform.position = new Vector3(_triggerTransform.position.x, _triggerTransform.position.y, _initialTriggerZ);
        }
    }
}
