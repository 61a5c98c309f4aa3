// Stand-in for the EasyTouch plugin: one finger that the host presses on an object at a world point, moves
// and lifts; the stand-in raises the touch, drag and simple-tap events the scripts subscribe to.
using UnityEngine;

public class Gesture
{
    public GameObject pickObject;
    public Vector2 position;
    public Vector2 deltaPosition;
    internal Vector3 worldPoint;

    internal Gesture()
    {
    }

    // The finger's world point as the host gave it.
    public Vector3 GetTouchToWordlPoint()
    {
        return worldPoint;
    }

    // z is the distance from the main camera, or the world z when worldZ is set.
    public Vector3 GetTouchToWordlPoint(float z, bool worldZ = false)
    {
        Camera cam = Camera.main;
        return new Vector3(worldPoint.x, worldPoint.y, worldZ || cam == null ? z : cam.transform.position.z + z);
    }
}

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchDownHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void DragStartHandler(Gesture gesture);
    public delegate void DragHandler(Gesture gesture);
    public delegate void DragEndHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;
    public static event TouchDownHandler On_TouchDown;
    public static event TouchUpHandler On_TouchUp;
    public static event SimpleTapHandler On_SimpleTap;
    public static event DragStartHandler On_DragStart;
    public static event DragHandler On_Drag;
    public static event DragEndHandler On_DragEnd;

    public static EasyTouch instance;
    public bool enable = true;
    public LayerMask pickableLayers;

    // A touch shorter than this that did not move is a simple tap.
    internal const float TapTime = 0.5f;

    private sealed class Finger
    {
        internal GameObject pick;
        internal Vector3 world;
        internal float startTime;
        internal bool dragging, movedThisFrame;
    }

    private static Finger _finger;

    static EasyTouch()
    {
        EngineHost.Updating += Tick;
        EngineHost.ResetHooks.Add(() => _finger = null);
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        instance = this;
    }

    private static bool Sends
    {
        get { return instance == null || instance.enable; }
    }

    private static Vector2 ToScreen(Vector3 world)
    {
        Camera cam = Camera.main;
        return cam != null ? cam.WorldToScreenPoint(world) : new Vector2(world.x, world.y);
    }

    private static Gesture Make(Finger f, Vector2 delta)
    {
        return new Gesture { pickObject = f.pick, worldPoint = f.world, position = ToScreen(f.world), deltaPosition = delta };
    }

    // Host: the finger goes down on pick (the object under it, may be null) at a world point.
    internal static void Press(GameObject pick, Vector3 worldPoint)
    {
        _finger = new Finger { pick = pick, world = worldPoint, startTime = Time.time };
        if (Sends && On_TouchStart != null)
        {
            On_TouchStart(Make(_finger, new Vector2(0, 0)));
        }
    }

    // Host: the held finger moves to a world point (over pick, when given); the first move starts a drag.
    internal static void Move(Vector3 worldPoint, GameObject pick = null)
    {
        Finger f = _finger;
        if (f == null)
        {
            return;
        }
        Vector2 from = ToScreen(f.world), to = ToScreen(worldPoint);
        f.world = worldPoint;
        if (pick != null)
        {
            f.pick = pick;
        }
        f.movedThisFrame = true;
        if (!f.dragging)
        {
            f.dragging = true;
            if (Sends && On_DragStart != null)
            {
                On_DragStart(Make(f, new Vector2(0, 0)));
            }
        }
        if (Sends && On_Drag != null)
        {
            On_Drag(Make(f, new Vector2(to.x - from.x, to.y - from.y)));
        }
    }

    // Host: the finger is lifted: touch up, then drag end after a drag, or a simple tap for a short still touch.
    internal static void Release()
    {
        Finger f = _finger;
        if (f == null)
        {
            return;
        }
        _finger = null;
        if (!Sends)
        {
            return;
        }
        if (On_TouchUp != null)
        {
            On_TouchUp(Make(f, new Vector2(0, 0)));
        }
        if (f.dragging)
        {
            if (On_DragEnd != null)
            {
                On_DragEnd(Make(f, new Vector2(0, 0)));
            }
        }
        else if (Time.time - f.startTime < TapTime && On_SimpleTap != null)
        {
            On_SimpleTap(Make(f, new Vector2(0, 0)));
        }
    }

    // Host: press and lift at once.
    internal static void Tap(GameObject pick, Vector3 worldPoint = default(Vector3))
    {
        Press(pick, worldPoint);
        Release();
    }

    // Each engine frame while held: touch down, and a still drag (zero delta) when dragging without a move.
    private static void Tick()
    {
        Finger f = _finger;
        if (f == null)
        {
            return;
        }
        if (Sends && On_TouchDown != null)
        {
            On_TouchDown(Make(f, new Vector2(0, 0)));
        }
        if (f == _finger && f.dragging && !f.movedThisFrame && Sends && On_Drag != null)
        {
            On_Drag(Make(f, new Vector2(0, 0)));
        }
        f.movedThisFrame = false;
    }
}
