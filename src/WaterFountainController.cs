using UnityEngine;

/// <summary>
/// Water fountain controller process water particles collusions with FireBlock layered objects and calls method Collison().
/// </summary>
public class WaterFountainController : MonoBehaviour
{
    private GameObject _currentTarget;
    private FireBlock _fireBlock;

    protected void OnParticleCollision(GameObject target)
    {
        // process collisions with game objects in layer "FireBlock"
        if (LayerMask.LayerToName(target.layer) != "FireBlock") return;

        // collision counter update (collision calculation)
        if (target == _currentTarget)
        {
            _fireBlock.Collision();
        }
        else
        {
            InitTarget(target);
            _fireBlock.Collision();
        }
    }

    private void InitTarget(GameObject target)
    {
        // add FireBlock component to game object in layer FireBlock not in list
        _fireBlock = target.GetComponent<FireBlock>() != null ? target.GetComponent<FireBlock>() : target.AddComponent<FireBlock>();
        _currentTarget = target;
    }
}
