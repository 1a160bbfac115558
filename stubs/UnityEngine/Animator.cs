// Stand-in for UnityEngine.Animator: keeps parameters and the current state; no clips, no events, no root motion.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>
        /// Every state lasts one second here, so normalized time grows by speed per second. Unity
        /// takes the length from the state's clip.
        /// </summary>
        private const float NominalStateLength = 1f;

        private sealed class AnimatorData
        {
            public WeakReference<Animator> owner;
            public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
            public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
            public bool hasState;
            public int stateHash;
            public float stateStartTime;
            public float stateStartNormalizedTime;
            public float speed = 1f;
        }

        // A copy made by Instantiate starts fresh, like the engine's (parameters and state are not carried over).
        private AnimatorData data;

        private AnimatorData Data
        {
            get
            {
                Animator owner;
                if (data == null || !data.owner.TryGetTarget(out owner) || !ReferenceEquals(owner, this))
                {
                    data = new AnimatorData { owner = new WeakReference<Animator>(this) };
                }
                return data;
            }
        }

        public float speed
        {
            get { return Data.speed; }
            set
            {
                AnimatorData d = Data;
                float now = CurrentNormalizedTime(d);
                d.speed = value;
                d.stateStartNormalizedTime = now;
                d.stateStartTime = Time.time;
            }
        }

        internal static int StringToHash(string name)
        {
            return (int)Crc32.Compute(name ?? string.Empty);
        }

        /// <summary>
        /// Setting a parameter that no controller declares just stores it here, where Unity warns
        /// that it does not exist. A trigger stays set until ResetTrigger, since no transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
            Data.bools[StringToHash(name)] = true;
        }

        public void ResetTrigger(string name)
        {
            Data.bools[StringToHash(name)] = false;
        }

        public bool GetBool(string name)
        {
            bool value;
            return Data.bools.TryGetValue(StringToHash(name), out value) && value;
        }

        public void SetBool(string name, bool value)
        {
            Data.bools[StringToHash(name)] = value;
        }

        public void SetFloat(string name, float value)
        {
            Data.floats[StringToHash(name)] = value;
        }

        public void SetInteger(string name, int value)
        {
            Data.ints[StringToHash(name)] = value;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        // Without a time (negative infinity) the state starts from 0, or keeps going if it is already the current state.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimatorData d = Data;
            if (d.hasState && d.stateHash == stateNameHash && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            d.hasState = true;
            d.stateHash = stateNameHash;
            d.stateStartTime = Time.time;
            d.stateStartNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        /// <summary>
        /// layerIndex is ignored, though Unity keeps a state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorData d = Data;
            return new AnimatorStateInfo(d.hasState ? d.stateHash : 0, CurrentNormalizedTime(d), NominalStateLength);
        }

        private static float CurrentNormalizedTime(AnimatorData d)
        {
            if (!d.hasState)
            {
                return 0f;
            }
            return d.stateStartNormalizedTime + (Time.time - d.stateStartTime) * d.speed / NominalStateLength;
        }
    }
}
