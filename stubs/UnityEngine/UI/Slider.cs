// Stand-in for UnityEngine.UI.Slider: a value kept between minValue and maxValue (whole numbers if asked); onValueChanged runs only when the value changes; dragging sets the value from the pointer's place along the slider.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        internal enum Direction
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min = 0f;
        private float max = 1f;
        private bool whole = false;
        private float current = 0f;
        private SliderEvent changed = new SliderEvent();

        internal RectTransform fillRect { get; set; }

        internal RectTransform handleRect { get; set; }

        internal Direction direction { get; set; } = Direction.LeftToRight;

        public SliderEvent onValueChanged
        {
            get { return changed; }
            set { changed = value; }
        }

        public float minValue
        {
            get { return min; }
            set
            {
                if (min != value)
                {
                    min = value;
                    Set(current, true);
                }
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                if (max != value)
                {
                    max = value;
                    Set(current, true);
                }
            }
        }

        public virtual float value
        {
            get { return whole ? Mathf.Round(current) : current; }
            set { Set(value, true); }
        }

        internal float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(min, max))
                {
                    return 0f;
                }
                return Mathf.Clamp01((value - min) / (max - min));
            }
            set { this.value = Mathf.Lerp(min, max, value); }
        }

        internal virtual void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (current == newValue)
            {
                return;
            }
            current = newValue;
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }

        private float ClampValue(float input)
        {
            float clamped = Mathf.Clamp(input, Mathf.Min(min, max), Mathf.Max(min, max));
            return whole ? Mathf.Round(clamped) : clamped;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            RectTransform area = DragArea();
            if (area == null)
            {
                return;
            }
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, eventData.pressEventCamera, out local))
            {
                return;
            }
            Rect bounds = area.rect;
            bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
            float size = vertical ? bounds.height : bounds.width;
            if (size == 0f)
            {
                return;
            }
            float along = vertical ? local.y - bounds.y : local.x - bounds.x;
            float fraction = Mathf.Clamp01(along / size);
            bool reversed = direction == Direction.RightToLeft || direction == Direction.TopToBottom;
            normalizedValue = reversed ? 1f - fraction : fraction;
        }

        private RectTransform DragArea()
        {
            if (handleRect != null && handleRect.parent is RectTransform handleContainer)
            {
                return handleContainer;
            }
            if (fillRect != null && fillRect.parent is RectTransform fillContainer)
            {
                return fillContainer;
            }
            return transform as RectTransform;
        }
    }
}
