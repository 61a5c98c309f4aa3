/*
 * Rescues one mouse once two goals are both met. One goal is every smoke child under _smokeArea
 * reaching a transform in _exhausters, reported through each child's TransformTranslateController
 * GoalArchived event. The other is every fire-smoke pair in this controller's list being reported
 * by an ExtintionFinish message. Each goal sends IncrementScore once when met. Start also adds
 * this controller's pairs to the hydrant's Extintion next to those it already has.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlideController : MonoBehaviour
{
    [SerializeField]
    private GameObject _smokeArea;
    [SerializeField]
    private Mouse2Controller _mouse;
    [SerializeField]
    private List<Transform> _exhausters;
    [SerializeField]
    private Extintion _hydrantExtinition;
    [SerializeField]
    private List<Extintion.FireSmokePair> _fireSmokePair;

    [SerializeField]
    private string _extinitionFinishMessage = "ExtintionFinish";

    private List<GameObject> _smoke = new List<GameObject>();
   
    private bool _finishedSmoke = false;
    private bool _finishedFire = false;
    private bool _finished = false;

    void Start () 
    {
        for (int i = 0; i < _smokeArea.transform.childCount; ++i)
        {
            _smoke.Add(_smokeArea.transform.GetChild(i).gameObject);
            // Only children present at Start are listed and subscribed, so smoke added later is
            // not tracked.
            _smoke[_smoke.Count - 1].GetComponent<TransformTranslateController>().GoalArchived += new TransformTranslateController.GoalArchivedHandler(OnSmokeExhausted);
        }

        // An empty hydrant array is replaced with these pairs; otherwise these pairs are appended
        // after the existing ones, which stay in place.
        if (_hydrantExtinition.FireSmokePairs != null && _hydrantExtinition.FireSmokePairs.Length == 0)
        {
            _hydrantExtinition.FireSmokePairs = _fireSmokePair.ToArray();
        }
        else
        {
            var smokeList = new List<Extintion.FireSmokePair>(_hydrantExtinition.FireSmokePairs);
            smokeList.AddRange(_fireSmokePair);
            _hydrantExtinition.FireSmokePairs = smokeList.ToArray();
        }
    }

    void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_extinitionFinishMessage, ExtinitionFinish);
    }
    void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(_extinitionFinishMessage, ExtinitionFinish);
    }
    void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(_extinitionFinishMessage, ExtinitionFinish);
    }

    private void ExtinitionFinish(SceneMessage m)
    {
        // Pairs that belong to other controllers fail Contains and are ignored.
        if (_fireSmokePair.Contains((Extintion.FireSmokePair)m.Sender))
        {
            _fireSmokePair.Remove((Extintion.FireSmokePair)m.Sender);
            CheckFinish();   
        }
    }
    private void OnSmokeExhausted(Transform obj, Transform goal)
    {
        // Smoke reaching a transform that is not an exhauster does not count, and a repeated
        // report for the same smoke fails Contains because it was already removed.
        if (_smoke.Contains(obj.gameObject) && _exhausters.Contains(goal))
        {
            _smoke.Remove(obj.gameObject);
            CheckFinish();
        }
    }
    /// <summary>
    /// The flags make each IncrementScore and the rescue happen once. For example, clearing the
    /// last smoke sends one IncrementScore; when the last fire pair is reported later, the second
    /// IncrementScore and Rescued follow in that same call.
    /// </summary>
    private void CheckFinish()
    {
        if (!_finished)
        {
            if (!_finishedSmoke && _smoke.Count == 0)
            {
                _finishedSmoke = true;
                SceneMessenger.Instance.Send("IncrementScore", null);
            }
            if (!_finishedFire && _fireSmokePair.Count == 0)
            {
                _finishedFire = true;
                SceneMessenger.Instance.Send("IncrementScore", null);
            }
            if (_finishedSmoke && _finishedFire)
            {
                _finished = true;
                _mouse.Rescued();
            }
        }
    }
}
