/*
 * Drives the second mouse character with three kinds of output: legacy Animation clips for panic
 * at start and a longer happy sequence on rescue, tk2dSpriteAnimator clips on the head and feet
 * sprites, and panic or happy sounds on its AudioSource. The PlayClip and PlaySound methods are
 * public and are not called from within this class.
 */
using UnityEngine;

public class Mouse2Controller : MonoBehaviour 
{
    [SerializeField]
    private GameObject _head;
    [SerializeField]
    private GameObject _feet;
    [SerializeField]
    private AudioClip _panicSound;
    [SerializeField]
    private AudioClip _happySound;

    private bool _happySoundPlayedOnce = false;

    void Start () 
    {
        Panic();
    }

    void Update () 
    {
    }

    public void Panic()
    {
        animation.Play("m2-panic");
    }
    /// <summary>
    /// Stop clears the current clip; the queued clips then play in order after one another: happy
    /// twice, slide, happy2, and finally runAway.
    /// </summary>
    public void Rescued()
    {
        animation.Stop();
        animation.Play("m2-happy");
        animation.PlayQueued("m2-happy");
        animation.PlayQueued("m2-slide");
        animation.PlayQueued("m2-happy2");
        animation.PlayQueued("m2-runAway");
    }

    public void PlayClipSmileWinking()
    {
       _head.GetComponent<tk2dSpriteAnimator>().Play("SmileWink");
    }
    public void PlayClipSadWinking()
    {
        _head.GetComponent<tk2dSpriteAnimator>().Play("SadWink");
    }
    public void PlayClipJump()
    {
        // Jump uses its own fixed feet height; FeetDefault and FeetUp share a different one,
        // unlike the values used for the first mouse.
        _feet.transform.localPosition = new Vector3(_feet.transform.localPosition.x, -0.3047956f, _feet.transform.localPosition.z);
        _feet.GetComponent<tk2dSpriteAnimator>().Play("Jump");
    }
    public void PlayClipRun()
    {
        _feet.GetComponent<tk2dSpriteAnimator>().Play("Run");
    }
    public void PlayClipFeetDefault()
    {
        // Moves the feet back to the shared height, in case Jump left them at its own.
        _feet.transform.localPosition = new Vector3(_feet.transform.localPosition.x, -0.30797f, _feet.transform.localPosition.z);
        _feet.GetComponent<tk2dSpriteAnimator>().Play("FeetDefault");
    }
    public void PlayClipFeetUp()
    {
        _feet.transform.localPosition = new Vector3(_feet.transform.localPosition.x, -0.30797f, _feet.transform.localPosition.z);
        _feet.GetComponent<tk2dSpriteAnimator>().Play("FeetUp");
    }
 
    public void PlaySoundPanic()
    {
        // Any clip still playing is stopped, then the panic clip is set up to play once, not loop.
        if (audio.isPlaying)
            audio.Stop();
        audio.clip = _panicSound;
        audio.loop = false;
        audio.playOnAwake = false;
        audio.Play();
    }
    public void PlaySoundHappy()
    {
        // The happy sound plays at most once for the life of this component; the panic sound can
        // play again on every call.
        if (!_happySoundPlayedOnce)
        {
            if (audio.isPlaying)
                audio.Stop();
            audio.clip = _happySound;
            audio.loop = false;
            audio.playOnAwake = false;
            audio.Play();
            _happySoundPlayedOnce = true;
        }
    }
}
