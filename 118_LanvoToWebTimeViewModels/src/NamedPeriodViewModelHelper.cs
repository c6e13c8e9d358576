/*
 * Loads every named period from BocifModel.Current and resolves the named-period references nested
 * inside their period sets to the loaded instances, matched by Id and recursively. Both the loaded
 * periods and the view models wrapping them are kept in static fields shared by all callers, and
 * each call to GetNamedPeriodViewModels reloads and replaces them. FillChildren relies on that
 * cache, loading it first if it is empty, and copies the cached PeriodSet onto references matched
 * by Name.
 */
using System.Linq;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
	public static class NamedPeriodViewModelHelper
	{
		private static List<NamedPeriodViewModel> _cachedNamedPeriodViewModels;
		private static List<NamedPeriod> _cachedNamedPeriods;

		public static List<NamedPeriodViewModel> GetNamedPeriodViewModels()
		{
			// Reloads from the model on every call; the earlier cache is discarded.
			_cachedNamedPeriods = BocifModel.Current.NamedPeriods.GetAll().ToList();

			// The result of GetNamedPeriodWithChildren is not used here. Its effect is that it
			// rewrites the arrays of the cached instances in place.
			foreach (var period in _cachedNamedPeriods)
			{
				if (period.PeriodSet != null)
				{
					GetNamedPeriodWithChildren(period, _cachedNamedPeriods);
				}
			}
			_cachedNamedPeriodViewModels = _cachedNamedPeriods.Select(o => new NamedPeriodViewModel(null, o)).ToList();
			return _cachedNamedPeriodViewModels;
		}

		/// <summary>
		/// Edits the children of the given set in place and returns that same instance. A reference
		/// with no cached period of the same name is left unchanged. SingleOrDefault throws if two
		/// cached periods share a name.
		/// </summary>
		public static PeriodSet FillChildren(PeriodSet periodSet)
		{
			if (_cachedNamedPeriods == null)
			{
				GetNamedPeriodViewModels();
			}
			NamedPeriod correct;
			if (periodSet.Periods != null && periodSet.Periods.Any())
			{
				foreach (var namedPeriod in periodSet.Periods.OfType<NamedPeriod>())
				{
					correct = _cachedNamedPeriods.SingleOrDefault(o => o.Name == namedPeriod.Name);
					if (correct != null)
					{
						namedPeriod.PeriodSet = correct.PeriodSet;
					}
				}
			}

			if (periodSet.MustInclude != null && periodSet.MustInclude.Any())
			{
				foreach (var namedPeriod in periodSet.MustInclude.OfType<NamedPeriod>())
				{
					correct = _cachedNamedPeriods.SingleOrDefault(o => o.Name == namedPeriod.Name);
					if (correct != null)
					{
						namedPeriod.PeriodSet = correct.PeriodSet;
					}
				}
			}

			if (periodSet.MustNotInclude != null && periodSet.MustNotInclude.Any())
			{
				foreach (var namedPeriod in periodSet.MustNotInclude.OfType<NamedPeriod>())
				{
					correct = _cachedNamedPeriods.SingleOrDefault(o => o.Name == namedPeriod.Name);
					if (correct != null)
					{
						namedPeriod.PeriodSet = correct.PeriodSet;
					}
				}
			}

			return periodSet;
		}

		/// <summary>
		/// Replaces the reference with the instance in correctPeriods that has the same internal
		/// int Id; First throws if there is none. In each list that holds named periods, the array
		/// is rebuilt with non-named entries first and the resolved named ones after them. So [A,
		/// t1, B] becomes [t1, A', B']. Lists with no named entries keep their original array.
		/// </summary>
		public static NamedPeriod GetNamedPeriodWithChildren(NamedPeriod namedPeriod, IEnumerable<NamedPeriod> correctPeriods)
		{
			namedPeriod = correctPeriods.First(o => o.Id.ToInternalInt().Value == namedPeriod.Id.ToInternalInt().Value);
			if (namedPeriod.PeriodSet == null)
			{
				return namedPeriod;
			}

			if (namedPeriod.PeriodSet.Periods != null && namedPeriod.PeriodSet.Periods.OfType<NamedPeriod>().Any())
			{
				var periods = namedPeriod.PeriodSet.Periods.Where(o => !(o is NamedPeriod)).ToList();
				foreach (var period in namedPeriod.PeriodSet.Periods.OfType<NamedPeriod>())
				{
					periods.Add(GetNamedPeriodWithChildren(period, correctPeriods));
				}
				namedPeriod.PeriodSet.Periods = periods.ToArray();
			}

			if (namedPeriod.PeriodSet.MustInclude != null && namedPeriod.PeriodSet.MustInclude.OfType<NamedPeriod>().Any())
			{
				var periods = namedPeriod.PeriodSet.MustInclude.Where(o => !(o is NamedPeriod)).ToList();
				foreach (var period in namedPeriod.PeriodSet.MustInclude.OfType<NamedPeriod>())
				{
					periods.Add(GetNamedPeriodWithChildren(period, correctPeriods));
				}
				namedPeriod.PeriodSet.MustInclude = periods.ToArray();
			}

			if (namedPeriod.PeriodSet.MustNotInclude != null && namedPeriod.PeriodSet.MustNotInclude.OfType<NamedPeriod>().Any())
			{
				var periods = namedPeriod.PeriodSet.MustNotInclude.Where(o => !(o is NamedPeriod)).ToList();
				foreach (var period in namedPeriod.PeriodSet.MustNotInclude.OfType<NamedPeriod>())
				{
					periods.Add(GetNamedPeriodWithChildren(period, correctPeriods));
				}
				namedPeriod.PeriodSet.MustNotInclude = periods.ToArray();
			}

			return namedPeriod;
		}
	}
}
