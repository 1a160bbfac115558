// Stand-in for UnityEngine.AnimationCurve: keys evaluated by cubic Hermite interpolation between their tangents, clamped outside.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField, JsonProperty("m_Curve")] private List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        [JsonIgnore]
        internal Keyframe[] keys
        {
            get
            {
                Sort();
                return m_Curve.ToArray();
            }
            set
            {
                m_Curve = new List<Keyframe>(value ?? new Keyframe[0]);
                Sort();
            }
        }

        [JsonIgnore]
        public int length => m_Curve.Count;

        private void Sort()
        {
            for (int i = 1; i < m_Curve.Count; i++)
            {
                if (m_Curve[i].time < m_Curve[i - 1].time)
                {
                    m_Curve.Sort((a, b) => a.time.CompareTo(b.time));
                    return;
                }
            }
        }

        /// <summary>
        /// Times before the first key or after the last always clamp here. Unity follows the
        /// curve's preWrapMode and postWrapMode, which can loop or ping-pong.
        /// </summary>
        public float Evaluate(float time)
        {
            Sort();
            int count = m_Curve.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1 || time <= m_Curve[0].time)
            {
                return m_Curve[0].value;
            }
            if (time >= m_Curve[count - 1].time)
            {
                return m_Curve[count - 1].value;
            }
            int i = 0;
            while (i < count - 2 && time >= m_Curve[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = m_Curve[i];
            Keyframe k1 = m_Curve[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public override bool Equals(object o)
        {
            return o is AnimationCurve c && Equals(c);
        }

        public bool Equals(AnimationCurve other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other.m_Curve.Count != m_Curve.Count)
            {
                return false;
            }
            for (int i = 0; i < m_Curve.Count; i++)
            {
                if (!m_Curve[i].Equals(other.m_Curve[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return m_Curve.Count;
        }
    }
}
