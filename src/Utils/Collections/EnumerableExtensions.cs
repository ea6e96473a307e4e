/*
 * Shuffle is a lazy Fisher–Yates shuffle. At step i it yields a random element from the
 * not-yet-returned tail, then moves buffer[i] into the vacated slot so that element stays
 * available. Each enumeration copies the source again and draws a new order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


// In the enclosing namespace of all callers, so that Shuffle is found before System.Linq's own.
namespace Assets.Scripts
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            var buffer = source.ToArray();
            for (int i = 0; i < buffer.Length; i++)
            {
                int j = Random.Range(i, buffer.Length);
                yield return buffer[j];

                buffer[j] = buffer[i];
            }
        }

        public static int IndexOf<T>(this IEnumerable<T> source, System.Func<T, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
