using System.Collections;
using UnityEngine;

/// <summary>
/// Water audio controller is an emitter controller. Controls emitter emission and controll plays and stops audio, if
/// particle emitter stops to emit, at once audio playng stops, but water sound makes no sense. Emitter stops emit with delay,
/// that is why water sound smoothly decreasing volume and finishes.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(ParticleEmitter))]
public class WaterAudioController : MonoBehaviour
{
    [SerializeField] private AudioClip _waterSound;

    private AudioSource _audioSource;
    private ParticleEmitter _emitter;
    private bool _audioIsPlayingNow;
    [SerializeField] private float _decreaseVolumeTimeStep = 0.01f;
    [SerializeField] private float _decreaseVolumeStep = 0.3f;

    protected void Start()
    {
        _audioSource = gameObject.GetComponent<AudioSource>();
        _emitter = gameObject.GetComponent<ParticleEmitter>();

        if ((_audioSource.clip != _waterSound) && (_waterSound != null))
        {
            _audioSource.clip = _waterSound;
        }
        _audioSource.loop = true;
    }

    protected void Update()
    {
        // A restart stops any running fade first and brings volume back to full.
        if (!_audioIsPlayingNow && _emitter.maxEmission > 0)
        {
            StopAllCoroutines();
            _audioSource.volume = 1;
            _audioIsPlayingNow = true;
            _audioSource.Play();
        }

        // Emission must be exactly zero to start the fade.
        if (_audioIsPlayingNow && _emitter.maxEmission == 0)
        {
            _audioIsPlayingNow = false;
            StartCoroutine(DecreaseVolume());
        }
    }

    /// <summary>
    /// With step 0.3 the volume goes 1, 0.7, 0.4, 0.1, then 0, so the fade takes four steps.
    /// </summary>
    protected IEnumerator DecreaseVolume()
    {
        while (_audioSource.volume > 0)
        {
            _audioSource.volume -= _decreaseVolumeStep;
            // A wait shorter than one frame still lasts one frame, so the fade runs for about four
            // frames.
            yield return new WaitForSeconds(_decreaseVolumeTimeStep);
        }
    }
}
