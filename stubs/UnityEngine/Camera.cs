// Stand-in for UnityEngine.Camera: projection settings and the screen/world mapping (orthographic and perspective); it draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float customAspect = -1f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        internal float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);

        public RenderTexture targetTexture { get; set; }

        internal int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;

        internal int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect
        {
            get { return customAspect > 0f ? customAspect : (float)pixelWidth / pixelHeight; }
            set { customAspect = value; }
        }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.AllLive)
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                    {
                        continue;
                    }
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public void Render()
        {
        }

        /// <summary>
        /// The mapping covers the whole target here. Unity also applies the camera's viewport rect.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            float x = (local.x / halfWidth * 0.5f + 0.5f) * pixelWidth;
            float y = (local.y / halfHeight * 0.5f + 0.5f) * pixelHeight;
            return new Vector3(x, y, local.z);
        }

        internal Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            float x = (position.x / pixelWidth - 0.5f) * 2f * halfWidth;
            float y = (position.y / pixelHeight - 0.5f) * 2f * halfHeight;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        private float HalfHeightAt(float distance)
        {
            if (orthographic)
            {
                return orthographicSize;
            }
            return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }
    }
}
