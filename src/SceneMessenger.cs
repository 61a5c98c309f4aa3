using System;
using System.Collections.Generic;

/// <summary>
/// The scene's message bus. Handlers subscribe by message name and get each message sent under
/// it, synchronously and in subscription order.
/// </summary>
public class SceneMessenger : Singleton<SceneMessenger> {

	private readonly Dictionary<string, List<Action<SceneMessage>>> _handlers = new Dictionary<string, List<Action<SceneMessage>>>();

	/// <summary>
	/// Created on first use and kept across scene loads, so it is there in OnEnable, OnDisable and
	/// OnDestroy and while a scene is torn down. Scripts drop their own subscriptions when they go.
	/// </summary>
	new public static SceneMessenger Instance {
		get { return GetOrCreateInstance(); }
	}

	/// <summary>
	/// Subscribing the same handler to the same name again keeps one subscription.
	/// </summary>
	public void Subscribe(string name, Action<SceneMessage> handler) {
		List<Action<SceneMessage>> handlers;
		if(!_handlers.TryGetValue(name, out handlers)) {
			handlers = new List<Action<SceneMessage>>();
			_handlers[name] = handlers;
		}
		if(!handlers.Contains(handler)) {
			handlers.Add(handler);
		}
	}

	public void Unsubscribe(string name, Action<SceneMessage> handler) {
		List<Action<SceneMessage>> handlers;
		if(_handlers.TryGetValue(name, out handlers)) {
			handlers.Remove(handler);
		}
	}

	/// <summary>
	/// Drops every subscription whose handler is a method of owner.
	/// </summary>
	public void Unsubscribe(object owner) {
		foreach(List<Action<SceneMessage>> handlers in _handlers.Values) {
			handlers.RemoveAll(handler => handler.Target == owner);
		}
	}

	public void Send(string name) {
		Send(name, null, null);
	}

	public void Send(string name, object sender) {
		Send(name, sender, null);
	}

	/// <summary>
	/// Handlers may subscribe and unsubscribe while a message is sent: the send goes over a copy
	/// of the list and skips a handler removed by an earlier one.
	/// </summary>
	public void Send(string name, object sender, object data) {
		List<Action<SceneMessage>> handlers;
		if(!_handlers.TryGetValue(name, out handlers)) {
			return;
		}
		SceneMessage message = new SceneMessage();
		message.Sender = sender;
		message.Data = data;
		foreach(Action<SceneMessage> handler in handlers.ToArray()) {
			if(handlers.Contains(handler)) {
				handler(message);
			}
		}
	}
}
