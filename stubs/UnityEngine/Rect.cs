// Stand-in for UnityEngine.Rect: a 2D rectangle given by x, y, width and height.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        [SerializeField, JsonProperty("x")] private float m_XMin;
        [SerializeField, JsonProperty("y")] private float m_YMin;
        [SerializeField, JsonProperty("width")] private float m_Width;
        [SerializeField, JsonProperty("height")] private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        internal static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        [JsonIgnore]
        public float x
        {
            get { return m_XMin; }
            set { m_XMin = value; }
        }

        [JsonIgnore]
        internal float y
        {
            get { return m_YMin; }
            set { m_YMin = value; }
        }

        [JsonIgnore]
        public float width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        [JsonIgnore]
        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
            set
            {
                m_Width = value.x;
                m_Height = value.y;
            }
        }

        /// <summary>
        /// With a negative width this returns the smaller edge, unlike Unity, whose xMin is always
        /// the stored x: for x 10 and width -4, Unity gives xMin 10 and xMax 6, but this stub gives
        /// 6 and 10. yMin, xMax and yMax differ from Unity in the same way.
        /// </summary>
        internal float xMin
        {
            get { return Math.Min(m_XMin, m_XMin + m_Width); }
            set
            {
                float oldXMax = xMax;
                m_XMin = value;
                m_Width = oldXMax - m_XMin;
            }
        }

        internal float yMin
        {
            get { return Math.Min(m_YMin, m_YMin + m_Height); }
            set
            {
                float oldYMax = yMax;
                m_YMin = value;
                m_Height = oldYMax - m_YMin;
            }
        }

        internal float xMax
        {
            get { return Math.Max(m_XMin, m_XMin + m_Width); }
            set { m_Width = value - m_XMin; }
        }

        internal float yMax
        {
            get { return Math.Max(m_YMin, m_YMin + m_Height); }
            set { m_Height = value - m_YMin; }
        }

        internal bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public override string ToString()
        {
            System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
            return "(x:" + m_XMin.ToString("F2", c) + ", y:" + m_YMin.ToString("F2", c) + ", width:" + m_Width.ToString("F2", c) + ", height:" + m_Height.ToString("F2", c) + ")";
        }
    }
}
