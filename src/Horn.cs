using UnityEngine;

/// <summary>
/// A tap on the horn plays its sound (its AudioSource, if it has one) and sends its message with the
/// Horn as sender, so that listeners know where the sound came from.
/// </summary>
public class Horn : MonoBehaviour
{
    [SerializeField]
    private string _hornMessage = "hornStart";

    private void OnEnable()
    {
        EasyTouch.On_SimpleTap += SimpleTap;
    }

    private void OnDisable()
    {
        EasyTouch.On_SimpleTap -= SimpleTap;
    }

    private void OnDestroy()
    {
        EasyTouch.On_SimpleTap -= SimpleTap;
    }

    private void SimpleTap(Gesture gesture)
    {
        if (gesture.pickObject != gameObject)
        {
            return;
        }
        if (audio != null)
        {
            audio.Play();
        }
        SceneMessenger.Instance.Send(_hornMessage, this);
    }
}
