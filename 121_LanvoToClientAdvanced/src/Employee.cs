/*
 * View models for editing one employee: personal fields, the first employment's period and the
 * login, plus a read-only list of past number and identification changes. Each editable model
 * copies service values into registered dynamic properties in its constructor. On save,
 * OnBeginSave builds a fresh Employee or Employment carrying only the fields that model owns, runs
 * the update through DoAsyncWork and finishes in OnEndSave. EmployeeViewModel bounds its change
 * window by the employee's Created and Deleted dates. The history model keeps only two kinds of
 * entries and sorts them newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
  /// <summary>
  /// Edits names, number, identification and signature, applied over the window from ChangeStart to
  /// ChangeEnd; the window's suggested bounds are the employee's Created and Deleted dates.
  /// </summary>
  public class EmployeeViewModel : EditableViewModel
  {
    /// <summary>
    /// Stays null unless HasHistory finds a relevant entry, so bindings to History must tolerate
    /// null.
    /// </summary>
    private EmployeeHistoryViewModel history;
    /// <summary>
    /// Sent both inside the payload and, as its ToString text, as the key of the Update call.
    /// </summary>
    private Identifier id;
    /// <summary>
    /// Plain fields rather than registered properties; their setters raise PropertyChanged by hand.
    /// </summary>
    private DateTime changeStart;
    private DateTime changeEnd;
    private MessageBoxHelper messageBox;

    /// <summary>
    /// Registrations are static and shared by every instance; each instance's values live in the
    /// base class store behind GetPropertyValue and SetPropertyValue.
    /// </summary>
    private static readonly IDynamicProperty FirstNameProperty =
      RegisterProperty<string>("FirstName", typeof(EmployeeViewModel), false, (Func<string, string>)null );

    private static readonly IDynamicProperty LastNameProperty =
      RegisterProperty<string>("LastName", typeof(EmployeeViewModel), false, (Func<string, string>)null);

    private static readonly IDynamicProperty MiddleNameProperty =
      RegisterProperty<string>("MiddleName", typeof(EmployeeViewModel), false, (Func<string, string>)null);

    private static readonly IDynamicProperty EmployeeNumberProperty =
      RegisterProperty<string>("EmployeeNumber", typeof(EmployeeViewModel), false, (Func<string, string>)null);

    private static readonly IDynamicProperty IdentificationProperty =
      RegisterProperty<string>("Identification", typeof(EmployeeViewModel), false, (Func<string, string>)null);

    private static readonly IDynamicProperty SignatureProperty =
      RegisterProperty<string>("Signature", typeof(EmployeeViewModel), false, (Func<string, string>)null);

    private static readonly IDynamicProperty FromDateProperty =
      RegisterProperty<DateTime>("FromDate", typeof(EmployeeViewModel), false, (Func<DateTime, string>)null);

    private static readonly IDynamicProperty ToDateProperty =
      RegisterProperty<DateTime>("ToDate", typeof(EmployeeViewModel), false, (Func<DateTime, string>)null);

    public EmployeeViewModel( ViewModel parent, Identifier id, Employee employee )
      : base( parent, true )
    {
      this.id = id;
      this.FirstName = employee.Name.FirstName;
      this.LastName = employee.Name.LastName;
      this.MiddleName = employee.Name.MiddleName;
      this.EmployeeNumber = employee.EmployeeNumber;
      this.Identification = employee.Identification;
      this.Signature = employee.Signature;
      if ( EmployeeHistoryViewModel.HasHistory( employee.History ) )
        this.History = new EmployeeHistoryViewModel( employee.History );
      // FromDate and ToDate must be assigned before the change window is computed, because
      // MinimumChangeStart and MaximumChangeEnd read them.
      this.FromDate = employee.Created;
      this.ToDate = employee.Deleted;
      // The window never starts before the employee existed: if Created lies after today, the
      // start is Created, otherwise it is today.
      this.changeStart = ( DateTime.Today < this.MinimumChangeStart ) ? this.MinimumChangeStart : DateTime.Today;
      this.changeEnd = this.MaximumChangeEnd;
    }

    /// <summary>
    /// Sends the names, number, identification and signature for the change window.
    /// </summary>
    protected override void OnBeginSave()
    {
      // Only the id and the edited text fields are set; the dates and the history are not sent, so
      // this save cannot move the employee's period.
      var employee = new Employee
      {
        Id = new Identifier[] { this.id },
        Name = new EmployeeName { FirstName = this.FirstName, MiddleName = this.MiddleName, LastName = this.LastName },
        EmployeeNumber = this.EmployeeNumber,
        Identification = this.Identification,
        Signature = this.Signature
      };
      // Only the date parts of ChangeStart and ChangeEnd are used, so any time of day is dropped
      // from both boundaries.
      var viewPeriod = new ViewPeriod { Start = DateTimeBoundary.CreateAbsolute( this.ChangeStart.Date ), End = DateTimeBoundary.CreateAbsolute( this.ChangeEnd.Date ) };
      // The Update call runs as async work and OnEndSave is its completion callback; the key is
      // id.ToString(), while the Id property exposes id.Value.
      DoAsyncWork( () => BocifModel.Current.Employees.Update( employee, this.id.ToString(), viewPeriod ), () => OnEndSave() );
    }

    public string Id 
    { 
      get 
      {
        return this.id.Value;
      }
    }

    public string FirstName
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeViewModel.FirstNameProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.FirstNameProperty, value );
      }
    }

    public string LastName
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeViewModel.LastNameProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.LastNameProperty, value );
      }
    }

    public string MiddleName
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeViewModel.MiddleNameProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.MiddleNameProperty, value );
      }
    }

    public string EmployeeNumber
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeViewModel.EmployeeNumberProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.EmployeeNumberProperty, value );
      }
    }

    public string Identification
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeViewModel.IdentificationProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.IdentificationProperty, value );
      }
    }

    public string Signature
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeViewModel.SignatureProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.SignatureProperty, value );
      }
    }

    /// <summary>
    /// Backed by a plain field, so assigning it raises PropertyChanged itself.
    /// </summary>
    public EmployeeHistoryViewModel History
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
        return this.GetPropertyValue<DateTime>( EmployeeViewModel.FromDateProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.FromDateProperty, value );
      }
    }

    public DateTime ToDate
    {
      get
      {
        return this.GetPropertyValue<DateTime>( EmployeeViewModel.ToDateProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeViewModel.ToDateProperty, value );
      }
    }

    /// <summary>
    /// The setter stores any value; MinimumChangeStart and MaximumChangeEnd only expose bounds for
    /// the view and are not enforced here.
    /// </summary>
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

    /// <summary>
    /// Equals FromDate, the employee's Created date, so it follows any later edit of FromDate.
    /// </summary>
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
  }

  /// <summary>
  /// Reduces an EmployeeHistory to the employee-number and identification changes it contains,
  /// newest first.
  /// </summary>
  public class EmployeeHistoryViewModel
  {
    private List<EmployeeHistoricEventViewModel> history;

    /// <summary>
    /// False for a null history or null element names. Otherwise true when at least one name is an
    /// employee-number or identification change. Items is not checked here; the constructor checks
    /// it and leaves Events null when it is missing.
    /// </summary>
    public static bool HasHistory( EmployeeHistory history )
    {
      if ( history != null && history.ItemsElementName != null )
        return history.ItemsElementName.Any( e => e == EmployeeHistoryType.EmployeeNumberChange 
            || e == EmployeeHistoryType.IdentificationChange );
      return false;
    }

    /// <summary>
    /// Items and ItemsElementName are parallel arrays: the name at index i tells what kind of entry
    /// the item at i is.
    /// </summary>
    public EmployeeHistoryViewModel( EmployeeHistory history )
    {
      if ( history != null && history.Items != null && history.ItemsElementName != null )
      {
        // Iterating up to the shorter length avoids an index error when the arrays differ; with 5
        // items and 4 names, indexes 0 to 3 are used.
        var indexes = Enumerable.Range( 0, Math.Min( history.Items.Length, history.ItemsElementName.Length ) );

        // The two kept kinds are cast to HistoricValueChangeEvent, which throws if such an item is
        // another type; ToList runs the query once so the sorted order is fixed.
        this.history = indexes
          .Where( i => history.ItemsElementName[i] == EmployeeHistoryType.EmployeeNumberChange
            || history.ItemsElementName[i] == EmployeeHistoryType.IdentificationChange )
          .Select( i => new EmployeeHistoricEventViewModel( ( HistoricValueChangeEvent )history.Items[i], history.ItemsElementName[i] ) )
          .OrderByDescending( o => o.DateTime ).ToList();
      }
    }

    /// <summary>
    /// Null when the constructor got a null history, null items or null names; otherwise a list
    /// that may be empty.
    /// </summary>
    public IEnumerable<EmployeeHistoricEventViewModel> Events
    {
      get
      {
        return this.history;
      }
    }
  }

  /// <summary>
  /// Turns one value change into its time and a localized sentence describing it.
  /// </summary>
  public class EmployeeHistoricEventViewModel
  {
    private DateTime dateTime;
    private string description;

    public EmployeeHistoricEventViewModel( HistoricValueChangeEvent change, EmployeeHistoryType type )
    {
      this.dateTime = change.Time;
      // Number changes always use the from-to text, even when the old value is empty.
      if ( type == EmployeeHistoryType.EmployeeNumberChange )
        this.description = string.Format( Localization.GetString( "Text-EmployeeNumberChangedFromTo" ), change.OldValue, change.NewValue );
      else if ( type == EmployeeHistoryType.IdentificationChange )
      {
        // An identification set for the first time has no old value, so the shorter "changed to"
        // text is used instead of showing an empty "from".
        if ( !string.IsNullOrEmpty( change.OldValue ) )
          this.description = string.Format( Localization.GetString( "Text-IdentificationChangedFromTo" ), change.OldValue, change.NewValue );
        else
          this.description = string.Format( Localization.GetString( "Text-IdentificationChangedTo" ), change.NewValue );
      }
    }

    public DateTime DateTime
    {
      get
      {
        return this.dateTime;
      }
    }

    public string Description
    {
      get
      {
        return this.description;
      }
    }
  }

  /// <summary>
  /// Edits the period of the employee's first employment and pulls its resource memberships into
  /// that period on save.
  /// </summary>
  public class EmployeePeriodViewModel : EditableViewModel
  {
    private static readonly IDynamicProperty FromDateProperty =
      RegisterProperty<DateTime>("FromDate", typeof(EmployeePeriodViewModel), false, (Func<DateTime, string>)null);

    private static readonly IDynamicProperty ToDateProperty =
      RegisterProperty<DateTime>("ToDate", typeof(EmployeePeriodViewModel), false, (Func<DateTime, string>)null);

    private Identifier id;
    /// <summary>
    /// Kept so OnBeginSave can rebuild the same first employment with its memberships.
    /// </summary>
    private Employee employee;

    public EmployeePeriodViewModel( ViewModel parent, Identifier id, Employee employee )
      : base( parent, true )
    {
      this.id = id;
      this.employee = employee;
      // First() throws InvalidOperationException when Employments is empty, so this model needs at
      // least one employment.
      this.FromDate = employee.Employments.First<Employment>().Created;
      this.ToDate = employee.Employments.First<Employment>().Deleted;
    }

    public DateTime FromDate
    {
      get
      {
        return this.GetPropertyValue<DateTime>( EmployeePeriodViewModel.FromDateProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeePeriodViewModel.FromDateProperty, value );
      }
    }

    public DateTime ToDate
    {
      get
      {
        return this.GetPropertyValue<DateTime>( EmployeePeriodViewModel.ToDateProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeePeriodViewModel.ToDateProperty, value );
      }
    }

    /// <summary>
    /// Sends the first employment with the edited period.
    /// </summary>
    protected override void OnBeginSave()
    {
      // Uses the same first employment the constructor read its dates from.
      var employment = this.UpdateEmployment( this.employee.Employments.First() );
      // The key is the first identifier of the rebuilt employment, the internal form made in
      // UpdateEmployment; ViewPeriod.Always applies the change without a date window.
      DoAsyncWork( () => BocifModel.Current.Employments.Update( employment, employment.Id[0].ToString(), ViewPeriod.Always ), () => OnEndSave() );
    }

    /// <summary>
    /// Both dates are flagged as specified, so each is always sent. A primary membership takes the
    /// employment's period exactly. A non-primary one keeps its Created and has its Deleted clipped
    /// to ToDate: with ToDate at the month's end, a membership ending mid-month keeps its end and
    /// one ending next month is cut back.
    /// </summary>
    private Employment UpdateEmployment( Employment e )
    {
      return new Employment()
      {
        Id = new Identifier[] { e.Id.ToInternalIdentifier() },
        CreatedSpecified = true,
        Created = this.FromDate,
        DeletedSpecified = true,
        Deleted = this.ToDate,
        ResourceMemberships = Enumerable.Select<ResourceMembership, ResourceMembership>( e.ResourceMemberships, ( r => new ResourceMembership()
        {
          Id = new Identifier[1] { r.Id.ToInternalIdentifier() },
          CreatedSpecified = true,
          Created = !r.IsPrimary ? r.Created : this.FromDate,
          DeletedSpecified = true,
          Deleted = !r.IsPrimary ? ( ( r.Deleted <= this.ToDate ) ? r.Deleted : this.ToDate ) : this.ToDate
        } ) ).ToArray<ResourceMembership>()
      };
    }
  }

  public partial class EmployeeLoginViewModel : EditableViewModel
  {
    private static readonly IDynamicProperty LoginNameProperty =
      RegisterProperty<string>( "LoginName", typeof( EmployeeLoginViewModel ), false, (Func<string, string>)null );

    /// <summary>
    /// Password and confirmation each name the other in their registration, linking the pair.
    /// </summary>
    private static readonly IDynamicProperty PasswordProperty =
      RegisterProperty<string>( "Password", typeof( EmployeeLoginViewModel ), false, (Func<string, string>)null, new string[] { "PasswordConfirmation" } );

    private static readonly IDynamicProperty PasswordConfirmationProperty =
      RegisterProperty<string>( "PasswordConfirmation", typeof( EmployeeLoginViewModel ), false, (Func<string, string>)null, new string[] { "Password" } );

    private Identifier id;

    /// <summary>
    /// Returns null when the text is acceptable, otherwise a localized error. Null text passes, and
    /// maxLength -1 turns the length check off. Characters up to code 255 pass, so "é" (233) is
    /// accepted and "€" (8364) is rejected.
    /// </summary>
    private static string VerifyAsciiAndLength( string text, int maxLength )
    {
      if ( text == null )
        return null;
      if ( maxLength != -1 && text.Length > maxLength )
        return Localization.GetString( "Text-ErrorValueTooLong" );
      for ( int index = 0; index < text.Length; ++index )
      {
        if ( text[index] > (char) byte.MaxValue )
          return Localization.GetString( "Text-ErrorInvalidCharacter" );
      }
      return null;
    }

    public EmployeeLoginViewModel( ViewModel parent, Identifier id, EmployeeLogin login )
      : base( parent, true )
    {
      this.id = id;
      // Runs the character check first and compares with the confirmation only after that passes.
      // string.Compare without options is culture-sensitive and case-sensitive, and two nulls
      // compare equal, so both fields empty is valid.
      this.RegisterValidator<string>( EmployeeLoginViewModel.PasswordProperty, ( p => 
      {
        string error = EmployeeLoginViewModel.VerifyAsciiAndLength( p, -1 );
        if ( error == null )
        {
          if ( string.Compare( p, this.PasswordConfirmation ) == 0 )
            return null;
          error = "No match";
        }
        return error;
      }) );
      // Mirror of the password validator, compared against Password.
      this.RegisterValidator<string>( EmployeeLoginViewModel.PasswordConfirmationProperty, ( p => 
      {
        string error = EmployeeLoginViewModel.VerifyAsciiAndLength( p, -1 );
        if ( error == null )
        {
          if ( string.Compare( p, this.Password ) == 0 )
            return null;
          error = "No match";
        }
        return error;
      }) );
      // Login names are limited to 50 characters, unlike the unbounded passwords.
      this.RegisterValidator<string>( EmployeeLoginViewModel.LoginNameProperty, ( l => EmployeeLoginViewModel.VerifyAsciiAndLength( l, 50 ) ) );
      // The validators are registered before this early return, so a model without an existing
      // login still validates input.
      if ( login == null )
        return;
      this.LoginName = login.LoginName;
    }

    /// <summary>
    /// Sends the login name, and the password when one was typed.
    /// </summary>
    protected override void OnBeginSave()
    {
      // ViewPeriod.Now is used instead of a change window; a Password left null is sent as null.
      var employee = new Employee { Id = new Identifier[] { this.id }, Login = new EmployeeLogin { LoginName = this.LoginName, LoginPassword = this.Password } };
      DoAsyncWork( () => BocifModel.Current.Employees.Update( employee, this.id.ToString(), ViewPeriod.Now ), () => OnEndSave() );
    }

    /// <summary>
    /// When the edited employee is the current user, the model's stored credentials are replaced so
    /// later calls use the new login.
    /// </summary>
    protected override void OnEndSave()
    {
      if (this.id.Equals( (object) this.CurrentEmployee.Id ))
        BocifModel.Current.UpdateCredentials( this.LoginName, this.Password );
      // Cleared only after UpdateCredentials has read Password; clearing earlier would pass null,
      // and clearing here keeps the typed password from lingering in the view.
      this.Password = this.PasswordConfirmation = null;
      base.OnEndSave();
    }

    public string LoginName
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeLoginViewModel.LoginNameProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeLoginViewModel.LoginNameProperty, value );
      }
    }

    public string Password
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeLoginViewModel.PasswordProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeLoginViewModel.PasswordProperty, value );
      }
    }

    public string PasswordConfirmation
    {
      get
      {
        return this.GetPropertyValue<string>( EmployeeLoginViewModel.PasswordConfirmationProperty );
      }
      set
      {
        this.SetPropertyValue( EmployeeLoginViewModel.PasswordConfirmationProperty, value );
      }
    }
  }
}
