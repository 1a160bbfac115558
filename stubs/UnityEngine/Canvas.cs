// Stand-in for UnityEngine.Canvas: the render mode and camera of a UI root; a screen-space root canvas is placed over the screen or before its camera, as the engine does.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        private RenderMode mode = RenderMode.ScreenSpaceOverlay;
        private Camera assignedCamera;
        /// <summary>
        /// The plane distance is fixed at 100 here. Unity exposes it as planeDistance, whose
        /// default is 100.
        /// </summary>
        private float distance = 100f;

        public RenderMode renderMode
        {
            get { return mode; }
            set { mode = value; UpdateScreenSpacePlacement(); }
        }

        public Camera worldCamera
        {
            get { return assignedCamera; }
            set { assignedCamera = value; UpdateScreenSpacePlacement(); }
        }

        internal bool isRootCanvas
        {
            get
            {
                Transform parent = transform.parent;
                return parent == null || parent.GetComponentInParent<Canvas>() == null;
            }
        }

        internal static void UpdateRootCanvasOf(Transform transform)
        {
            Canvas root = null;
            for (Transform t = transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    root = canvas;
                }
            }
            if (root != null)
            {
                root.UpdateScreenSpacePlacement();
            }
        }

        /// <summary>
        /// Placement is recomputed only when this is called. Unity keeps a screen-space canvas in
        /// place each frame as the screen or camera changes.
        /// </summary>
        internal void UpdateScreenSpacePlacement()
        {
            if (gameObject == null || mode == RenderMode.WorldSpace || !isRootCanvas)
            {
                return;
            }
            RectTransform rectTransform = transform as RectTransform;
            if (mode == RenderMode.ScreenSpaceCamera && assignedCamera != null)
            {
                Camera camera = assignedCamera;
                float width = camera.pixelWidth;
                float height = camera.pixelHeight;
                float viewHeight = camera.orthographic
                    ? camera.orthographicSize * 2f
                    : Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * distance * 2f;
                float scale = viewHeight / height;
                Transform cameraTransform = camera.transform;
                transform.position = cameraTransform.position + cameraTransform.rotation * (Vector3.forward * distance);
                transform.rotation = cameraTransform.rotation;
                transform.localScale = new Vector3(scale, scale, scale);
                if (rectTransform != null)
                {
                    rectTransform.sizeDelta = new Vector2(width, height);
                }
            }
            else
            {
                transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                transform.rotation = Quaternion.identity;
                transform.localScale = Vector3.one;
                if (rectTransform != null)
                {
                    rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
                }
            }
        }
    }
}
