// Stand-in for UnityEngine's AnimationCurve and Keyframe (engine stand-in; no Unity here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds only time, value and the two tangents. Unity's Keyframe also carries inWeight,
    /// outWeight and weightedMode, so weighted keys cannot be set on this stub.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    // Piecewise cubic Hermite curve; keys are kept sorted by time. Weighted tangents are not modelled.
    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys.Clear();
                if (value != null) m_Keys.AddRange(value);
                m_Keys.Sort((p, q) => p.time.CompareTo(q.time));
            }
        }

        public int length => m_Keys.Count;

        public Keyframe this[int index] => m_Keys[index];

        // Returns the index of the new key, or -1 if a key already exists at that time.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;

            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[n - 1];
            float start = first.time;
            float end = last.time;
            float span = end - start;

            if (time < start) time = Wrap(time, start, span, preWrapMode);
            else if (time > end) time = Wrap(time, start, span, postWrapMode);

            if (time <= start) return first.value;
            if (time >= end) return last.value;

            int k = 1;
            while (m_Keys[k].time < time) k++;
            Keyframe k0 = m_Keys[k - 1];
            Keyframe k1 = m_Keys[k];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value; // stepped key

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop:
                    return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong:
                    return start + Mathf.PingPong(time - start, span);
                default:
                    return time; // clamp: callers clamp to the end keys
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
