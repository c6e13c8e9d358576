/*
 * WorkpassResult bundles a workpass key with its registrations, manual transactions, resulting
 * intervals, resulting transactions and activity progress, and defines value equality and hashing
 * over them so two results can be compared field by field. Equality and hashing go through static
 * helpers that dispatch on the runtime element type, and lists compare without regard to order.
 * Start and End derive a time span that WorkpassResultComparer uses to order results, treating
 * overlapping spans as equal. A transaction comparer that ignores dates and a formatter for
 * account dates complete the file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanvoTo.Contracts;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Contains all the necessary data from the database to accurately recalculate a specific workpass.
	/// </summary>
	public class WorkpassResult
	{
		/// <summary>
		/// Returns the start time for this workpass.
		/// </summary>
		public DateTime Start
		{
			// The earliest of the account date, every registration and manual transaction time,
			// every interval start and every activity progress From; seeding with AccountDate
			// keeps the sequence non-empty, so Min always has a value.
			get
			{
				return (new DateTime[]{ Workpass.AccountDate }).Append(this.Registrations.ToListOrEmpty().Select(r => r.Time))
					.Append(this.ManualTransactions.ToListOrEmpty().Select(m => m.Time))
					.Append(this.ResultingIntervals.ToListOrEmpty().Select( r => r.Start))
					.Append(this.ActivityProgress.ToListOrEmpty().Select( p => p.From)).Min();
			}
		}

		/// <summary>
		/// Returns the end time for this workpass
		/// </summary>
		public DateTime End
		{
			// The latest of the account date, registration and manual transaction times and
			// interval ends; activity progress is not considered here. Because both properties
			// include AccountDate, Start never exceeds End: with AccountDate at 00:00 and
			// registrations at 07:30 and 16:00, the span is 00:00 to 16:00.
			get
			{
				return (new DateTime[]{ Workpass.AccountDate }).Append(this.Registrations.ToListOrEmpty().Select(r => r.Time))
					.Append(this.ManualTransactions.ToListOrEmpty().Select(m => m.Time))
					.Append(this.ResultingIntervals.ToListOrEmpty().Select(r => r.End)).Max();
			}
		}

		public bool EqualWithRespectToAttest( Dictionary<int,bool>AccountLockedByAttest,WorkpassResult updated) {
			if (updated == null) return false;
			// Null transaction lists are replaced with empty ones on both objects before the Where
			// calls below run on them; this changes both instances.
			if (this.ResultingTransactions == null)
				this.ResultingTransactions = new List<LanvoTo.Contracts.AccountTransaction>();
			if (updated.ResultingTransactions == null)
				updated.ResultingTransactions = new List<LanvoTo.Contracts.AccountTransaction>();
			// Only resulting transactions on accounts mapped to true are compared, so every
			// AccountId in either list must be a key in AccountLockedByAttest or the indexer
			// throws.
			return 
				WorkpassKeyComparer.MergeInstance.Equals(this.Workpass,updated.Workpass) &&
				Equals(Registrations, updated.Registrations) &&
				Equals(ManualTransactions, updated.ManualTransactions) &&
				Equals(ResultingIntervals, updated.ResultingIntervals) &&
				Equals(ResultingTransactions.Where(a => AccountLockedByAttest[a.AccountId]).ToList(), updated.ResultingTransactions.Where(a => AccountLockedByAttest[a.AccountId]).ToList());
		}

		public override bool Equals(object obj)
		{
			WorkpassResult other = obj as WorkpassResult;
			if (other == null) return false;
			return WorkpassKeyComparer.MergeInstance.Equals(this.Workpass,other.Workpass) &&
				Equals(Registrations, other.Registrations) &&
				Equals(ManualTransactions, other.ManualTransactions) &&
				Equals(ResultingIntervals, other.ResultingIntervals) &&
				Equals(ResultingTransactions, other.ResultingTransactions);				
		}
		
		/// <summary>
		/// The generic list overload calls this, since its unconstrained T binds elements as
		/// object; the runtime type tests route Registration, AccountTransaction and
		/// ResultingInterval pairs to their field-wise overloads, and anything else falls back to
		/// the type's own Equals.
		/// </summary>
		public static bool Equals(object a, object b) {
			if (a == null && b == null)return true;			
			if (a == null) return false;
			if (b == null) return false;
			if (a is LanvoTo.Contracts.Registration && b is LanvoTo.Contracts.Registration) return Equals((LanvoTo.Contracts.Registration)a, (LanvoTo.Contracts.Registration)b);
			if (a is LanvoTo.Contracts.AccountTransaction && b is LanvoTo.Contracts.AccountTransaction) return Equals((LanvoTo.Contracts.AccountTransaction)a, (LanvoTo.Contracts.AccountTransaction)b);
			if (a is ResultingInterval && b is ResultingInterval) return Equals((ResultingInterval)a, (ResultingInterval)b);
			return a.Equals(b);
		}

		public static bool Equals(LanvoTo.Contracts.Registration a, LanvoTo.Contracts.Registration b)
		{
			// Only id and assumed direction are compared; direction and time are not.
			return a.RegistrationId == b.RegistrationId
			  && a.AssumedDirection == b.AssumedDirection;				
		}

	    public static bool Equals(LanvoTo.Contracts.AccountTransaction a, LanvoTo.Contracts.AccountTransaction b)
	    {
	        // Time of day is ignored, so a two-hour time amount at 08:00 equals one at 17:00 on
	        // the same account and date. If no amount is present on both sides, the result is
	        // false.
	        return a.AccountId == b.AccountId
	               && a.Time.Date == b.Time.Date
	               && ((a.TimeAmount != null && b.TimeAmount != null && a.TimeAmount.Value == b.TimeAmount.Value)
	                   || (a.UnitAmount != null && b.UnitAmount != null && a.UnitAmount.Value == b.UnitAmount.Value));
	    }

		public static bool Equals(ResultingInterval a, ResultingInterval b)
		{
			return a.Start == b.Start
				&& a.End == b.End
				&& a.Length == b.Length
				&& a.IntervalStandardTypeId == b.IntervalStandardTypeId
				&& a.IntervalSubTypeId == b.IntervalSubTypeId;
		}

		/// <summary>
		/// Null and empty lists are treated alike. Order is ignored and each element of a only
		/// needs some match in b, so with equal counts [x, x] equals [x, y].
		/// </summary>
		public static bool Equals<T>(List<T> a, List<T> b) {
			if ((a == null || a.Count == 0) && (b == null || b.Count == 0)) return true;
			if (a == null || a.Count == 0) return false;
			if (b == null || b.Count == 0) return false;
			if (a.Count != b.Count) return false;
			for (int i = 0; i < a.Count; i++)
				if (!b.Any(bi => Equals(bi, a[i])))
					return false;
			return true;
		}

		public override int GetHashCode()
		{
			// XOR of the key hash and per-list hashes, which are order-independent to match the
			// list Equals.
			return WorkpassKeyComparer.MergeInstance.GetHashCode(Workpass)
				^ GetHashCode(Registrations)
				^ GetHashCode(ManualTransactions)
				^ GetHashCode(ResultingIntervals)
				^ GetHashCode(ResultingTransactions);
		}

		private static int GetHashCode(object obj)
		{
			if (obj == null) return 0;
			if (obj is LanvoTo.Contracts.Registration) return GetHashCode((LanvoTo.Contracts.Registration)obj);
			if (obj is LanvoTo.Contracts.AccountTransaction) return GetHashCode((LanvoTo.Contracts.AccountTransaction)obj);
			if (obj is ResultingInterval) return GetHashCode((ResultingInterval)obj);
			return obj.GetHashCode();
		}

		/// <summary>
		/// Null or empty lists hash to 0; elements combine by XOR, so hashes 6 and 3 give 5, and
		/// two identical elements cancel to 0.
		/// </summary>
		private static int GetHashCode<T>(List<T> obj) {
			if (obj == null) return 0;
			if (obj.Count == 0) return 0;
			int hash = 0;
			for (int i = 0; i < obj.Count; i++)
				hash ^= GetHashCode(obj[i]);
			return hash;
		}


		private static int GetHashCode(LanvoTo.Contracts.Registration registration)
		{
			return registration.RegistrationId ^ (int)registration.AssumedDirection;				
		}

		private static int GetHashCode(LanvoTo.Contracts.AccountTransaction transaction)
		{
			// The time amount takes precedence; a unit amount hash is XORed with 1 to set it apart
			// from a time amount with the same hash. Time is left out, in line with Equals
			// comparing only dates.
			return (transaction.TimeAmount != null ? transaction.TimeAmount.Value.GetHashCode() : transaction.UnitAmount != null ? transaction.UnitAmount.Value.GetHashCode() ^ 1 : 0) ^ transaction.AccountId.GetHashCode();
		}

		private static int GetHashCode(ResultingInterval interval)
		{
			return interval.Start.GetHashCode() ^ interval.End.GetHashCode() ^ interval.Length.GetHashCode() ^ interval.IntervalSubTypeId.GetHashCode() ^ interval.IntervalStandardTypeId.GetHashCode();
		}

		/// <summary>
		/// Writes one header line for the workpass key, then one indented CRLF-terminated line per
		/// registration (R), manual transaction (MT), resulting interval (RI), resulting
		/// transaction (RT) and activity progress (AP); missing amounts print as zero.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
		
			sb.AppendFormat("WP: {0}, rm={1}, status={2}, invalid={3}, text={4}\r\n", Workpass.AccountDate, Workpass.ResourceMembershipId, Workpass.Status, Workpass.IsInvalid, Workpass.ErrorText);

			if (Registrations != null && Registrations.Count > 0) {
				foreach (LanvoTo.Contracts.Registration registration in Registrations)
					sb.AppendFormat("  R: {0}, direction={1}, assumedDirection={2}\r\n", registration.RegistrationId, registration.Direction, registration.AssumedDirection);
			}

			if (ManualTransactions != null && ManualTransactions.Count > 0) {
				foreach (LanvoTo.Contracts.AccountTransaction tf in ManualTransactions) {
					sb.AppendFormat("  MT: {0}, account={1}, amount=[{2}/{3}]\r\n", tf.Time, tf.AccountId, tf.TimeAmount ?? TimeSpan.Zero, tf.UnitAmount ?? 0);
				}
			}

			if (ResultingIntervals != null && ResultingIntervals.Count > 0) {
				foreach (var ri in ResultingIntervals) {
					sb.AppendFormat("  RI: {0}-{1}, length={2}, type={3}\r\n", ri.Start, ri.End, ri.Length, ri.IntervalSubTypeId);
				}
			}

			if (ResultingTransactions != null && ResultingTransactions.Count > 0) {
				foreach (var t in ResultingTransactions) {
					sb.AppendFormat("  RT: {0}, account={1}, amount=[{2}/{3}]\r\n", t.Time, t.AccountId, t.TimeAmount ?? TimeSpan.Zero, t.UnitAmount ?? 0);
				}
			}

			if (this.ActivityProgress != null && this.ActivityProgress.Count > 0) {
				foreach (var p in this.ActivityProgress) {
					sb.AppendFormat("  AP: {0}\r\n", p.ToString());
				}
			}
			return sb.ToString();
		}

		public Nullable<Int32>	Id { get; set; }

		/// <summary>
		/// Compared and hashed through WorkpassKeyComparer.MergeInstance, not through its own
		/// Equals.
		/// </summary>
		public WorkpassKey Workpass { get; set; }

		public List<LanvoTo.Contracts.Registration> Registrations { get; set; }		

		public List<LanvoTo.Contracts.AccountTransaction> ManualTransactions { get; set; }

		public List<ResultingInterval> ResultingIntervals { get; set; }

		public List<LanvoTo.Contracts.AccountTransaction> ResultingTransactions { get; set; }

		/// <summary>
		/// Used by Start and ToString only; it takes no part in equality or hashing.
		/// </summary>
		public List<LanvoTo.Contracts.ActivityProgress> ActivityProgress { get; set; }
	}

	/// <summary>
	/// Unlike WorkpassResult's static transaction Equals, the date is not compared, so the same
	/// account and amount on different days match.
	/// </summary>
	public class WorkpassResultTransactionComparer:IEqualityComparer<LanvoTo.Contracts.AccountTransaction> {
		public bool Equals(LanvoTo.Contracts.AccountTransaction a, LanvoTo.Contracts.AccountTransaction b) {			
			return a.AccountId == b.AccountId
				&& ((a.TimeAmount != null && b.TimeAmount != null && a.TimeAmount.Value == b.TimeAmount.Value)
				|| (a.UnitAmount != null && b.UnitAmount != null && a.UnitAmount.Value == b.UnitAmount.Value));
		}
		public int GetHashCode(LanvoTo.Contracts.AccountTransaction transaction) {
			return (transaction.TimeAmount != null ? transaction.TimeAmount.Value.GetHashCode() : transaction.UnitAmount != null ? transaction.UnitAmount.Value.GetHashCode() ^ 1 : 0) ^ transaction.AccountId.GetHashCode();
		}		
	}

	public class WorkpassResultComparer : IOverlappingEqualityComparer<WorkpassResult>, IEqualityComparer<WorkpassResult> {
		public static readonly WorkpassResultComparer Instance = new WorkpassResultComparer();

		/// <summary>
		/// Orders two results by their Start to End spans: -1 when a ends at or before b starts, 1
		/// for the reverse, and 0 when the spans overlap, are identical, or one is zero-length at
		/// the other's start. For a at 08:00 to 12:00, b at 12:00 to 16:00 gives -1, while b at
		/// 08:00 to 08:00 gives 0 through the zero-length check instead of 1.
		/// </summary>
		public int CompareOverlap(WorkpassResult a, WorkpassResult b) {
			DateTime aStart = a.Start;
			DateTime aEnd = a.End;

			DateTime bStart = b.Start;
			DateTime bEnd = b.End;

			if (aStart > aEnd)
				throw new ArgumentException();
			if (bStart > bEnd)
				throw new ArgumentException();

			if (aStart == bStart && aEnd == bEnd)
				return 0;

			if (bStart == bEnd && bEnd == aStart)
				return 0;

			if (aStart == aEnd && aEnd == bStart)
				return 0;

			if (aEnd <= bStart)
				return -1;
			
			if (bEnd <= aStart)
				return 1;
			
			return 0;
		}

		public bool Equals(WorkpassResult x, WorkpassResult y) {
			return x.Equals(y);
		}

		public int GetHashCode(WorkpassResult obj) {
			return obj.GetHashCode();
		}
	}

	public static class WorkpassResultFormatter {
		/// <summary>
		/// One line per workpass, its account date formatted with the current UI culture.
		/// </summary>
		public static string Format(this IEnumerable<WorkpassResult> workpasses) {
			StringBuilder builder = new StringBuilder();
			foreach (WorkpassResult wp in workpasses) {
				builder.AppendLine(wp.Workpass.AccountDate.ToString(System.Globalization.CultureInfo.CurrentUICulture));
			}
			return builder.ToString();
		}
	}
}
