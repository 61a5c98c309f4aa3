/*
 * Runs the mouse rescue sequence. Once the ladder's LetSaveYourself event fires, it polls until
 * the mouse lines up with the saving point, then stops the swinging house and walks the mouse
 * down. Three seconds later it announces the rescue and runs the mouse off to the right for 25
 * seconds before hiding it. A catch message instead shuts the salvation trigger and stops the
 * swing.
 */
using System;
using UnityEngine;

public class RetroFailController : MonoBehaviour
{
    [SerializeField]
    private string _mouseCatchedMessage = "MouseCathed";
    [SerializeField]
    private string _mouseSalvatedMessage = "MouseSalvated";
    [SerializeField]
    private GameObject _scene = null;
    [SerializeField]
    private GameObject _planerMouse = null;
    [SerializeField]
    private GameObject _mouseLegs = null;
    [SerializeField]
    private GameObject _mouse = null;
    [SerializeField]
    private GameObject _savingPoint = null;
    [SerializeField]
    private GameObject _ladder = null;
    [SerializeField]
    private GameObject _placeOfSalvationTrigger = null;
    [SerializeField]
    private Collider _mouseCollider = null;
    
    private tk2dSpriteAnimator _legsAnimation;
    private Animation _mouseAnimation;

    private void OnEnable()
    {
        LadderController.LetSaveYourself += MousePositionTest;
        SceneMessenger.Instance.Subscribe(_mouseCatchedMessage, DisableSalvationTrigger);
    }

    private void OnDisable()
    {
        LadderController.LetSaveYourself -= MousePositionTest;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        LadderController.LetSaveYourself -= MousePositionTest;
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void Start()
    {
        _legsAnimation= _mouseLegs.GetComponent<tk2dSpriteAnimator>();
        // Set here before SaveMouse calls Play with no clip argument.
        _legsAnimation.DefaultClipId = 3;
        _mouseAnimation = _mouse.GetComponent<Animation>();
    }

    private void DisableSalvationTrigger(SceneMessage message)
    {
        _placeOfSalvationTrigger.SetActive(false);
        animation["SwingHouse"].speed = 0;
        Destroy(GetComponent<CheeseAnimationStopper>());
        
     }

    private void MousePositionTest()
    {
       // Polls every 0.01 seconds until StartTest cancels itself.
       InvokeRepeating("StartTest",0.01f,0.01f);
    }

    private void StartTest()
    {
        // Squaring then rooting gives the absolute X distance only; for example, a mouse at 4.995
        // and a point at 5.0 give 0.005, which passes.
        if (Mathf.Sqrt(Mathf.Pow(_mouse.transform.position.x - _savingPoint.transform.position.x, 2)) <= 0.01f)
        {
            SaveMouse();
            CancelInvoke("StartTest");
        }
    }

    private void SaveMouse()
    {
        animation["SwingHouse"].speed = 0;
        Destroy(GetComponent<CheeseAnimationStopper>());
        _planerMouse.transform.eulerAngles=Vector3.zero;
        // Reparenting to the scene detaches the mouse from its old parent's transform, so later
        // movement of that parent no longer carries it along.
        _planerMouse.transform.parent = _scene.transform;
        _legsAnimation.Play();
        _mouseAnimation.Play("GoingDownTheStairs");
        Invoke("RunMouse", 3f);
        if (_mouseCollider != null)
        {
            _mouseCollider.enabled = false;
        }
    }

    private void RunMouse()
    {
        SceneMessenger.Instance.Send(_mouseSalvatedMessage, null);
        Destroy(_placeOfSalvationTrigger.GetComponent<Collider>());
        _mouseAnimation.Play("AirdromeMouseRun");
        // At the nominal 100 calls per second this moves 0.02 × 100 = 2 units per second until
        // StopMouse runs.
        InvokeRepeating("Run", 0.01f, 0.01f);
        Invoke("StopMouse", 25);
    }

    private void Run()
    {
        _planerMouse.transform.position += new Vector3(0.02f,0f,0f);
    }

    private void StopMouse()
    {
        CancelInvoke("Run");
        _planerMouse.SetActive(false);
    }
    
}
