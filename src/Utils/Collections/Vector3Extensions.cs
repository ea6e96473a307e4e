/*
 * InverseScale divides component by component, so a zero scale component gives infinity or NaN.
 * ToDirection ignores z and returns None when both x and y are below Single.Epsilon in magnitude.
 * Otherwise the larger axis wins and ties go vertical, so (3, -5, 0) gives Down.
 */
using System;
using UnityEngine;


namespace Assets.Scripts.Utils.Collections
{
    public static class Vector3Extensions
    {
        public static Vector3 InverseScale(this Vector3 vector, Vector3 scale)
        {
            return new Vector3(vector.x / scale.x, vector.y / scale.y, vector.z / scale.z);
        }
        
        public static Direction ToDirection(this Vector3 dir)
        {
            if (Math.Abs(dir.x) < Single.Epsilon && Math.Abs(dir.y) < Single.Epsilon)
            {
                return Direction.None;
            }
            if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
            {
                return dir.x > 0 ? Direction.Rigth : Direction.Left;
            }

            return dir.y > 0 ? Direction.Up : Direction.Down;
        }
    }
}
