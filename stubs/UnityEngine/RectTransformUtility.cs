// Stand-in for UnityEngine.RectTransformUtility: hit-tests screen points against UI rects, through a camera or (without one) in screen pixels.
namespace UnityEngine
{
    public sealed class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local))
            {
                return false;
            }
            Rect area = rect.rect;
            return local.x >= area.x && local.x < area.x + area.width && local.y >= area.y && local.y < area.y + area.height;
        }

        /// <summary>
        /// This method is internal here, whereas Unity's
        /// RectTransformUtility.ScreenPointToLocalPointInRectangle is public, so game scripts
        /// cannot call it.
        /// </summary>
        internal static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
            {
                return false;
            }
            Vector3 local = Quaternion.Inverse(rect.rotation) * (world - rect.position);
            Vector3 scale = LossyScale(rect);
            if (scale.x == 0f || scale.y == 0f)
            {
                return false;
            }
            localPoint = new Vector2(local.x / scale.x, local.y / scale.y);
            return true;
        }

        /// <summary>
        /// This method is also internal here, while Unity exposes
        /// ScreenPointToWorldPointInRectangle publicly.
        /// </summary>
        internal static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Canvas.UpdateRootCanvasOf(rect);
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.forward;
            float facing = Dot(normal, ray.direction);
            if (Mathf.Abs(facing) < 1e-6f)
            {
                return false;
            }
            float enter = Dot(normal, rect.position - ray.origin) / facing;
            if (enter < 0f)
            {
                return false;
            }
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        internal static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
            {
                return cam.ScreenPointToRay(screenPos);
            }
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        private static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        private static Vector3 LossyScale(Transform transform)
        {
            Vector3 scale = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
            {
                Vector3 local = t.localScale;
                scale = new Vector3(scale.x * local.x, scale.y * local.y, scale.z * local.z);
            }
            return scale;
        }
    }
}
