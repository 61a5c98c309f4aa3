/*
 * Plays a bird's looping panic or happy animation and sound after a short random delay. Start and
 * Panic arm the panic state, Rescued arms the happy one, and Update applies whichever was armed
 * once the timer passes the delay.
 */
using UnityEngine;

public class ExhausterCarBirdController : MonoBehaviour 
{
    [SerializeField] private AudioClip _happySound;
    [SerializeField] private AudioClip _panicSound;

    private float _time;
    private bool _activate;
    private bool _panic = true;
    private float _delay = 10;

    private void Start()
    {
        Panic();
    }

    public void Panic()
    {
        _activate = true;
        _time = 0;
        _delay = Random.Range(0f, 2f);
        _panic = true;
    }

    public void Rescued()
    {
        _activate = true;
        _time = 0;
        _delay = Random.Range(0f, 2f);
        _panic = false;
    }

    private void Update ()
    {
        _time += Time.deltaTime;

        // Both setters zero the timer and pick a delay in 0–2 s, e.g. 1.3. The clip starts on the
        // first frame with time at or past 1.3, then _activate is cleared so it is not restarted
        // every frame.
        if (_activate && _time >= _delay)
        {
            if (_panic)
            {
                animation.Play("BirdPanic");

                audio.Stop();
                audio.loop = true;
                audio.clip = _panicSound;
                audio.Play();
            }
            else
            {
                animation.Play("BirdHappy");

                audio.Stop();
                audio.loop = true;
                audio.clip = _happySound;
                audio.Play();
            }

            _activate = false;
        }
    }
}
