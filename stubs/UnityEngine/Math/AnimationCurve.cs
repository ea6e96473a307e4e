// Stand-in for UnityEngine's AnimationCurve (engine API, own code): Hermite keys, clamped outside; one key is a constant.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Copies in and out; keys are kept in time order.
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(copy, (l, r) => l.time.CompareTo(r.time));
                m_Keys = copy;
            }
        }

        public int length
        {
            get { return m_Keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0)
            {
                return 0f;
            }
            if (n == 1)
            {
                return m_Keys[0].value;
            }
            // Times before the first key or after the last always clamp to the end values, and no
            // wrap mode can be set. Unity's curve follows its preWrapMode and postWrapMode
            // instead, and clamps like this only under their default.
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            if (time >= m_Keys[n - 1].time)
            {
                return m_Keys[n - 1].value;
            }
            int i = 0;
            while (time >= m_Keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value
                + (t3 - 2f * t2 + t) * k0.outTangent * dt
                + (-2f * t3 + 3f * t2) * k1.value
                + (t3 - t2) * k1.inTangent * dt;
        }
    }
}
