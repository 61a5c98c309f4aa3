/*
 * Drives a mouse character with three kinds of output: legacy Animation clips for panic at start
 * and a happy sequence on rescue, tk2dSpriteAnimator clips on the head and feet sprites, and panic
 * or happy sounds on its AudioSource. The PlayClip and PlaySound methods are public and are not
 * called from within this class.
 */
using UnityEngine;

public class Mouse1Controller : MonoBehaviour 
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
        animation.Play("m1-panic");
    }
    /// <summary>
    /// Stop clears the current clip before Play; each PlayQueued clip starts after the one before
    /// it ends, so the happy clip plays twice in a row, then run, then happy2.
    /// </summary>
    public void Rescued()
    {
        animation.Stop();
        animation.Play("m1-happy");
        animation.PlayQueued("m1-happy");
        animation.PlayQueued("m1-run");
        animation.PlayQueued("m1-happy2");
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
        // Jump puts the feet at a different fixed local height from the one that FeetDefault and
        // FeetUp share.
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
        _feet.transform.localPosition = new Vector3(_feet.transform.localPosition.x, -0.3145764f, _feet.transform.localPosition.z);
        _feet.GetComponent<tk2dSpriteAnimator>().Play("FeetDefault");
    }
    public void PlayClipFeetUp()
    {
        _feet.transform.localPosition = new Vector3(_feet.transform.localPosition.x, -0.3145764f, _feet.transform.localPosition.z);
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
        // The happy sound plays at most once for the life of this component; the panic sound has
        // no such limit.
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
