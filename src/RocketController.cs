/*
 * Flies a rocket toward the marker announced by AdvancedTargetController, with a
 * TransformTranslateController on the same object doing the motion. On arrival it asks the marker
 * through OnTargetDestroyed which target was hit, then rides down with that target or, on a miss,
 * resets at once. DestroyTheRocket puts the rocket sprite back and raises OnRocketDestroyed, which
 * frees the marker for the next tap.
 */
using UnityEngine;

public class RocketController : MonoBehaviour {

    public delegate Transform OnTargetDestroyedHandler(GameObject target);
    public delegate void OnRocketDestroyedHandler();

    public static event OnTargetDestroyedHandler OnTargetDestroyed;
    public static event OnRocketDestroyedHandler OnRocketDestroyed;

    [SerializeField]
    private GameObject _rocket;
    [SerializeField] 
    private Transform _rocketParent;

    private bool _isRocketOnRoute = false;
    private Transform _rocketTarget;
    private Transform _fallDownTarget;
    private Vector3 _initialPosition;
    [SerializeField]
    private float _rocketSpeed = 10;

    protected void OnEnable() {
        AdvancedTargetController.OnTargetChose += LaunchRocket;
        // A TransformTranslateController must be on this object.
        gameObject.GetComponent<TransformTranslateController>().GoalArchived += GoalArchived;
    }

    protected void OnDisable() {
        AdvancedTargetController.OnTargetChose -= LaunchRocket;
        gameObject.GetComponent<TransformTranslateController>().GoalArchived -= GoalArchived;
    }

    protected void OnDestroy() {
        AdvancedTargetController.OnTargetChose -= LaunchRocket;
        gameObject.GetComponent<TransformTranslateController>().GoalArchived -= GoalArchived;
    }

	private void Start() {
        // Local pose that DestroyTheRocket restores.
        _initialPosition = _rocket.transform.localPosition;
	}

    protected void GoalArchived(Transform obj, Transform goal) {
        // GoalArchived is raised for any goal; only arrival at the current marker counts.
        if (obj == transform && goal == _rocketTarget) {
            _rocket.GetComponent<tk2dSprite>().SetSprite("klyaksa");
            if (OnTargetDestroyed != null) {
                // A multicast delegate returns only the last subscriber's value.
                Transform child = OnTargetDestroyed(_rocketTarget.gameObject);

                // Null means a miss, so the rocket resets immediately.
                if (child == null) {
                    DestroyTheRocket();
                }
                else {
                    transform.parent = child;
                    // Pushed slightly forward in Z so it draws over the target.
                    transform.localPosition = new Vector3(0, 0, -0.01f);
                }
            }
        }
    }

    public void DestroyTheRocket() {
        // Only the _rocket child is moved back; this transform keeps its parent until the next
        // launch detaches it.
        _rocket.transform.parent = _rocketParent;
        _rocket.transform.localPosition = _initialPosition;
        _rocket.GetComponent<tk2dSprite>().SetSprite("kapsyla");
        if (OnRocketDestroyed != null) {
            OnRocketDestroyed();
        }
    }

    protected void LaunchRocket(Transform target) {
        audio.Play();
        _rocketTarget = target;

        // Detached so the flight no longer follows a target it rode down with.
        transform.parent = null;
        gameObject.GetComponent<TransformTranslateController>().Reset(_rocketTarget, 0, 30, 0, true);
    }
}
