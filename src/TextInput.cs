using UnityEngine;

/// <summary>
/// A text field, such as the gate's answer. The text is shown on a tk2dTextMesh on the same
/// object when there is one.
/// </summary>
public class TextInput : MonoBehaviour {

	private string _text = string.Empty;

	public string Text {
		get { return _text; }
		set {
			_text = value;
			tk2dTextMesh mesh = GetComponent<tk2dTextMesh>();
			if(mesh != null) {
				mesh.text = value;
				mesh.Commit();
			}
		}
	}

	/// <summary>
	/// Hides the device's on-screen keyboard. This host has none, so there is nothing to hide.
	/// </summary>
	public void HideKeyboard() {
	}
}
