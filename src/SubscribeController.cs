/// <summary>
/// The subscribe form that a Subscribe-type locker opens: it opens when OpenSubscribeFormMessage
/// arrives, and not by itself at start as FTSubscribeController's does.
/// </summary>
public class SubscribeController : FTSubscribeController
{
    public static string SubscribedMessage = "Subscribed";
    public static string OpenSubscribeFormMessage = "OpenSubscribeForm";

    protected override void OnEnable()
    {
        base.OnEnable();
        SceneMessenger.Instance.Subscribe(OpenSubscribeFormMessage, OpenSubscribeForm);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SceneMessenger.Instance.Unsubscribe(OpenSubscribeFormMessage, OpenSubscribeForm);
    }

    protected override void Start()
    {
    }

    /// <summary>
    /// The locker has already passed the gate, so the form opens as OpenSubscribe does for this
    /// controller's own unlock.
    /// </summary>
    private void OpenSubscribeForm(SceneMessage message)
    {
        OpenSubscribe(new SceneMessage { Sender = this });
    }
}
