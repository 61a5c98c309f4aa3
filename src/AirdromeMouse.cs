/*
 * Drives a scripted mouse through panic, rescue, failure and escape, using Unity legacy
 * AnimationClips built at runtime and reacting to scene messages and touches. Scene messages start
 * the panic: the head plays LookBack, then the panic animation runs. Another message can start the
 * rescue. A timed failure coroutine drops the mouse onto a target with a generated falling clip.
 * IsComplete is the shared latch: whichever of rescue or failure sets it first wins, and the panic
 * chain stops once it is set. Generated clips end in AnimationEvents that call JumpComplete or
 * MouseEscape by name, so runs chain off the falling or rotating clips.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This attribute guarantees the AudioSource that Start fetches, so Start uses it without a null
/// check.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AirdromeMouse : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteAnimator _mouseHead;

    [SerializeField]
    private tk2dSpriteAnimator _mouseLegs;

    [SerializeField]
    private string _panicMessage = "StartPanic";

    [SerializeField]
    private string _escapeMessage = "StartEscape";

    /// <summary>
    /// Optional: when empty, OnEnable registers no saving subscription, and StartSaving can then
    /// only be called directly.
    /// </summary>
    [SerializeField]
    private string _savingMessage;

    /// <summary>
    /// Seconds the Jump coroutine waits before failing, if nothing has completed the mouse by then.
    /// </summary>
    [SerializeField]
    private float _timeToFailure = 10;

    [SerializeField]
    private Transform _targetFallingPosition;

    /// <summary>
    /// Z-axis Euler angle, in degrees, that the failure fall turns the mouse to.
    /// </summary>
    [SerializeField]
    private float _finalFallingRotation = 165;

    [SerializeField]
    private float _overallFallingTime = 1;

    /// <summary>
    /// Added to the target's world y in Jump, which raises the landing point above
    /// _targetFallingPosition.
    /// </summary>
    [SerializeField]
    private float _halfOfHeightOfFallingSprite = 0;

    /// <summary>
    /// World y that ReleaseMouse drops the mouse to through RotateMouse; the drop time grows with
    /// the distance to it.
    /// </summary>
    [SerializeField]
    private float _runningYCoord;

    /// <summary>
    /// Offsets for the middle key of the failure arc: x lands this far short of the target x, and y
    /// rises this far above the start.
    /// </summary>
    [SerializeField]
    private float _fallingDeltaX;

    [SerializeField]
    private float _fallingDeltaY;

    [SerializeField]
    private float _fallingZCoord;

    [SerializeField]
    private bool _isMouseRunLeft = true;

    /// <summary>
    /// Seconds a run clip takes to cover its fixed 100 units, so 20 gives 5 units per second.
    /// </summary>
    [SerializeField]
    private float _runningTime = 20;

    /// <summary>
    /// Delay before JumpOut makes the mouse leap away on its own.
    /// </summary>
    [SerializeField]
    private float _jumpOutTime = 5;

    [SerializeField]
    private float _teleportY = 1.0f;

    /// <summary>
    /// World offset added to the mouse's position to get the JumpOut landing point.
    /// </summary>
    [SerializeField]
    private Vector3 _magicVectorForJumpOut = new Vector3(1,2.7f,-12);

    [SerializeField]
    private string _mouseRescueMessage = "MouseRescue";

    [SerializeField]
    private string _mouseFailMessage = "MouseFail";

    /// <summary>
    /// When true, Start sends the panic message itself.
    /// </summary>
    [SerializeField]
    private bool _mousePanicByDefault = true;

    /// <summary>
    /// When true, JumpOut reparents _targetFallingPosition under the mouse so that it moves along
    /// with the mouse.
    /// </summary>
    [SerializeField]
    private bool _isGroundShouldStayOnHead;

    [SerializeField]
    private string _mouseCatchedMessage = "MouseCathed";

    [SerializeField]
    private AudioClip _plantiveSound;

    [SerializeField]
    private AudioClip _appreciateSound;

    /// <summary>
    /// Latched true by StartSaving or Jump. Once set, StartPanic, StartSaving, Jump and the head
    /// callback's panic branch all return early.
    /// </summary>
    public bool IsComplete = false;

    //sprites id
    private int _legsPanicNormalSpriteId;
    private int _legsPanicUpSpriteId;
    private int _legsLeftId;
    private int _legsRightId;

    /// <summary>
    /// Holds a clip reference, not an id. AnimationCompleteDelegate compares against it to tell
    /// LookBack from the head's other clips.
    /// </summary>
    private tk2dSpriteAnimationClip _lookBackClipId;

    private Animation _animation;

    /// <summary>
    /// ReleaseMouse acts only while this is true, and TouchOnMouse only while it is false.
    /// </summary>
    private bool _isMouseDragged;

    /// <summary>
    /// Chooses the event that ends the falling clip: MouseEscape for JumpOut, JumpComplete for the
    /// failure jump.
    /// </summary>
    private bool _isMouseJumpSelf; 

    private AudioSource _audioSource;

    protected void Start()
    {
        _mouseHead.Play("Winking");

        // Sprite ids are looked up by name once, so the public legs setters can swap frames
        // without a lookup each time.
        _legsPanicNormalSpriteId = _mouseLegs.Sprite.GetSpriteIdByName("LegsPanic1");
        _legsPanicUpSpriteId = _mouseLegs.Sprite.GetSpriteIdByName("LegsPanic2");
        _legsLeftId = _mouseLegs.Sprite.GetSpriteIdByName("LegsFailure2");
        _legsRightId = _mouseLegs.Sprite.GetSpriteIdByName("LegsFailure2a");

        _lookBackClipId = _mouseHead.GetClipByName("LookBack");

        _animation = gameObject.GetComponent<Animation>();

        // OnEnable, which Unity runs before Start, has already subscribed StartPanic to this
        // message, so this mouse is among its listeners.
        if (_mousePanicByDefault)
            SceneMessenger.Instance.Send(_panicMessage);

        _audioSource = gameObject.GetComponent<AudioSource>();
        // Swaps in the looping plaintive clip only when one is assigned and differs from the
        // current clip. Otherwise the source keeps its own clip and loop setting.
        if (_audioSource.clip != _plantiveSound && _plantiveSound != null)
        {
            _audioSource.clip = _plantiveSound;
            _audioSource.loop = true;
        }

        // Avoids restarting a clip that is already playing, such as one set to play on awake.
        if(!_audioSource.isPlaying)
            _audioSource.Play();
    }

    /// <summary>
    /// Builds and plays a clip named Falling that carries the mouse along a three-key arc from its
    /// current local pose to targetPosition, turning it to targetFinalRotation about z. The middle
    /// key sits at overallFallingTime / middlePointDivider. With Jump's values 1 and 3, that key is
    /// at about 0.33 s, with x at target.x - deltaX and y at start.y + deltaY, so the mouse rises
    /// before dropping onto the target.
    /// </summary>
    private void PlayFallingAnimation(Vector3 targetPosition, float targetFinalRotation,
        float overallFallingTime, float deltaXPosition, float deltaYPosition, float middlePointDivider)
    {
        // Removing an earlier Falling clip lets this name be reused on a later call.
        if (_animation["Falling"] != null)
            _animation.RemoveClip("Falling");
        Quaternion targetRotation = Quaternion.Euler(0f, 0f, targetFinalRotation);
        Quaternion curRotation = gameObject.transform.localRotation;
        Vector3 curPosition = gameObject.transform.localPosition;

        // The target is converted into the parent's space, where the localPosition keys live.
        Transform parent = gameObject.transform.parent;
        Vector3 tempTargetPosition = parent != null ? parent.InverseTransformPoint(targetPosition) : targetPosition;

        AnimationClip fallingClip = new AnimationClip();

        Keyframe[] xFrames = new Keyframe[3];

        xFrames[0] = new Keyframe(0f, curPosition.x);
        xFrames[1] = new Keyframe(overallFallingTime / middlePointDivider, tempTargetPosition.x - deltaXPosition);
        xFrames[2] = new Keyframe(overallFallingTime, tempTargetPosition.x);

        AnimationCurve xCurve = new AnimationCurve(xFrames);
        fallingClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xCurve);

        Keyframe[] yFrames = new Keyframe[3];
        yFrames[0] = new Keyframe(0f, curPosition.y);
        // The middle y key has fixed in and out tangents of -1, so the curve is already heading
        // down at that point.
        yFrames[1] = new Keyframe(overallFallingTime / middlePointDivider, curPosition.y + deltaYPosition, -1f, -1f);
        yFrames[2] = new Keyframe(overallFallingTime, tempTargetPosition.y);

        AnimationCurve yCurve = new AnimationCurve(yFrames);
        fallingClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yCurve);

        Keyframe[] zFrames = new Keyframe[1];

        // A single key holds z constant for the whole clip, 0.1 below the target's z. It takes the
        // world z of targetPosition, not the parent-space value.
        zFrames[0] = new Keyframe(0f, targetPosition.z - 0.1f);

        AnimationCurve zCurve = new AnimationCurve(zFrames);
        fallingClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zCurve);

        Keyframe[] xRotationFrames = new Keyframe[2];
        // Each quaternion component gets its own curve, running from the current rotation to the
        // target rotation.
        xRotationFrames[0] = new Keyframe(0f, curRotation.x);
        xRotationFrames[1] = new Keyframe(overallFallingTime, targetRotation.x);

        AnimationCurve xRotationCurve = new AnimationCurve(xRotationFrames);
        fallingClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.x", xRotationCurve);

        Keyframe[] yRotationFrames = new Keyframe[2];
        yRotationFrames[0] = new Keyframe(0f, curRotation.y);
        yRotationFrames[1] = new Keyframe(overallFallingTime, targetRotation.y);

        AnimationCurve yRotationCurve = new AnimationCurve(yRotationFrames);
        fallingClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.y", yRotationCurve);

        Keyframe[] zRotationFrames = new Keyframe[2];
        zRotationFrames[0] = new Keyframe(0f, curRotation.z);
        zRotationFrames[1] = new Keyframe(overallFallingTime, targetRotation.z);

        AnimationCurve zRotationCurve = new AnimationCurve(zRotationFrames);
        fallingClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.z", zRotationCurve);

        Keyframe[] wRotationFrames = new Keyframe[2];
        wRotationFrames[0] = new Keyframe(0f, curRotation.w);
        wRotationFrames[1] = new Keyframe(overallFallingTime, targetRotation.w);

        AnimationCurve wRotationCurve = new AnimationCurve(wRotationFrames);
        fallingClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.w", wRotationCurve);

        // The end event picks the follow-up: after a failure jump the legs play LegsFailure, and
        // after JumpOut the mouse runs off.
        if (!_isMouseJumpSelf)
        {
            AnimationEvent jumpComplete = new AnimationEvent();
            jumpComplete.functionName = "JumpComplete";
            jumpComplete.time = overallFallingTime;
            fallingClip.AddEvent(jumpComplete);
        }
        else
        {
            AnimationEvent escape = new AnimationEvent();
            escape.functionName = "MouseEscape";
            escape.time = overallFallingTime;
            fallingClip.AddEvent(escape);
        }

        animation.AddClip(fallingClip, "Falling");
        animation.Play("Falling");
    }

    private void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_panicMessage, StartPanic);
        SceneMessenger.Instance.Subscribe(_escapeMessage, MouseEscapeMessage);
        // The saving subscription is optional and is skipped when the message name is empty.
        if (!string.IsNullOrEmpty(_savingMessage))
            SceneMessenger.Instance.Subscribe(_savingMessage, StartSaving);
        EasyTouch.On_TouchStart += TouchOnMouse;
        EasyTouch.On_TouchUp += ReleaseMouse;
    }

    private void OnDisable()
    {
        // Both OnDisable and OnDestroy detach. Removing a C# event handler that is not attached
        // does nothing, so running both is harmless.
        SceneMessenger.Instance.Unsubscribe(this);
        EasyTouch.On_TouchStart -= TouchOnMouse;
        EasyTouch.On_TouchUp -= ReleaseMouse;
    }

    private void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
        EasyTouch.On_TouchStart -= TouchOnMouse;
        EasyTouch.On_TouchUp -= ReleaseMouse;
    }

    private void TouchOnMouse(Gesture gesture)
    {
        if (gesture.pickObject == gameObject && !_isMouseDragged)
        {
            Debug.LogWarning("Mouse Touch logic here");
            return;
        }
    }

    private void ReleaseMouse(Gesture gesture)
    {
        // Removing the Rigidbody and Collider takes the mouse out of physics before RotateMouse
        // levels it and drops it to _runningYCoord.
        if (_isMouseDragged && gesture.pickObject == gameObject)
        {
            Destroy(gameObject.GetComponent<Rigidbody>());
            Destroy(gameObject.GetComponent<Collider>());
            RotateMouse(_runningYCoord); 
        }
    }

    private void MouseEscapeMessage(SceneMessage message)
    {
        MouseEscape();
    }

    /// <summary>
    /// Reached from the escape message, or from the MouseEscape event at the end of the Rotating
    /// clip or the self-jump Falling clip. It starts the horizontal run clip, then blends
    /// AirdromeMouseRun in with it.
    /// </summary>
    private void MouseEscape()
    {
        if (_isMouseRunLeft)
            RunLeft(_runningTime);
        else
            RunRight(_runningTime);

        _animation.Blend("AirdromeMouseRun");
    }

    /// <summary>
    /// Coroutine: after _jumpOutTime, the mouse jumps to its position plus _magicVectorForJumpOut
    /// over 0.5 s, ending with no rotation. With a divider of 2, the top key is at 0.25 s, with x
    /// equal to the target x and y 2 units above the start.
    /// </summary>
    private IEnumerator JumpOut()
    {
        yield return new WaitForSeconds(_jumpOutTime);

        // The physics components go first, so physics no longer moves the transform that the clip
        // animates.
        Destroy(gameObject.GetComponent<Rigidbody>());
        Destroy(gameObject.GetComponent<Collider>()); 
        // Must be set before PlayFallingAnimation, which reads it to choose MouseEscape as the end
        // event.
        _isMouseJumpSelf = true;
        if (_isGroundShouldStayOnHead)
        {
            _targetFallingPosition.transform.parent = gameObject.transform;
        }
        Vector3 targetPoint = gameObject.transform.position + _magicVectorForJumpOut;
        _mouseLegs.Stop();
        PlayFallingAnimation(targetPoint, 0, 0.5f, 0f, 2f, 2f);
    }

    /// <summary>
    /// Builds and plays a Rotating clip that levels the mouse to zero rotation while dropping it
    /// straight down to world y fallingPoint, then calls MouseEscape. The duration is a quarter of
    /// the vertical distance. At world y 6 with fallingPoint 2, rotateTime is 1 s and deltaY is 4,
    /// so local y goes from its start to start - 4. Single keys hold x and z.
    /// </summary>
    private void RotateMouse(float fallingPoint)
    {
        _mouseLegs.Stop();
        Quaternion rotate = Quaternion.Euler(0f, 0f, 0f);
        // Only the z Euler angle of the current rotation is kept, so any x or y tilt is dropped
        // from the start pose.
        Quaternion curRotation = Quaternion.Euler(0f, 0f, gameObject.transform.localRotation.eulerAngles.z);
        float rotateTime = Mathf.Abs(fallingPoint - gameObject.transform.position.y) / 4f;
        AnimationClip rotateClip = new AnimationClip();
        Vector3 curPosition = gameObject.transform.localPosition;
        float deltaY = gameObject.transform.position.y - fallingPoint;
        Keyframe[] xFrames = new Keyframe[1];

        xFrames[0] = new Keyframe(0f, curPosition.x);
        AnimationCurve xCurve = new AnimationCurve(xFrames);
        rotateClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xCurve);

        Keyframe[] yFrames = new Keyframe[2];
        yFrames[0] = new Keyframe(0f, curPosition.y);
        yFrames[1] = new Keyframe(rotateTime, curPosition.y - deltaY);

        AnimationCurve yCurve = new AnimationCurve(yFrames);
        rotateClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yCurve);

        Keyframe[] zFrames = new Keyframe[1];

        zFrames[0] = new Keyframe(0f, curPosition.z);

        AnimationCurve zCurve = new AnimationCurve(zFrames);
        rotateClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zCurve);
        
        Keyframe[] xRotationFrames = new Keyframe[2];
        xRotationFrames[0] = new Keyframe(0f, curRotation.x);
        xRotationFrames[1] = new Keyframe(rotateTime, rotate.x);

        AnimationCurve xRotationCurve = new AnimationCurve(xRotationFrames);
        rotateClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.x", xRotationCurve);

        Keyframe[] yRotationFrames = new Keyframe[2];
        yRotationFrames[0] = new Keyframe(0f, curRotation.y);
        yRotationFrames[1] = new Keyframe(rotateTime, rotate.y);

        AnimationCurve yRotationCurve = new AnimationCurve(yRotationFrames);
        rotateClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.y", yRotationCurve);

        Keyframe[] zRotationFrames = new Keyframe[2];
        zRotationFrames[0] = new Keyframe(0f, curRotation.z);
        zRotationFrames[1] = new Keyframe(rotateTime, rotate.z);

        AnimationCurve zRotationCurve = new AnimationCurve(zRotationFrames);
        rotateClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.z", zRotationCurve);

        Keyframe[] wRotationFrames = new Keyframe[2];
        wRotationFrames[0] = new Keyframe(0f, curRotation.w);
        wRotationFrames[1] = new Keyframe(rotateTime, rotate.w);

        AnimationCurve wRotationCurve = new AnimationCurve(wRotationFrames);
        rotateClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.w", wRotationCurve);

        AnimationEvent escape = new AnimationEvent();
        escape.functionName = "MouseEscape";
        escape.time = rotateTime;
        rotateClip.AddEvent(escape);

        animation.AddClip(rotateClip, "Rotating");
        animation.Play("Rotating");
    }

    /// <summary>
    /// Moves the mouse 100 units left in local x over runningTime, holding y and z with single
    /// keys. RunRight mirrors it with +100.
    /// </summary>
    private void RunLeft(float runningTime)
    {
        AnimationClip runLeftClip = new AnimationClip();
        Keyframe[] xFrames = new Keyframe[2];
        float posX = gameObject.transform.localPosition.x;

        xFrames[0] = new Keyframe(0f, posX);
        xFrames[1] = new Keyframe(runningTime, posX - 100f);

        AnimationCurve xCurve = new AnimationCurve(xFrames);
        runLeftClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xCurve);

        Keyframe[] yFrames = new Keyframe[1];
        yFrames[0] = new Keyframe(0f, gameObject.transform.localPosition.y);

        AnimationCurve yCurve = new AnimationCurve(yFrames);
        runLeftClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yCurve);

        Keyframe[] zFrames = new Keyframe[1];

        zFrames[0] = new Keyframe(0f, gameObject.transform.localPosition.z);

        AnimationCurve zCurve = new AnimationCurve(zFrames);
        runLeftClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zCurve);

        _animation.AddClip(runLeftClip, "AirdromeMouseRunLeft");
        _animation.Play("AirdromeMouseRunLeft");
    }

    private void RunRight(float runningTime)
    {
        AnimationClip runLeftClip = new AnimationClip();
        Keyframe[] xFrames = new Keyframe[2];
        float posX = gameObject.transform.localPosition.x;
        
        xFrames[0] = new Keyframe(0f, posX);
        xFrames[1] = new Keyframe(runningTime, posX + 100f);

        AnimationCurve xCurve = new AnimationCurve(xFrames);
        runLeftClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xCurve);

        Keyframe[] yFrames = new Keyframe[1];
        yFrames[0] = new Keyframe(0f, gameObject.transform.localPosition.y);

        AnimationCurve yCurve = new AnimationCurve(yFrames);
        runLeftClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yCurve);

        Keyframe[] zFrames = new Keyframe[1];
        zFrames[0] = new Keyframe(0f, gameObject.transform.localPosition.z);

        AnimationCurve zCurve = new AnimationCurve(zFrames);
        runLeftClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zCurve);

        _animation.AddClip(runLeftClip, "AirdromeMouseRunRight");
        _animation.Play("AirdromeMouseRunRight");
    }

    /// <summary>
    /// These public setters each swap in one legs frame, using the ids cached in Start.
    /// </summary>
    public void SetLegsPanicUpSprite()
    {
        _mouseLegs.SetSprite(_mouseLegs.Sprite.Collection, _legsPanicUpSpriteId);
    }

    public void SetLegsPanicNormalSprite()
    {
        _mouseLegs.SetSprite(_mouseLegs.Sprite.Collection, _legsPanicNormalSpriteId);
    }

    /// <summary>
    /// Plays LookBack on the head and hooks its completion. Assigning AnimationCompleted replaces
    /// any earlier handler rather than adding one.
    /// </summary>
    public void StartPanic(SceneMessage sceneMessage)
    {
        if(IsComplete)
            return;
        _mouseHead.Play("LookBack");
        _mouseHead.AnimationCompleted = AnimationCompleteDelegate;
    }

    /// <summary>
    /// Rescue path: the IsComplete check lets only the first rescue or failure take effect. It
    /// stops the big panic, plays the saving animation, swaps the looping plaintive sound for a
    /// single play of _appreciateSound, and announces the rescue. The default null message lets
    /// callers invoke it without one.
    /// </summary>
    public void StartSaving(SceneMessage message = null)
    {
        if (IsComplete)
            return;
        IsComplete = true;
        _animation.Stop("AirdromeBigPanicAnimation");
        _mouseHead.Play("WinkingHappy");
        _animation.Play("AirdromeMouseSaving");
        // The source stops before its clip is swapped, so the loop ends before the one-shot clip
        // plays.
        _audioSource.Stop();
        _audioSource.clip = _appreciateSound;
        _audioSource.loop = false;
        _audioSource.Play();
        SceneMessenger.Instance.Send(_mouseRescueMessage);
    }

    public void MouseNowSafe()
    {
        SceneMessenger.Instance.Send("mouseSafe");
    }

    /// <summary>
    /// Returns the head to Winking after any clip ends, even once the mouse is complete. Only the
    /// end of LookBack on this head, while still incomplete, starts AirdromePanicAnimation.
    /// </summary>
    private void AnimationCompleteDelegate(tk2dSpriteAnimator tk2DSpriteAnimator, tk2dSpriteAnimationClip tk2DSpriteAnimationClip)
    {
        _mouseHead.Play("Winking");
        if (IsComplete)
            return;
        if (tk2DSpriteAnimator == _mouseHead && tk2DSpriteAnimationClip == _lookBackClipId)
        {
            _animation.Play("AirdromePanicAnimation");
        }
    }

    public void Panic()
    {
        _animation.Play("AirdromeBigPanicAnimation");
    }

    /// <summary>
    /// Failure timer: after _timeToFailure seconds, if IsComplete is still false, it announces the
    /// failure and latches IsComplete. It then plays the Falling clip onto the raised target, plays
    /// the jump animation and queues AirdromeMouseFailure after it.
    /// </summary>
    private IEnumerator Jump()
    {
        yield return new WaitForSeconds(_timeToFailure);
        if (!IsComplete)
        {
            SceneMessenger.Instance.Send(_mouseFailMessage);
            IsComplete = true;
            _animation.Stop("AirdromeBigPanicAnimation");
            Vector3 fallingPosition = _targetFallingPosition.transform.position + new Vector3(0f, _halfOfHeightOfFallingSprite, 0f);
            PlayFallingAnimation(fallingPosition, _finalFallingRotation, _overallFallingTime, _fallingDeltaX, _fallingDeltaY, 3f);
            _animation.Play("AirdromeMouseJumpAnimation");
            _animation.PlayQueued("AirdromeMouseFailure");
        }
    }

    /// <summary>
    /// Runs from the Falling clip's end event after a failure jump and switches the legs to
    /// LegsFailure.
    /// </summary>
    private void JumpComplete()
    {
        if (!_isMouseJumpSelf)
            _mouseLegs.Play("LegsFailure");

    }

    private void BlendRunAnimation()
    {
        _animation.Blend("AirdromeMouseRun");
    }

    public void LeftStep()
    {
        _mouseLegs.SetSprite(_mouseLegs.Sprite.Collection, _legsLeftId);
    }

    public void RightStep()
    {
        _mouseLegs.SetSprite(_mouseLegs.Sprite.Collection, _legsRightId);
    }
}
