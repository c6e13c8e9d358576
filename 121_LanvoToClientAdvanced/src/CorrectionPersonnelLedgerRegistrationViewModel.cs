/*
 * Edits one personnel ledger registration in a correction view. The view model wraps a
 * PersonnelLedgerRegistration, supplies its start and end parts, and takes the chosen ledger from
 * the parent's PersonnelLedgers list. Moving the start to another day invalidates events on the
 * owner for both days. When UseLocal is set, a local end is used; it is reset on deselection and
 * copied into the registration on save. Saving sends a copy from GetRegistration asynchronously
 * and then deselects the row. There is no placeholder for a missing ledger, so such rows are
 * simply not sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.Bocif;

using P = M3.Presentation.ViewModel;
using System.Windows.Input;

namespace LanvoTo.Client.Advanced
{
  public class CorrectionPersonnelLedgerRegistrationViewModel : P.ViewModel
  {
    private PersonnelLedgerRegistration registration;
    private PersonnelLedgerViewModel personnelLedgerViewModel;
    private List<PersonnelLedgerViewModel> personnelLedgers;
    private IRegistrationOwner owner;
    private bool isSelected = false;
    private bool isEmpty = false;
    /// <summary>
    /// End captured at construction when one was specified; it is the fallback when an empty end is
    /// switched on.
    /// </summary>
    private DateTime? endDate = null;

    /// <summary>
    /// The new row starts at time, with an unspecified end preset to the next midnight and the
    /// parent's first ledger selected.
    /// </summary>
    public static CorrectionPersonnelLedgerRegistrationViewModel CreateDefault(P.ViewModel parent, IRegistrationOwner owner, DateTime time)
    {
      return new CorrectionPersonnelLedgerRegistrationViewModel(parent, owner, true,
        new PersonnelLedgerRegistration
        {
          Time = time,
          TimeSpecified = true,
          EndTime = time.Date.AddDays(1),
          EndTimeSpecified = false
        });
    }

    public ICommand SaveRegistration { get; private set; }

    /// <summary>
    /// parent must be an OrganizationCorrectionViewModel, because the ledger list is read from it
    /// by cast.
    /// </summary>
    public CorrectionPersonnelLedgerRegistrationViewModel(P.ViewModel parent, IRegistrationOwner owner, bool selectFirst,
      PersonnelLedgerRegistration registration)
      : base(parent, true)
    {
      this.owner = owner;
      this.registration = registration;

      if (this.registration.EndTimeSpecified)
      {
        this.endDate = this.registration.EndTime;
      }

      // The list field has not been assigned yet at this point, so the list is taken from the
      // parent here.
      if (this.personnelLedgers == null)
      {
        this.personnelLedgers = ((OrganizationCorrectionViewModel)parent).PersonnelLedgers;
      }

      if (selectFirst)
      {
        this.personnelLedgerViewModel = this.personnelLedgers != null ? this.personnelLedgers.FirstOrDefault() : null;
      }
      else if (registration.PersonnelLedgerId != null)
      {
        // The stored id is parsed as an integer, and int.Parse throws if it is not one. When no
        // ledger matches, the selection stays null and IsEmpty reports true.
        int id = int.Parse(registration.PersonnelLedgerId.Value);
        this.personnelLedgerViewModel = this.personnelLedgers.FirstOrDefault(
          delegate(PersonnelLedgerViewModel r)
          {
            return r.PersonnelLedgerId == id;
          });
      }
      // The local end starts equal to the registration's end.
      this.localEndTimeSpecified = registration.EndTimeSpecified;
      localEndTime = registration.EndTime;
      this.SaveRegistration = new P.DelegateCommand(OnSaveRegistration);
    }


    public PersonnelLedgerViewModel PersonnelLedger
    {
      set
      {
          // Null is accepted, and IsEmpty then reports true.
          personnelLedgerViewModel = value;
          RaisePropertyChangedEvent("PersonnelLedger");
      }
      get
      {
        return personnelLedgerViewModel;
      }
    }

    public DateTime Date
    {
      get 
      { 
        return registration.Time.Date; 
      }
      set 
      { 
        DateTime = value + Time; 
      }
    }

    public TimeSpan Time
    {
      get 
      { 
        return registration.Time.TimeOfDay; 
      }
      set 
      { 
        DateTime = Date + value;
      }
    }


    public DateTime DateTime
    {
      get 
      {
        return registration.Time;
      }
      set 
      {
        // Assigning the same value does nothing. A day change invalidates both the old and the new
        // day on the owner, when an owner exists.
        if (registration.Time != value)
        {
          DateTime oldDate = this.Date;
          registration.Time = value;
          if (oldDate != value.Date && owner != null)
          {
            owner.InvalidateEvents(oldDate);
            owner.InvalidateEvents(value.Date);
          }
          RaisePropertyChangedEvent("DateTime", "Time", "Date");
        }
      }
    }


    public TimeSpan EndTime
    {
      get
      {
        return registration.EndTime.TimeOfDay;
      }
      set
      {
        // EndTime and EndDate replace only their own part of the end and raise no notification.
        if (value != registration.EndTime.TimeOfDay)
        {
          registration.EndTime = registration.EndTime.Date.Add(value);
        }
      }
    }

    public DateTime EndDate
    {
      get
      {
        return registration.EndTime.Date;
      }
      set
      {
        if (value != registration.EndTime.Date)
        {
          registration.EndTime = value.Add(registration.EndTime.TimeOfDay);
        }
      }
    }


    public bool HasEndTime
    {
      get
      {
        return registration.EndTimeSpecified;
      }
      set
      {
        registration.EndTimeSpecified = value;
        if (registration.EndTimeSpecified)
        {
          // Switching the end on over DateTime.MinValue fills it with the captured end, or else
          // the day after the start at midnight.
          if (registration.EndTime == DateTime.MinValue)
          {
            registration.EndTime = endDate.HasValue ? endDate.Value : registration.Time.Date.AddDays(1);
            RaisePropertyChangedEvent("EndDate", "EndTime");
          }
        }
        RaisePropertyChangedEvent("HasEndTime");
      }
    }

    /// <summary>
    /// When set, saving uses the local end, and deselecting resets it.
    /// </summary>
    public bool UseLocal { get; set; }

    private Boolean localEndTimeSpecified = false;
    private DateTime localEndTime = default(DateTime);

    public TimeSpan LocalEndTime
    {
        get
        {
            return localEndTime.TimeOfDay;
        }
        set
        {
            if (value != localEndTime.TimeOfDay)
            {
                localEndTime = localEndTime.Date.Add(value);
            }
        }
    }

    public DateTime LocalEndDate
    {
        get
        {
            return localEndTime.Date;
        }
        set
        {
            if (value != localEndTime.Date)
            {
                localEndTime = value.Add(localEndTime.TimeOfDay);
            }
        }
    }

    public bool HasLocalEndTime
    {
        get
        {
            return localEndTimeSpecified;
        }
        set
        {
            localEndTimeSpecified = value;
            if (localEndTimeSpecified)
            {
                // Same fill-in rule as HasEndTime, applied to the local copy.
                if (localEndTime == DateTime.MinValue)
                {
                    localEndTime = endDate.HasValue ? endDate.Value : registration.Time.Date.AddDays(1);
                    RaisePropertyChangedEvent("LocalEndDate", "LocalEndTime");
                }
            }
            RaisePropertyChangedEvent("HasLocalEndTime");
        }
    }

    public bool IsSelected
    {
      get
      {
        return isSelected;
      }
      set
      {
        if (isSelected != value)
        {
            isSelected = value;
            RaisePropertyChangedEvent("IsSelected");
            // Deselecting with UseLocal set discards unsaved local edits.
            if (UseLocal && !isSelected)
            {
                // Reset the local changes to the original date and time
                // Since the changes becomes permanent on element selected
                localEndTimeSpecified = registration.EndTimeSpecified;
                localEndTime = registration.EndTime;
                RaisePropertyChangedEvent("HasLocalEndTime", "LocalEndDate", "LocalEndTime");
            }
        }
      }
    }

    public bool IsBackground
    {
      get { return false; }
    }

    public bool IsEmpty
    {
      get
      {
        // Also true whenever no ledger is chosen.
        return isEmpty || PersonnelLedger == null;
      }
      set
      {
        if (isEmpty != value)
        {
          isEmpty = value;
          RaisePropertyChangedEvent("IsEmpty");
        }
      }
    }


    /// <summary>
    /// The ledger id is turned into an identifier array and only its first element is kept. It is
    /// null when no ledger is chosen.
    /// </summary>
    public LanvoTo.WebTime.Bocif.PersonnelLedgerRegistration GetRegistration()
    {
      return new PersonnelLedgerRegistration
      {        
        Time = registration.Time,
        TimeSpecified = true,
        EndTime = registration.EndTime,
        EndTimeSpecified = registration.EndTimeSpecified,
        Employee = registration.Employee,
        PersonnelLedgerId = personnelLedgerViewModel != null ? personnelLedgerViewModel.PersonnelLedgerId.ToIdentifierArray().FirstOrDefault() : null
      };
    }

    /// <summary>
    /// The copy looks its ledger up again by id in the parent's list, so it has none if that list
    /// no longer holds the ledger.
    /// </summary>
    public CorrectionPersonnelLedgerRegistrationViewModel Clone()
    {
      return new CorrectionPersonnelLedgerRegistrationViewModel(ParentModel, owner, false, GetRegistration());
    }

    private void OnSaveRegistration()
    {
      // With UseLocal set, the local end must be written into the registration before GetRegistration copies it.
      if (UseLocal)
      {
        registration.EndTimeSpecified = localEndTimeSpecified;
        registration.EndTime = localEndTime;
      }

      var personnelLedger = GetRegistration();

      // A row without a chosen ledger is not sent.
      if (personnelLedger.PersonnelLedgerId == null)
      {
        return;
      }

      // After the asynchronous update, OnEndSave deselects the row, which also resets the local
      // end from the saved registration.
      DoAsyncWork(delegate
      {
        // Sent under the chosen ledger's id.
        BocifModel.Current.PersonnelLedgerRegistration.Update(personnelLedger, personnelLedger.PersonnelLedgerId.Value.ToString(), ViewPeriod.Always, new Dictionary<string, string>() { { "simpleupdate", "true" } });
      },
      OnEndSave);
    }

    
    void OnEndSave()
    {
      IsSelected = false;
    }
  }
}
