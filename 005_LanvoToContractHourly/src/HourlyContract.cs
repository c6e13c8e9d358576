using System;
using System.Collections.Generic;
using LanvoTo.Contract.Base;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using ScheduleIntervalType = LanvoTo.Contracts.ScheduleIntervalType;
using AttendanceStatus = LanvoTo.Contracts.AttendanceStatus;
using AccountPeriod = LanvoTo.Contracts.AccountPeriod;

namespace LanvoTo.Contract.Hourly
{
  /// <summary>
  /// The hourly contract: its rules grouped by interval group (as 044's), the workday collection of
  /// 043; the rest as the standard contract (045).
  /// </summary>
  public class HourlyContract : ContractBase, IContract
  {
    public HourlyContract(ContractConfig config, List<IRule> rules)
      : base(config, rules, (LocalizedTextCache)null)
    {
    }

    public override EffectiveScheduleInterval[] GetEffectiveSchedule(IContractScheduleProvider schduleProvider, DateTime from, DateTime to)
    {
      throw new NotImplementedException();
    }

    public IWorkDayCollection CreateWorkDayCollection(IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, DateTime from, DateTime to, bool createEmpty, bool forceEmptyLastDay)
    {
      return new LanvoTo.Contract.Base.CreateWorkDayCollection(GetWorkDayOptions(), contractWorkpassCollection, providerCreator, from, to, createEmpty, forceEmptyLastDay);
    }

    public void CalculateWorkpass(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IWorkDayCollection workdayCollection, DateTime from, DateTime to, out Nullable<DateTime> expiresAt, ref AttendanceStatus attendanceStatus, int employmentId)
    {
      expiresAt = null;
    }

    public AccountPeriod GetAccountPeriodForTransaction(int accountId, DateTime transactionTime)
    {
      if ((object)config.SalaryPeriod != null)
      {
        var te = config.SalaryPeriod.Enumerate(new TimeCollection(transactionTime, transactionTime), false, true).List[0];
        return new AccountPeriod() { Start = te.D0, End = te.D1 };
      }
      return new AccountPeriod()
      {
        Start = new DateTime(transactionTime.Year, transactionTime.Month, 1),
        End = new DateTime(transactionTime.Year, transactionTime.Month, 1).AddMonths(1)
      };
    }

    string IContract.GetId() { return base.GetId(); }
    RuleGroup[] IContract.GetCompatibleRules() { return base.GetCompatibleRules(); }
    IRule[] IContract.GetRule(IntervalGroup grp) { return base.GetRule(grp); }
    ScheduleIntervalType[] IContract.GetIntervalsForGroup(IntervalGroup grp) { return base.GetIntervalsForGroup(grp); }
    int[] IContract.GetStandardIntervalsForGroup(IntervalGroup grp) { return base.GetStandardIntervalsForGroup(grp); }
    int[] IContract.GetManualTransactionAccounts() { return base.GetManualTransactionAccounts(); }
    int[] IContract.GetProjectAccounts() { return base.GetProjectAccounts(); }
    int[] IContract.GetCostCentreAccounts() { return base.GetCostCentreAccounts(); }
    void IContract.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map) { base.SetStandardIntervalMap(map); }
  }
}
