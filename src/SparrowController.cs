/*
 * Drives a sparrow through rest, wake and fly states from scene messages. Each nearby scare plays
 * a short wake animation, and the scare after the WakeMaxCount-th makes it fly. Update waits for
 * each animation to end, then returns the sparrow to rest or, after a flight, sends FlownMessage
 * with itself as data and destroys the object.
 */
using UnityEngine;

public class SparrowController : MonoBehaviour
{
    enum SparrowAction
    {
        rest,
        wake,
        fly
    }

    private SparrowAction currentAction;
    private int wakeCount = 0;
    public string ScareMessage = "sparrowScare";
    public string FlownMessage = "sparrowHasFlown";
    public int WakeMaxCount = 2;

	void Start()
	{
        SceneMessenger.Instance.Subscribe(ScareMessage, PlayWake);	
	}

    void Update()
    {
        if (currentAction == SparrowAction.wake && !animation.isPlaying)
        {
            animation.Play("SparrowTrueRest");
            currentAction = SparrowAction.rest;
        }
        if (currentAction == SparrowAction.fly && !animation.isPlaying)
        {
            SceneMessenger.Instance.Send(FlownMessage, this);
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    void PlayWake(SceneMessage message)
    {
        var distance = Vector2.Distance((Vector3)message.Data, gameObject.transform.position);
        // The message data must be a Vector3. && binds tighter than ||, so scares farther than 5
        // units are always ignored. Scares are also ignored while a wake or fly animation is still
        // playing.
        if (currentAction != SparrowAction.rest && animation.isPlaying || distance > 5)
        {
            return;
        }
        ++wakeCount;
        // With WakeMaxCount 2, the first two accepted scares wake the sparrow and the third makes
        // it fly.
        if (wakeCount > WakeMaxCount)
        {
            animation.Play("SparrowFly");
            currentAction = SparrowAction.fly;
        }
        else
        {
            animation.Play("SparrowRest");
            currentAction = SparrowAction.wake;
        }
    }
}
