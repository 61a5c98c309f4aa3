/*
 * Shows a one-digit arithmetic puzzle when ShowMessage arrives and reports the outcome through
 * SceneMessenger. TryToUnlock records who asked and renders a puzzle, and calculator taps put one
 * digit in the answer field. OK runs ValidateInput then CheckAnswer. A right answer fires the
 * stored callback and OnComplete, hides the panel and sends RemoveProtectionMessage and
 * CloseMessage carrying the requester. A wrong one shakes the button and renders a new puzzle.
 */
using UnityEngine;
using System.Text.RegularExpressions;


public class MathUnlocker : MonoBehaviour {

	static public string ShowMessage = "TryToRemoveProtectionByMathUnlocker";
	static public string RemoveProtectionMessage = "RemoveProtectionByMathUnlocker";
	static public string CloseMessage = "MathUnlockerClosed";
	// The caller of ShowGlobal parks what it asked for here; a right answer or a close clears it.
	static public object Sender;
	static public event System.Action OnComplete;
	/// <summary>
	/// Set by ShowGlobal and run on a right answer before OnComplete; Close nulls it afterwards, so
	/// closing the gate drops it uncalled.
	/// </summary>
	static private System.Action _globalCallback;

	[SerializeField]
	private tk2dTextMesh _puzzleText;
	[SerializeField]
	private TextInput _answer;
	[SerializeField]
	private GameObject _closeButton;
	[SerializeField]
	private GameObject _content;
	[SerializeField]
	private GameObject[] _calcButtons;
	[SerializeField]
	private GameObject _okButton;
	/// <summary>
	/// X positions for the answer field, indexed by _xElement, so there is one entry per slot: left
	/// operand, right operand, result.
	/// </summary>
	[SerializeField]
	private float[] _answerXPositions = {-2.26f, -1.36f, -0.33f};  

	/// <summary>
	/// Index into _operationStr, 1 to 4 for +, −, ×, ÷; index 0 is a space.
	/// </summary>
	private int _operation = 1;
	private string _operationStr = " +−×÷";
	/// <summary>
	/// Left operand, right operand and result; _xElement (0 to 2) names the one left blank for the
	/// player.
	/// </summary>
	private int[] _members = {1, 1, 2};
	private int _xElement = 2;

	/// <summary>
	/// Sender of the ShowMessage that opened the gate, passed back in the close and unlock messages
	/// so the requester can recognise them.
	/// </summary>
	private Object _lockedObject;

	private void OnEnable() {

		EasyTouch.On_SimpleTap += OnSimpleTap;
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchUp += On_TouchUp;
		SceneMessenger.Instance.Subscribe(ShowMessage, TryToUnlock);

	}
	
	private void OnDisable() {
		EasyTouch.On_SimpleTap -= OnSimpleTap;
		SceneMessenger.Instance.Unsubscribe(ShowMessage, TryToUnlock);
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;

	}
	
	private void OnDestroy() {
		EasyTouch.On_SimpleTap -= OnSimpleTap;
		SceneMessenger.Instance.Unsubscribe(ShowMessage, TryToUnlock);
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}

	private void OnSimpleTap(Gesture gesture) {
		if(gesture.pickObject == _closeButton) {
			SceneMessenger.Instance.Send(CloseMessage, _lockedObject, null);
			Close();
			AssetsCore.EventTracker.Log("Math Unlocker Closed");
			AssetsCore.EventTracker.EndTimed("View Math Unlocker");
		}
		if(gesture.pickObject == _okButton) {
			ValidateInput();
			CheckAnswer();
		}

	}
	private void On_TouchStart(Gesture gesture){
		for(int i = 0; i < _calcButtons.Length; i++){
			GameObject button = _calcButtons[i];
			if(gesture.pickObject == button){
				button.animation.Play("CalcButtonDown");
			}
		}
	}
		
	private void On_TouchUp(Gesture gesture){
		for(int i = 0; i < _calcButtons.Length; i++){
			GameObject button = _calcButtons[i];
			if(gesture.pickObject == button){
				// The answer is replaced, not appended: the button at index i enters digit i.
				_answer.Text = i.ToString();
				button.animation.Play("CalcButtonUp"); 
			}
		}
	}


	private void TryToUnlock(SceneMessage message) {
		_lockedObject = (Object)message.Sender;
		RenderPuzzle();
		_content.SetActive(true);
		AssetsCore.EventTracker.LogTimed("View Math Unlocker");
	}

	private void ValidateInput() {
		// Keeps only the last character when the text ends in a digit, else clears it; for example
		// "12" becomes "2". Every possible answer is a single digit, so that is enough.
		if(Regex.IsMatch(_answer.Text, "^.*[0-9]$" )) {
			_answer.Text = _answer.Text[_answer.Text.Length-1].ToString();
		} else {
			_answer.Text = string.Empty; 
		}
	}


	private void CheckAnswer() {
		if(_answer.Text == _members[_xElement].ToString()) {
			AssetsCore.EventTracker.Log("Math Answer Success");
			AssetsCore.EventTracker.EndTimed("View Math Unlocker");
			if(_globalCallback != null) _globalCallback();
			if(OnComplete != null) OnComplete();
			Close();
			SceneMessenger.Instance.Send(RemoveProtectionMessage, _lockedObject, null);
			SceneMessenger.Instance.Send(CloseMessage, _lockedObject, null); 
		} else {
			_okButton.animation.Play("CalcShake");
			_answer.Text = string.Empty;
			RenderPuzzle();
		}
	}

	private void Close() {
		_answer.HideKeyboard();
		_answer.Text = string.Empty;
		_content.SetActive(false);
		Sender = null;
		_globalCallback = null;
	}

	/// <summary>
	/// Opens the gate without a sender object; a right answer calls the callback, then OnComplete.
	/// </summary>
	static public void ShowGlobal(System.Action callback) {
		_globalCallback = callback;
		SceneMessenger.Instance.Send(ShowMessage);
	}

	private void RenderPuzzle() {
		Generate();
		_xElement = Random.Range(0, 3);
		// For example, members {6, 2, 3}, operation 4 and _xElement 1 give "6÷   =3", answered by
		// 2.
		_puzzleText.text = (_xElement == 0 ? "   " : _members[0].ToString()) + _operationStr[_operation] + 
			(_xElement == 1 ? "   " : _members[1].ToString()) + "=" + (_xElement == 2 ? "  ": _members[2].ToString() );
		_puzzleText.Commit();
		_answer.gameObject.transform.localPosition = new Vector3(_answerXPositions[_xElement], _answer.gameObject.transform.localPosition.y, _answer.gameObject.transform.localPosition.z);
	}

	private void Generate() {
		_operation = Random.Range(1,5);
		if(_operation == 5) {
			_operation = 4;
		}
		_members[0] = Random.Range(1, 9);
		// Operands are 1 to 8. The loop retries until − or ÷ gives a non-negative result (an
		// inexact ÷ returns -123), or + or × gives at most 9. A right operand of 1 always passes,
		// so the loop ends.
		while(true) {
			_members[1] = Random.Range(1, 9);
			_members[2] = DoOperation(_members[0], _members[1], _operation);

			if((_operation == 2 || _operation == 4) && _members[2] >= 0) {
				break;
			}
			if((_operation == 1 || _operation == 3) && _members[2] <= 9) {
				break;
			}

		}
	}


	private int DoOperation(int a, int b, int operation) {
		// The switch reads the _operation field, not the operation parameter; Generate passes the
		// field, so the two match.
		switch(_operation) {
		case 1:
			return a+b;
		case 2:
			return a-b;
		case 3:
			return a*b;
		case 4:
			if( a == (a/b)*b) {
				return a/b;
			} else {
				return -123;
			}

		}
		return a+b;
	}
}
