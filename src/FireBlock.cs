/*
 * Builds up a sideways push on a body with each collision call; the push grows with quick repeated
 * calls and fades after longer gaps.
 */
using UnityEngine;

public class FireBlock : MonoBehaviour
{
    const float TimeLimit = 0.5f;

    private float _contactForce;
    private float _lastCollisionTime;

    private float _deltaTime;

    private Rigidbody _rigidbody;

    protected void Awake()
    {
        // Uses an existing Rigidbody or adds one, so Collision has a body to push.
        _rigidbody = rigidbody ?? gameObject.AddComponent<Rigidbody>();
    }

    public void Collision()
    {
        if (_rigidbody == null)
        {
            return;
        }

        float currentTime = Time.time;

        // On the first call, last time is zero and is set to now, so the gap is 0 and no force
        // builds.
        if (Mathf.Abs(_lastCollisionTime) < 0.0001f)
        {
            _lastCollisionTime = Time.time;
        }

        _deltaTime = currentTime - _lastCollisionTime;

        // The push uses the force built before this call. Calls 0.2 seconds apart add 0.2 each
        // time; a 1-second gap removes 1, down to 0.
        _rigidbody.AddForce(_contactForce*_rigidbody.mass, 0, 0);

        if (_deltaTime > TimeLimit)
        {
            _contactForce = _contactForce - _deltaTime > 0 ? _contactForce - _deltaTime : 0;
        }
        else
        {
            _contactForce += _deltaTime;
        }

        _lastCollisionTime = currentTime;
    }
}
