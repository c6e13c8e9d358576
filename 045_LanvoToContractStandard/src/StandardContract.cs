/*
 * Represents the standard contract type on top of ContractBase. Its only computed result is the
 * account period for a transaction, taken from the configured salary period or, without one, from
 * the calendar month. Both workpass calculations just report no expiry and leave the attendance
 * status as passed in. Every IContract member with an explicit implementation forwards to the
 * matching ContractBase method.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contract.Base;
using PRITANEX.Localization;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using ScheduleIntervalType = LanvoTo.Contracts.ScheduleIntervalType;
using AttendanceStatus = LanvoTo.Contracts.AttendanceStatus;
using AccountPeriod = LanvoTo.Contracts.AccountPeriod;
using ActivityProgress = LanvoTo.Contracts.ActivityProgress;
using Zalnebex.LanvoTo.Component;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Contract.Standard
{
  public class StandardContract:ContractBase, IContract
  {

    #region constructors

    /// <summary>
    /// The rules are passed to the base as given, with no localized text cache.
    /// </summary>
    public StandardContract(ContractConfig config, List<IRule> rules) 
      :base(config,rules,(LocalizedTextCache)null)
    {
    }

    #endregion

    #region ContractBase Members

    public override EffectiveScheduleInterval[] GetEffectiveSchedule(IContractScheduleProvider schduleProvider, DateTime from, DateTime to)
    {
      throw new NotImplementedException();
    }

    #endregion

    #region IContract Members

    public IWorkDayCollection CreateWorkDayCollection(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, bool createEmpty, bool forceEmptyLastDay)
    {
      throw new NotImplementedException();
    }

    public void CalculateWorkpass(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IWorkDayCollection workdayCollection, DateTime from, DateTime to, out Nullable<DateTime> expiresAt, ref AttendanceStatus attendanceStatus, int employmentId)
    {
      // The out parameter must be assigned, so null is reported as "no expiry"; attendanceStatus
      // is returned unchanged.
      expiresAt = null;
    }

    public void CalculateWorkpass(List<object> helpers, List<IContractWorkpassProvider> workpassProviders, DateTime from, DateTime to, out Nullable<DateTime> expiresAt, ref AttendanceStatus attendanceStatus, int employmentId)
    {
      // Same as the overload above: no expiry, and the ref status is left as the caller set it.
      expiresAt = null;
    }

    public AccountPeriod GetAccountPeriodForTransaction(int accountId, DateTime transactionTime)
    {
      // Casting to object makes this a plain reference check, bypassing any == operator the salary
      // period type may define.
      if ((object)config.SalaryPeriod != null)
      {
        // A zero-length time range at the transaction instant is enumerated against the salary
        // period, and the first entry's D0 and D1 become the period bounds.
        var te = config.SalaryPeriod.Enumerate(new TimeCollection(transactionTime, transactionTime), false, true).List[0];
        return new AccountPeriod() { Start = te.D0, End = te.D1 };
      }
      else
      {
        // Falls back to the calendar month, with times of day dropped: a December transaction in
        // year Y gets start Dec 1 of Y and end Jan 1 of Y+1, so End is the first day of the next
        // month.
        return new AccountPeriod()
        {
          Start = new DateTime(transactionTime.Year, transactionTime.Month, 1), 
          End = new DateTime(transactionTime.Month == 12 ? transactionTime.Year + 1 : transactionTime.Year, 
          transactionTime.Month == 12 ? 1 : transactionTime.Month + 1, 1)
      
        };
      }
    }

    /// <summary>
    /// Intentionally empty, so automatic activity projection leaves the progress list untouched.
    /// </summary>
    public void ProjectActivityCalcAutomatic(List<ActivityProgress> activityReportingAndProgress, List<IContractWorkpassProvider> workPassProviders, ActivityProgress lastActivity, DateTime periodStart)
    {
    }

    /// <summary>
    /// Explicit interface members like this one can only be called through an IContract reference.
    /// </summary>
    string IContract.GetId()
    {
      return base.GetId();
    }


    RuleGroup[] IContract.GetCompatibleRules()
    {
      return base.GetCompatibleRules();
    }

    IRule[] IContract.GetRule(IntervalGroup grp)
    {
      return base.GetRule(grp);
    }
    ScheduleIntervalType[] IContract.GetIntervalsForGroup(IntervalGroup grp)
    {
      return base.GetIntervalsForGroup(grp);
    }

    int[] IContract.GetStandardIntervalsForGroup(IntervalGroup grp)
    {
      return base.GetStandardIntervalsForGroup(grp);
    }


    int[] IContract.GetManualTransactionAccounts()
    {
      return base.GetManualTransactionAccounts();
    }
    int[] IContract.GetProjectAccounts()
    {
      return base.GetProjectAccounts();
    }
    int[] IContract.GetCostCentreAccounts()
    {
      return base.GetCostCentreAccounts();
    }



    void IContract.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map)
    {
      base.SetStandardIntervalMap(map);
    }
	
	#endregion
}
}
