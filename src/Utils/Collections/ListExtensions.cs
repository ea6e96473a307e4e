/*
 * Swap exchanges two elements of any IList in place. Equal indices leave the list unchanged, and
 * invalid indices are left for the indexer to reject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;


namespace Assets.Scripts.Utils.Collections
{
    public static class ListExtensions
    {
        public static void Swap<T>(this IList<T> source, int index1, int index2)
        {
            var temp = source[index1];
            source[index1] = source[index2];
            source[index2] = temp;
        }

        public static bool AddDistinct<T>(this IList<T> source, T value)
        {
            if (source.Contains(value))
            {
                return false;
            }
            source.Add(value);
            return true;
        }
    }
}
