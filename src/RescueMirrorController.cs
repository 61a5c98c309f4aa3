/*
 * Opens and closes a mirror by touch, tweening its parent's local rotation over one second. Scene
 * messages switch touch control on and off, and switching it off also closes the mirror. The
 * mirror counts as lit only when the opening tween completes: it then sends the opened message,
 * plays the light-on clip and shows the lit sprite. Closing undoes those effects only if the
 * mirror was lit, so an open cut short mid-tween closes silently.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using tk2dRuntime.TileMap;

public class RescueMirrorController : MonoBehaviour {
    public string OnOpenMessage = "mirrorOpened";

    public string OnCloseMessage = "mirrorClosed";

    public string ActivateMessage = "rescueMirrorActivate";

    public string DeactivateMessage = "rescueMirrorDeactivate";

    [SerializeField]
    private AudioClip _lightOn;

    [SerializeField]
    private AudioClip _lightOff;

    [SerializeField]
    private string _openedFrameName = "MirrorOn";

    [SerializeField]
    private string _closedFrameName = "Mirror";

    [SerializeField]
    private tk2dSprite _mirrorSprite;
    
    /// <summary>
    /// Set as soon as an open or close starts; decides what the next touch does.
    /// </summary>
    private Boolean _opened;

    /// <summary>
    /// Set only by TrueOpened when the open tween completes, and cleared by the next Close.
    /// </summary>
    private Boolean _trueOpened;

    private Quaternion _closedRotation;

    public bool Active;

    private int _closedFrameId;
    
    private int _openedFrameId;

    private AudioSource _audioSource;

    private void Start() {
        // The parent's rotation at Start is taken as the closed pose.
        _closedRotation = gameObject.transform.parent.rotation;
        _closedFrameId = _mirrorSprite.GetSpriteIdByName(_closedFrameName);
        _openedFrameId = _mirrorSprite.GetSpriteIdByName(_openedFrameName);
        _audioSource = gameObject.GetComponent<AudioSource>();
        _audioSource.loop = false;
    }

    private void Deactivate(SceneMessage message) {
        Active = false;
        // A half-finished open must not complete, light and announce the mirror later.
        HOTween.Kill(gameObject.transform.parent);
        Close();
    }

    private void Activate(SceneMessage message) {
        Active = true;
    }

    private void OnEnable()
    {
        // Touch and scene messages are hooked on enable and unhooked on disable, so repeated
        // enables do not stack handlers.
        EasyTouch.On_TouchStart += TouchDown;
        SceneMessenger.Instance.Subscribe(ActivateMessage, Activate);
        SceneMessenger.Instance.Subscribe(DeactivateMessage, Deactivate);
    }
    
    private void TouchDown(Gesture gesture)
    {
        if (!Active) return;

        if (gesture.pickObject == gameObject)
        {
            // Killing the running tween first lets a touch mid-swing reverse from the current
            // angle, with no pending TrueOpened firing later.
            HOTween.Kill(gameObject.transform.parent);
            if (_opened) Close(); else Open();
        }
    }

    private void Open()
    {
        // Angle 0 around forward is the identity rotation, used as the open pose.
        var rotation = Quaternion.AngleAxis(0, Vector3.forward);
        HOTween.To(gameObject.transform.parent, 1, new TweenParms()
           .Prop("localRotation", rotation)
           .OnComplete(TrueOpened)
        );
        _opened = true;
    }

    private void Close()
    {
        HOTween.To(gameObject.transform.parent, 1, new TweenParms()
          .Prop("localRotation", _closedRotation)
        );
        _opened = false;
        // The rotation back always starts, but the message, the sound and the sprite change happen
        // only if the mirror had fully opened.
        if (!_trueOpened) return;
        _trueOpened = false;
        SceneMessenger.Instance.Send(OnCloseMessage, this);

        _audioSource.clip = _lightOff;
        _audioSource.Play();
        _mirrorSprite.spriteId = _closedFrameId;
    }

    private void TrueOpened() {
        _trueOpened = true;
        SceneMessenger.Instance.Send(OnOpenMessage, this);

        _audioSource.clip = _lightOn;
        _audioSource.Play();

        _mirrorSprite.spriteId = _openedFrameId;
    }

    private void OnDestroy()
    {
        // Only the touch handler is removed here; OnDisable also drops the scene-message
        // subscriptions.
        EasyTouch.On_TouchStart -= TouchDown;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchDown;
        SceneMessenger.Instance.Unsubscribe(this);
    }
}
