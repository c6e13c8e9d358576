/*
 * View models for editing an employment and listing its past changes. The constructor copies the
 * service Employment into dynamic properties, formats weekly hours from seconds to text and seeds
 * a ContractSelectorModel with the current contract. History is built only when ContractsLoaded
 * fires, and each history event receives the contract model. On save, the contract and the dates
 * are sent only if they were edited, weekly hours only if they parse, and the change applies over
 * the ChangeStart to ChangeEnd window.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using System.Windows;

namespace LanvoTo.Client.Advanced
{
  /// <summary>
  /// Edits number, contract, weekly hours, cost-centre flags and period of one employment.
  /// </summary>
  public class EmploymentViewModel : EditableViewModel
  {
    /// <summary>
    /// Converted once to the internal form and used both in the payload and as the Update key.
    /// </summary>
    private Identifier employmentId;
    private ContractSelectorModel contracts;
    /// <summary>
    /// Null until the contract list has loaded, and stays null when HasHistory finds nothing.
    /// </summary>
    private EmploymentHistoryViewModel history;
    private MessageBoxHelper messageBox;
    private DateTime changeStart;
    private DateTime changeEnd;

    private static readonly IDynamicProperty EmploymentNumberProperty =
      RegisterProperty<string>("EmploymentNumber", typeof(EmploymentViewModel), false, (Func<string, string>)null);

    private static readonly IDynamicProperty ContractProperty =
      RegisterProperty<ContractSelectorModelItem>( "Contract", typeof( EmploymentViewModel ), false, ( Func<ContractSelectorModelItem, string> ) null, 
        (string[]) null, 
        new Func<ContractSelectorModelItem, ContractSelectorModelItem, ContractSelectorModelItem>(Coalesce<ContractSelectorModelItem>.IgnoreNull) );

    private static readonly IDynamicProperty FromDateProperty =
      RegisterProperty<DateTime>( "FromDate", typeof( EmploymentViewModel ), false, ( Func<DateTime, string> ) null );

    private static readonly IDynamicProperty ToDateProperty =
      RegisterProperty<DateTime>( "ToDate", typeof( EmploymentViewModel ), false, ( Func<DateTime, string> ) null );

    private static readonly IDynamicProperty IsCostCentreEnabledProperty =
      RegisterProperty<DateTime>("IsCostCentreEnabled", typeof(EmploymentViewModel), false, (Func<DateTime, string>)null);

    private static readonly IDynamicProperty AutoReturnToCostCentreHomeProperty =
      RegisterProperty<DateTime>("AutoReturnToCostCentreHome", typeof(EmploymentViewModel), false, (Func<DateTime, string>)null);

    private static readonly IDynamicProperty WeeklyWorkingHoursProperty =
      RegisterProperty<string>("WeeklyWorkingHours", typeof(EmploymentViewModel), false, (Func<string, string>)null);


    /// <summary>
    /// Same window rule as the employee model: FromDate and ToDate are set first because the window
    /// bounds read them.
    /// </summary>
    public EmploymentViewModel( ViewModel parent, Employment employment )
      : base( parent, true )
    {
      this.employmentId = employment.Id.ToInternalIdentifier();
      this.FromDate = employment.Created;
      this.ToDate = employment.Deleted;
      this.EmploymentNumber = employment.EmploymentNumber;
      this.IsCostCentreEnabled = employment.IsCostCentreEnabled;
      this.AutoReturnToCostCentreHome = employment.AutoReturnToCostCentreHome;
      // The service stores seconds and the view edits text: 144000 seconds becomes a 40-hour
      // TimeSpan formatted by TimeAmountConverter.
      this.WeeklyWorkingHours = TimeAmountConverter.Format( TimeSpan.FromSeconds( employment.WeeklyWorkingHours ) );
      if ( employment.Contract != null )
        this.Contract = new ContractSelectorModelItem( this, employment.Contract );

      // The selector starts with the current contract as its only item, or with null when the
      // employment has none.
      this.contracts = new ContractSelectorModel(this, 
        (this.Contract != null ? new ContractSelectorModelItem [] {this.Contract} : null));

      // History is built in a ContractsLoaded handler, after the contract list exists, and the
      // handler captures the original employment.
      if ( EmploymentHistoryViewModel.HasHistory( employment.History ) )
        this.contracts.ContractsLoaded += (EventHandler)( ( s, a ) => this.History = new EmploymentHistoryViewModel( employment.History, this.contracts ) );
      // Starts at today, or at Created when that is later; ends at Deleted.
      this.changeStart = ( DateTime.Today < this.MinimumChangeStart ) ? this.MinimumChangeStart : DateTime.Today;
      this.changeEnd = this.MaximumChangeEnd;
    }

    /// <summary>
    /// Sends the number, contract, weekly hours and cost-centre flags for the change window; the
    /// period only when it was edited.
    /// </summary>
    protected override void OnBeginSave()
    {
      // Filled by TryParse; on failure it holds its default of zero and the hours are flagged as
      // not specified.
      TimeSpan weeklyHours;
      var employment = new Employment
      {
        Id = new Identifier[] { this.employmentId },
        EmploymentNumber = this.EmploymentNumber,
        Contract = this.IsPropertyChanged( EmploymentViewModel.ContractProperty ) && this.Contract != null ? new Contract { Id = new Identifier[] { this.Contract.Id } } : null,
        IsCostCentreEnabled = this.IsCostCentreEnabled,
        IsCostCentreEnabledSpecified = true,
        AutoReturnToCostCentreHome = this.AutoReturnToCostCentreHome,
        AutoReturnToCostCentreHomeSpecified = true,
        WeeklyWorkingHoursSpecified = TimeAmountConverter.TryParse( this.WeeklyWorkingHours ?? "", out weeklyHours ),
        WeeklyWorkingHours = ( int )weeklyHours.TotalSeconds,
        Created = this.FromDate,
        CreatedSpecified = this.IsPropertyChanged( EmploymentViewModel.FromDateProperty ),
        Deleted = this.ToDate,
        DeletedSpecified = this.IsPropertyChanged( EmploymentViewModel.ToDateProperty )
      };
      // Times of day are dropped from both boundaries, as in the employee model.
      var viewPeriod = new ViewPeriod { Start = DateTimeBoundary.CreateAbsolute( this.ChangeStart.Date ), End = DateTimeBoundary.CreateAbsolute( this.ChangeEnd.Date ) };
      DoAsyncWork( () => BocifModel.Current.Employments.Update( employment, this.employmentId.ToString(), viewPeriod ), () => OnEndSave() );
    }

    public string EmploymentNumber
    {
      get
      {
        return this.GetPropertyValue<string>( EmploymentViewModel.EmploymentNumberProperty );
      }
      set
      {
        this.SetPropertyValue( EmploymentViewModel.EmploymentNumberProperty, value );
      }
    }

    public ContractSelectorModelItem Contract
    {
      get
      {
        return this.GetPropertyValue<ContractSelectorModelItem>( EmploymentViewModel.ContractProperty );
      }
      set
      {
        this.SetPropertyValue( EmploymentViewModel.ContractProperty, value );
      }
    }

    public ContractSelectorModel Contracts
    {
      get
      {
        return this.contracts;
      }
    }

    public EmploymentHistoryViewModel History
    {
      get
      {
        return this.history;
      }
      set
      {
        this.history = value;
        this.RaisePropertyChangedEvent( "History" );
      }
    }

    public DateTime FromDate
    {
      get
      {
        return this.GetPropertyValue<DateTime>( EmploymentViewModel.FromDateProperty );
      }
      set
      {
        this.SetPropertyValue( EmploymentViewModel.FromDateProperty, value );
      }
    }

    public DateTime ToDate
    {
      get
      {
        return this.GetPropertyValue<DateTime>( EmploymentViewModel.ToDateProperty );
      }
      set
      {
        this.SetPropertyValue( EmploymentViewModel.ToDateProperty, value );
      }
    }

    public DateTime ChangeStart
    {
      get
      {
        return this.changeStart;
      }
      set
      {
        this.changeStart = value;
        this.RaisePropertyChangedEvent( "ChangeStart" );
      }
    }

    public DateTime ChangeEnd
    {
      get
      {
        return this.changeEnd;
      }
      set
      {
        this.changeEnd = value;
        this.RaisePropertyChangedEvent( "ChangeEnd" );
      }
    }

    public DateTime MinimumChangeStart
    {
      get
      {
        return this.FromDate;
      }
    }

    public DateTime MaximumChangeEnd
    {
      get
      {
        return this.ToDate;
      }
    }

    public bool IsCostCentreEnabled
    {
      get
      {
        return this.GetPropertyValue<bool>( EmploymentViewModel.IsCostCentreEnabledProperty );
      }
      set
      {
        this.SetPropertyValue( EmploymentViewModel.IsCostCentreEnabledProperty, value );
      }
    }

    public bool AutoReturnToCostCentreHome
    {
      get
      {
        return this.GetPropertyValue<bool>( EmploymentViewModel.AutoReturnToCostCentreHomeProperty );
      }
      set
      {
        this.SetPropertyValue( EmploymentViewModel.AutoReturnToCostCentreHomeProperty, value );
      }
    }

    /// <summary>
    /// Read from the global licence model, not from this employment.
    /// </summary>
    public bool HasCostCentreLicence
    {
      get
      {
        return LicenseViewModel.Current.HasCostCentreReporting;
      }
    }

    public string WeeklyWorkingHours
    {
      get
      {
        return this.GetPropertyValue<string>( EmploymentViewModel.WeeklyWorkingHoursProperty );
      }
      set
      {
        this.SetPropertyValue( EmploymentViewModel.WeeklyWorkingHoursProperty, value );
      }
    }
  }

  public class EmploymentHistoryViewModel
  {
    /// <summary>
    /// True for non-null items when any element name is weekly hours, employment number, contract
    /// or the enum's default value.
    /// </summary>
    public static bool HasHistory( EmploymentHistory history )
    {
      if ( history != null && history.Items != null )
        return
          Enumerable.Any<EmploymentHistoryType>(
            Enumerable.Where<EmploymentHistoryType>(
              history.ItemsElementName, 
              ( Func<EmploymentHistoryType, bool> ) ( ( i => i == EmploymentHistoryType.WeeklyWorkingHours || i == default( EmploymentHistoryType ) || i == EmploymentHistoryType.EmploymentNumber || i == EmploymentHistoryType.Contract ) )
            )
          );
      return false;
    }

    /// <summary>
    /// Keeps the same four kinds as HasHistory, pairing each item with its name by index.
    /// </summary>
    public EmploymentHistoryViewModel( EmploymentHistory history, ContractSelectorModel contracts )
    {
      if ( history != null && history.Items != null && history.ItemsElementName != null )
      {
        // The shorter array length bounds the indexes, so arrays of different lengths do not index
        // out of range.
        IEnumerable<int> indexes = Enumerable.Range( 0, Math.Min( history.Items.Length, history.ItemsElementName.Length ) );
        
        Func<int, bool> predicate = i => history.ItemsElementName[i] == default( EmploymentHistoryType )
            || history.ItemsElementName[i] == EmploymentHistoryType.EmploymentNumber
            || history.ItemsElementName[i] == EmploymentHistoryType.Contract 
            || history.ItemsElementName[i] == EmploymentHistoryType.WeeklyWorkingHours;
        IEnumerable<int> eventIndexes = Enumerable.Where<int>( indexes, predicate );

        // Each event gets the contract model alongside its item and kind.
        Func<int, EmploymentHistoricEventViewModel> selector = i => new EmploymentHistoricEventViewModel( history.Items[i], history.ItemsElementName[i], contracts );
        // Sorted newest first by each event's DateTime, then materialised once into a list.
        this.Events = Enumerable.ToList<EmploymentHistoricEventViewModel>( Enumerable.OrderByDescending<EmploymentHistoricEventViewModel, DateTime>( Enumerable.Select<int, EmploymentHistoricEventViewModel>( eventIndexes, selector ), ( Func<EmploymentHistoricEventViewModel, DateTime> ) ( o => o.DateTime ) ) );
      }
    }

    /// <summary>
    /// Null when the constructor got a null history, null items or null names.
    /// </summary>
    public List<EmploymentHistoricEventViewModel> Events
    {
      get;
      private set;
    }
  }
}
