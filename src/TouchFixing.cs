/*
 * Holds a cylinder rigidbody to a rod with a joint and lets go while one of the listed colliders
 * is touched. A touch that starts on a listed collider destroys the joints, a touch release adds
 * one back, and scene messages switch between a fixed joint and a configurable joint. The joint
 * type depends on _fixFixed at the moment AddJoint runs.
 */
using UnityEngine;

public class TouchFixing : MonoBehaviour
{
    #region Fields

    [SerializeField]
    protected Rigidbody _cylinder;
    [SerializeField]
    protected Rigidbody _rod;
    [SerializeField]
    protected Collider[] _touchedElements;
    [SerializeField]
    private bool _dontUseConnfigJoint = false; 

    protected ConfigurableJoint _configurableJoint;
    protected FixedJoint _fixedJoint;

    [SerializeField]
    public bool _fixFixed = true;
    [SerializeField]
    private string _dontFixMessage = string.Empty;
    [SerializeField]
    private string _fixTrueMessage = string.Empty;
#endregion

    #region Methods

    protected void OnEnable()
    {
        // An empty message name leaves that subscription out.
        if (_dontFixMessage != string.Empty)
        {
            SceneMessenger.Instance.Subscribe(_dontFixMessage, DontFix);
        }
        if (_fixTrueMessage != string.Empty)
        {
            SceneMessenger.Instance.Subscribe(_fixTrueMessage, FixTrue);
        }
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_TouchUp += OnTouchUp;
        // The initial joint is added only when both bodies are assigned.
        if (_cylinder != null && _rod != null)
        {
            AddJoint();
        }
    }

    protected void OnDisable()
    {
        SceneMessenger.Instance.Unsubscribe(this);
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
    }

    protected void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_TouchUp -= OnTouchUp;
    }

    protected void OnTouchStart(Gesture gesture)
    {
        foreach (var touchedElement in _touchedElements)
        {
            // Touches on objects tagged Untouchable never release the joint.
            if (gesture.pickObject != null && touchedElement == gesture.pickObject.collider && gesture.pickObject.tag!= "Untouchable")
            {
                RemoveJoint();
            }
        }
    }

    protected void OnTouchUp(Gesture gesture)
    {
        // Any touch release re-adds a joint, whether or not the touch began on a listed collider;
        // AddJoint skips the add while a joint still exists.
        AddJoint();
    }

    protected void AddJoint()
    {
        if (_fixFixed)
        {
            // Unity's bool conversion treats a destroyed joint as missing, so a new joint is made
            // after RemoveJoint.
            if (!_fixedJoint)
            {
                _fixedJoint = _cylinder.gameObject.AddComponent<FixedJoint>();
                _fixedJoint.connectedBody = _rod;
            }
        }
        else
        {
            if (!_configurableJoint && !_dontUseConnfigJoint)
            {
                _configurableJoint = _cylinder.gameObject.AddComponent<ConfigurableJoint>();
                var drive = _configurableJoint.xDrive;
                drive.mode = JointDriveMode.PositionAndVelocity;
                // Infinite spring and damper make the x drive as stiff as possible.
                drive.positionSpring = Mathf.Infinity;
                drive.positionDamper = Mathf.Infinity;
                _configurableJoint.xDrive = drive;
                _configurableJoint.connectedBody = _rod;
            }
        }
    }

    protected void RemoveJoint()
    {
        Destroy(_configurableJoint);
        Destroy(_fixedJoint);
    }

    void FixTrue(SceneMessage message)
    {
        // Switching back to fixed mode adds a fixed joint at once; a configurable joint left from
        // before stays until the next RemoveJoint.
        _fixFixed = true;
        AddJoint();
    }

    public void DontFix(SceneMessage message)
    {
        // Joints are removed before the flag is cleared; the next AddJoint then takes the
        // configurable branch.
        RemoveJoint();
        _fixFixed = false;
    }

    #endregion
}
