/*
 * Integer 3D vector for grid cells and directions: named unit vectors, neighbour tables,
 * component-wise arithmetic, rounding conversions to and from Vector3 and Direction, and a loop
 * that walks a box of cells. Operators always return new values. Only the indexer setter, Set and
 * the instance Scale change a vector in place. Conversions from floats round each component to the
 * nearest integer, with halves going to the even one, so they lose the fraction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Utils.Collections
{
    /// <summary>
    /// Copied from Vector3
    /// but with int type
    /// </summary>
    [Serializable]
    public struct VectorInt3
    {
        public int x;
        public int y;
        public int z;

        /// <summary>
        /// The four axis neighbours in the x-y plane, all with z = 0. The array is static and
        /// shared by all callers, so writing one of its elements changes it for every user.
        /// </summary>
        public static VectorInt3[] FlatDirections = new[]
        {
            Left,
            Right,
            Up,
            Down
        };

        /// <summary>
        /// All eight x-y neighbours in ring order: from top-left down the left side, along the
        /// bottom, up the right side and ending at Up. Each entry touches the next one, and the
        /// last touches the first.
        /// </summary>
        public static VectorInt3[] FlatDirectionsAround =
        {
            LeftUp,
            Left,
            LeftDown,
            Down,
            RightDown,
            Right,
            RightUp,
            Up
        };

        public VectorInt3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Indices 0, 1 and 2 map to x, y and z. Any other index logs an error instead of throwing;
        /// the getter then returns x and the setter changes nothing.
        /// </summary>
        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return this.x;
                    case 1:
                        return this.y;
                    case 2:
                        return this.z;
                    default:
                        Debug.LogError($"Unknown index {index}");
                        return this.x;
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        this.x = value;
                        break;
                    case 1:
                        this.y = value;
                        break;
                    case 2:
                        this.z = value;
                        break;
                    default:
                        Debug.LogError($"Unknown index {index}");
                        break;
                }
            }
        }

        /// <summary>
        /// Integer sum of squares, so (3, 4, 0) gives 25. It is exact only while the sum fits in an
        /// int.
        /// </summary>
        public int sqrMagnitude => this.x * this.x + this.y * this.y + this.z * this.z;

        /// <summary>
        /// Each named vector is a computed property that builds a fresh value on every read. Left
        /// and Right run along x, Up and Down along y, Forward and Backward along z.
        /// </summary>
        public static VectorInt3 Zero => new VectorInt3(0, 0, 0);
        public static VectorInt3 One => new VectorInt3(1, 1, 1);
        public static VectorInt3 Forward => new VectorInt3(0, 0, 1);
        public static VectorInt3 Backward => new VectorInt3(0, 0, -1);
        public static VectorInt3 Up => new VectorInt3(0, 1, 0);
        public static VectorInt3 Down => new VectorInt3(0, -1, 0);
        public static VectorInt3 Left => new VectorInt3(-1, 0, 0);
        public static VectorInt3 Right => new VectorInt3(1, 0, 0);

        public static VectorInt3 LeftUp => new VectorInt3(-1, 1, 0);
        public static VectorInt3 LeftDown => new VectorInt3(-1, -1, 0);
        public static VectorInt3 RightUp => new VectorInt3(1, 1, 0);
        public static VectorInt3 RightDown => new VectorInt3(1, -1, 0);

        public static VectorInt3 UpForward => new VectorInt3(0, 1, 1);
        public static VectorInt3 DownForward => new VectorInt3(0, -1, 1);
        public static VectorInt3 UpBackward => new VectorInt3(0, 1, -1);
        public static VectorInt3 DownBackward => new VectorInt3(0, -1, -1);

        public static VectorInt3 LeftForward => new VectorInt3(-1, 0, 1);
        public static VectorInt3 RightForward => new VectorInt3(1, 0, 1);
        public static VectorInt3 LeftBackward => new VectorInt3(-1, 0, -1);
        public static VectorInt3 RightBackward => new VectorInt3(1, 0, -1);

        public static VectorInt3 LeftUpForward => new VectorInt3(-1, 1, 1);
        public static VectorInt3 LeftDownForward => new VectorInt3(-1, -1, 1);
        public static VectorInt3 RightUpForward => new VectorInt3(1, 1, 1);
        public static VectorInt3 RightDownForward => new VectorInt3(1, -1, 1);
        public static VectorInt3 LeftUpBackward => new VectorInt3(-1, 1, -1);
        public static VectorInt3 LeftDownBackward => new VectorInt3(-1, -1, -1);
        public static VectorInt3 RightUpBackward => new VectorInt3(1, 1, -1);
        public static VectorInt3 RightDownBackward => new VectorInt3(1, -1, -1);

        public static VectorInt3 MaxValue => new VectorInt3(int.MaxValue, int.MaxValue, int.MaxValue);
        public static VectorInt3 MinValue => new VectorInt3(int.MinValue, int.MinValue, int.MinValue);

        public static implicit operator Vector3(VectorInt3 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public static explicit operator VectorInt3(Vector3 v)
        {
            // Mathf.RoundToInt sends halves to the even integer, so (1.5, 2.5, -0.6) becomes (2,
            // 2, -1).
            return new VectorInt3(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
        }

        public static explicit operator VectorInt3(Direction direction)
        {
            // Only the four flat directions map to unit vectors. Any other value, None included,
            // logs an error and yields Zero.
            switch (direction)
            {
                case Direction.Left:
                    return Left;
                case Direction.Rigth:
                    return Right;
                case Direction.Up:
                    return Up;
                case Direction.Down:
                    return Down;
                default:
                    Debug.LogError($"Unknown direction {direction}");
                    return Zero;
            }
        }

        public static explicit operator Direction(VectorInt3 dir)
        {
            // Picks the dominant x-y axis and ignores z. Zero x and y give None, and ties go to
            // the vertical axis, so (2, 2, 0) is Up and (-3, 1, 5) is Left. The chosen axis can
            // never be zero here, so the <= 0 tests only separate negative from positive.
            if (dir.x == 0 && dir.y == 0)
                return Direction.None;

            if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
            {
                return dir.x <= 0 ? Direction.Left : Direction.Rigth;
            }

            return dir.y <= 0 ? Direction.Down : Direction.Up;
        }

        /// <summary>
        /// Lazily yields every cell of a half-open box, with x varying fastest, then y, then z.
        /// Multiplying both sides by the step lets one test serve both directions: a positive step
        /// runs while cur &lt; end, a negative one while cur &gt; end, and a zero step component
        /// yields nothing. For example, start (0,0,0), end (2,2,1) and step (1,1,1) yield (0,0,0),
        /// (1,0,0), (0,1,0), (1,1,0).
        /// </summary>
        public static IEnumerable<VectorInt3> Range(VectorInt3 start, VectorInt3 end, VectorInt3 step)
        {
            var cur = start;
            while (step.z * cur.z < step.z * end.z)
            {
                // The inner axis is reset on each outer pass. Without the reset, cur would already
                // sit past end and every later row or layer would be skipped.
                cur.y = start.y;
                while (step.y * cur.y < step.y * end.y)
                {
                    cur.x = start.x;
                    while (step.x * cur.x < step.x * end.x)
                    {
                        yield return cur;
                        cur.x += step.x;
                    }

                    cur.y += step.y;
                }

                cur.z += step.z;
            }
        }

        public static VectorInt3 InverseScale(VectorInt3 a, VectorInt3 b)
        {
            // Each component is divided in float and then rounded, so (7, 5, -3) over (2, 2, 2)
            // gives (4, 2, -2).
            return new VectorInt3(Mathf.RoundToInt((float)a.x / b.x), Mathf.RoundToInt((float)a.y / b.y), Mathf.RoundToInt((float)a.z / b.z));
        }

        public static VectorInt3 InverseScale(Vector3 a, Vector3 b)
        {
            return new VectorInt3(Mathf.RoundToInt(a.x / b.x), Mathf.RoundToInt(a.y / b.y), Mathf.RoundToInt(a.z / b.z));
        }

        public static VectorInt3 operator +(VectorInt3 a, VectorInt3 b)
        {
            return new VectorInt3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static VectorInt3 operator -(VectorInt3 a, VectorInt3 b)
        {
            return new VectorInt3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static VectorInt3 operator -(VectorInt3 a)
        {
            return new VectorInt3(-a.x, -a.y, -a.z);
        }

        public static VectorInt3 operator *(VectorInt3 a, int d)
        {
            return new VectorInt3(a.x * d, a.y * d, a.z * d);
        }

        public static VectorInt3 operator *(int d, VectorInt3 a)
        {
            return new VectorInt3(a.x * d, a.y * d, a.z * d);
        }

        public static VectorInt3 operator /(VectorInt3 a, int d)
        {
            // Integer division truncates toward zero, so (7, -7, 3) / 2 is (3, -3, 1); a d of 0
            // throws DivideByZeroException.
            return new VectorInt3(a.x / d, a.y / d, a.z / d);
        }

        public static bool operator ==(VectorInt3 lhs, VectorInt3 rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
        }

        public static bool operator !=(VectorInt3 lhs, VectorInt3 rhs)
        {
            return lhs.x != rhs.x || lhs.y != rhs.y || lhs.z != rhs.z;
        }

        public void Set(int new_x, int new_y, int new_z)
        {
            this.x = new_x;
            this.y = new_y;
            this.z = new_z;
        }

        public static VectorInt3 Scale(VectorInt3 a, VectorInt3 b)
        {
            return new VectorInt3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public void Scale(VectorInt3 scale)
        {
            this.x *= scale.x;
            this.y *= scale.y;
            this.z *= scale.z;
        }

        public override int GetHashCode()
        {
            // Shifts bind tighter than ^, so this computes x ^ (y << 2) ^ (z >> 2). Small vectors
            // often collide: (1, 0, 0) and (0, 0, 4) both hash to 1.
            return this.x.GetHashCode() ^ this.y.GetHashCode() << 2 ^ this.z.GetHashCode() >> 2;
        }

        public override bool Equals(object other)
        {
            // Agrees with ==. A boxed value of any other type, Vector3 included, compares unequal.
            if (!(other is VectorInt3)) return false;

            VectorInt3 vector3 = (VectorInt3)other;

            return x.Equals(vector3.x) && y.Equals(vector3.y) && z.Equals(vector3.z);
        }

        public override string ToString()
        {
            // The D format prints plain integers, giving for example (1, -2, 3).
            return $"({x:D}, {y:D}, {z:D})";
        }

        public string ToString(string format)
        {
            return $"({x.ToString(format)}, {y.ToString(format)}, {z.ToString(format)})";
        }

        public static int Dot(VectorInt3 lhs, VectorInt3 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        }

        public static VectorInt3 Min(VectorInt3 lhs, VectorInt3 rhs)
        {
            return new VectorInt3(Mathf.Min(lhs.x, rhs.x), Mathf.Min(lhs.y, rhs.y), Mathf.Min(lhs.z, rhs.z));
        }

        public static VectorInt3 Max(VectorInt3 lhs, VectorInt3 rhs)
        {
            return new VectorInt3(Mathf.Max(lhs.x, rhs.x), Mathf.Max(lhs.y, rhs.y), Mathf.Max(lhs.z, rhs.z));
        }

        public static VectorInt3 Abs(VectorInt3 v)
        {
            return new VectorInt3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }
    }
}
