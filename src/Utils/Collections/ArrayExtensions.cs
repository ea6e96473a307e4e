/*
 * Array helpers. Random picks an element by Random.Range over the length. Remove and
 * RemoveAt copy into a List and return a new array one shorter, leaving the original untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Scripts.Utils.Collections
{
    public static class ArrayExtensions
    {
        public static T Random<T>(this T[] original)
        {
            return original[UnityEngine.Random.Range(0, original.Length)];
        }
        
        public static T[] Remove<T>(this T[] original, T itemToRemove)
        {
            int index = Array.IndexOf(original, itemToRemove);
            
            // When the item is absent, the same array instance comes back. Otherwise only the
            // first occurrence found by Array.IndexOf is removed.
            if (index == -1)
            {
                return original;
            }
            
            var list = new List<T>(original);
            list.RemoveAt(index);
            
            return list.ToArray();
        }
        
        public static T[] RemoveAt<T>(this T[] original, int indexToRemove)
        {
            // Out-of-range indices, negatives included, return the original array instead of
            // throwing.
            if (indexToRemove < 0 || indexToRemove >= original.Length)
            {
                return original;
            }
            
            var list = new List<T>(original);
            list.RemoveAt(indexToRemove);
            
            return list.ToArray();
        }
    }
}
