/*
 * Hinges the pipe to the roll when it enters this trigger and removes that hinge when any pipe
 * drag starts. Regulator's AttachPipe and DontAttachPipe events set a flag that gates the catch,
 * and each allowed entry raises LastPipeCatched. Joint creation is optional through
 * _createHingeJoint; with it off, the trigger only raises the event.
 */
using UnityEngine;

public class PipeCatch : MonoBehaviour
{
    [SerializeField]
    private GameObject _pipeForJoint;

    [SerializeField]
    private Rigidbody _roll;

    [SerializeField]
    private Rigidbody _lastPipe;
    
    [SerializeField]
    private bool _createHingeJoint = false;

    public delegate void EventHandler();
    
    public static event EventHandler LastPipeCatched;

    private HingeJoint[] _hingeJoints;

    /// <summary>
    /// Set by Regulator.AttachPipe and cleared by DontAttachPipe or when a drag removes the hinge;
    /// while it is false, entries are ignored.
    /// </summary>
    private bool _mayBeAttached = false;

    void OnEnable()
    {
        LustPipeController.LustPipeDragStart += PipeDragStart;
        PipeController.PipeDragStart += PipeDragStart;

        Regulator.AttachPipe += AttachPipe;
        Regulator.DontAttachPipe += DontAttachPipe;
    }

    void OnDisable()
    {
        LustPipeController.LustPipeDragStart -= PipeDragStart;
        PipeController.PipeDragStart -= PipeDragStart;

        Regulator.AttachPipe -= AttachPipe;
        Regulator.DontAttachPipe -= DontAttachPipe;
    }

    void OnDestroy()
    {
        LustPipeController.LustPipeDragStart -= PipeDragStart;
        PipeController.PipeDragStart -= PipeDragStart;

        Regulator.AttachPipe -= AttachPipe;
        Regulator.DontAttachPipe -= DontAttachPipe;
    }

    void AttachPipe()
    {
        _mayBeAttached = true;
    }

    void DontAttachPipe()
    {
        _mayBeAttached = false;
    }

    void OnTriggerEnter(Collider collider)
    {
        // Matched by name, not by reference.
        if (collider.gameObject.name == _pipeForJoint.name)
        {
            if (!_mayBeAttached)
            {
                return;
            }

            LastPipeCatched();

            // Precondition: the pipe already carries one HingeJoint, so the added one lands at
            // index 1. If two already exist, the roll hinge is in place and nothing is added,
            // which stops repeated entries from stacking joints.
            if (_createHingeJoint)
            {
                _hingeJoints = _pipeForJoint.GetComponents<HingeJoint>();
                if (_hingeJoints.Length > 1)
                {
                    return;
                }

                _pipeForJoint.AddComponent<HingeJoint>();
                _hingeJoints = _pipeForJoint.GetComponents<HingeJoint>();
                _hingeJoints[1].connectedBody = _roll;

            }
        }
    }

    private void KinematingPipe()
    {
    }

    /// <summary>
    /// Both pipe drag events lead here. With fewer than two hinges there is no roll hinge and
    /// nothing happens. Otherwise the roll hinge and the last pipe's FixedJoint from PipeCover are
    /// destroyed, and attaching stays off until Regulator allows it again.
    /// </summary>
    private void PipeDragStart()
    {
        if (_createHingeJoint)
        {
            _hingeJoints = _pipeForJoint.GetComponents<HingeJoint>();
            if (_hingeJoints.Length < 2)
            {
                return;
            }

            Destroy(_hingeJoints[1]);

            Destroy(_lastPipe.GetComponent<FixedJoint>());

            _mayBeAttached = false;
        }
    }

	void Start ()
	{	
	}
}
