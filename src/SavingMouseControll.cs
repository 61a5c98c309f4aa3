/*
 * Plays a scripted sprite sequence for a character. From Start it blinks on a timer, and it plays
 * the Salvation animation when LadderController raises LetSaveYourself. A touch swaps in fail
 * frames, fires particles and starts a chain of timed steps: FailStart, then FailContinue 1 s
 * later, then Pirate 4 s after that. The blink alternates the body sprite between the two frame
 * ids in _winkingStateOne and _winkingStateTwo, and later steps change that pair.
 */
using UnityEngine;

public class SavingMouseControll : MonoBehaviour
{
    [SerializeField]
    private string _failStartMessage;

    [SerializeField]
    private GameObject _eye;

    [SerializeField]
    private GameObject _nose;

    [SerializeField]
    private GameObject _mustsche;

    [SerializeField]
    private GameObject _mouth;

    [SerializeField]
    private ParticleSystem _dust;

    [SerializeField]
    private ParticleSystem _explosionFire;

    [SerializeField]
    private GameObject _house;

    [SerializeField]
    private GameObject[] _hands;

    private int _winkingStateOne;

    private int _winkingStateTwo;

    private tk2dSprite _houseSprite;

    private tk2dSprite _mouthSprite;

    private tk2dSprite _mouseSprite;

    private Animation _animation;

    private void OnEnable()
    { 
        LadderController.LetSaveYourself += SaveYourself;
        EasyTouch.On_TouchStart += TouchStart;
    }

    private void OnDisable()
    {
        LadderController.LetSaveYourself -= SaveYourself;
        EasyTouch.On_TouchStart -= TouchStart;
    }

    private void OnDestroy()
    {
        LadderController.LetSaveYourself -= SaveYourself;
        EasyTouch.On_TouchStart -= TouchStart;
    }

    private void Start()
	{
		_animation = GetComponent<Animation>();
        _mouseSprite = GetComponent<tk2dSprite>();
        _mouthSprite = _mouth.GetComponent<tk2dSprite>();
        _houseSprite = _house.GetComponent<tk2dSprite>();
        // Blinking begins after 1 s and repeats every 2 s. The frame pair is set on the next
        // lines, before the first blink fires.
        InvokeRepeating("Winking", 1, 2);
        _winkingStateOne = 15;
        _winkingStateTwo = 16;
        _eye.renderer.enabled = false;
        _nose.renderer.enabled = false;
        _mustsche.renderer.enabled = false;
        _mouth.renderer.enabled = false;
    }

    private void HandMoving()
    {
        _animation.Play();
    }

    /// <summary>
    /// One blink is two swaps 0.1 s apart. Starting from _winkingStateOne, the sprite flips to the
    /// second frame and back. From any other id it ends on _winkingStateTwo.
    /// </summary>
    private void Winking()
    {
        Invoke("ChangeSprite", 0.1f);
        Invoke("ChangeSprite", 0.2f);
    }

    private void SaveYourself()
    {
        animation.Play("Salvation");
    }

    private void InActive()
    {
        gameObject.SetActive(false);
    }

    private void ChangeSprite()
    {
        if (_mouseSprite.spriteId == _winkingStateOne)
        {
            _mouseSprite.spriteId = _winkingStateTwo;
        }
        else
        {
            _mouseSprite.spriteId = _winkingStateOne;
        }
    }

    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            // Frame 14, ten fire particles and house frame 2 show the failed state at once, ahead
            // of the timed chain.
            _mouseSprite.spriteId = 14;
            _explosionFire.Emit(10);
            _houseSprite.spriteId = 2;
            FailStart();
        }
    }

    private void FailStart()
    {
        // Stops the repeating blink and its pending swaps so they cannot overwrite the fail frames.
        CancelInvoke("Winking");
        CancelInvoke("ChangeSprite");
        CancelInvoke("HandMoving");
        // FailContinue runs after 1 s and schedules Pirate 4 s later, so the eye appears 5 s after
        // the touch.
        Invoke("FailContinue", 1);
        // Shows every object in _hands.
        foreach (GameObject hand in _hands)
        {
            hand.renderer.enabled = true;
        }
    }

    private void FailContinue()
    {
        _mouseSprite.spriteId = 4;
        Invoke("Pirate", 4);   
    }

    private void Pirate()
    {
        animation.Play("EyeMoving");
        _mouseSprite.spriteId = 3;
        _eye.renderer.enabled = true;
    }

    /// <summary>
    /// Hides the eye and restarts blinking with frames 9 and 4. Apchxi, scheduled 2 s later,
    /// cancels that blink again.
    /// </summary>
    private void Cowboy()
    {
        _eye.renderer.enabled = false;
        _mouseSprite.spriteId = 9;
        InvokeRepeating("Winking", 1, 2);
        _winkingStateOne = 9;
        _winkingStateTwo = 4;
        Invoke("Apchxi", 2);
    }

    private void Apchxi()
    {
        _mouseSprite.spriteId = 1;
        _nose.renderer.enabled = true;
        _mustsche.renderer.enabled = true;
        _animation.Play("Sneezing");
        _mouth.renderer.enabled = true;
        CancelInvoke("Winking");
    }

    private void WidelyOpenMouth()
    {
        _mouseSprite.spriteId = 5;
        _mouthSprite.spriteId = 10;
    }

    private void OpenMouth()
    {
        _mouseSprite.spriteId = 2;
        _nose.renderer.enabled = false;
        _mustsche.renderer.enabled = false;
        _mouthSprite.spriteId = 7;
        // Explosion follows 0.2 s later. It restarts blinking after 3 s with frames 14 and 4.
        Invoke("Explosion", 0.2f);
    }

    private void Explosion()
    {
        _dust.Emit(5);
        _mouseSprite.spriteId = 14;
        _mouth.renderer.enabled = false;
        InvokeRepeating("Winking", 3, 2);
        _winkingStateOne = 14;
        _winkingStateTwo = 4;
    }
}
