// Stand-in for UnityEngine.Keyframe: one key of an AnimationCurve (time, value and tangents).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// The JSON keys match Unity's time, value, inSlope and outSlope, but Unity also writes
        /// tangent mode and weights, which this stub does not hold.
        /// </summary>
        [SerializeField, JsonProperty("time")] private float m_Time;
        [SerializeField, JsonProperty("value")] private float m_Value;
        [SerializeField, JsonProperty("inSlope")] private float m_InTangent;
        [SerializeField, JsonProperty("outSlope")] private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        /// <summary>
        /// These four accessors are internal here, whereas Unity's Keyframe exposes time, value,
        /// inTangent and outTangent publicly.
        /// </summary>
        [JsonIgnore]
        internal float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        [JsonIgnore]
        internal float value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        [JsonIgnore]
        internal float inTangent
        {
            get { return m_InTangent; }
            set { m_InTangent = value; }
        }

        [JsonIgnore]
        internal float outTangent
        {
            get { return m_OutTangent; }
            set { m_OutTangent = value; }
        }
    }
}
