/*
 * Pushes the last pipe down with a force of 200 every 0.01 s, starting 2 s after Start, until the
 * repeat is cancelled at 3.1 s.
 */
using UnityEngine;

public class Tensioner : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _lastPipe;

    private void Start()
    {
        InvokeRepeating("StretchHosePipe", 2, 0.01f);
        Invoke("CancelStretch", 3.1f);
    }

    void StretchHosePipe()
    {
        _lastPipe.AddForce(0, -200, 0);
    }

    void CancelStretch()
    {
        CancelInvoke("StretchHosePipe");
    }
}
