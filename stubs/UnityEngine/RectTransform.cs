// Stand-in for UnityEngine.RectTransform: a UI transform placed by anchors, pivot, size and anchored position.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// There is no public pivot property in this stub, unlike Unity's RectTransform.pivot. So
        /// the pivot stays at the centre unless CopyLocalStateFrom copies it from another
        /// RectTransform.
        /// </summary>
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Vector2 anchoredPositionValue = Vector2.zero;
        private float positionZ;

        internal RectTransform()
        {
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = parentRef as RectTransform;
            return (object)parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
        }

        private Vector2 AnchorReference()
        {
            Rect r = ParentRect();
            float ax = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
            float ay = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference();
            return new Vector3(reference.x + anchoredPositionValue.x, reference.y + anchoredPositionValue.y, positionZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference();
            anchoredPositionValue = new Vector2(value.x - reference.x, value.y - reference.y);
            positionZ = value.z;
        }

        internal override void CopyLocalStateFrom(Transform source)
        {
            RectTransform other = source as RectTransform;
            if ((object)other == null)
            {
                base.CopyLocalStateFrom(source);
                return;
            }
            anchorMinValue = other.anchorMinValue;
            anchorMaxValue = other.anchorMaxValue;
            pivotValue = other.pivotValue;
            sizeDeltaValue = other.sizeDeltaValue;
            anchoredPositionValue = other.anchoredPositionValue;
            positionZ = other.positionZ;
            localRot = other.localRot;
            localScl = other.localScl;
        }

        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect();
                float width = sizeDeltaValue.x + (anchorMaxValue.x - anchorMinValue.x) * parentRect.width;
                float height = sizeDeltaValue.y + (anchorMaxValue.y - anchorMinValue.y) * parentRect.height;
                return new Rect(-pivotValue.x * width, -pivotValue.y * height, width, height);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return anchoredPositionValue; }
            set { anchoredPositionValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; }
        }

        public Vector2 offsetMin
        {
            get
            {
                return new Vector2(anchoredPositionValue.x - sizeDeltaValue.x * pivotValue.x,
                    anchoredPositionValue.y - sizeDeltaValue.y * pivotValue.y);
            }
            set { SetOffsets(value, offsetMax); }
        }

        public Vector2 offsetMax
        {
            get
            {
                return new Vector2(anchoredPositionValue.x + sizeDeltaValue.x * (1f - pivotValue.x),
                    anchoredPositionValue.y + sizeDeltaValue.y * (1f - pivotValue.y));
            }
            set { SetOffsets(offsetMin, value); }
        }

        private void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDeltaValue = new Vector2(max.x - min.x, max.y - min.y);
            anchoredPositionValue = new Vector2(min.x + sizeDeltaValue.x * pivotValue.x, min.y + sizeDeltaValue.y * pivotValue.y);
        }
    }
}
