/*
 * Turns a valve by touch. The unsigned angle of the touch around the object is compared from one
 * touch event to the next, and the difference rotates _texture and sets water emission. A
 * repeating check plays or pauses the sound. Each drag frame with a non-zero step raises
 * WaterLineUp. Once the last pipe is in the tower, more than 150 such frames send IncrementScore a
 * single time. WaterTowerCatcher sets that pipe state and WaterController clears it.
 */
using UnityEngine;

public class ValveController : MonoBehaviour
{
    public delegate void WaterLineHandler();
    public static event WaterLineHandler WaterLineUp;
    private bool _lastPipeInTower;
    private bool _invokeMayCanceled;
    private float _gettedWaterCount;
    private float _addedAngle;
    private float _prevAngle;
    private bool _up;
    private bool _down;
    private bool _takeStar = true;
    [SerializeField]
    private ParticleEmitter _water;
    [SerializeField]
    private GameObject _texture;

    private void OnEnable()
    {
        EasyTouch.On_TouchStart += TouchStart;
        EasyTouch.On_TouchUp += TouchUp;
        EasyTouch.On_TouchDown += TouchDown;
        EasyTouch.On_Drag += Drag;
        WaterTowerCatcher.LastPipeInTower += LastPipeInTower;
        WaterController.LastPipePullFromTower += LastPipeThrow;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        EasyTouch.On_TouchDown -= TouchDown;
        EasyTouch.On_Drag -= Drag;
        WaterTowerCatcher.LastPipeInTower -= LastPipeInTower;
        WaterController.LastPipePullFromTower -= LastPipeThrow;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= TouchStart;
        EasyTouch.On_TouchUp -= TouchUp;
        EasyTouch.On_TouchDown -= TouchDown;
        EasyTouch.On_Drag -= Drag;
        WaterTowerCatcher.LastPipeInTower -= LastPipeInTower;
        WaterController.LastPipePullFromTower -= LastPipeThrow;
    }

    private void TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            audio.volume = 1;
            // EnableAudio polls every 0.025 s from touch start. It can stop itself only after
            // TouchUp sets _invokeMayCanceled.
            InvokeRepeating("EnableAudio", 0.025f, 0.025f);
            _invokeMayCanceled = false;
            rigidbody.angularDrag = 0;

            // Vector2.Angle gives 0 to 180° between the object's local position and the touch
            // point in local space, ignoring z. The change in this angle is the turn step.
            _prevAngle = Vector2.Angle(transform.localPosition, transform.InverseTransformPoint(gesture.GetTouchToWordlPoint(0f)));
        }
    }

    private void TouchDown(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            float angle = Vector2.Angle(transform.localPosition, transform.InverseTransformPoint(gesture.GetTouchToWordlPoint(0f)));
            
            _addedAngle = angle - _prevAngle;

            // Touches above the valve (with a 0.05 margin) rotate the texture one way, and touches
            // below rotate it the other way. Within 0.05 below the centre both branches run and
            // cancel out.
            if (gesture.pickObject.transform.position.y - 0.05f < gesture.GetTouchToWordlPoint(0f).y)
            {
                _texture.transform.eulerAngles -= new Vector3(0, 0, _addedAngle);
            }

            if (gesture.pickObject.transform.position.y  > gesture.GetTouchToWordlPoint(0f).y)
            {
                _texture.transform.eulerAngles += new Vector3(0, 0, _addedAngle); 
            }


            
            _prevAngle = angle;
        }
    }

    private void EnableAudio()
    {
        // Emission is set only when the sound starts, so it keeps that value until the valve
        // stops. For example, a 2° step gives 15 × 2 = 30. With the last pipe in the tower it
        // stays 0.
        if (_addedAngle != 0)
        {
            if (!audio.isPlaying)
            {
                if(!_lastPipeInTower)
                {
                    _water.maxEmission = Mathf.Abs(_addedAngle * 15);
                }
                else
                {
                    _water.maxEmission = 0;
                }
                audio.Play();
            }
        }
        else
        {
            // A zero step stops the water and pauses the sound. The repeat ends only after
            // release, so pauses while the valve is still held keep polling.
            _water.maxEmission = 0;
            audio.Pause();
            if (_invokeMayCanceled)
            {
                CancelInvoke("EnableAudio");
            }
        }
    }

    private void TouchUp(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            _invokeMayCanceled = true;
            // Zeroing the step makes the next EnableAudio tick stop water and sound and end the
            // repeat.
            _addedAngle = 0;
        }
    }


    void LastPipeInTower()
    {
        _lastPipeInTower = true;
    }

    void LastPipeThrow()
    {
        _lastPipeInTower = false;
    }

    private void Drag(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (_addedAngle != 0)
            {
                _gettedWaterCount++;
                // WaterController subscribes WaterLineDown here, so each counted frame raises its
                // water level by one.
                WaterLineUp();
                if (_lastPipeInTower && _takeStar)
                {
                    // The count grows across all drags, whatever the pipe state. The star goes on
                    // the first counted frame past 150 while the pipe is in the tower, and
                    // _takeStar blocks any repeat.
                    if (_gettedWaterCount > 150)
                    {
                        SceneMessenger.Instance.Send("IncrementScore");
                        _takeStar = false;
                    }
                }

            }
        }
    }

    void Start()
    {
        _lastPipeInTower = false;
    }
}
