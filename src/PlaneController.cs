/*
 * Runs a plane-fire sequence: a start message begins a delayed damage animation, while the
 * fountain reports extinguished fires. Putting out every listed fire cancels the damage and
 * announces success. If the damage animation reaches DamageComplete first, the plane fails: listed
 * objects are hidden, its hinge is removed and burned parts drop under physics.
 */
using System.Collections;
using UnityEngine;

public class PlaneController : MonoBehaviour
{
    [SerializeField]
    private FireController[] _fireControllers;

    [SerializeField]
    private ParticleSystem _particleSystem;

    [SerializeField]
    private GameObject[] _hiddenObjects;

    [SerializeField]
    private GameObject[] _burnedParts;

    [SerializeField]
    private Extintion _fountain;

    [SerializeField]
    private string _startFire = "startFire";

    [SerializeField]
    private float _delayBeforeStartDamage = 5f;

    [SerializeField]
    private float _delayBeforeCollapse = 1f;

    [SerializeField]
    private GameObject[] _fires;

    [SerializeField]
    private string _planeFailMessge = "PlaneFail";

    [SerializeField]
    private string _planeDoneMessage = "PlaneDone";

    private int _firesDone;

    private Animation _animation;

    protected void Awake()
    {
        _animation = gameObject.GetComponent<Animation>();
    }

    /// <summary>
    /// Counts a fire only if it is in _fires, and a fire reported twice counts twice. The done
    /// branch runs only when the count equals _fires.Length exactly, for example on the third
    /// report for three fires.
    /// </summary>
    private void ChangeFireState(GameObject fire)
    {
        foreach (GameObject fireGameObject in _fires)
        {
            if (fireGameObject == fire)
            {
                _firesDone++;
                break;
            }
        }

        if (_firesDone == _fires.Length)
        {
            // Fires out before the damage started keep it from starting.
            StopCoroutine("StartDamage");
            _animation.Stop("PlaneDamage");

            SceneMessenger.Instance.Send(_planeDoneMessage);
        }
    }

    private void StartFire(SceneMessage message)
    {
        // Started by name, so that StopCoroutine with the same name in ChangeFireState can cancel
        // it.
        StartCoroutine("StartDamage");
    }

    private IEnumerator StartDamage()
    {
        yield return new WaitForSeconds(_delayBeforeStartDamage);
        _animation.Play("PlaneDamage");
    }

    /// <summary>
    /// Public coroutine. The burned parts become visible first, and only after _delayBeforeCollapse
    /// do they turn non-kinematic and get tagged Untouchable. The first burned part's parent is
    /// then detached from its own parent, which needs at least one burned part that has a parent.
    /// </summary>
    public IEnumerator DamageComplete()
    {
        _particleSystem.Emit(50);

        SceneMessenger.Instance.Send("stopFire");

        SceneMessenger.Instance.Send(_planeFailMessge);

        yield return new WaitForSeconds(0.5f);

        foreach (GameObject hiddenObject in _hiddenObjects)
        {
            hiddenObject.renderer.enabled = false;
        }

        Destroy( gameObject.GetComponent<HingeJoint>());

        foreach (GameObject burnedPart in _burnedParts)
        {
            burnedPart.SetActive(true);
        }

        yield return new WaitForSeconds(_delayBeforeCollapse);

        foreach (GameObject burnedPart in _burnedParts)
        {
            burnedPart.rigidbody.isKinematic = false;
            burnedPart.tag = "Untouchable";
        }

        _burnedParts[0].transform.parent.gameObject.transform.parent = null;
    }

    private void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_startFire, StartFire);
        _fountain.OnExtintionFinish += ChangeFireState;
    }

    private void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
        _fountain.OnExtintionFinish -= ChangeFireState;
    }

    private void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
        _fountain.OnExtintionFinish -= ChangeFireState;
    }
}
