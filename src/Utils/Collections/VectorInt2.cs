/*
 * Integer 2D vector for grid positions and steps, used as a Unity-serializable value type. It
 * converts to and from Vector2 (rounding on the way in), VectorInt3 (z dropped or set to 0) and
 * Direction values. Arithmetic, equality and hashing work component-wise on x and y. Range
 * enumerates every cell of a rectangle, which pairs with the unit-step constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils.Collections
{
    [Serializable]
    public struct VectorInt2
    {
        public int x;
        public int y;
        public VectorInt2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Index 0 is x and 1 is y. Any other index logs an error; the getter then returns x and
        /// the setter changes nothing.
        /// </summary>
        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    default:
                        Debug.LogError($"Unknown index {index}");
                        return x;
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    default:
                        Debug.LogError($"Unknown index {index}");
                        break;
                }
            }
        }

        /// <summary>
        /// Each of these properties builds a fresh value on every read, so changing a returned copy
        /// never alters the constant.
        /// </summary>
        public static VectorInt2 Zero { get { return new VectorInt2(0, 0); } }
        public static VectorInt2 One { get { return new VectorInt2(1, 1); } }
        public static VectorInt2 MaxValue { get { return new VectorInt2(int.MaxValue, int.MaxValue); } }
        public static VectorInt2 MinValue { get { return new VectorInt2(int.MinValue, int.MinValue); } }
        public static VectorInt2 Up { get { return new VectorInt2(0, 1); } }
        public static VectorInt2 Down { get { return new VectorInt2(0, -1); } }
        public static VectorInt2 Left { get { return new VectorInt2(-1, 0); } }
        public static VectorInt2 Right { get { return new VectorInt2(1, 0); } }

        public static explicit operator Vector2(VectorInt2 v)
        {
            return new Vector2(v.x, v.y);
        }

        /// <summary>
        /// Mathf.RoundToInt rounds halves to the nearest even integer, so (2.5, 3.5) becomes (2,
        /// 4), not (3, 4).
        /// </summary>
        public static explicit operator VectorInt2(Vector2 v)
        {
            return new VectorInt2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
        }

        /// <summary>
        /// Widening sets z to 0. The reverse conversion below is also implicit and silently drops
        /// z, so (1, 2, 5) turned into a VectorInt2 and back comes out as (1, 2, 0).
        /// </summary>
        public static implicit operator VectorInt3(VectorInt2 v)
        {
            return new VectorInt3(v.x, v.y, 0);
        }

        public static implicit operator VectorInt2(VectorInt3 v)
        {
            return new VectorInt2(v.x, v.y);
        }

        /// <summary>
        /// A Direction outside the four listed cases logs an error and gives Zero, so callers
        /// receive a non-moving offset.
        /// </summary>
        public static explicit operator VectorInt2(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left: return Left;
                case Direction.Rigth: return Right;
                case Direction.Up: return Up;
                case Direction.Down: return Down;
                default:
                    Debug.LogError($"Unknown direction {direction}");
                    return Zero;
            }
        }

        public static IEnumerable<VectorInt2> Range(VectorInt2 start, VectorInt2 end)
        {
            return Range(start, end, One);
        }

        /// <summary>
        /// Yields a half-open rectangle with end excluded on both axes, x in the outer loop and y
        /// in the inner. For example, start (0,0) and end (2,3) give (0,0), (0,1), (0,2), (1,0),
        /// (1,1), (1,2). Since cur is a struct, each yield hands out a copy.
        /// </summary>
        public static IEnumerable<VectorInt2> Range(VectorInt2 start, VectorInt2 end, VectorInt2 step)
        {
            for (VectorInt2 cur = start; cur.x < end.x; cur.x += step.x)
            {
                for (cur.y = start.y; cur.y < end.y; cur.y += step.y)
                {
                    yield return cur;
                }
            }
        }

        /// <summary>
        /// Divides component-wise in floating point and then rounds like the Vector2 conversion.
        /// For example, a=(10,7) and b=(4,2) give 2.5 and 3.5, which become (2, 4).
        /// </summary>
        public static VectorInt2 InverseScale(Vector2 a, Vector2 b)
        {
            return new VectorInt2(
                Mathf.RoundToInt(a.x / b.x),
                Mathf.RoundToInt(a.y / b.y));
        }

        public static VectorInt2 operator +(VectorInt2 a, VectorInt2 b)
        {
            return new VectorInt2(a.x + b.x, a.y + b.y);
        }
        public static VectorInt2 operator -(VectorInt2 a, VectorInt2 b)
        {
            return new VectorInt2(a.x - b.x, a.y - b.y);
        }
        public static VectorInt2 operator -(VectorInt2 a)
        {
            return new VectorInt2(-a.x, -a.y);
        }
        public static VectorInt2 operator *(VectorInt2 a, int d)
        {
            return new VectorInt2(a.x * d, a.y * d);
        }
        public static VectorInt2 operator *(int d, VectorInt2 a)
        {
            return new VectorInt2(a.x * d, a.y * d);
        }
        /// <summary>
        /// Integer division truncates toward zero, so (-3, 5) / 2 is (-1, 2). A zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        public static VectorInt2 operator /(VectorInt2 a, int d)
        {
            return new VectorInt2(a.x / d, a.y / d);
        }
        public static bool operator ==(VectorInt2 lhs, VectorInt2 rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }
        public static bool operator !=(VectorInt2 lhs, VectorInt2 rhs)
        {
            return lhs.x != rhs.x || lhs.y != rhs.y;
        }

        public void Set(int new_x, int new_y)
        {
            x = new_x;
            y = new_y;
        }

        public static VectorInt2 Scale(VectorInt2 a, VectorInt2 b)
        {
            return new VectorInt2(a.x * b.x, a.y * b.y);
        }
        /// <summary>
        /// Unlike the static Scale, this overload changes the vector in place. On a copy held in a
        /// property or collection it changes only that copy.
        /// </summary>
        public void Scale(VectorInt2 scale)
        {
            x *= scale.x;
            y *= scale.y;
        }

        public override string ToString()
        {
            return string.Format("({0:D}, {1:D})", x, y);
        }
        public string ToString(string format)
        {
            return string.Format("({0}, {1})", x.ToString(format), y.ToString(format));
        }
        /// <summary>
        /// Shifting y keeps (1,0) and (0,1) apart, hashing to 1 and 4. Different values can still
        /// collide, for example (4,0) and (0,1) both hash to 4, and Equals then tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }
        public override bool Equals(object other)
        {
            if (!(other is VectorInt2)) return false;

            VectorInt2 rhs = (VectorInt2)other;
            return x.Equals(rhs.x) && y.Equals(rhs.y);
        }
        public static int Dot(VectorInt2 lhs, VectorInt2 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y;
        }
        /// <summary>
        /// Picks each component independently, so Min((1,5),(3,2)) is (1,2), which equals neither
        /// input.
        /// </summary>
        public static VectorInt2 Min(VectorInt2 lhs, VectorInt2 rhs)
        {
            return new VectorInt2(Mathf.Min(lhs.x, rhs.x), Mathf.Min(lhs.y, rhs.y));
        }
        public static VectorInt2 Max(VectorInt2 lhs, VectorInt2 rhs)
        {
            return new VectorInt2(Mathf.Max(lhs.x, rhs.x), Mathf.Max(lhs.y, rhs.y));
        }
    }
}
