/*
 * The integer counterpart of Size3. Implicit conversions with VectorInt3 map width, height and
 * depth to x, y and z. Converting to VectorInt2 is implicit and drops depth; converting from
 * VectorInt2 must be explicit and sets depth to 0.
 */
using System;
using UnityEngine;


namespace Assets.Scripts.Utils.Collections
{
    [Serializable]
    public struct SizeInt3 
    {
        public int width;
        public int height;
        public int depth;

        public SizeInt3(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
        
        public static implicit operator VectorInt2(SizeInt3 v)
        {
            return new VectorInt2(v.width, v.height);
        }
        
        public static explicit operator SizeInt3(VectorInt2 v)
        {
            return new SizeInt3(v.x, v.y, 0);
        }
        
        public static implicit operator VectorInt3(SizeInt3 v)
        {
            return new VectorInt3(v.width, v.height, v.depth);
        }

        public static implicit operator SizeInt3(VectorInt3 v)
        {
            return new SizeInt3(v.x, v.y, v.z);
        }
    }
}
