/*
 * Edits one cost centre registration in a correction view. The view model wraps a
 * CostCentreRegistration, exposes its start and end as separate date and time parts, and picks its
 * secondary resource membership from a list, by default the parent's. Moving the start to another
 * day tells the owner to invalidate events on both days. When UseLocal is set, a separate local
 * end is edited; it is dropped when the row is deselected and written into the registration when
 * SaveRegistration runs. Saving builds a fresh copy with GetRegistration, sends it asynchronously
 * and then deselects the row.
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
  public class CorrectionCostCentreRegistrationViewModel : P.ViewModel
  {
    /// <summary>
    /// The wrapped record; the Date, Time and End properties read and write it directly, while
    /// GetRegistration only copies from it.
    /// </summary>
    private CostCentreRegistration registration;
    /// <summary>
    /// The chosen membership; it may be a placeholder built in the constructor when the
    /// registration carries none.
    /// </summary>
    private CorrectionSecondaryResourceMembershipViewModel resourceViewModel;
    private List<CorrectionSecondaryResourceMembershipViewModel> resourceMemberships;
    private IRegistrationOwner owner;
    private bool isSelected = false;
    private bool isEmpty = false;
    /// <summary>
    /// True while resourceViewModel is that placeholder; GetRegistration then sends no membership,
    /// so a save returns early.
    /// </summary>
    private bool isDummy = false;
    /// <summary>
    /// End captured at construction when the registration already had one; HasEndTime and
    /// HasLocalEndTime fall back to it when switched on over an empty end.
    /// </summary>
    private DateTime? endDate = null;

    /// <summary>
    /// The end is preset to the next midnight but not marked specified, e.g. a time of 14:30 gives
    /// an end at 00:00 the following day. The first membership is selected.
    /// </summary>
    public static CorrectionCostCentreRegistrationViewModel CreateDefault(P.ViewModel parent, IRegistrationOwner owner, DateTime time)
    {
      return new CorrectionCostCentreRegistrationViewModel(parent, owner, null, true,
        new CostCentreRegistration
        {
          Time = time,
          TimeSpecified = true,
          EndTime = time.Date.AddDays(1),
          EndTimeSpecified = false
        });
    }

    public ICommand SaveRegistration { get; private set; }

    /// <summary>
    /// When resourceMemberships is null, parent must be an OrganizationCorrectionViewModel, since
    /// the list is then read from it by cast.
    /// </summary>
    public CorrectionCostCentreRegistrationViewModel(P.ViewModel parent, IRegistrationOwner owner, List<CorrectionSecondaryResourceMembershipViewModel> resourceMemberships, bool selectFirst,
      CostCentreRegistration registration)
      : base(parent, true)
    {
      this.isDummy = false;   
      this.owner = owner;
      this.registration = registration;
      this.resourceMemberships = resourceMemberships;

      if (this.registration.EndTimeSpecified)
      {
        this.endDate = this.registration.EndTime;
      }

      if (this.resourceMemberships == null)
      {
        this.resourceMemberships = ((OrganizationCorrectionViewModel)parent).ResourceMemberships;
      }

      // selectFirst takes the first entry, or null when the list is null or empty; otherwise the
      // registration's membership id is matched against the list.
      if (selectFirst)
      {
        this.resourceViewModel = this.resourceMemberships != null ? this.resourceMemberships.FirstOrDefault() : null;
      }
      else
      {
        if (registration.ResourceMembership != null)
        {
          // If no entry matches, the selection stays null and IsEmpty reports true.
          int id = registration.ResourceMembership.Id.ToInternalInt().Value;
          this.resourceViewModel = this.resourceMemberships.FirstOrDefault(
            delegate(CorrectionSecondaryResourceMembershipViewModel r)
            {
              return r.ResourceMembershipId == id;
            });
        }
        else
        {          
          // Without a membership, a placeholder with an empty unit name and a fixed cost centre
          // name stands in so the row can still display, and isDummy marks it.
          var resourceMembership = new ResourceMembership();
          resourceMembership.OrganizationalUnit = new LanvoTo.WebTime.Bocif.OrganizationalUnit
          {
            Name = "",
            CostCentre = new LanvoTo.WebTime.Bocif.CostCentre
            {
              Name = "Ogiltlig"
            }
          };

          var viewModel  = new CorrectionSecondaryResourceMembershipViewModel(null, resourceMembership);

          resourceViewModel = viewModel;
          isDummy = true;
        }
      }
      // The local end starts as a copy of the registration's end.
      this.localEndTimeSpecified = registration.EndTimeSpecified;
      localEndTime = registration.EndTime;
      this.SaveRegistration = new P.DelegateCommand(OnSaveRegistration);
    }


    public CorrectionSecondaryResourceMembershipViewModel ResourceMembership
    {
      get
      {
        return resourceViewModel;
      }
      set
      {
        // Assigning any membership, even null, clears the placeholder flag, so the next save sends
        // whatever is chosen.
        resourceViewModel = value;
        isDummy = false;
        RaisePropertyChangedEvent("ResourceMembership");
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
        // Keeps the time of day and goes through DateTime so the owner is notified.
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
        // Assigning the same value does nothing. When the calendar day changes, both days are
        // invalidated, e.g. moving from 23:00 on one day to 01:00 the next invalidates both days.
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
        // EndTime and EndDate each replace only their own part of registration.EndTime and raise
        // no change notification.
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
          // Switching the end on while it is still DateTime.MinValue fills it with the end
          // captured at construction, or else the midnight after the start, e.g. a start at 08:00
          // gives an end at 00:00 the next day.
          if (registration.EndTime == DateTime.MinValue)
          {
            registration.EndTime = endDate.HasValue ? endDate.Value : registration.Time.Date.AddDays(1);
            RaisePropertyChangedEvent("EndDate", "EndTime");
          }
        }
        RaisePropertyChangedEvent("HasEndTime");
      }
    }

    // Local end. Used if resource membership was updated during registration session
    // set local end to true until the editor is released
    // assumption is that that only one actual update is made.
    // allow multiple updates will cause a complicated handling
    // so only one is allowed.
    public bool UseLocal { set; get; }

    /// <summary>
    /// Read by OnSaveRegistration to attach an employee when the registration has none.
    /// </summary>
    public int? EmpId { set; get; }

    /// <summary>
    /// Local end state, used in place of the registration's end only when UseLocal is set.
    /// </summary>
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
            // Same fill-in rule as HasEndTime, applied to the local copy.
            localEndTimeSpecified = value;
            if (localEndTimeSpecified)
            {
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
            // Deselecting with UseLocal set throws away unsaved local edits by copying the
            // registration's end back.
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



    /// <summary>
    /// TimeSpecified is always true, and the membership is reduced to its id; it is null when none
    /// is chosen or the placeholder is shown.
    /// </summary>
    public LanvoTo.WebTime.Bocif.CostCentreRegistration GetRegistration()
    {
      return new CostCentreRegistration
      {        
        Time = registration.Time,
        TimeSpecified = true,
        EndTime = registration.EndTime,
        EndTimeSpecified = registration.EndTimeSpecified,
        Employee = registration.Employee,
        ResourceMembership = resourceViewModel != null && !IsDummy ? new ResourceMembership
        {
          Id = resourceViewModel.ResourceMembershipId.ToIdentifierArray()
        } : null
      };
    }

    /// <summary>
    /// The copy is built through GetRegistration and the constructor with selectFirst false, so its
    /// membership is looked up again by id in the parent's list; a placeholder row yields no id and
    /// the copy gets a placeholder of its own.
    /// </summary>
    public CorrectionCostCentreRegistrationViewModel Clone()
    {
      if (this.isDummy)
      {
        var dummy = new CorrectionCostCentreRegistrationViewModel(ParentModel, owner, null, false, GetRegistration());
        var resourceMembership = new ResourceMembership();
        resourceMembership.OrganizationalUnit = new OrganizationalUnit
        {
          Name = "",
          CostCentre = new LanvoTo.WebTime.Bocif.CostCentre
          {
            Name = "Ogiltlig"
          }
        };

        var viewModel = new CorrectionSecondaryResourceMembershipViewModel(null, resourceMembership);

        dummy.resourceViewModel = viewModel;
        return dummy;
      }
      return new CorrectionCostCentreRegistrationViewModel(ParentModel, owner, null, false, GetRegistration());
    }

    public bool IsDummy
    {
      get
      {
        return this.isDummy;
      }
    }
    public bool IsEmpty
    {
      get
      {
        // Also true whenever no membership is chosen, whatever the stored flag says.
        return isEmpty || ResourceMembership == null;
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



    private void OnSaveRegistration()
    {
      // With UseLocal set, the local end is copied into the registration first, so GetRegistration
      // and the update both carry it.
      if (UseLocal)
      {
        registration.EndTimeSpecified = localEndTimeSpecified;
        registration.EndTime = localEndTime;
      }

      // Built only after the local end has been copied in, so the sent copy carries it.
      var costCentre = GetRegistration();

      // Always update when being in a context of an employee
      if (costCentre.Employee == null)
      {
          // EmpId fills the employee only when the registration carries none.
          if (EmpId.HasValue)
          {
              costCentre.Employee = new Employee() { Id = EmpId.ToIdentifierArray() };
          }
      }

      // Rows without a real membership are not sent and stay selected, because OnEndSave never
      // runs.
      if (costCentre.ResourceMembership == null)
      {
        return;
      }

      // After the asynchronous update, OnEndSave deselects the row; with UseLocal set, that resets
      // the local end from the registration that was just saved.
      DoAsyncWork(delegate
      {
        // Reads the membership id from the built registration; a row without a membership is not
        // sent.
        BocifModel.Current.CostCentreRegistration.Update(costCentre, costCentre.ResourceMembership.Id.ToInternalIdentifier().ToString(), ViewPeriod.Always, new Dictionary<string, string>() { { "simpleupdate",  "true" } });
      },
      OnEndSave);
    }

    void OnEndSave()
    {
      IsSelected = false;
    }

  }
}
