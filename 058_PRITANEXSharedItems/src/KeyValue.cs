/*
 * Holds a composite key as an ordered list of nullable integers and compares keys by value. The
 * operators, both Equals overloads and Compare all use one position-by-position check: lengths
 * must match, and null equals only null. The hash sums the element hashes, so (1,2) and (2,1)
 * share a hash but stay unequal.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.Items
{
	/// <summary>
	/// Mutidimension foreign key for DateSet Element
	/// </summary>
	[Serializable]
	public class KeyValue : IEquatable<KeyValue>
	{
		#region  Constructor Area

		public KeyValue()
		{
			k = new List<int?>();
		}

		/// <summary>
		/// Copies the other key's values through an array, so the new key's list is separate from
		/// r's list.
		/// </summary>
		public KeyValue(KeyValue r) : this(r.k.ToArray())
		{
		}

		public KeyValue(params int?[] args)
		{
			k = new List<int?>();

			int index = 0;
			foreach (var item in args)
			{
				k.Insert(index++, item);
			}
		}
		#endregion

		#region  Override Area

		public static bool operator ==(KeyValue l, KeyValue r)
		{
			// Casts to object so these null checks do not call this operator again; two nulls are
			// equal, one null is not.
			if ((object)l == null || (object)r == null)
				return (object)l == (object)r;

			return Compare(l.k, r.k);
		}

		public static bool operator !=(KeyValue l, KeyValue r)
		{
			return !(l == r);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as KeyValue);
		}

		public override int GetHashCode()
		{
			int re = 0;
			foreach (var item in k)
			{
				// A null element adds zero to the sum.
				re = re + item.GetHashCode();
			}
			return re;
		}

		public override string ToString()
		{
			string re = string.Empty;
			foreach (var value in k)
			{
				// Null elements print as empty text, so (1, null, 3) gives "1, , 3".
				re += re.Length == 0 ? value.ToString() : ", " + value.ToString();
			}

			return re;
		}

		#endregion

		#region  Private Function Area

		private static bool Compare(List<int?> l, List<int?> r)
		{
			if (l.Count != r.Count)
			{
				return false;
			}

			for (int i = 0; i < l.Count; i++)
			{
				int? value1 = l[i];
				int? value2 = r[i];
				if (value1 != value2)
				{
					return false;
				}
			}
			return true;
		}

		#endregion

		#region  Property Area

		public int Count
		{
			get { return k.Count; }
		}
		
		public int? this[int index]
		{
			get {
				if (index < 0 || index >= k.Count)
				{
					throw new IndexOutOfRangeException();
				}

				return k[index]; }
			set 
			{
				if (index < 0 || index >= k.Count)
				{
					throw new IndexOutOfRangeException();
				}
				
				k[index] = value; }
		}

		/// <summary>
		/// Returns the internal list itself, so edits made through it change equality and the hash.
		/// </summary>
		public List<int?> Items
		{
			get {
				return k;
			}
		}
		#endregion
		
		#region  Field Area

		List<int?> k;

		#endregion

		#region IEquatable<KeyValue> 成员

		public bool Equals(KeyValue other)
		{
			if ((object)other == null)
				return false;

			return Compare(k, other.k);
		}

		#endregion
	}
}
