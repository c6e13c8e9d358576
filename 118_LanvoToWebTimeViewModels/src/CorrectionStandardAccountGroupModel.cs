using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels {

  /// <summary>
  /// View Model of a CorrectionAccountGroup
  /// </summary>
  public class CorrectionStandardAccountGroupModel : ViewModel {
    StandardAccountGroup standardGroup;

    List<CorrectionAccountModel> accounts;
    bool isExpanded;
    bool isHighlighted;
    bool isSummary;
  
    // define which standard accounts to group on
    static StandardAccountGroup[] standardGroups = new [] {
        new StandardAccountGroup { Type = StandardAccountType.DayNotPaid, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.DayPaid, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Balance, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Saldo, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Balancesaldo, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.RealTime, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Vacation, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Free, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.AccumulatedMonthlyBalance, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Consistent, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.ToTimeAccount, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Project, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.ProjectInMatrix, ShowTotal = false },
        new StandardAccountGroup { Type = StandardAccountType.Balance, ShowTotal = true },
        new StandardAccountGroup { Type = StandardAccountType.AccumulatedMonthlyBalance, ShowTotal = true },
    };

    /// <summary>
    /// Indicates whether this account type should show the total balance
    /// </summary>
    public static bool ShowsTotalBalance(StandardAccountType type) {
      switch (type) {
        case StandardAccountType.Balance:
        case StandardAccountType.AccumulatedMonthlyBalance:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Groups account view models in standardAccount type groups
    /// </summary>
    public static IEnumerable<CorrectionStandardAccountGroupModel> Group(ViewModel parent, IEnumerable<CorrectionAccountModel> accounts, bool isSummary) {
      // Accounts are keyed by their standard type and IsTotal flag. The ContainsKey lookup below
      // only finds a group if KeyValue compares by these two values.
      Dictionary<KeyValue<StandardAccountType, bool>, List<CorrectionAccountModel>> grouped
        = accounts.GroupBy(a => new KeyValue<StandardAccountType, bool>(a.StandardType, a.IsTotal)).ToDictionary(g => g.Key, g => g.ToList());

      // Total groups are only produced for summaries, so outside a summary any account with
      // IsTotal set is dropped. The array order fixes the output order, and account types missing
      // from the array never get a group.
      foreach (var stdGroup in standardGroups.Where(s => isSummary || !s.ShowTotal)) {
        var groupType = new KeyValue<StandardAccountType, bool>(stdGroup.Type, stdGroup.ShowTotal);
        if (!grouped.ContainsKey(groupType)) {
          continue;
        }

        // create a group for time accounts
        var fixedAccounts = grouped[groupType].Where(a => a.IsTimeAccount).ToList();
        if (fixedAccounts.Count > 0) {
          yield return new CorrectionStandardAccountGroupModel(parent, stdGroup, fixedAccounts, isSummary);
        }

        // create a group for unit accounts
        var dailyAccounts = grouped[groupType].Where(a => a.IsUnitAccount).ToList();
        if (dailyAccounts.Count > 0) {
          yield return new CorrectionStandardAccountGroupModel(parent, stdGroup, dailyAccounts, isSummary);
        }
      }
    }
    
    /// <summary>
    /// Creates a new account group view model
    /// </summary>
    public CorrectionStandardAccountGroupModel(ViewModel parent, StandardAccountGroup standardGroup, List<CorrectionAccountModel> accounts, bool isSummary)
      : base(parent) {
      this.standardGroup = standardGroup;
      // The list is kept by reference and returned by Accounts, and the account-kind properties
      // are recomputed from it on every read.
      this.accounts = accounts;
      this.isSummary = isSummary;
    }

    /// <summary>
    /// the account type for this account group
    /// </summary>
    public StandardAccountType Type {
      get { return standardGroup.Type; }
    }


    /// <summary>
    /// the localized name of this account group
    /// </summary>
    public string Name {
      // The Balance total group, for example, looks up "Text-StandardAccount-Balance-Total".
      get { return Localization.GetString("Text-StandardAccount-"  + standardGroup.Type + (standardGroup.ShowTotal ? "-Total" : "")); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance expanded in the ui.
    /// </summary>
    public bool IsExpanded {
      get {
        return isExpanded;
      }
      set {
        // The event is raised even when the value does not change.
        isExpanded = value;
        RaisePropertyChangedEvent("IsExpanded");
      }
    }

    /// <summary>
    /// Indicates that the group is highlighted by a currently highlighted child
    /// </summary>
    public bool IsHighlighted {
      get {
        return isHighlighted;
      }
      set {
        isHighlighted = value;
        RaisePropertyChangedEvent("IsHighlighted");
      }
    }
    
    /// <summary>
    /// Indicates that the grouped accounts are all time accounts
    /// </summary>
    public bool IsTimeAccount {
      // All returns true for an empty list, so an empty group would count as both time and unit.
      // Group never builds an empty group.
      get { return accounts.All(a => a.IsTimeAccount); }
    }

    /// <summary>
    /// Indicates that the grouped accounts are all unit accounts
    /// </summary>
    public bool IsUnitAccount {
      get { return accounts.All(a => a.IsUnitAccount); }
    }

    /// <summary>
    /// Indicates that the grouped accounts are both time and unit accounts
    /// </summary>
    public bool IsTimeAndUnitAccount {
      get {
        // Groups built by Group are split into time and unit accounts, so this is true only when a
        // single account is both.
        return accounts.Any(a => a.IsTimeAccount) && accounts.Any(a => a.IsUnitAccount);
      }
    }

    /// <summary>
    /// Whether this group is used in a summary view for employees
    /// </summary>
    public bool IsSummary {
      get { return isSummary; }
    }

    /// <summary>
    /// Whether this account group shows the total balance
    /// </summary>
    public bool ShowTotal {
      get { return standardGroup.ShowTotal; }
    }

    /// <summary>
    /// Whether this group can expand
    /// </summary>
    public bool CanExpand {
      get { 
        // A group with several accounts can always expand. A single account can expand only for
        // the types listed, so one Balance, DayPaid, DayNotPaid or ProjectInMatrix account cannot.
        return accounts.Count > 1
          || Type == StandardAccountType.Saldo
          || Type == StandardAccountType.Balancesaldo
          || Type == StandardAccountType.Vacation
          || Type == StandardAccountType.Free
          || Type == StandardAccountType.Consistent
          || Type == StandardAccountType.RealTime
          || Type == StandardAccountType.AccumulatedMonthlyBalance
          || Type == StandardAccountType.ToTimeAccount
          || Type == StandardAccountType.Project;
      }
    }

    /// <summary>
    /// All accounts in this grouped account
    /// </summary>
    public List<CorrectionAccountModel> Accounts {
      get { return accounts; }
    }

    /// <summary>
    /// Indicates whether the given transaction is contained in this account.
    /// </summary>
    public bool IsTransactionInAccount(CorrectionAccountTransactionViewModel transaction) {
      return IsTransactionInAccount(transaction, false);
    }

    /// <summary>
    /// Indicates whether the given transaction is contained in this account.
    /// </summary>
    public bool IsTransactionInAccount(CorrectionAccountTransactionViewModel transaction, bool isProject) {
      if (isProject) {
        // Project transactions are matched by exact account name, and all others by
        // AccountEqualityComparer.
        return accounts.Any(a => a.Name == transaction.ProjectAccountFullName);
      } else {
        return accounts.Any(a => AccountEqualityComparer.Instance.Equals(a.Account, transaction.Account));
      }
    }

    public bool IsBalanceInAccount(CorrectionAccountBalanceViewModel balance) {
      return accounts.Any(a => AccountEqualityComparer.Instance.Equals(a.Account, balance.Account.Account));
    }
  
  }

  /// <summary>
  /// Defines standard account groups
  /// </summary>
  public class StandardAccountGroup {
    /// <summary>
    /// Gets or sets ther type of all accounts in the grouped standard account.
    /// </summary>
    /// <value>The type.</value>
    public StandardAccountType Type { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether the grouped standard account should show total balances.
    /// </summary>
    /// <value><c>true</c> if [show total]; otherwise, <c>false</c>.</value>
    public bool ShowTotal { get; set; }
  }
}
