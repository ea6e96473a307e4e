/*
 * An immutable pair with value equality. The == operator compares both items with
 * EqualityComparer.Default, and both Equals overloads defer to it. GetHashCode combines the same
 * two items, so equal pairs hash alike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Scripts.Utils.Collections
{
	public sealed class Tuple2<T1, T2>
	{
		private readonly T1 item1;
		private readonly T2 item2;

		public Tuple2(T1 item1, T2 item2)
		{
			this.item1 = item1;
			this.item2 = item2;
		}

		public T1 Item1
		{
			get { return item1; }
		}

		public T2 Item2
		{
			get { return item2; }
		}

		public override string ToString()
		{
			return string.Format("Tuple2({0}, {1})", Item1, Item2);
		}
		
		public override int GetHashCode()
		{
			// The hash starts at 17 and folds in each item as hash*23 + itemHash, wrapping on
			// overflow, with null items counting as 0. Items hashing to 1 and 2 give 392, then
			// 9018.
			int hash = 17;
		    
			unchecked
			{
				hash = hash * 23 + ((item1 == null) ? 0 : item1.GetHashCode());
				hash = hash * 23 + ((item2 == null) ? 0 : item2.GetHashCode());
			}

			return hash;
		}

		public override bool Equals(object o)
		{
			if (!(o is Tuple2<T1, T2>))
			{
				return false;
			}
		    
			var other = (Tuple2<T1, T2>) o;
		    
			return this == other;
		}

		public bool Equals(Tuple2<T1, T2> other)
		{
			return this == other;
		}
		
		public static bool operator ==(Tuple2<T1, T2> a, Tuple2<T1, T2> b)
		{
		    // Two null references are equal and one null is not. This check also keeps the item
		    // access below from dereferencing null.
		    if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
		    {
		        return ReferenceEquals(a, b);
		    }
            
			if (a.item1 == null && b.item1 != null)
			{
				return false;
			}
			if (a.item2 == null && b.item2 != null)
			{
				return false;
			}

		    return EqualityComparer<T1>.Default.Equals(a.item1, b.item1) && EqualityComparer<T2>.Default.Equals(a.item2, b.item2);
		}

		public static bool operator !=(Tuple2<T1, T2> a, Tuple2<T1, T2> b)
		{
			return !(a == b);
		}
	}
}
