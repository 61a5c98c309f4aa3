/*
 * Holds inspector references for a hose setup and, at Start, disables the HosePipe component on
 * the same object; Awake and HosePipeCreate have empty bodies.
 */
using UnityEngine;

public class RetroPipeCreator : MonoBehaviour
{
    private HosePipe _hosePipeScript;
    
    private HingeJoint[] _hingeJoint;
    
    [SerializeField]
    private GameObject _hosePipeGameObject = null;
    [SerializeField]
    private Rigidbody _roll = null;
    [SerializeField]
    private Rigidbody _car = null;
    [SerializeField]
    private GameObject _handCatchTrigger = null;
    [SerializeField]
    private Collider _waterTowerCatchTrigger = null;
    [SerializeField]
    private ParticleEmitter _water = null;
    [SerializeField]
    private Collider _fireManCollider = null;
    [SerializeField]
    private GameObject _fireManHand = null;
    [SerializeField]
    private Transform _bonesTransform = null; 
    [SerializeField]
    private Collider _carCatchTrigger;

    private void Start()
    {
        
        // Needs a HosePipe on this GameObject; without one the lookup returns null and the next
        // line throws.
        _hosePipeScript = gameObject.GetComponent<HosePipe>();
        _hosePipeScript.enabled = false;
        
    }

    private void Awake()
    {
    }

    private void HosePipeCreate()
    {
    }
}
