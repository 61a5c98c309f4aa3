/*
 * Marks its GameObject in Awake to survive scene loads.
 */
using UnityEngine;

public class WinRTResume : MonoBehaviour
{
    public float LoaderZPos = -30f;
    public GameObject LoaderPrefab;
    GameObject _loader;

    LayerMask _layerMask;
    Camera _mainCamera;

    Coroutine _currentCoroutine;
    bool _firstLoad = true;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
