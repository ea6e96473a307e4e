// Stand-in for UnityEngine's Rect (engine API, own code).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_X;
        private float m_Y;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_X = x;
            m_Y = y;
            m_Width = width;
            m_Height = height;
        }

        public float x { get { return m_X; } set { m_X = value; } }
        public float y { get { return m_Y; } set { m_Y = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        /// <summary>
        /// With a negative width these four getters return the smaller edge as the minimum, so x 10
        /// and width -4 give xMin 6 and xMax 10. Unity's xMin always returns x and its xMax always
        /// returns x + width, which gives 10 and 6.
        /// </summary>
        public float xMin { get { return Math.Min(m_X, m_X + m_Width); } }
        public float xMax { get { return Math.Max(m_X, m_X + m_Width); } }
        public float yMin { get { return Math.Min(m_Y, m_Y + m_Height); } }
        public float yMax { get { return Math.Max(m_Y, m_Y + m_Height); } }

        public Vector2 center
        {
            get { return new Vector2(m_X + m_Width / 2f, m_Y + m_Height / 2f); }
            set
            {
                m_X = value.x - m_Width / 2f;
                m_Y = value.y - m_Height / 2f;
            }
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

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !lhs.Equals(rhs);
        }

        public bool Equals(Rect other)
        {
            return m_X.Equals(other.m_X) && m_Y.Equals(other.m_Y) && m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height);
        }

        public override bool Equals(object other)
        {
            return other is Rect r && Equals(r);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_X, m_Y, m_Width, m_Height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_Width, m_Height);
        }
    }
}
