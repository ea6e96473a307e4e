// Stand-in for UnityEngine's Bounds (engine API, own code).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public void Encapsulate(Bounds bounds)
        {
            Vector3 lo = Vector3.Min(min, bounds.min);
            Vector3 hi = Vector3.Max(max, bounds.max);
            m_Center = (lo + hi) * 0.5f;
            m_Extents = (hi - lo) * 0.5f;
        }

        // Slab test; distance is along the ray to the entry point (negative when the ray starts inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                float oi = Axis(o, i), di = Axis(d, i), li = Axis(lo, i), hiI = Axis(hi, i);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < li || oi > hiI)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (li - oi) / di, t2 = (hiI - oi) / di;
                tNear = Math.Max(tNear, Math.Min(t1, t2));
                tFar = Math.Min(tFar, Math.Max(t1, t2));
                if (tNear > tFar || tFar < 0f)
                {
                    return false;
                }
            }
            distance = float.IsNegativeInfinity(tNear) ? 0f : tNear;
            return true;
        }

        private static float Axis(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs)
        {
            return lhs.m_Center == rhs.m_Center && lhs.m_Extents == rhs.m_Extents;
        }

        public static bool operator !=(Bounds lhs, Bounds rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Bounds other)
        {
            return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
        }

        public override bool Equals(object other)
        {
            return other is Bounds b && Equals(b);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_Center, m_Extents);
        }

        public override string ToString()
        {
            return "Center: " + m_Center + ", Extents: " + m_Extents;
        }
    }
}
