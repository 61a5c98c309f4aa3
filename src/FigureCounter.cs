/*
 * Counts figures from increment and decrement messages. When the count reaches exactly
 * _countFigureForMessaging it sends IncrementScore, and the next decrement sends DecrementScore,
 * after which the point can be earned again.
 */
using UnityEngine;

public class FigureCounter : MonoBehaviour 
{
	[SerializeField]
	private string _incrementCountMessage = "IncrementCount"; 
	[SerializeField]
	private string _decrementCountMessage = "DecrementCount";
	[SerializeField]
	private bool _decrementScore = false;	
	[SerializeField]
	private bool _incrementScore = false;
	[SerializeField]
	private int _countFigureForMessaging;
	private bool _starGiven = false;
	private int _countFigure = 0;
		
	private void OnEnable()
	{		
		SceneMessenger.Instance.Subscribe(_incrementCountMessage, IncrementCount);		
		SceneMessenger.Instance.Subscribe(_decrementCountMessage, DecrementCount);		
	}
	
	private void OnDisable()
	{		
		SceneMessenger.Instance.Unsubscribe(this);
	}
	
	private void OnDestroy()
	{		
		SceneMessenger.Instance.Unsubscribe(this);
	}
	
	private void IncrementCount(SceneMessage message)
	{
		_countFigure++;
		// Uses equality: with a threshold of 3, the score message goes out at 3, again after
		// dropping to 2 and returning to 3, but never for 4.
		if(!_starGiven && _countFigure == _countFigureForMessaging && _incrementScore)
		{
			SceneMessenger.Instance.Send("IncrementScore", null );
			_starGiven = true;	
		}
	}
	
	private void DecrementCount(SceneMessage message)
	{
		_countFigure--;
		if(_starGiven && _decrementScore)
		{
			SceneMessenger.Instance.Send("DecrementScore", null );
			_starGiven = false;	
		}
	}
	
		
}
