using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The water that puts fires out. It sits on the water's particle object (hydrant, fountain), so the
/// engine's OnParticleCollision reaches it with the object that the water hit. Each hit on a pair's fire
/// lowers that fire's emission; at 0 the fire is out and stops with its smoke, "ExtintionFinish" goes
/// out once with the pair as sender and OnExtintionFinish is raised with the fire's object.
/// </summary>
public class Extintion : MonoBehaviour
{
    /// <summary>
    /// A fire and its smoke; the fire's object carries the collider the water hits.
    /// </summary>
    [Serializable]
    public class FireSmokePair
    {
        [SerializeField]
        internal ParticleSystem Fire;
        [SerializeField]
        internal ParticleSystem Smoke;
    }

    /// <summary>
    /// Set or appended to by the scene controllers; empty, not null, until then.
    /// </summary>
    public FireSmokePair[] FireSmokePairs = new FireSmokePair[0];

    public event Action<GameObject> OnExtintionFinish;

    [SerializeField]
    private string _extintionFinishMessage = "ExtintionFinish";
    /// <summary>
    /// Emission taken off a fire by one water hit.
    /// </summary>
    [SerializeField]
    private float _extintionStep = 0.1f;

    private readonly List<FireSmokePair> _finished = new List<FireSmokePair>();

    private void OnParticleCollision(GameObject other)
    {
        foreach (FireSmokePair pair in FireSmokePairs)
        {
            if (pair.Fire.gameObject != other || _finished.Contains(pair) || !pair.Fire.isPlaying)
            {
                continue;
            }
            pair.Fire.emissionRate = Math.Max(0f, pair.Fire.emissionRate - _extintionStep);
            if (pair.Fire.emissionRate <= 0)
            {
                _finished.Add(pair);
                // Stopped, the fire stays out while FireController's growth raises its emission again.
                pair.Fire.Stop();
                pair.Smoke.Stop();
                SceneMessenger.Instance.Send(_extintionFinishMessage, pair);
                if (OnExtintionFinish != null)
                {
                    OnExtintionFinish(other);
                }
            }
        }
    }
}
