/*
 * Provides an equality comparer that treats schedule intervals as equal when seven fields match,
 * and a contract that offers no rules, no intervals and no workpass results. The comparer has a
 * shared Instance for hash sets, dictionaries and Distinct. The null contract answers its other
 * members with empty arrays, new option objects or null, or does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Contracts;

namespace LanvoTo.WebTime.Bocif
{
	public class EffectiveScheduleIntervalComparer : IEqualityComparer<EffectiveScheduleInterval>
	{
		public static readonly IEqualityComparer<EffectiveScheduleInterval> Instance = new EffectiveScheduleIntervalComparer();

		public bool Equals(EffectiveScheduleInterval x, EffectiveScheduleInterval y)
		{
			// Membership and standard type ids are nullable and compared with lifted ==, so null
			// equals only null and never 0.
			return x.ResourceMembershipId == y.ResourceMembershipId
				&& x.IntervalSubTypeId == y.IntervalSubTypeId
				&& x.IntervalStandardTypeId == y.IntervalStandardTypeId
				&& x.Start == y.Start
				&& x.End == y.End
				&& x.IsSwap == y.IsSwap
				&& x.IsInvoluntarySwap == y.IsInvoluntarySwap;
		}

		public int GetHashCode(EffectiveScheduleInterval obj)
		{
			// Combines the same seven fields with XOR, hashing null ids as 0. Equal intervals
			// always hash the same, but null and 0 ids can collide, as can intervals whose IsSwap
			// and IsInvoluntarySwap values are swapped.
			return (obj.ResourceMembershipId ?? 0).GetHashCode() ^
				obj.IntervalSubTypeId.GetHashCode() ^
				(obj.IntervalStandardTypeId ?? 0).GetHashCode()^
				obj.Start.GetHashCode() ^ 
				obj.End.GetHashCode() ^ 
				obj.IsSwap.GetHashCode() ^ 
				obj.IsInvoluntarySwap.GetHashCode();
		}
	}

	/// <summary>
	/// Group lookups return empty arrays, option getters return fresh default objects, and the
	/// calculation steps leave their arguments as they are.
	/// </summary>
	public class NullContract : IContract
	{
		public string GetId()
		{
			throw new NotImplementedException();
		}

		public RuleGroup[] GetCompatibleRules()
		{
			throw new NotImplementedException();
		}

		public IRule[] GetRule(IntervalGroup group)
		{
			return new IRule[0];
		}

		public LanvoTo.Contracts.ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group)
		{
			return new LanvoTo.Contracts.ScheduleIntervalType[0];
		}

		public int[] GetStandardIntervalsForGroup(IntervalGroup group)
		{
			return new int[0];
		}

		public int[] GetManualTransactionAccounts()
		{
			// These account getters return null rather than an empty array, so callers must check
			// for null.
			return null;
		}

		public int[] GetProjectAccounts()
		{
			return null;
		}

		public int[] GetCostCentreAccounts()
		{
			return null;
		}

		public RegistrationOptions GetRegistrationOptions()
		{
			return new RegistrationOptions();
		}

		public WorkDayOptions GetWorkDayOptions()
		{
			return new WorkDayOptions();
		}

		public LanvoTo.Contracts.AccountPeriod GetAccountPeriodForTransaction(int accountId, DateTime transactionTime)
		{
			throw new NotImplementedException();
		}

        public EffectiveScheduleInterval[] GetEffectiveSchedule(IContractScheduleProvider schduleProvider, DateTime from, DateTime to)
		{
            return new EffectiveScheduleInterval[0];
		}

		public IWorkDayCollection CreateWorkDayCollection(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime @from, DateTime to, bool createEmpty, bool forceEmptyLastDay)
		{
			// Returns null rather than an empty work day collection.
			return null;
		}

		public void CalculateWorkpass(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IWorkDayCollection workdayCollection, DateTime from, DateTime to, out DateTime? expiresAt, ref LanvoTo.Contracts.AttendanceStatus attendanceStatus, int employmentId)
		{
			// The out value must be assigned. Null here means no expiry, and attendanceStatus is
			// left unchanged.
			expiresAt = null;
		}

        public void CalculateWorkpass(List<object> helpers, List<IContractWorkpassProvider> workpassProviders, DateTime from, DateTime to, out DateTime? expiresAt, ref LanvoTo.Contracts.AttendanceStatus attendanceStatus, int employmentId)
		{
			expiresAt = null;
		}

        public void SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map)
		{ }

        public void CreateWorkpassProviders(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, List<EffectiveScheduleInterval> intervals, List<LanvoTo.Contracts.Registration> registrations, List<LanvoTo.Contracts.AccountTransaction> manualTransactions, ViewPeriod savePeriod, bool oncallWorkpass)
		{ }

		public void PostWorkpassCreator(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, IWorkDayCollection workDayCollection,
			DateTime from, DateTime to)
		{ }

        public List<IContractWorkpassProvider> CostCentreCalculation(List<object> helpers, List<IContractWorkpassProvider> contractWorkpassList, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, System.Collections.Generic.List<LanvoTo.Contracts.CostCentreRegistration> costCentreRegistrations, DateTime from, DateTime to)
		{
			// Returns a new empty list on each call, so callers may add to it.
			return new List<IContractWorkpassProvider>();
		}

		public void ProjectActivityCalcAutomatic(List<LanvoTo.Contracts.ActivityProgress> activityReportingAndProgress, List<IContractWorkpassProvider> workPassProviders, LanvoTo.Contracts.ActivityProgress lastActivity, DateTime periodStart)
		{
			
		}
	}
}
