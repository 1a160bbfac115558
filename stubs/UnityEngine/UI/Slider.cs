// Stand-in for UnityEngine.UI.Slider: a value kept between minValue and maxValue; onValueChanged runs only when the value changes; dragging sets the value from the pointer's place along the slider, left to right.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float min = 0f;
        private float max = 1f;
        private float current = 0f;
        private SliderEvent changed = new SliderEvent();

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
            get { return current; }
            set { Set(value, true); }
        }

        /// <summary>
        /// This method is internal here, while Unity's Slider.Set(float, bool) is protected
        /// virtual.
        /// </summary>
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
            // The value is never rounded to whole numbers here, while Unity's Slider rounds it
            // when wholeNumbers is on.
            return Mathf.Clamp(input, Mathf.Min(min, max), Mathf.Max(min, max));
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            // The value comes from the slider's own rect, always read left to right; Unity
            // measures along its handle or fill container in the chosen direction.
            RectTransform area = transform as RectTransform;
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
            if (bounds.width == 0f)
            {
                return;
            }
            value = Mathf.Lerp(min, max, Mathf.Clamp01((local.x - bounds.x) / bounds.width));
        }
    }
}
