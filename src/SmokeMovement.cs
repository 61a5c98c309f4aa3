/*
 * Makes a smoke puff wobble: after a random delay of up to 5 seconds, each frame moves its local
 * position by sin(t) times _cX and cos(t) times _cY, which traces a small loop. Stop freezes it
 * where it is.
 */
using UnityEngine;

public class SmokeMovement : MonoBehaviour
{
    private float _time = 0;
    private float _delay;
    private bool _active = true;
    private float _cX = 0.0005f;
    private float _cY = 0.0005f;

    public void Stop()
    {
        _active = false;
    }

    void OnEnable()
    {
        _delay = Random.Range(0f, 5f);
        // Each enable scales each amplitude to between 0 and 2 times its current value.
        _cX += Random.Range(-1f * _cX, _cX);
        _cY += Random.Range(-1f * _cY, _cY);
        // Random.Range(0, 10) returns 0 to 9, so the check below 5 keeps the sign half the time
        // and flips it otherwise.
        _cX = (Random.Range(0, 10) < 5) ? _cX : -1f * _cX;
        _cY = (Random.Range(0, 10) < 5) ? _cY : -1f * _cY;
    }

    void Update () 
    {
        if (_active)
        {
            _time += Time.deltaTime;
            if (_time > _delay)
                transform.localPosition = new Vector3(transform.localPosition.x + Mathf.Sin(_time) * _cX, transform.localPosition.y + Mathf.Cos(_time) * _cY, transform.localPosition.z);
        }
    }
}
