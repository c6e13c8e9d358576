/*
 * Pairs entities from two lists by similarity. Every left/right combination is scored by how many
 * chosen properties differ, plus From and To for history entities. Pairs are then taken greedily
 * from the lowest score up, so each entity joins at most one pair. Entities still unpaired come
 * last with a null partner and a difference of int.MaxValue, left-side ones before right-side
 * ones. Compare wraps a new EntityComparerInstance, whose private list copies are overwritten with
 * nulls as pairs are taken, and results are produced lazily as the caller enumerates.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System;
	using System.Collections.Generic;
	using LanvoTo.Entities;
	using PRITANEX.Shared.Orm;
	using PRITANEX.Collections;

	/// <summary>
	/// A paired result: Left or Right is null for an entity with no partner, and Difference is then
	/// int.MaxValue.
	/// </summary>
	public interface IEntityComparerMatch<T>
	{
		T Left { get; }
		T Right { get; }
		int Difference { get; }
	}

	public static class EntityComparer
	{
		public static IEnumerable<IEntityComparerMatch<T>> Compare<T>(IEnumerable<T> left, IEnumerable<T> right, IEnumerable<PropertyOperand> properties) where T : DataEntity
		{
			return new EntityComparerInstance<T>(left, right, properties).GetMatches();
		}

		public class EntityComparerInstance<T> where T : DataEntity
		{
			public class EntityComparerMatch : IEntityComparerMatch<T>
			{
				public EntityComparerMatch(T left, T right, int diff)
				{
					this.Left = left;
					this.Right = right;
					this.Difference = diff;
				}

				public T Left { get; private set; }
				public T Right { get; private set; }
				public int Difference { get; private set; }
			}

			/// <summary>
			/// These are private copies, so writing nulls into them to mark used entities does not
			/// touch the caller's sequences.
			/// </summary>
			private List<PropertyOperand> properties;
			private List<T> left;
			private List<T> right;

			public EntityComparerInstance(IEnumerable<T> left, IEnumerable<T> right, IEnumerable<PropertyOperand> properties)
			{
				this.properties = properties.ToList();
				this.left = left.ToList();
				this.right = right.ToList();
			}

			/// <summary>
			/// Scores left.Count × right.Count pairs. Example: scores A-X 0, B-X 1, A-Y 2 and B-Y 3
			/// give A-X first. B-X and A-Y are then skipped because X and A are used, and B-Y is
			/// yielded with 3.
			/// </summary>
			public IEnumerable<IEntityComparerMatch<T>> GetMatches()
			{
				// Create all possible combinations and compare them
				var allCompares = PRITANEX.Collections.EnumerableExtensions.Range(0, left.Count).SelectMany(li => PRITANEX.Collections.EnumerableExtensions.Range(0, right.Count).Select(ri => new { l = li, r = ri })).Select(i => new { LeftIndex = i.l, RightIndex = i.r, Diff = Compare(left[i.l], right[i.r]) });
				
				// Order by best match
				var bestMatches = allCompares.OrderBy((a, b) => a.Diff.CompareTo(b.Diff));
				
				foreach (var match in bestMatches)
				{
					var leftEntity = left[match.LeftIndex];
					var rightEntity = right[match.RightIndex];
					
					// Already matched
					if (leftEntity == null || rightEntity == null)
					{
						continue;
					}
					
					yield return new EntityComparerMatch(leftEntity, rightEntity, match.Diff);
					
					// This runs only when the caller asks for the next item after the yield above.
					left[match.LeftIndex] = null;
					right[match.RightIndex] = null;
				}

				foreach (var leftOnly in left)
				{
					if (leftOnly != null)
					{
						yield return new EntityComparerMatch(leftOnly, null, int.MaxValue);
					}
				}

				foreach (var rightOnly in right)
				{
					if (rightOnly != null)
					{
						yield return new EntityComparerMatch(null, rightOnly, int.MaxValue);
					}
				}
			}

			/// <summary>
			/// Returns the number of differences, from 0 up to properties.Count + 2, or
			/// int.MaxValue if either side is null.
			/// </summary>
			private int Compare(T left, T right)
			{
				if (left == null)
				{
					return int.MaxValue;
				}
				if (right == null)
				{
					return int.MaxValue;
				}

				var leftHistory = left as IHistoryEntity;
				var rightHistory = right as IHistoryEntity;

				int equal = 0;
				if (leftHistory != null && rightHistory != null)
				{
					// If the date and time is identical -> Match (used if two identical entities have the same date)
					if (leftHistory.From != rightHistory.From)
					{
						equal++;
					}
					if (leftHistory.To != rightHistory.To)
					{
						equal++;
					}
				}

				for (int i = 0; i < properties.Count; i++)
				{
					if (!Compare(left.GetValue<object>(properties[i].PropertyIndex), right.GetValue<object>(properties[i].PropertyIndex)))
					{
						equal++;
					}
				}
				return equal;
			}

			/// <summary>
			/// Equality goes through object.Equals, so two nulls match and null against a value
			/// relies on that value's Equals(null). Boxed values of different types, such as int 5
			/// and long 5, do not match.
			/// </summary>
			private bool Compare(object a, object b)
			{
				if (a == null && b == null)
				{
					return true;
				}
				if (a == null)
				{
					return b.Equals(a);
				}
				return a.Equals(b);
			}
		}
	}
}
