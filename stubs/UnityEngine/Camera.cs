// Stand-in for the engine's camera: written from the game's calls. Nothing is rendered; the projection
// and the screen/world conversions are real (the menus are clicked by raycasting ScreenPointToRay).
// Camera space looks down -z (the camera's transform looks down its +z); screen pixels come from
// Screen.width/height (or the target texture) scaled by rect.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TransparencySortMode { Default, Perspective, Orthographic }

    public class Camera : Behaviour
    {
        float m_Aspect;
        bool m_AspectSet, m_ProjectionSet;
        Matrix4x4 m_Projection;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }

        // The enabled cameras on active objects in the scene.
        public static Camera[] allCameras
        {
            get
            {
                Object[] found = FindObjectsOfType(typeof(Camera));
                System.Collections.Generic.List<Camera> list = new System.Collections.Generic.List<Camera>();
                foreach (Object o in found) if (((Camera)o).enabled) list.Add((Camera)o);
                return list.ToArray();
            }
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        // Pixel rectangle of the viewport on the screen (or the target texture).
        internal Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public float aspect
        {
            get
            {
                if (m_AspectSet) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; m_AspectSet = true; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_ProjectionSet) return m_Projection;
                float n = nearClipPlane, f = farClipPlane;
                Matrix4x4 m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / (f - n);
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                }
                else
                {
                    float cot = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                    m.m00 = cot / aspect;
                    m.m11 = cot;
                    m.m22 = -(f + n) / (f - n);
                    m.m23 = -2f * f * n / (f - n);
                    m.m32 = -1f;
                }
                return m;
            }
            set { m_Projection = value; m_ProjectionSet = true; }
        }

        public void ResetProjectionMatrix() { m_ProjectionSet = false; }

        // World to camera space (right-handed, looking down -z); the transform's scale is ignored.
        internal Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * m;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
            Matrix4x4 p = projectionMatrix;
            float w = p.m30 * v.x + p.m31 * v.y + p.m32 * v.z + p.m33;
            Vector3 ndc = p.MultiplyPoint3x4(v);
            if (w != 0f) ndc /= w;
            Rect r = pixelRect;
            return new Vector3(r.x + (ndc.x + 1f) * 0.5f * r.width, r.y + (ndc.y + 1f) * 0.5f * r.height, -v.z);
        }

        // The screen point on the near and far planes, in camera space.
        void Unproject(Vector3 screen, out Vector3 nearPoint, out Vector3 farPoint)
        {
            Rect r = pixelRect;
            float x = (screen.x - r.x) / r.width * 2f - 1f;
            float y = (screen.y - r.y) / r.height * 2f - 1f;
            Matrix4x4 inv = projectionMatrix.inverse;
            nearPoint = inv.MultiplyPoint(new Vector3(x, y, -1f));
            farPoint = inv.MultiplyPoint(new Vector3(x, y, 1f));
        }

        // z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 a, b;
            Unproject(position, out a, out b);
            float t = b.z != a.z ? (-position.z - a.z) / (b.z - a.z) : 0f;
            return worldToCameraMatrix.inverse.MultiplyPoint3x4(a + (b - a) * t);
        }

        // Starts on the near plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 a, b;
            Unproject(position, out a, out b);
            Matrix4x4 toWorld = worldToCameraMatrix.inverse;
            Vector3 origin = toWorld.MultiplyPoint3x4(a);
            return new Ray(origin, toWorld.MultiplyPoint3x4(b) - origin);
        }

        // Takes the other camera's settings, place and layer, as the engine does.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
            rect = other.rect; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            cullingMask = other.cullingMask; targetTexture = other.targetTexture; transparencySortMode = other.transparencySortMode;
            m_Aspect = other.m_Aspect; m_AspectSet = other.m_AspectSet;
            m_Projection = other.m_Projection; m_ProjectionSet = other.m_ProjectionSet;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        public void Render() { }
    }
}
