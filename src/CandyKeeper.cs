/*
 * Tracks which listed candies are inside this trigger. Each candy entering disables the cave
 * collider and plays a Blackout state numbered by the new count, and the first candy in also sends
 * DecrementScore. Each candy leaving plays a TransparentState numbered by the count that remains.
 * When the last one leaves, the cave is enabled again, IncrementScore is sent, and the bats'
 * animations play, but only the first time. The disable-collider message from SceneMessenger turns
 * the dino collider off.
 */
using System.Collections.Generic;
using UnityEngine;

public class CandyKeeper : MonoBehaviour 
{
    [SerializeField]
    private GameObject[] _candy;
    [SerializeField]
    private Collider _cave;
    [SerializeField]
    private GameObject _cover;
    [SerializeField]
    private GameObject[] _bats;
    [SerializeField]
    private Collider _dino;

    [SerializeField]
    private string _stoneInCaveMessage = "StoneInCave";    
    [SerializeField]
    private string _stoneOutCaveMessage = "StoneOutCave";    
    [SerializeField]
    private string _disableColliderMessage = "DisableCollider";

    /// <summary>
    /// Candies currently inside the trigger; its count picks the animator state names.
    /// </summary>
    private List<GameObject> _listOfCandles = new List<GameObject>();

    private bool _animationIsPlayed = false;
    private bool _switchEnabler = false;

    void OnEnable() 
    {
        SceneMessenger.Instance.Subscribe(_disableColliderMessage, DisableDino);
    }

    void OnDisable() 
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }
    void OnDestroy() 
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

	void Start () 
    {
	}

    private void DisableDino(SceneMessage message)
    {
        _dino.enabled = false;
    }

    private void OnTriggerExit(Collider collider)
    {
        bool removed = false;
        for (int i = 0; i < _listOfCandles.Count; ++i)
        {
            if (_listOfCandles[i] == collider.gameObject)
            {
                _listOfCandles.RemoveAt(i);
                removed = true;
                // State name comes from the remaining count; for example, with two inside and one
                // leaving, "TransparentState1" plays, so the Animator needs a state for each
                // count.
                _cover.GetComponent<Animator>().Play("TransparentState" + _listOfCandles.Count, 0, 0);
            }
        }
        // Checking removed keeps exits by unlisted colliders from enabling the cave and scoring
        // while the list is already empty.
        if (removed && _listOfCandles.Count == 0)
        {
            _cave.enabled = true;
            // Sent only when the last candy leaves, giving back the star the first one cost.
            SceneMessenger.Instance.Send("IncrementScore", null);
            // The cave and the score still respond on every emptying; only the bat animation is
            // limited to once.
            if (_animationIsPlayed)
                return;
            _animationIsPlayed = true;
            for (int i = 0; i < _bats.Length; ++i)
            {
                _bats[i].animation.Play();
            }
        }
    }
    void OnTriggerEnter(Collider collider)
    {
        for (int i = 0; i < _candy.Length; ++i)
        {
            if (_candy[i] == collider.gameObject)
            {
                _listOfCandles.Add(_candy[i]);
                _cave.enabled = false;
                // For example, a second candy entering plays "Blackout2".
                _cover.GetComponent<Animator>().Play("Blackout" + _listOfCandles.Count, 0, 0);

                if (_listOfCandles.Count == 1)
                    SceneMessenger.Instance.Send("DecrementScore", null);
            }
        }
    }
}
