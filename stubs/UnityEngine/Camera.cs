// Stand-in for the Unity engine: an orthographic camera that maps screen points to the world and back.
// Nothing is drawn.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal Camera() { }

        // Half the visible height in world units.
        internal float orthographicSize = 5f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector2(p.x, p.y)), Quaternion.Rotate(transform.rotation, Vector3.forward));
        }

        // The world point under a screen point, at the camera's z.
        internal Vector3 ScreenToWorldPoint(Vector2 s)
        {
            Vector3 c = transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(c.x + (s.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (s.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z);
        }

        internal Vector2 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector2(((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((w.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height);
        }
    }
}
