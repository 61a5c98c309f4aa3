/*
 * Plays this object's AudioSource each time the configured message (IncrementCount by default)
 * arrives.
 */
using UnityEngine;

public class FigureAudioController : MonoBehaviour
{

	[SerializeField]
	private string _afterJointingMessage = "IncrementCount";
	
	
	private void OnEnable()
	{
		SceneMessenger.Instance.Subscribe(_afterJointingMessage, AudioStart);
	}
	
	private void OnDisable()
	{		
		SceneMessenger.Instance.Unsubscribe(this);
	}
	
	private void OnDestroy()
	{		
		SceneMessenger.Instance.Unsubscribe(this);
	}
	
	private void AudioStart(SceneMessage message)
	{
		audio.Play();
	}
	
}
