/*
 * Runs a timed explosion sequence. A scene message starts a seven-second delay, and then smoke,
 * fire and sound play, the TNT is hidden, and the confetti bodies are shown and blown outward.
 * Later the confetti colliders are turned off and the confetti objects are destroyed. Each step
 * schedules the next with Invoke by method name, so those strings must keep matching the method
 * names.
 */
using UnityEngine;

public class ConfettiControll : MonoBehaviour
{
    [SerializeField]
    private Transform _point;

    [SerializeField]
    private Rigidbody[] _confetti;

    [SerializeField]
    private GameObject _tnt;

    [SerializeField]
    private ParticleSystem _smoke;

    [SerializeField]
    private ParticleSystem _fire;

    [SerializeField]
    private ParticleSystem _explosionFire;


    [SerializeField]
    private string _sparrowMustFlyMessage = "SparrowMustFlyMessage";

    void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_sparrowMustFlyMessage, StartExplosion);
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
    /// Timeline from the message at 0 s: explosion at 7 s, TNT hidden at 7.05 s, confetti colliders
    /// off at 8 s, confetti destroyed at 18 s.
    /// </summary>
    void StartExplosion(SceneMessage message)
    {
		Invoke("Explosion", 7f);
	}

    void Explosion()
    {
		_smoke.Emit(1);
		Invoke("TntDisable", 0.05f);
        _explosionFire.Emit(1);

        audio.Play();

        _fire.enableEmission = false;

        foreach (Rigidbody confetti in _confetti)
        {
            confetti.renderer.enabled = true;
            // Each confetti body is made visible and pushed away from _point with force 4000 and
            // radius 2.
            confetti.AddExplosionForce(4000f, _point.position, 2f);
        }
        

        Invoke("DisableCollider", 1f);
    }

	void TntDisable()
	{
		_tnt.renderer.enabled = false;
	}

    /// <summary>
    /// Runs one second after the blast and schedules destruction of the confetti 10 s later.
    /// </summary>
    void DisableCollider()
    {
        foreach (Rigidbody confetti in _confetti)
        {
            confetti.collider.enabled = false;
        }

		Invoke("DestroyConfetti", 10f);
    }

	void DestroyConfetti()
	{
		foreach (Rigidbody confetti in _confetti)
		{
			Destroy(confetti.gameObject);
		}
	}
}
