/// <summary>
/// What a SceneMessenger handler receives: the object that sent the message and what it carries.
/// </summary>
public class SceneMessage {
	public object Sender;
	public object Data;
}
