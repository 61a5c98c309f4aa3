using UnityEngine;

public class MessageView : MonoBehaviour {
	public GameObject Text;
	public GameObject Left;
	public GameObject Right;
	public GameObject Bar;
	public GameObject PopUp;

	// Use this for initialization
	void Start () {
		Debug.Log(Localization.Current);

		if (Text == null) {
			return;
		}

		Text.GetComponent<tk2dTextMesh>().text = Localization.Get(Application.loadedLevelName);
		Text.GetComponent<tk2dTextMesh>().Commit();
		
		var msgWidth = Text.renderer.bounds.size.x;
		var barWidth = msgWidth - Left.renderer.bounds.size.x * 0.5f - Right.renderer.bounds.size.x * 0.5f;
		var diffX = PopUp.transform.transform.position.x + Left.renderer.bounds.size.x * 1.5f + msgWidth * 0.5f;
		Bar.transform.localScale = new Vector3(barWidth / Bar.renderer.bounds.size.x + 0.01f, 1, 1);
		barWidth = Bar.renderer.bounds.size.x;

		Text.transform.position = new Vector3(diffX, transform.position.y + 0.025f, Text.transform.position.z);
		Bar.transform.position = new Vector3(diffX, transform.position.y, Bar.transform.position.z);
		Left.transform.position = new Vector3(diffX - barWidth * 0.5f, transform.position.y, Left.transform.position.z);
		Right.transform.position = new Vector3(diffX + barWidth * 0.5f, transform.position.y, Right.transform.position.z);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
