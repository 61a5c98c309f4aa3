using System;
using UnityEngine;

/// <summary>
/// The car's engine: it runs while none of the car's doors that affect the engine is open. OnEngineStart
/// or OnEngineStop is raised at start and whenever that changes.
/// </summary>
public class CarEngine : MonoBehaviour
{
    public static event Action OnEngineStart;
    public static event Action OnEngineStop;

    /// <summary>
    /// Speed up to which CarButtonController gives the car its extra push.
    /// </summary>
    public float _MaxSpeed = 10f;

    /// <summary>
    /// The car's doors, each a component implementing IDoor.
    /// </summary>
    [SerializeField]
    private MonoBehaviour[] _doors = new MonoBehaviour[0];

    private bool _running;

    private void Start()
    {
        _running = CanRun();
        Raise();
    }

    private void Update()
    {
        if (CanRun() != _running)
        {
            _running = !_running;
            Raise();
        }
    }

    private bool CanRun()
    {
        foreach (MonoBehaviour door in _doors)
        {
            IDoor d = door as IDoor;
            if (d != null && d.GetAffectsEngine() && d.GetDoorState())
            {
                return false;
            }
        }
        return true;
    }

    private void Raise()
    {
        Action handler = _running ? OnEngineStart : OnEngineStop;
        if (handler != null)
        {
            handler();
        }
    }
}
