/*
 * A serializable width, height and depth triple that converts implicitly to and from Vector3,
 * mapping width, height and depth to x, y and z. Converting to Vector2 is implicit and drops
 * depth; converting from Vector2 must be explicit and sets depth to 0.
 */
using System;
using UnityEngine;


namespace Assets.Scripts.Utils.Collections
{
    [Serializable]
    public struct Size3 
    {
        public float width;
        public float height;
        public float depth;

        public Size3(float width, float height, float depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
        
        public static implicit operator Vector2(Size3 v)
        {
            return new Vector2(v.width, v.height);
        }
        
        public static explicit operator Size3(Vector2 v)
        {
            return new Size3(v.x, v.y, 0);
        }
        
        public static implicit operator Vector3(Size3 v)
        {
            return new Vector3(v.width, v.height, v.depth);
        }

        public static implicit operator Size3(Vector3 v)
        {
            return new Size3(v.x, v.y, v.z);
        }
    }
}
