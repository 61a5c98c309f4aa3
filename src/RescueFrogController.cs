/*
 * Feeds candy to a frog through a chain of sprite animations and wins after enough candies. A
 * catch message starts the tongue-out clip. As each clip completes, its callback sets the next one
 * and starts the next step: tongue in with the candy tweened into the mouth, then chewing with a
 * score increment, then removal of the candy. _eating blocks new catches until the chain ends, and
 * the win check runs at the end of each chain.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using tk2dRuntime.TileMap;

public class RescueFrogController : MonoBehaviour {
	[SerializeField]
	private AudioClip _candyCatch;
	[SerializeField]
	private AudioClip _chewing;
	[SerializeField]
	private AudioClip _jumping;
	private AudioSource _audioSource;
	private GameObject _frogSprite;
	private GameObject _frogToungueSprite;
	private GameObject _currentCandy;
	private Vector3 _frogsMouth;
	/// <summary>
	/// Counted when a candy is caught, not when it is eaten, but compared with CandiesToWin only
	/// after chewing ends.
	/// </summary>
	private int _candiesEated;
	private bool _eating;
   [SerializeField]
   private float _chewingSoundDelay = 0.5f;

    public string WinMessage = "frogJumpOut";
    public string CatchedSomethingMessage = "frogCatchedSomething";
    public string OnCandyEatedMessage = "candyEated";
    public string OnWinCompleteMessage = "winCompete";

    public int CandiesToWin = 3;

	private void Start() {
		_audioSource = gameObject.GetComponent<AudioSource>();
		_audioSource.loop = false;
		_frogSprite = gameObject.transform.FindChild("FrogWithEyes/Frog").gameObject;
		_frogToungueSprite = gameObject.transform.FindChild("FrogWithEyes/Frog/Toungue").gameObject;

        SceneMessenger.Instance.Subscribe(WinMessage, DoWin);
        SceneMessenger.Instance.Subscribe(CatchedSomethingMessage, CatchedSomething);
		_frogsMouth = GameObject.Find("FrogsMouth").transform.position;
        // Tweens the frog's scale to one over 0.1 seconds at start.
        HOTween.To(gameObject.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one));
	    _eating = false;
	}

	private void CatchedSomething(SceneMessage message) {
	    if (_eating) return;
	    // message.Data must be the caught object's Collider, and the candy needs a Rigidbody.
	    GameObject candy = ((Collider)message.Data).gameObject;
		_audioSource.clip = _candyCatch;
		_audioSource.Play();
        // AnimationCompleted is assigned rather than added to, so only the current step of the
        // chain reacts when a clip ends.
        _frogSprite.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = ToungueOutComplete;
        _frogSprite.GetComponent<tk2dSpriteAnimator>().Play("ToungueOutFrog");
        _frogToungueSprite.GetComponent<tk2dSpriteAnimator>().Play("ToungueOut");
		// Made kinematic so physics no longer moves the candy while the tongue and the tween
		// handle it.
		candy.GetComponent<Rigidbody>().isKinematic = true;
		_currentCandy = candy;
        _candiesEated += 1;
	    _eating = true;
	}
	
	private void MakeJumpSound() {
		_audioSource.clip = _jumping;
		_audioSource.Play();
	}

    private void ToungueOutComplete(tk2dSpriteAnimator tk2DSpriteAnimator, tk2dSpriteAnimationClip tk2DSpriteAnimationClip) {
        _frogSprite.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = BombInComplete;
        _frogSprite.GetComponent<tk2dSpriteAnimator>().Play("ToungueInFrog");
        _frogToungueSprite.GetComponent<tk2dSpriteAnimator>().Play("ToungueIn");
		_audioSource.clip = _chewing;
        _audioSource.PlayDelayed(_chewingSoundDelay);
		// Shrinks the candy to zero and moves it to the mouth position cached in Start, over 0.5
		// seconds.
		HOTween.To(_currentCandy.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.zero).Prop("position", _frogsMouth));
	}
	
	private void BombInComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip tk2DSpriteAnimationClip) {
        _frogSprite.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = ChowingComplete;
        _frogSprite.GetComponent<tk2dSpriteAnimator>().Play("Chowing");
        _frogToungueSprite.GetComponent<tk2dSpriteAnimator>().Play("Empty");
        SceneMessenger.Instance.Send("IncrementScore", this, null);
	}
	
	private void ChowingComplete(tk2dSpriteAnimator tk2DSpriteAnimator, tk2dSpriteAnimationClip tk2DSpriteAnimationClip) {
	    Destroy(_currentCandy);
	    SceneMessenger.Instance.Send(OnCandyEatedMessage, this);
	    // With CandiesToWin at 3, the end of chewing on the third candy starts the jump-out; every
	    // candy eaten after that starts it again.
	    if (_candiesEated >= CandiesToWin)
	        DoWin();

	    _eating = false;
	}
	
	/// <summary>
	/// The optional parameter lets the same method handle both the win message and the direct call
	/// after chewing.
	/// </summary>
	private void DoWin(SceneMessage message = null) {
		gameObject.animation.Play("JumpOut");
	}
	
	/// <summary>
	/// Sends the win-complete message.
	/// </summary>
	public void JumpOutAnimationComplete() {
        SceneMessenger.Instance.Send(OnWinCompleteMessage, this);
	}

    private void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);           
    }
}
