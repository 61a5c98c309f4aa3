/*
 * Runs the rescue of a mouse from a building. A drop or catch message scores the rescue, and the
 * drop also crossfades the building into its stopping animation. Update polls the animations: when
 * the building stops, a jumping mouse is shown and animated. When that jump ends, a regular mouse
 * takes its place and pose, and the escape messages are sent. A flag guards each polled step so
 * that it runs only once.
 */
using System;
using UnityEngine;

public class RescueBuildingController : MonoBehaviour
{
    [SerializeField]
    private AudioSource _mouseAudio;

    [SerializeField]
    private AudioSource _mouseInitialAudio;

    public GameObject Building;

    public GameObject JumpingMouse;

    public GameObject RegularMouse;

    public string JumpAnimationMessage = "trampDroppedIntoPlace";

    public string MouseCatchMessage = "MouseCathed";

    private bool _buildingStopped;

    private bool _jumpingStopped;
    
    /// <summary>
    /// Shared by both scoring paths: after a catch sets it, a later drop neither scores nor stops
    /// the building. The catch handler does not check it, so every catch message scores.
    /// </summary>
    private bool _mouseWasSaved;

    void Start()
	{
	    SceneMessenger.Instance.Subscribe(JumpAnimationMessage, StartAnimation );
        SceneMessenger.Instance.Subscribe(MouseCatchMessage, IncrementScore); 
	}

    private void IncrementScore(SceneMessage message) {
        _mouseWasSaved = true;
        SceneMessenger.Instance.Send("IncrementScore", null);
    }

    private void StartAnimation(SceneMessage message) {
        if (_mouseWasSaved) return;
        _mouseWasSaved = true;
        SceneMessenger.Instance.Send("IncrementScore", null);
        Building.animation.CrossFade("BuildingStopping", 0.4f);
        SceneMessenger.Instance.Send("MouseRescue", this);
    }

    void Update() {
        // Fires on the first frame in which the building has no animation playing.
        if (!Building.animation.isPlaying && !_buildingStopped) {
            BuildingStopped();
            _buildingStopped = true;
        }

        // activeSelf keeps this step waiting until BuildingStopped shows the jumping mouse; in
        // that same frame its animation is already playing, so the step does not fire early.
        if (JumpingMouse.activeSelf && !JumpingMouse.animation.isPlaying && !_jumpingStopped) {
            JumpingFinished();
            _jumpingStopped = true;
        }
    }

    private void JumpingFinished() {
        JumpingMouse.SetActive(false);
        // The regular mouse loses its collider and its audio source is disabled before it
        // reappears, so the rescued copy no longer collides or plays that sound.
        Destroy(RegularMouse.GetComponent<Collider>());
		RegularMouse.GetComponent<AudioSource>().enabled = false;
        RegularMouse.SetActive(true);
		RegularMouse.transform.FindChild("Body/MouseHead").gameObject.GetComponent<tk2dSpriteAnimator>().Play("WinkingHappy");
        // The mouse is reparented and placed at the pose of the jumping mouse's first child, so it
        // appears where the jump ended.
        RegularMouse.transform.parent = JumpingMouse.transform.parent;
        RegularMouse.transform.position = JumpingMouse.transform.GetChild(0).position;
        RegularMouse.transform.rotation = JumpingMouse.transform.GetChild(0).rotation;
        SceneMessenger.Instance.Send("StartEscape",this);
	    SceneMessenger.Instance.Send("mouseSafe", this);
    }

    private void BuildingStopped() {
        _mouseInitialAudio.Stop();        
        JumpingMouse.SetActive(true);
        RegularMouse.SetActive(false);
        JumpingMouse.animation.Play();
        _mouseAudio.Play();
    }

    private void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);
    }
}
