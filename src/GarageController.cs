/*
 * Hides the alarm and the map on wake, shows the alarm five seconds after Start for another five
 * seconds, and swaps to the map when the alarm is tapped.
 */
using System.Collections;
using UnityEngine;

public class GarageController : MonoBehaviour 
{
  [SerializeField]
  private GameObject _alarm;
    
  [SerializeField]
  private GameObject _map;

  private float _alarmTimeLimit = 5.0f;
  private float _alertDialogPeriodOfVisualisation = 5.0f;

  protected void Awake()
  {
    _alarm.SetActive(false);
    _map.SetActive(false);
  }

  protected void OnEnable()
  {
    EasyTouch.On_SimpleTap += EasyTouchOnOnSimpleTap;
  }

  protected void OnDisable()
  {
    EasyTouch.On_SimpleTap -= EasyTouchOnOnSimpleTap;
  }

  protected void OnDestroy()
  {
    EasyTouch.On_SimpleTap -= EasyTouchOnOnSimpleTap;
  }

  protected void Start()
  {
    StartCoroutine("ToggleAlarm");
  }

  protected IEnumerator ToggleAlarm()
  {
    // Both waits come from the fields, so the alarm is visible from about 5 to 10 seconds after
    // Start.
    yield return new WaitForSeconds(_alarmTimeLimit);
    _alarm.SetActive(true);

    yield return new WaitForSeconds(_alertDialogPeriodOfVisualisation);
    // Also runs after a tap has already hidden the alarm; the map is left alone.
    _alarm.SetActive(false);
  }

  private void EasyTouchOnOnSimpleTap(Gesture gesture)
  {
    var pickObject = gesture.pickObject;
    if (pickObject == _alarm)
    {
      ActivateMapForCurrentCar();
    }
  }

  /// <summary>
  /// Nothing in this class hides the map again.
  /// </summary>
  protected void ActivateMapForCurrentCar()
  {
    _alarm.SetActive(false);
    _map.SetActive(true);    
  }
}
