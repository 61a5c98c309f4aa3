/*
 * Lights exactly one of three lamps, checked every frame, from the tracked transform's height
 * compared with the lamps' own heights. The lamps are tested in order, and the first one lying
 * below the target wins.
 */
using UnityEngine;

public class AltimeterController : MonoBehaviour 
{
  [SerializeField]
  private Transform _targetTransform;

  [SerializeField]
  private GameObject _light1;

  [SerializeField]
  private GameObject _light2;

  [SerializeField]
  private GameObject _light3;

  private Transform _light1Transform;
  private Transform _light2Transform;
  private Transform _light3Transform;


  protected void Start()
  {
    _light1Transform = _light1.transform;
    _light2Transform = _light2.transform;
    _light3Transform = _light3.transform;
  }

  protected void Update()
  {
    // Order matters. With lamps at y 5, 3 and 1 and the target at 4, the first test fails and lamp
    // 2 lights. If the target is below all three lamps, nothing changes and the last state
    // remains.
    if (_light1Transform.position.y < _targetTransform.position.y)
    {
      _light1.renderer.enabled = true;
      _light2.renderer.enabled = false;
      _light3.renderer.enabled = false;
      return;
    }

    if (_light2Transform.position.y < _targetTransform.position.y)
    {
      _light1.renderer.enabled = false;
      _light2.renderer.enabled = true;
      _light3.renderer.enabled = false;
      return;
    }

    if (_light3Transform.position.y < _targetTransform.position.y)
    {
      _light1.renderer.enabled = false;
      _light2.renderer.enabled = false;
      _light3.renderer.enabled = true;
      return;
    }
  }
}
