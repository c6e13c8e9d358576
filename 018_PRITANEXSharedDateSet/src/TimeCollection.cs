using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet {
	/// <summary>
	/// TimeCollection class. 
	/// </summary>
	/// <remarks>
	/// This class is a list of TimeEntry values
	/// </remarks>
	[Serializable]public class TimeCollection {
		private List<TimeEntry> collection;
		/// <summary>
		/// An empty collection counts as sorted. Once the flag is false, only Sort sets it back to
		/// true.
		/// </summary>
		private bool isSorted = true;
		/// <summary>
		/// constructor
		/// </summary>
		public TimeCollection() {
			collection = new List<TimeEntry>();
		} // TimeCollection



		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="d0">time start</param>
		/// <param name="d1">time end</param>
		public TimeCollection(DateTime d0, DateTime d1)
			: this() {
			collection.Add(new TimeEntry(d0, d1));
		} // TimeCollection




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="entryList">a list of valid periods</param>
		public TimeCollection(params TimeEntry[] entryList)
			: this() {
			foreach (TimeEntry entry in entryList)
			{
				Add(entry);
			}
		} // TimeCollection




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="timeCollectionOver">under which range</param>
		/// <param name="timeCollectionFrom">valid from</param>
		/// <param name="timeCollectionTo">valid to</param>
		public TimeCollection(
			TimeCollection timeCollectionOver
		  , TimeCollection timeCollectionFrom
		  , TimeCollection timeCollectionTo) : this(timeCollectionOver, timeCollectionFrom, timeCollectionTo, true) {
			
		} // TimeCollection





		/// <summary>
		/// Builds periods from start and end markers inside each period of timeCollectionOver. Only
		/// markers lying wholly inside that period count, and they are paired in list order. For
		/// example, over [1,10], from [2,3] and to [5,6] gives [2,6], or [2,5] when endInclusive is
		/// false.
		/// </summary>
		public TimeCollection(
			TimeCollection timeCollectionOver
		  , TimeCollection timeCollectionFrom
		  , TimeCollection timeCollectionTo
		  , bool endInclusive) : this() {
			foreach (TimeEntry overEntry in timeCollectionOver) {
				var fromEnumerator = timeCollectionFrom.GetRange(overEntry.D0, overEntry.D1).GetEnumerator();
				var toEnumerator = timeCollectionTo.GetRange(overEntry.D0, overEntry.D1).GetEnumerator();
				TimeEntry fromEntry = fromEnumerator.MoveNext()
										? fromEnumerator.Current
										: TimeEntry.Empty;
				TimeEntry toEntry = toEnumerator.MoveNext()
										? toEnumerator.Current
										: TimeEntry.Empty;

				while (!fromEntry.IsEmpty || !toEntry.IsEmpty) {
					if (!fromEntry.IsEmpty && !toEntry.IsEmpty) {
						if (fromEntry.D0 < toEntry.D0) {
							collection.Add(new TimeEntry(fromEntry.D0, endInclusive ? toEntry.D1 : toEntry.D0));
							fromEntry = fromEnumerator.MoveNext()
											? fromEnumerator.Current
											: TimeEntry.Empty;
							toEntry = toEnumerator.MoveNext()
											? toEnumerator.Current
											: TimeEntry.Empty;
						} else {
							// An end marker with no earlier start marker opens its period at the
							// start of the over period. Only the end side advances here.
							collection.Add(new TimeEntry(overEntry.D0, endInclusive ? toEntry.D1 : toEntry.D0));
							toEntry = toEnumerator.MoveNext()
											? toEnumerator.Current
											: TimeEntry.Empty;
						}
					} else if (!fromEntry.IsEmpty) {
						// A start marker left without an end runs to the end of the over period.
						// The break drops any later start markers.
						collection.Add(new TimeEntry(fromEntry.D0, overEntry.D1));
						break;
					} else if (!toEntry.IsEmpty) {
						collection.Add(new TimeEntry(overEntry.D0, endInclusive ? toEntry.D1 : toEntry.D0));
						break;
					}
				} // while
			}
			// Results from different over periods and from the fallback branches are not ordered
			// by start, so the collection is flagged for sorting.
			isSorted = false;
		} // TimeCollection

		/// <summary>
		/// Reads by index with the count checked on each step, so entries added during enumeration
		/// are also visited.
		/// </summary>
		public IEnumerator<TimeEntry> GetEnumerator() {
			for (int i = 0; i < collection.Count; i++) {
				yield return collection[i];
			}
		} // GetEnumerator



		public IEnumerable<TimeEntry> GetRange(DateTime start, DateTime end) {
			if (start > end) {
				// Equal start and end are allowed.
				throw new IndexOutOfRangeException("end cannot be less than start");
			}
			for (int i = 0; i < collection.Count; i++) {
				TimeEntry entry = collection[i];
				// Entries that only partly overlap the range are skipped.
				if (start <= entry.D0 && entry.D1 <= end) {
					yield return entry;
				}
			}
		} // GetRange







		public TimeCollection Sub(TimeLen timeLen) {
			TimeCollection sum = new TimeCollection();
			
			foreach(TimeEntry e in collection){
				// Only the start is shifted. The end stays as it was.
				TimeEntry newTimeEntry = new TimeEntry(timeLen.Sub(e.D0), e.D1);
				sum.Add(newTimeEntry);
			}

			return sum;
		} // Sub






		public void Add(TimeEntry entry) {
			collection.Add(entry);
			if (isSorted) {
				int pos = collection.Count - 1;
				if (pos > 0) {
					// Compares only with the previous entry. Equal starts keep the flag.
					if (collection[pos - 1].D0 > entry.D0) {
						isSorted = false;
					}
				}
			}
		} // Add





		public void Add(TimeCollection tc) {
			foreach (TimeEntry entry in tc.List) {
				Add(entry);
			}
		} // Add


		/// <summary>
		/// IsEmpty indicates whether the TimeCollection contains any TimeEntry.
		/// </summary>
		public bool IsEmpty {
			get { return collection.Count == 0; }
		} // IsEmpty



		/// <summary>
		/// Duration is the sum of the lengths of all of the periods represented here.
		/// </summary>
		public TimeSpan Duration {
			get {
				TimeSpan ts = TimeSpan.Zero;
				foreach (TimeEntry e in List) {
					// Overlapping periods are counted once each, so covered time needs Merge
					// first.
					ts += (e.D1.Subtract(e.D0));
				}
				return ts;
			}
		}




		/// <summary>
		/// sorts the collection in place
		/// </summary>
		public void Sort() {
			if (!isSorted) {
				this.collection.Sort(TimeEntryComparer.Instance);
			}
			isSorted = true;
		} // Sort


		/// <summary>
		/// List returns the collection
		/// </summary>
		public List<TimeEntry> List {
			// Changes made through this list do not update isSorted.
			get { return collection; }
		} // List



		/// <summary>
		/// Union permits one to add a TimeCollection to this one.
		/// </summary>
		/// <param name="r">TimeCollection to add</param>
		/// <returns>sum of the collections</returns>
		public TimeCollection Union(TimeCollection r) {
			TimeCollection sum = new TimeCollection();
			sum.Add(this);
			sum.Add(r);
			return sum;
		} // Union




		public TimeCollection PartiallyValidDuring(TimeCollection r) {
			return Intersect(r, true);
		} // PartiallyValidDuring





		/// <summary>
		/// Determines whether the collection holds a point.
		/// </summary>
		/// <param name="point">the point under scrutiny</param>
		/// <returns>true if collection holds the point, false otherwise.</returns>
		public bool IsPointIntersecting(DateTime point) {
			if(IsEmpty)
			{
				return false;
			}
			foreach (TimeEntry entry in List) {
				if (entry.IsIntersecting(point)) {
					return true;
				}
			}
			return false;
		} // IsPointIntersecting



		/// <summary>
		/// Determines whether the collection holds a point.
		/// </summary>
		/// <param name="point">the point under scrutiny</param>
		/// <returns>true if collection holds the point, false otherwise.</returns>
		public bool IsPointIntersectingExclusive(DateTime point) {
			if (IsEmpty) {
				return false;
			}
			foreach (TimeEntry entry in List) {
				if (entry.IsIntersectingExclusive(point)) {
					return true;
				}
			}
			return false;
		} // IsPointIntersectingExclusive

		/// <summary>
		/// Intersect permits one to take the intersection of periods between two separate TimeCollections.  
		/// The periods of time intersection result is an intersection.
		/// </summary>
		/// <param name="r">TimeCollection to intersect with this one.</param>
		/// <returns>the collection of entries representing the time intersection of the two</returns>
		public TimeCollection Intersect(TimeCollection r) {
			return Intersect(r, false);
		} // Intersect

		/// <summary>
		/// Walks both collections with two indexes, which relies on both being sorted. Both are
		/// sorted in place, so r is changed too. For example, [1,5],[6,9] with [4,7] gives
		/// [4,5],[6,7].
		/// </summary>
		private TimeCollection Intersect(TimeCollection r, bool partiallyValidDuring) {
			TimeCollection overlap = new TimeCollection();
			if (this.IsEmpty || r.IsEmpty) {
				return overlap;
			}
			this.Sort();
			r.Sort();
			int lhsIndex = 0;
			int rhsIndex = 0;

			TimeEntry lhs = this.collection[lhsIndex++];
			TimeEntry rhs = r.List[rhsIndex++];

			/* Search is on-going */
			bool done = false;
			while (!done) {
				/*******************************************************************************/
				/* Compute the intersection	and if one is found, add the intersecting period*/
				/* to that to collection and advance the iteration smartly						   */
				if (lhs.IsIntersecting(rhs)) {
					// Keeps the whole lhs entry instead of the clipped overlap.
					if (partiallyValidDuring) {
						overlap.Add(lhs);
					} else {
						TimeEntry intersection = lhs.Intersect(rhs);
						overlap.Add(intersection);
					}

					TimeEntry nextLHS = TimeEntry.Empty;
					TimeEntry nextRHS = TimeEntry.Empty;

					if (lhsIndex < this.collection.Count) {
						nextLHS = this.collection[lhsIndex];
					}
					if (rhsIndex < r.List.Count) {
						nextRHS = r.List[rhsIndex];
					}

					// After a hit, the side whose next entry starts earlier advances. On a tie, or
					// when only rhs has more, rhs advances.
					if (!nextLHS.IsEmpty && !nextRHS.IsEmpty && nextLHS.D0 < nextRHS.D0) {
						lhs = this.collection[lhsIndex++];
					} else if (!nextRHS.IsEmpty) {
						rhs = r.List[rhsIndex++];
					} else if (!nextLHS.IsEmpty) {
						lhs = this.collection[lhsIndex++];
					} else {
						done = true;
					}
					/* end of advancement part */
				}
					/*******************************************************************************/
					/*  The lhs indicates a period before the rhs period
					 *  We need to move lhs because lhs is before the range for this entry in rhs  */
				else if (lhs.D0 < rhs.D0 && lhsIndex < this.collection.Count) {
					lhs = this.collection[lhsIndex++];
				} else if (rhsIndex < r.List.Count) {
					rhs = r.List[rhsIndex++];
				} else if (lhsIndex < this.collection.Count) {
					lhs = this.collection[lhsIndex++];
				} else {
					done = true;
				}
			}
			return overlap;
		} // Intersect




		/// <summary>
		/// Merge joins the periods in this group.  Overlapping periods and periods side by side
		/// join and make a longer period.
		/// </summary>
		public TimeCollection Merge() {
			TimeCollection newCollection = new TimeCollection();

			this.Sort();
			TimeEntry prev = TimeEntry.Empty;
			foreach (TimeEntry te in collection) {
				if (prev.IsEmpty) {
					prev = te;
				} else if (!prev.IsIntersecting(te)) {
					if (prev.D1 == te.D0) {
						prev = new TimeEntry(prev.D0, te.D1);
					} else {
						newCollection.Add(prev);
						prev = te;
					}
				} else if (prev.D1 < te.D1) {
					prev = new TimeEntry(prev.D0, te.D1);
				}
			}
			if (!prev.IsEmpty) {
				newCollection.Add(prev);
			}

			return newCollection;
		} // Merge







		public override string ToString() {
			string entries = string.Empty;

			foreach (TimeEntry entry in collection) {
				if (entries == string.Empty) {
					entries += string.Format("<{0}, {1}>", entry.D0.ToString(), entry.D1.ToString());
				} else {
					entries += string.Format(", <{0}, {1}>", entry.D0.ToString(), entry.D1.ToString());
				}
			}
			if (entries == string.Empty) {
				// An empty collection prints " - ".
				return " - ";
			}
			return entries;
		} // ToString



		/// <summary>
		/// Complement returns the periods in period where all of the input period collection is not valid
		/// </summary>
		/// <param name="timeCollection">Collection that will be inverted and intersected with the other timeCollection over the period collection</param>
		/// <param name="period">Collection of gross periods where the intersection and invert should be computed</param>
		public TimeCollection Complement(TimeCollection timeCollection, TimeCollection period) {
			return this.Intersect(timeCollection.Inverse(period));
		}



		/// <summary>
		/// Inverse returns the periods in the period where the input (timeCollection) is not valid.  This is the difference
		/// between timeCollection and the date set which contains timeCollection.
		/// </summary>
		/// <param name="timeCollection">Collection of periods that are over the same periods as the calculation period</param>
		public TimeCollection Inverse(TimeCollection timeCollection) {
			TimeCollection overlap = new TimeCollection();

			// Replaces this collection's own list with its merged form, so the caller's collection
			// changes.
			this.collection = this.Merge().collection;
			// Merge also sorts the argument's list in place, although the reassignment here stays
			// local.
			timeCollection = timeCollection.Merge();

			int lhsIndex = 0;
			int rhsIndex = 0;

			TimeEntry lhs = TimeEntry.Empty;
			TimeEntry rhs = TimeEntry.Empty;
			if (lhsIndex < timeCollection.List.Count) {
				lhs = timeCollection.List[lhsIndex++];
			}
			if (rhsIndex < this.collection.Count) {
				rhs = this.collection[rhsIndex++];
			}

			bool done = false;
			if (lhs.IsEmpty) {
				done = true;
			}
			while (!done) {

				if (rhs.IsEmpty) { 
				/* the period in the calculation period doesn't exist in either the complement 
				 * period or this collection */
					overlap.Add(lhs);
					if (lhsIndex < timeCollection.List.Count) {
						lhs = timeCollection.List[lhsIndex++];
					} else {
						done = true;
					}

				} else if (lhs.IsIntersecting(rhs)) {
					// rhs lies strictly inside lhs. The part before it is emitted and the part
					// after it is kept as the new lhs.
					if (lhs.D0 < rhs.D0 && rhs.D1 < lhs.D1) {
						TimeEntry lower = new TimeEntry(lhs.D0, rhs.D0);
						overlap.Add(lower);

						TimeEntry upper = new TimeEntry(rhs.D1, lhs.D1);
						lhs = upper;
						rhs = TimeEntry.Empty;
						if (rhsIndex < this.collection.Count) {
							rhs = this.collection[rhsIndex++];
						}
					} else if (lhs.D0 < rhs.D0 && lhs.D1 <= rhs.D1) {
						TimeEntry lower = new TimeEntry(lhs.D0, rhs.D0);
						overlap.Add(lower);

						lhs = TimeEntry.Empty;
						if (lhsIndex < timeCollection.List.Count) {
							lhs = timeCollection.List[lhsIndex++];
						} else {
							done = true;
						}

					} else if (rhs.D0 <= lhs.D0 && rhs.D1 < lhs.D1) {
						lhs = new TimeEntry(rhs.D1, lhs.D1);
						rhs = TimeEntry.Empty;
						if (rhsIndex < this.collection.Count) {
							rhs = this.collection[rhsIndex++];
						}
					} else if (rhs.D0 <= lhs.D0 && lhs.D1 <= rhs.D1) {
						lhs = TimeEntry.Empty;
						if (lhsIndex < timeCollection.List.Count) {
							lhs = timeCollection.List[lhsIndex++];
						} else {
							done = true;
						}
					}
				} else if (lhs.D1 <= rhs.D0) {
					overlap.Add(lhs);
					lhs = TimeEntry.Empty;
					if (lhsIndex < timeCollection.List.Count) {
						lhs = timeCollection.List[lhsIndex++];
					} else {
						done = true;
					}
				} else if (rhs.D1 <= lhs.D0) {
					rhs = TimeEntry.Empty;
					if (rhsIndex < this.collection.Count) {
						rhs = this.collection[rhsIndex++];
					}
				}
			} // not done



			return overlap;

		} // Inverse




		/// <summary>
		/// ExtendIfIntersect returns a time collection where the this time collection entries are extended to the end of any 
		/// intersections with the calcPeriod collection.
		/// </summary>
		/// <param name="calcPeriod">The periods to be compared to the ones in this time collection.</param>
		internal TimeCollection ExtendIfIntersect(TimeCollection calcPeriod) {
			TimeCollection merged = calcPeriod.Merge();
			TimeCollection newCollection = new TimeCollection();
			foreach (TimeEntry te in this.collection) {
				foreach (TimeEntry period in merged) {
					if (te.IsIntersecting(period)) {
						newCollection.Add(new TimeEntry(te.D0, period.D1));
						break;
					}
				}
			}
			return newCollection;
		} // ExtendIfIntersect



		/// <summary>
		/// PointList2IntervalsNoOverlapping extends each entry in this collection that falls in a period of calcPeriod
		/// up to the end of that period, but not beyond the start of the next entry.
		/// </summary>
		internal TimeCollection PointList2IntervalsNoOverlapping(TimeCollection calcPeriod) {
			TimeCollection merged = calcPeriod.Merge();
			TimeCollection newCollection = new TimeCollection();
			TimeEntry prev = TimeEntry.Empty;
			foreach (TimeEntry te in this.collection) {
				if (prev.IsEmpty) {
					prev = te;
				} else {
					TimeEntry f = FindIntersecting(prev, merged);
					// An entry that meets no period is dropped, except the last one.
					if (f.IsEmpty) {
						prev = te;
						continue;
					}
					DateTime min = Min(f.D1, te.D0);
					// Max keeps at least the entry's own end, even when the next entry starts
					// earlier.
					DateTime max = Max(prev.D1, min);
					newCollection.Add(new TimeEntry(prev.D0, max));
					prev = te;

				} // else
			}
			if (!prev.IsEmpty) {
				TimeEntry f = FindIntersecting(prev, merged);
				DateTime max = Max(prev.D1, f.D1);
				newCollection.Add(new TimeEntry(prev.D0, max));
			}
			return newCollection;
		}



		private static TimeEntry FindIntersecting(TimeEntry entry, TimeCollection collection) {
			foreach (TimeEntry e in collection) {
				if (e.IsIntersecting(entry)) {
					return e;
				}
			}
			return TimeEntry.Empty;
		}




		/// <summary>
		/// AnyBackToBack returns true if there is a time entry adjacent to this entry.
		/// </summary>
		/// <param name="entry">entry to probe</param>
		/// <returns>true if any entry in collection is back to back with entry</returns>
		public bool AnyBackToBack(TimeEntry entry) {
			foreach(TimeEntry e in collection){
				if(e.IsBackToBack(entry)){
					return true;
				}
			} // foreach
			return false;
		} // AnyBackToBack






		#region Min and Max helpers
		private DateTime Min(DateTime d0, DateTime d1) {
			return (d0 <= d1) ? d0 : d1;
		} // Min



		private DateTime Max(DateTime d0, DateTime d1) {
			return (d0 >= d1) ? d0 : d1;
		} // Max
		#endregion
	}
}
