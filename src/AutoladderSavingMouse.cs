/*
 * Runs a mouse rescue sequence started by a scene message. The mouse is carried along the ladder
 * to its first point, slid to its last point, taken down to a ground point, then released to run
 * left. Each stage builds a fresh AnimationClip from the mouse's current local position and
 * rotation to a target's. An animation event at the clip's end calls the next stage by name:
 * Sliding, GoingDown, then MouseEscape. Two audio sources let the appreciation clip and the
 * looping sliding clip play at the same time. A mouse-caught message disables the script.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class AutoladderSavingMouse : MonoBehaviour {
    [SerializeField]
    string _savingMessage = "ladderTrigger";
    [SerializeField]
    string _mouseCatchedMessage = "MouseCathed";
    [SerializeField]
    string _onSavingMessage = "MouseRescue";

    [SerializeField]
    AirdromeMouse _airdromeMouseScript;
    [SerializeField]
    Transform _ladderFirstPoint;
    [SerializeField]
    Transform _ladderLastPoint;
    [SerializeField]
    Transform _groundPoint;
    [SerializeField]
    Transform _ladder;
    [SerializeField]
    Transform _car;
    [SerializeField]
    GameObject _dragCollection;
    [SerializeField]
    tk2dSpriteAnimator _mouseLegs;
    [SerializeField]
    tk2dSpriteAnimator _mouseHead;
    [SerializeField]
    GameObject _carStopper;
    [SerializeField]
    AudioClip _appreciateSound;
    [SerializeField]
    AudioClip _slidingSound;

    /// <summary>
    /// The required AudioSource; StartSaving repurposes it for a single play of the appreciation
    /// sound.
    /// </summary>
    AudioSource _audioSource;
    /// <summary>
    /// Added in Start, so it exists only after Start and is separate from the required source.
    /// </summary>
    AudioSource _audioSource2;

    /// <summary>
    /// Sprite id of "legsSliding", looked up once. Sliding sets this sprite directly instead of
    /// playing a legs animation.
    /// </summary>
    int _slidingLegsID;
    // Use this for initialization
    void Start() {
        _slidingLegsID = _mouseLegs.Sprite.GetSpriteIdByName("legsSliding");
        SceneMessenger.Instance.Subscribe(_savingMessage, StartSaving);
        SceneMessenger.Instance.Subscribe(_mouseCatchedMessage, DisableScript);

        _audioSource = gameObject.GetComponent<AudioSource>();

        // Looping, not played on awake, with the sliding clip preset, so the Play call in
        // StartSaving starts the slide loop and GoingDown stops it.
        _audioSource2 = gameObject.AddComponent<AudioSource>();
        _audioSource2.rolloffMode = AudioRolloffMode.Linear;
        _audioSource2.maxDistance = 500;
        _audioSource2.loop = true;
        _audioSource2.playOnAwake = false;
        _audioSource2.clip = _slidingSound;
    }

    void OnDisable() {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    /// <summary>
    /// Setting enabled to false runs OnDisable, which calls Unsubscribe(this) on the messenger.
    /// </summary>
    private void DisableScript(SceneMessage message) {
        this.enabled = false;
    }

    /// <summary>
    /// Before animating, this activates the car stopper and announces the rescue. It halts the car
    /// by zeroing its velocity and setting drag to 13. It also disables the airdrome mouse script
    /// and the drag collection; MouseEscape later undoes the stopper and drag collection changes.
    /// </summary>
    private void StartSaving(SceneMessage message) {
        _carStopper.SetActive(true);
        SceneMessenger.Instance.Send(_onSavingMessage, this, null);
        _car.GetComponent<Rigidbody>().velocity = Vector3.zero;
        _car.GetComponent<Rigidbody>().drag = 13f;
        _airdromeMouseScript.enabled = false;
        _dragCollection.SetActive(false);
        // The mouse's parent, not the mouse, moves under the ladder. The first point is then moved
        // under that same parent, so its localPosition is in the same space as the mouse's
        // localPosition that the clip keys are built from.
        gameObject.transform.parent.transform.parent = _ladder;
        _ladderFirstPoint.transform.parent = gameObject.transform.parent;
        _audioSource2.Play();
        // Turns to -45 degrees about z and moves to the first point over 0.2 s; the event at 0.2 s
        // calls Sliding.
        PlaySavingAnimation(_ladderFirstPoint, -45, 0.2f, 0.1f, 0.0f, 2f, true, "Sliding");
        // Stopping first lets the clip be swapped while the source may still be playing; loop is
        // cleared so the appreciation sound plays once.
        _audioSource.Stop();
        _audioSource.clip = _appreciateSound;
        _audioSource.loop = false;
        _audioSource.Play();
    }

    /// <summary>
    /// Second stage: the head plays WinkingHappy and the legs switch to the sliding sprite. The
    /// mouse then moves to the last ladder point over 1.5 s while its rotation returns to 0
    /// degrees, and the event at the end calls GoingDown.
    /// </summary>
    private void Sliding() {
        _mouseHead.Play("WinkingHappy");
        // Same rule as in StartSaving: the target must share the mouse's parent so the two local
        // positions compare directly.
        _ladderLastPoint.transform.parent = gameObject.transform.parent;
        _mouseLegs.Sprite.SetSprite(_slidingLegsID);
        PlaySlidingAnimation(_ladderLastPoint, 0, 1.5f, 0f, 0, 1f, true, "GoingDown");
    }

    /// <summary>
    /// Third stage: the slide loop stops, and the mouse's parent moves under the car along with the
    /// ground point. The legs run, the mouse reaches the ground point in 2 s, and the event then
    /// calls MouseEscape.
    /// </summary>
    private void GoingDown() {
        _audioSource2.Stop();
        gameObject.transform.parent.transform.parent = _car;
        _groundPoint.transform.parent = gameObject.transform.parent;
        _mouseLegs.Play("Run");
        PlaySavingAnimation(_groundPoint, 0, 2f, 0, 0, 1f, true, "MouseEscape");
    }

    /// <summary>
    /// Final stage: the stopper and drag collection are restored. The mouse is detached to the
    /// scene root, so its localPosition becomes a world position, and its rotation is reset.
    /// </summary>
    private void MouseEscape() {
        _carStopper.SetActive(false);
        _dragCollection.SetActive(true);
        gameObject.transform.parent = null;
        gameObject.transform.localRotation = Quaternion.identity;
        RunLeft(10);
        // Blend brings the AirdromeMouseRun clip in alongside the run-left clip playing on the
        // same Animation.
        animation.Blend("AirdromeMouseRun");
    }

    /// <summary>
    /// Builds a clip that moves local x down by 100 over runningTime. Y and z each get a single
    /// key, which holds them at their current values. Example: x = 30 and runningTime = 10 give x
    /// from 30 to -70 over 10 s, that is 10 units per second.
    /// </summary>
    private void RunLeft(float runningTime) {
        AnimationClip animationClip = new AnimationClip();
        Keyframe[] xPositionKeyframes = new Keyframe[2];
        float xPosition = gameObject.transform.localPosition.x;
        xPositionKeyframes[0] = new Keyframe(0.0f, xPosition);
        xPositionKeyframes[1] = new Keyframe(runningTime, xPosition - 100f);
        AnimationCurve xPositionCurve = new AnimationCurve(xPositionKeyframes);
        // An empty path targets this GameObject's own Transform.
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xPositionCurve);
        #region vertical position curve to make animation more similar to real game
        Keyframe[] yPositionKeyframes = new Keyframe[1];
        yPositionKeyframes[0] = new Keyframe(0.0f, gameObject.transform.localPosition.y);
        AnimationCurve yPositionCurve = new AnimationCurve(yPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yPositionCurve);
        #endregion
        #region depth position curve to make animation more similar to real game
        Keyframe[] zPositionKeyframes = new Keyframe[1];
        zPositionKeyframes[0] = new Keyframe(0.0f, gameObject.transform.localPosition.z);
        AnimationCurve zPositionCurve = new AnimationCurve(zPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zPositionCurve);
        #endregion

        animation.AddClip(animationClip, "AirdromeMouseRunLeft");
        animation.Play("AirdromeMouseRunLeft");
    }

    /// <summary>
    /// Removes any earlier Salvation clip so the name can be reused. It then keys local x and y
    /// linearly from the current values to the target's, over overallFallingTime. Rotation is keyed
    /// to a pure z rotation of targetFinalRotation degrees. The clip is not built with the delta
    /// and divider arguments.
    /// </summary>
    private void PlaySavingAnimation(Transform targetPosition, float targetFinalRotation, float overallFallingTime,
        float deltaXPosition, float deltaYPosition, float middlePointDivider, bool shouldCreateEventAtLast, string methodName) {
        if (animation["Salvation"] != null) {
            animation.RemoveClip("Salvation");
        }
        // Example: Euler(0, 0, -45) is about (0, 0, -0.383, 0.924). From identity (0, 0, 0, 1), z
        // is keyed 0 to -0.383 and w 1 to 0.924 over 0.2 s.
        Quaternion targetRotation = Quaternion.Euler(0, 0, targetFinalRotation);
        Quaternion currentRotation = gameObject.transform.localRotation;
        Vector3 currentPosition = gameObject.transform.localPosition;
        Vector3 targetFallingPosition = targetPosition.localPosition;
        AnimationClip animationClip = new AnimationClip();
        Keyframe[] xPositionKeyframes = new Keyframe[2];
        xPositionKeyframes[0] = new Keyframe(0.0f, currentPosition.x);
        xPositionKeyframes[1] = new Keyframe(overallFallingTime, targetFallingPosition.x);
        AnimationCurve xPositionCurve = new AnimationCurve(xPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xPositionCurve);
        #region position curve to make animation more similar to real game
        Keyframe[] yPositionKeyframes = new Keyframe[2];
        yPositionKeyframes[0] = new Keyframe(0.0f, currentPosition.y);
        yPositionKeyframes[1] = new Keyframe(overallFallingTime, targetFallingPosition.y);
        AnimationCurve yPositionCurve = new AnimationCurve(yPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yPositionCurve);
        #endregion
        #region position curve to make animation more similar to real game
        // A single key holds depth at the starting z for the whole clip, whatever the target's z
        // is.
        Keyframe[] zPositionKeyframes = new Keyframe[1];
        zPositionKeyframes[0] = new Keyframe(0.0f, currentPosition.z);

        AnimationCurve zPositionCurve = new AnimationCurve(zPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zPositionCurve);
        #endregion
        Keyframe[] xRotationKeyframes = new Keyframe[2];
        xRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.x);
        xRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.x);
        AnimationCurve xRotationCurve = new AnimationCurve(xRotationKeyframes);
        // Rotation is keyed through the serialized name m_LocalRotation, with each of the four
        // quaternion components on its own linear curve from current to target.
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.x", xRotationCurve);
        Keyframe[] yRotationKeyframes = new Keyframe[2];
        yRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.y);
        yRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.y);
        AnimationCurve yRotationCurve = new AnimationCurve(yRotationKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.y", yRotationCurve);
        Keyframe[] zRotationKeyframes = new Keyframe[2];
        zRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.z);
        zRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.z);
        AnimationCurve zRotationCurve = new AnimationCurve(zRotationKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.z", zRotationCurve);
        Keyframe[] wRotationKeyframes = new Keyframe[2];
        wRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.w);
        wRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.w);
        AnimationCurve wRotationCurve = new AnimationCurve(wRotationKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.w", wRotationCurve);
        // An AnimationEvent calls the named method on the animated GameObject's components when
        // playback reaches that time; this is how each stage starts the next.
        if (shouldCreateEventAtLast) {
            AnimationEvent finishEvent = new AnimationEvent();
            finishEvent.functionName = methodName;
            finishEvent.time = overallFallingTime;
            animationClip.AddEvent(finishEvent);
        }
        animation.AddClip(animationClip, "Salvation");
        animation.Play("Salvation");
    }

    /// <summary>
    /// Builds the same curves and end event as PlaySavingAnimation, but under the clip name Slide,
    /// so the Salvation clip whose event called Sliding is left in place.
    /// </summary>
    private void PlaySlidingAnimation(Transform targetPosition, float targetFinalRotation, float overallFallingTime,
        float deltaXPosition, float deltaYPosition, float middlePointDivider, bool shouldCreateEventAtLast, string methodName) {
        if (animation["Slide"] != null) {
            animation.RemoveClip("Slide");
        }
        Quaternion targetRotation = Quaternion.Euler(0, 0, targetFinalRotation);
        Quaternion currentRotation = gameObject.transform.localRotation;
        Vector3 currentPosition = gameObject.transform.localPosition;
        Vector3 targetFallingPosition = targetPosition.localPosition;
        AnimationClip animationClip = new AnimationClip();
        Keyframe[] xPositionKeyframes = new Keyframe[2];
        xPositionKeyframes[0] = new Keyframe(0.0f, currentPosition.x);
        xPositionKeyframes[1] = new Keyframe(overallFallingTime, targetFallingPosition.x);
        AnimationCurve xPositionCurve = new AnimationCurve(xPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", xPositionCurve);
        #region position curve to make animation more similar to real game
        Keyframe[] yPositionKeyframes = new Keyframe[2];
        yPositionKeyframes[0] = new Keyframe(0.0f, currentPosition.y);
        yPositionKeyframes[1] = new Keyframe(overallFallingTime, targetFallingPosition.y);
        AnimationCurve yPositionCurve = new AnimationCurve(yPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", yPositionCurve);
        #endregion
        #region position curve to make animation more similar to real game
        Keyframe[] zPositionKeyframes = new Keyframe[1];
        zPositionKeyframes[0] = new Keyframe(0.0f, currentPosition.z);

        AnimationCurve zPositionCurve = new AnimationCurve(zPositionKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", zPositionCurve);
        #endregion
        Keyframe[] xRotationKeyframes = new Keyframe[2];
        xRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.x);
        xRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.x);
        AnimationCurve xRotationCurve = new AnimationCurve(xRotationKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.x", xRotationCurve);
        Keyframe[] yRotationKeyframes = new Keyframe[2];
        yRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.y);
        yRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.y);
        AnimationCurve yRotationCurve = new AnimationCurve(yRotationKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.y", yRotationCurve);
        Keyframe[] zRotationKeyframes = new Keyframe[2];
        zRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.z);
        zRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.z);
        AnimationCurve zRotationCurve = new AnimationCurve(zRotationKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.z", zRotationCurve);
        Keyframe[] wRotationKeyframes = new Keyframe[2];
        wRotationKeyframes[0] = new Keyframe(0.0f, currentRotation.w);
        wRotationKeyframes[1] = new Keyframe(overallFallingTime, targetRotation.w);
        AnimationCurve wRotationCurve = new AnimationCurve(wRotationKeyframes);
        animationClip.SetCurve(string.Empty, typeof(Transform), "m_LocalRotation.w", wRotationCurve);
        if (shouldCreateEventAtLast) {
            AnimationEvent finishEvent = new AnimationEvent();
            finishEvent.functionName = methodName;
            finishEvent.time = overallFallingTime;
            animationClip.AddEvent(finishEvent);
        }
        animation.AddClip(animationClip, "Slide");
        animation.Play("Slide");
    }
}
