/*
 * Runs a fire made of fire and smoke particle systems with a sound that fades out. Start and stop
 * come by configurable messages, subscribed while enabled. Starting ramps emission up over time
 * and restores the volume captured in Awake. Stopping zeroes the fire's emission, and Update then
 * fades the audio in steps.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class FireController : MonoBehaviour 
{
    [SerializeField] 
    private ParticleSystem _fire;
    [SerializeField] 
    private ParticleSystem _smoke;

    [SerializeField]
    private string _startFire = "startFire";

    [SerializeField]
    private string _stopFire = "stopFire";

    [SerializeField]
    private bool _firingByDefault = true;
    [SerializeField]
    private float _decreaseVolumeTimeStep = 0.1f;
    [SerializeField]
    private float _decreaseVolumeStep = 0.2f;

    private AudioSource _audioSource;

    private float _volume;

    protected void Awake()
    {
        // Unassigned systems are taken from direct children named "Fire" and "Smoke", so those
        // children must exist.
        if(_fire == null)
        {
            _fire = FindChildByName("Fire").GetComponent<ParticleSystem>();
        }

        if (_smoke == null)
        {
            _smoke = FindChildByName("Smoke").GetComponent<ParticleSystem>();
        }

        // The Inspector volume is kept so that a restarted fire can restore it.
        _volume = audio.volume;
    }

    protected void Start()
    {
        _audioSource = gameObject.GetComponent<AudioSource>();

        // A fire that is off by default is stopped in Start; its zero emission makes Update fade
        // the sound straight away.
        if (!_firingByDefault)
        {
            StopFire(null);
        }
    }

    protected GameObject FindChildByName(string name)
    {
        GameObject result = null;
        Transform goTransform = gameObject.transform;

        for (int i = 0; i < goTransform.childCount; i++)
        {
            GameObject childGO = goTransform.GetChild(i).gameObject;

            if (childGO.name == name)
            {
                result = childGO;
                break;
            }
        }

        return result;
    }

	void OnEnable ()
	{
        SceneMessenger.Instance.Subscribe(_startFire, StartFire);
        SceneMessenger.Instance.Subscribe(_stopFire, StopFire);
	}

	void OnDisable ()
	{
        SceneMessenger.Instance.Unsubscribe(this);
	}

	void OnDestroy()
	{
        SceneMessenger.Instance.Unsubscribe(this);
	}

    public void StartFire(SceneMessage message)
    {
        StartCoroutine("SmoothStartFire");
    }

    IEnumerator SmoothStartFire()
    {
        _fire.Play();
        _smoke.Play();
        // A fire stopped or put out earlier faded its sound; it comes back with the fire.
        audio.volume = _volume;

        _fire.emissionRate = 0.5f;
        _smoke.emissionRate = 0.5f;

        // Emission goes from 0.5 to 4.5 in 0.5 steps, each held 3 seconds: 9 steps, about 27
        // seconds, and then it stays at 4.5.
        float rate = 0.5f;
        while (rate < 5)
        {
            _fire.emissionRate = rate;
            _smoke.emissionRate = rate;
            yield return new WaitForSeconds(3);

            rate += 0.5f;
        }

        yield break;
    }

    protected void Update()
    {
        // Checks every frame; while the fire's emission is zero, a fade coroutine is started.
        if (_fire.emissionRate <= 0)
        {
            StartCoroutine(DecreaseVolume());
        }
    }

    protected IEnumerator DecreaseVolume()
    {
        // With a step of 0.2 every 0.1 seconds, a volume of 1 reaches zero in 5 steps, about half
        // a second.
        while (_audioSource.volume > 0)
        {
            _audioSource.volume -= _decreaseVolumeStep;
            yield return new WaitForSeconds(_decreaseVolumeTimeStep);
        }
    }

    /// <summary>
    /// Zero emission lets Update fade the sound out.
    /// </summary>
    public void StopFire(SceneMessage message)
    {
        _fire.emissionRate = 0;
        _fire.Stop();
        _smoke.Stop();
        _fire.Clear();
        _smoke.Clear();
    }
}
