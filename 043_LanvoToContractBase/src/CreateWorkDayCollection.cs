/*
 * Splits time-ordered work passes into WorkDay objects held in the inherited collection. The first
 * constructor runs four passes over contract work-pass providers. It groups ordinary providers
 * into days by gap length and by on-call and registration flags, then attaches manual-transaction
 * providers to a matching day. Next it pins account border intervals, taken from the first
 * provider's schedule, onto days. When asked, it also adds empty days for uncovered dates, and
 * finally sorts the days by AccountDate. The second constructor groups plain IWorkPass items by
 * gap length only and calls Verify on each finished day.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using AccountTransaction = LanvoTo.Contracts.AccountTransaction;

namespace LanvoTo.Contract.Base
{
    /// <summary>
    /// Builds its work days entirely in the constructors; after construction only the inherited
    /// collection and range remain.
    /// </summary>
    public class CreateWorkDayCollection : WorkDayCollection
    {
        #region FindWorkDayState enum

        /// <summary>
        /// Lets the second constructor handle the opening day, which has no predecessor to compare
        /// against, apart from the days that follow it.
        /// </summary>
        private enum FindWorkDayState
        {
            First,
            Middle
        }

        #endregion

        /// <summary>
        /// Adds new providers to contractWorkpassCollection for border days and to the creator,
        /// cast to a collection, for empty days, so callers see the caller-owned collections grow.
        /// </summary>
        public CreateWorkDayCollection(WorkDayOptions workDayOptions, IContractWorkpasProviderCollection contractWorkpassCollection,
                                       IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to,
                                       bool createEmpty, bool forceEmptyLastDay)
            : base(from, to)
        {
            // These locals carry the open day, the end of the last grouped provider and the
            // previous provider from one loop iteration to the next.
            WorkDay newWorkDay = null;
            WorkDay lastWorkDay = null;
            DateTime endDateOfLastDay = DateTime.MinValue;
            Interval<IContractWorkpassProvider> prevContractWorkpassProvider = null;
            var contractWorkpassent = contractWorkpassCollection.Items.OfType<IContractWorkpassProvider>().ToList();

            // With no providers and no empty days requested, the collection stays empty and only
            // the base range is set.
            if (!createEmpty && !contractWorkpassent.Any())
                return;

            var contractWorkpassProviders = contractWorkpassent.Select(p => new Interval<IContractWorkpassProvider>(p)).ToList();

            // Grouping relies on ascending start order, because each gap is measured from the
            // previous provider's end.
            contractWorkpassProviders.Sort((a, b) => a.Start.CompareTo(b.Start));

            foreach (Interval<IContractWorkpassProvider> workPassProvider in contractWorkpassProviders)
            {
                // Manual-transaction providers are placed by the second loop; border-interval
                // providers are not grouped here.
                if (workPassProvider.Entry.IsFromManualTransaction || workPassProvider.Entry.IsFromBorderInterval)
                    continue;

                // The first eligible provider always opens a day; an on-call one marks it empty
                // and forces calculation.
                if (newWorkDay == null)
                {
                    newWorkDay = new WorkDay();
                    collection.Add(newWorkDay);
                    if (workPassProvider.Entry.IsOnCall)
                    {
                        newWorkDay.IsEmpty = true;
                        newWorkDay.HasForcedCalculation = true;
                    }

                    newWorkDay.Add(workPassProvider);
                    newWorkDay.WorkDayState = WorkDayState.Create;
                    endDateOfLastDay = workPassProvider.End;
                    lastWorkDay = newWorkDay;
                    prevContractWorkpassProvider = workPassProvider;

                    continue;
                }

                // On-call providers never start a day by gap; they open a new day only when their
                // calendar date differs from the last day's AccountDate date, otherwise they join
                // it and force its calculation.
                if (workPassProvider.Entry.IsOnCall)
                {
                    DateTime newDate = workPassProvider.Start;

                    if (newDate.Date != lastWorkDay.AccountDate.Date)
                    {
                        newWorkDay = new WorkDay
                                         {
                                             HasBorderIntervalWorkPass = false,
                                             IsEmpty = true,
                                             HasForcedCalculation = true,
                                             WorkDayState = WorkDayState.Create
                                         };
                        newWorkDay.Add(workPassProvider);
                        newWorkDay.WorkDayState = WorkDayState.Create;
                        collection.Add(newWorkDay);
                        endDateOfLastDay = workPassProvider.End;
                        lastWorkDay = newWorkDay;

                        continue;
                    }

                    newWorkDay.Add(workPassProvider);
                    newWorkDay.HasForcedCalculation = true;

                    endDateOfLastDay = workPassProvider.End;

                    continue;
                }

                // Starts a new day on a long gap with a differing account time, on a date change
                // when either this or the previous provider comes from a registration, or on a
                // short gap when the open day holds only border-interval passes. Example:
                // MaxFreePeriodDuringWorkDay of 4h, previous end 18:00, next start 23:00 gives a
                // 5h gap, so a new day opens unless AccountTime equals the day's AccountDate.
                if (((workPassProvider.Start.Subtract(endDateOfLastDay) > workDayOptions.MaxFreePeriodDuringWorkDay) &&
                     (workPassProvider.AccountTime != lastWorkDay.AccountDate)) ||
                    ((workPassProvider.Entry.IsFromRegistration || prevContractWorkpassProvider.Entry.IsFromRegistration) &&
                     (workPassProvider.Start.Date != lastWorkDay.AccountDate.Date))
                    || ((workPassProvider.Start.Subtract(endDateOfLastDay) < workDayOptions.MaxFreePeriodDuringWorkDay) &&
                        newWorkDay.HasOnlyBorderIntervalWorkPass))
                {
                    newWorkDay = new WorkDay();
                    collection.Add(newWorkDay);
                    newWorkDay.Add(workPassProvider);
                    endDateOfLastDay = workPassProvider.End;
                    lastWorkDay = newWorkDay;
                    prevContractWorkpassProvider = workPassProvider;

                    continue;
                }

                // No condition matched, so the provider extends the open day and becomes the
                // reference for the next gap.
                newWorkDay.Add(workPassProvider);
                endDateOfLastDay = workPassProvider.End;
                prevContractWorkpassProvider = workPassProvider;
            }


            foreach (
                Interval<IContractWorkpassProvider> manualProvider in
                    contractWorkpassProviders.Where(wp => wp.Entry.IsFromManualTransaction))
            {
                // Only the first manual transaction of each provider decides placement; providers
                // without one are dropped.
                AccountTransaction transaction = manualProvider.Entry.GetManualTransactions().FirstOrNull();

                if (transaction == null)
                    continue;

                // Picks the first day, in current collection order, that starts no later than the
                // transaction and has a provider either ending at or after it or holding a
                // registration after it.
                WorkDay workDay =
                    collection.Where(w => w.AccountDate <= transaction.Time).Select(w => w as WorkDay).Where(
                        w => w.List<IContractWorkpassProvider>().Where(i => (i.End >= transaction.Time ||
                                                                             i.GetRegistrations().Where(
                                                                                 r => r.Time > transaction.Time).Any())

                                                                            ).Any()).FirstOrNull();

                if (workDay != null)
                {
                    workDay.Add(manualProvider);
                }
                else
                {
                    // With no matching day, the manual provider gets its own empty day without
                    // forced calculation.
                    newWorkDay = new WorkDay
                                     {
                                         HasBorderIntervalWorkPass = false,
                                         IsEmpty = true,
                                         HasForcedCalculation = false,
                                         WorkDayState = WorkDayState.Create
                                     };

                    newWorkDay.Add(manualProvider);

                    collection.Add(newWorkDay);
                }
            }

            // Border intervals come from the first provider of the unsorted input; with none, the
            // creator builds one for the from date so the schedule can still be read.
            IContractWorkpassProvider firstContractWorkpassProvider = contractWorkpassent.FirstOrNull();

            if (firstContractWorkpassProvider == null)
            {
                firstContractWorkpassProvider = providerCreator.CreateContractWorkpassProvider(from);
            }

            ScheduleStandardIntervalTypeEnumHandler handler =
                EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);

            int accountingBorderInterval = handler.GetId(ScheduleStandardIntervalType.AccountBorderInterval);

            IEnumerable<EffectiveScheduleInterval> borderIntervals = firstContractWorkpassProvider.GetScheduleIntervals(
                DateTime.MinValue, DateTime.MaxValue).Where(i =>
                {
                    int? standardTypeId = i.IntervalStandardTypeId;
                    // The HasValue check stops a null type id, which GetValueOrDefault turns into
                    // 0, from matching when the border type's id is 0.
                    return standardTypeId.GetValueOrDefault() == accountingBorderInterval && standardTypeId.HasValue;
                });

            DateTime day = DateTime.MinValue;

            foreach (
                EffectiveScheduleInterval borderInterval in
                    borderIntervals)
            {
                // Only one border interval per calendar date is handled; a following interval on
                // the date just processed is skipped.
                if (borderInterval.Start.Date != day)
                {
                    IContractWorkpassProvider provider = null;
                    day = borderInterval.Start.Date;

                    // Moves the interval to the last second of its date, e.g. a start at 08:00
                    // becomes 23:59:59 that day, with a zero length.
                    borderInterval.Start = day.AddDays(1).AddSeconds(-1);
                    borderInterval.End = borderInterval.Start;

                    // The comparison is reversed (b against a), so the day with the latest
                    // AccountDate on that date comes first.
                    WorkDay borderWorkDay =
                        collection.Where(w => w.AccountDate.Date == day).OrderBy(
                            (a, b) => b.AccountDate.CompareTo(a.AccountDate)).
                            FirstOrNull() as WorkDay;

                    if (borderWorkDay != null)
                    {
                        provider = borderWorkDay.GetFirstOrNull<IContractWorkpassProvider>();
                    }

                    // Without a day or provider on that date, a dedicated border day is built. Its
                    // provider spans from one second before to one second after the border
                    // instant, e.g. 23:59:58 to 00:00:00 of the next day.
                    if (borderWorkDay == null || provider == null)
                    {
                        newWorkDay = new WorkDay
                        {
                            HasBorderIntervalWorkPass = true,
                            WorkDayState = WorkDayState.Create
                        };
                        IContractWorkpassProvider provider2 = providerCreator.CreateContractWorkpassProvider(true,
                                                                                                        borderInterval);

                        provider2.Start = borderInterval.Start.AddSeconds(-1);
                        provider2.End = borderInterval.End.AddSeconds(1);

                        newWorkDay.Add(provider2);
                        collection.Add(newWorkDay);
                        contractWorkpassCollection.Add(provider2);

                        continue;
                    }

                    // Otherwise the border instant is moved to the existing provider's end. The
                    // provider is then widened one second past it, and its start is kept unless it
                    // is not before the border.
                    borderInterval.Start = provider.End;
                    borderInterval.End = provider.End;

                    provider.AddScheduleInterval(borderInterval);

                    provider.End = borderInterval.End.AddSeconds(1);
                    provider.Start = provider.Start < borderInterval.End ? provider.Start : borderInterval.Start.AddSeconds(-1);

                    borderWorkDay.HasBorderIntervalWorkPass = true;
                }
            }

            if (createEmpty)
            {
                // Collects the dates already covered by days that hold more than manual
                // transactions; the constructed DateTime drops the time of day.
                List<DateTime> dates =
                    WorkDayList(null).Where(w => !w.HasOnlyManualTransactions).Select(
                        i =>
                            {
                                DateTime dtSeconds = i.AccountDate;
                                return new DateTime(dtSeconds.Year, i.AccountDate.Month, i.AccountDate.Day);
                            }).Distinct().ToList();
                day = from.Date;
                DateTime x = to.Date;

                // The loop end is exclusive, so to.Date gets an empty day only when
                // forceEmptyLastDay is set. Example: from Monday 10:00 to Wednesday 08:00 fills
                // Monday and Tuesday, and with the flag also Wednesday.
                if (forceEmptyLastDay)
                    x = x.AddDays(1);

                // The creator must also implement the provider collection; otherwise this cast
                // throws InvalidCastException.
                var providerCollection = (IContractWorkpasProviderCollection)providerCreator;

                while (day < x)
                {
                    if (!dates.Contains(day))
                    {
                        newWorkDay = new WorkDay
                                         {
                                             HasBorderIntervalWorkPass = false,
                                             IsEmpty = true,
                                             HasForcedCalculation = false,
                                             WorkDayState = WorkDayState.Create
                                         };
                        IContractWorkpassProvider workpassProvider = providerCreator.CreateContractWorkpassProvider(day, true);
                        newWorkDay.Add(workpassProvider);
                        newWorkDay.WorkDayState = WorkDayState.Create;
                        collection.Add(newWorkDay);

                        providerCollection.Add(workpassProvider);
                    }

                    day = day.AddDays(1);
                }

                // Appended empty-day providers are re-sorted into the creator's collection order.
                providerCollection.Sort(new IContractWorkpassProviderComparer());
            }

            // Later passes append days out of order, so a final sort by AccountDate restores
            // chronological order.
            collection.Sort((a, b) => a.AccountDate.CompareTo(b.AccountDate));
        }

        /// <summary>
        /// Groups plain work passes purely by gaps longer than MaxFreePeriodDuringWorkDay,
        /// verifying each day once it is complete.
        /// </summary>
        public CreateWorkDayCollection(WorkDayOptions workDayOptions, List<IWorkPass> workPassIntervals, DateTime from, DateTime to)
            : base(from, to)
        {
            FindWorkDayState state = FindWorkDayState.First;
            WorkDay newWorkDay = null;
            DateTime endDateOfLastDay = DateTime.MinValue;

            workPassIntervals.Sort((a, b) => a.Start.CompareTo(b.Start));

            foreach (IWorkPass workPassIntervall in workPassIntervals)
            {
                switch (state)
                {
                    case FindWorkDayState.First:
                        // The first gap is measured from DateTime.MinValue, so it normally exceeds
                        // any configured maximum and opens the first day.
                        if (workPassIntervall.Start.Subtract(endDateOfLastDay) > workDayOptions.MaxFreePeriodDuringWorkDay)
                        {
                            newWorkDay = new WorkDay();
                            collection.Add(newWorkDay);
                            newWorkDay.Add(workPassIntervall);
                            newWorkDay.WorkDayState = WorkDayState.Create;
                            endDateOfLastDay = workPassIntervall.End;
                            state = FindWorkDayState.Middle;

                            continue;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    case FindWorkDayState.Middle:
                        // A long gap closes the open day with Verify before a new one starts;
                        // passes within the limit join the open day.
                        if (workPassIntervall.Start.Subtract(endDateOfLastDay) > workDayOptions.MaxFreePeriodDuringWorkDay)
                        {
                            // Create new WorkDay
                            newWorkDay.Verify(workDayOptions);

                            newWorkDay = new WorkDay();
                            collection.Add(newWorkDay);
                            newWorkDay.Add(workPassIntervall);
                            endDateOfLastDay = workPassIntervall.End;

                            continue;
                        }
                        else
                        {
                            newWorkDay.Add(workPassIntervall);
                            endDateOfLastDay = workPassIntervall.End;
                        }
                        break;
                    default:
                        // Both enum values are handled above, so this branch is reached only by an
                        // undefined state value.
                        throw new InvalidProgramException();
                }
            }

            // The last day is never closed by a gap, so it is verified here; with an empty input
            // list no day exists and nothing is verified.
            if (newWorkDay != null)
                newWorkDay.Verify(workDayOptions);
        }
    }
}
