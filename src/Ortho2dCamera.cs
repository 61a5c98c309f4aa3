using UnityEngine;

/// <summary>
/// The scene's camera. It moves in x and y toward its focus: the Transform sent as the sender of
/// "OnFollowPoint", or the player on "OnFollowPlayer" (and at start). While scrolling is on, a drag on
/// empty ground (no picked object) scrolls the view and leaves the focus until the next follow message;
/// it is off between DeactivateScroll and ActivateScroll, while the same finger aims the fireman's hose.
/// </summary>
public class Ortho2dCamera : MonoBehaviour
{
    [SerializeField]
    private Transform _player;
    [SerializeField]
    private float _followSpeed = 3f;
    /// <summary>
    /// World units the view moves for one pixel of drag.
    /// </summary>
    [SerializeField]
    private float _scrollSpeed = 0.02f;
    [SerializeField]
    private bool _scroll = true;

    private Transform _target;

    private void OnEnable()
    {
        SceneMessenger.Instance.Subscribe("OnFollowPoint", FollowPoint);
        SceneMessenger.Instance.Subscribe("OnFollowPlayer", FollowPlayer);
        EasyTouch.On_Drag += Drag;
    }

    private void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
        EasyTouch.On_Drag -= Drag;
    }

    private void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
        EasyTouch.On_Drag -= Drag;
    }

    private void Start()
    {
        _target = _player;
    }

    public void ActivateScroll()
    {
        _scroll = true;
    }

    public void DeactivateScroll()
    {
        _scroll = false;
    }

    private void FollowPoint(SceneMessage message)
    {
        _target = (Transform)message.Sender;
    }

    private void FollowPlayer(SceneMessage message)
    {
        _target = _player;
    }

    private void Drag(Gesture gesture)
    {
        if (!_scroll || gesture.pickObject != null)
        {
            return;
        }
        _target = null;
        // The ground follows the finger, so the view moves the other way.
        transform.position = new Vector3(transform.position.x - gesture.deltaPosition.x * _scrollSpeed,
            transform.position.y - gesture.deltaPosition.y * _scrollSpeed, transform.position.z);
    }

    private void Update()
    {
        if (_target == null)
        {
            return;
        }
        float k = _followSpeed * Time.deltaTime;
        if (k > 1f)
        {
            k = 1f;
        }
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x + (_target.position.x - p.x) * k, p.y + (_target.position.y - p.y) * k, p.z);
    }
}
