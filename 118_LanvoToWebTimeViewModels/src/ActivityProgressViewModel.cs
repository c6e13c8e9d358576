/*
 * Wraps one ActivityProgress record for binding, exposing its activity choice, duration, start and
 * end as properties. Each setter writes straight into the record, raises change notifications for
 * the properties that depend on it, and calls the OnChange hook. The activity choice is translated
 * through the ActivitySelector that derived classes supply: a null Item means none, a plain object
 * means the default, and an Activity means a specific activity. When project settings give an
 * automatic creation depth, a list of ActivityTerminalCodeViewModel entries is built lazily, one
 * per level, and GetProgress then replaces Item with the entered code path once every code is
 * filled in. Duration is kept either as an XML duration string or as a whole unit count, which is
 * presented as minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
  public class ActivityProgressViewModel : M3.Presentation.ViewModel.ViewModel
    {
        #region Fields


      /// <summary>
      /// The wrapped record; every property setter below edits it in place, and GetProgress returns
      /// this same instance.
      /// </summary>
      protected ActivityProgress progress;
      /// <summary>
      /// Terminal code entries, one per level; filled lazily by the Codes getter or replaced
      /// through its setter.
      /// </summary>
      private List<ActivityTerminalCodeViewModel> codes;
      private bool isSelected;
      /// <summary>
      /// Supplies the depth and the per-level code lengths and names; the two-argument constructor
      /// leaves it null, and then Codes never builds entries.
      /// </summary>
      protected ProjectSettingsViewModel settings;
      #endregion
        #region Constructors



      /// <summary>
      /// Sets neither settings nor a period end, so no codes are generated and HasEndTime falls
      /// back to DateTime.MaxValue as the default end.
      /// </summary>
      public ActivityProgressViewModel(M3.Presentation.ViewModel.ViewModel parent, ActivityProgress progress)
          : base(parent, true)
      {
          this.progress = progress;
          // The command parameter is cast to ActivityItemSelectorViewModel, so a parameter of
          // another type throws InvalidCastException, while null passes the cast and is ignored by
          // the property setter.
          SelectActivityCommand = new M3.Presentation.ViewModel.DelegateCommand<object>(o => ActivityItemSelectorViewModel = (ActivityItemSelectorViewModel)o);
      }

      /// <summary>
      /// periodEnd becomes the default end date when HasEndTime is first switched on.
      /// </summary>
      public ActivityProgressViewModel(M3.Presentation.ViewModel.ViewModel parent, ProjectSettingsViewModel settings, ActivityProgress progress, DateTime? periodEnd)
        : base(parent, true)
        {
            this.progress = progress;
            this.settings = settings;
            periodEndDate = periodEnd;
            SelectActivityCommand = new M3.Presentation.ViewModel.DelegateCommand<object>(o => ActivityItemSelectorViewModel = (ActivityItemSelectorViewModel)o);
        }

        #endregion

        /// <summary>
        /// With this base value of null, ActivityItemSelectorViewModel reads as null and ignores
        /// assignments; derived classes override it to enable activity selection.
        /// </summary>
        public virtual ActivitySelectorViewModel ActivitySelector { get { return null; } }




        /// <summary>
        /// Hook called after each edit made through these properties; it is empty here so that
        /// derived classes can react to changes in the record.
        /// </summary>
        protected virtual void OnChange()
        {
        }


        /// <summary>
        /// Default end used when an end time is first enabled and the record has none.
        /// </summary>
        protected DateTime? periodEndDate = null;

        /// <summary>
        /// Builds one entry per level from 0 to depth minus 1, taking the length and name from the
        /// matching WorkSysLen and WorkSysName settings; for a depth of 3 the entries are levels 0,
        /// 1 and 2 with WorkSysLen1 to WorkSysLen3. Assigning through Codes raises the change
        /// notifications. Requires settings and a depth value, which the Codes getter checks before
        /// calling.
        /// </summary>
        protected void CreateCodes()
        {
            List<ActivityTerminalCodeViewModel> localCodes = new List<ActivityTerminalCodeViewModel>();
            int depth = settings.AutomaticProjectCreationDepth.Value;
            int length = 0;
            string name = "";
            for (int i = 0; i < depth; i++)
            {
                switch (i)
                {
                    case 0:
                        length = settings.WorkSysLen1;
                        name = settings.WorkSysName1;
                        break;
                    case 1:
                        length = settings.WorkSysLen2;
                        name = settings.WorkSysName2;
                        break;
                    case 2:
                        length = settings.WorkSysLen3;
                        name = settings.WorkSysName3;
                        break;
                    case 3:
                        length = settings.WorkSysLen4;
                        name = settings.WorkSysName4;
                        break;
                    case 4:
                        length = settings.WorkSysLen5;
                        name = settings.WorkSysName5;
                        break;
                }
                localCodes.Add(new ActivityTerminalCodeViewModel(i, length, name));
            }
            Codes = localCodes;
        }






        public List<ActivityTerminalCodeViewModel> Codes
        {
            get
            {
                // Builds entries on first read, and again whenever the list is empty, but only
                // when settings carry a depth; otherwise it returns the field as it is, possibly
                // null.
                if (codes == null || codes.Count == 0)
                {
                    if (settings != null)
                    {
                        if (settings.AutomaticProjectCreationDepth.HasValue)
                        {
                            CreateCodes();
                        }
                    }
                }
                return codes;
            }
            set
            {
                codes = value;
                RaisePropertyChangedEvent("Codes", "HasCodes");
            }
        }


        /// <summary>
        /// Reads the field rather than Codes, so it triggers no generation and stays false until
        /// Codes has been read or set.
        /// </summary>
        public bool HasCodes
        {
            get { return codes != null && codes.Count > 0; }
        }



        public virtual bool IsTimeAccount
        {
            get
            {
                // Item types other than none, default or Activity give a null selector entry here,
                // so both account checks report false.
                if (this.ActivityItemSelectorViewModel == null)
                    return false;
                return this.ActivityItemSelectorViewModel.AccountType == ProgressDurationType.Time;
            }
        }


        public virtual bool IsUnitAccount
        {
            get
            {
                if (this.ActivityItemSelectorViewModel == null)
                    return false;
                // Also excludes the none entry, even when that entry reports a unit account type.
                return this.ActivityItemSelectorViewModel.AccountType == ProgressDurationType.Units && !(this.ActivityItemSelectorViewModel == ActivitySelector.GetNone());
            }
        }



        public ActivityItemSelectorViewModel ActivityItemSelectorViewModel
        {
            get
            {
                var selector = ActivitySelector;
                if (selector != null)
                {
                    // Maps the stored Item back to a selector entry: null is the none entry, an
                    // instance of exactly object is the default entry, and an Activity is looked
                    // up by its internal integer id. Any other Item type, such as the
                    // TerminalCodePath written by GetProgress, yields null.
                    if (progress.Item == null)
                        return selector.GetNone();
                    else if (progress.Item.GetType() == typeof(object))
                        return selector.GetDefault();
                    else if (progress.Item is Activity)
                        return selector.GetActivity(((Activity)progress.Item).Id.ToInternalInt().Value);
                }

                return null;
            }
            set
            {
                // Null values are ignored, and so is every value when no selector is available.
                if (value != null)
                {
                    var selector = ActivitySelector;
                    if (selector != null)
                    {
                        // Duration kind of the record before the switch, compared below with the
                        // new entry's account type.
                        var orgType = DurationType;

                        if (value == selector.GetNone())
                        {
                            progress.Item = null;
                        }
                        else if (value == selector.GetDefault())
                        {
                            // A plain object marks the default choice; the getter recognises it by
                            // its exact runtime type.
                            progress.Item = new object();
                        }
                        else
                        {
                            // Only the id is stored; the Activity carries no other data.
                            progress.Item = new Activity { Id = ((int)value.Id).ToIdentifierArray() };
                        }

                        // When the old duration kind differs from the new entry's account type,
                        // the amount is cleared. Because Item has already been replaced, the
                        // DurationTimeSpan setter stores the zero in the new account's form: a
                        // zero XML duration for a time account, or a unit count of 0 with
                        // TimeAmount cleared for a unit account. An old kind of None keeps the
                        // amount.
                        if (orgType != ProgressDurationType.None && orgType != value.AccountType)
                        {
                            DurationTimeSpan = TimeSpan.FromMinutes(0);
                        }


                        // Also refreshes the selected item and the HasActivity and IsTimeAccount or
                        // IsUnitAccount bindings, which depend on Item.
                        RaisePropertyChangedEvent("ActivityItemSelectorViewModel", "HasActivity", "IsTimeAccount", "IsUnitAccount");
                        OnChange();
                    }
                }
            }
        }







        public virtual TimeSpan? DurationTimeSpan
        {
            get
            {
                if (DurationType == ProgressDurationType.Time)
                {
                    // TimeAmount holds an XML Schema duration string, parsed by XmlConvert.
                    return XmlConvert.ToTimeSpan(progress.TimeAmount);
                }
                else if (DurationType == ProgressDurationType.Units)
                {
                    // Units are presented as minutes in the TimeSpan, so 90 units read as 1:30:00.
                    return TimeSpan.FromMinutes(progress.UnitAmount);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Which field is written depends on the selected activity's account type, not on
                // DurationType; with neither account type nothing is stored, but the notifications
                // still fire. A null value throws InvalidOperationException in either branch that
                // writes.
                if (IsTimeAccount)
                {
                    // UnitAmount is left as it was, but DurationType then reports Time because a
                    // TimeAmount is present.
                    progress.TimeAmount = XmlConvert.ToString(value.Value);
                }
                else if (IsUnitAccount)
                {
                    // Fractional minutes are truncated, so 2 minutes 45 seconds stores 2.
                    // TimeAmount is cleared so that DurationType, which checks TimeAmount first,
                    // reports Units; a count of 0 makes it report None.
                    progress.UnitAmount = (int)value.Value.TotalMinutes;
                    progress.TimeAmount = null;
                }

                RaisePropertyChangedEvent("DurationTimeSpan", "DurationDateTime", "HasDuration", "HasUnits");
                OnChange();
            }
        }



        /// <summary>
        /// Presents the duration as a time of day on DateTime.MinValue for date/time editors: 1
        /// hour 30 minutes reads as 01:30 on that first day, and a missing duration reads as
        /// midnight. Setting subtracts MinValue back out.
        /// </summary>
        public virtual DateTime DurationDateTime
        {
            get
            {
                return DateTime.MinValue + (DurationTimeSpan ?? TimeSpan.Zero);
            }
            set
            {
                DurationTimeSpan = value - DateTime.MinValue;
            }
        }


        public bool HasDuration
        {
            get
            {
                return DurationType == ProgressDurationType.Time;
            }
        }


        public bool HasUnits
        {
            get
            {
                return DurationType == ProgressDurationType.Units;
            }
        }


        public bool HasUnitOrDuration
        {
            get
            {
                return DurationType == ProgressDurationType.Time || DurationType == ProgressDurationType.Units;
            }
        }


        public bool HasEndTime
        {
            get { return progress.EndSpecified; }
            set
            {
                progress.EndSpecified = value;
                if (progress.EndSpecified)
                {
                    // An End of DateTime.MinValue is treated as never set and receives the period
                    // end, or DateTime.MaxValue when there is none; an existing End is kept.
                    // Turning the flag off leaves End unchanged.
                    if (progress.End == DateTime.MinValue)
                    {
                        progress.End = periodEndDate.HasValue ? periodEndDate.Value : DateTime.MaxValue;
                        RaisePropertyChangedEvent("EndDate", "EndTime");
                    }
                }
                RaisePropertyChangedEvent("HasEndTime");
                OnChange();
            }
        }


        public bool HasActivity
        {
            get { return progress.Item != null; }
        }


        /// <summary>
        /// A non-null TimeAmount takes precedence; otherwise a positive UnitAmount means Units, so
        /// a unit count of zero counts as no duration.
        /// </summary>
        public virtual ProgressDurationType DurationType
        {
            get
            {
                if (progress.TimeAmount != null)
                    return ProgressDurationType.Time;
                else if (progress.UnitAmount > 0)
                    return ProgressDurationType.Units;
                else
                    return ProgressDurationType.None;
            }
        }
        public bool IsBackground { get { return false; } }




        public TimeSpan Time
        {
            get { return progress.StartOrTime.TimeOfDay; }
            set
            {
                if (value != StartOrTime.TimeOfDay)
                {
                    // Goes through StartOrTime so that notifications and OnChange happen; setting
                    // 14:30 keeps the current date and replaces only the time of day.
                    StartOrTime = (StartOrTime.Date).Add(value);
                }
            }
        }
        public DateTime Date
        {
            get { return progress.StartOrTime.Date; }
            set
            {
                if (value != StartOrTime.Date)
                {
                    // Keeps the current time of day and replaces only the date.
                    StartOrTime = value.Add(StartOrTime.TimeOfDay);
                }
            }
        }


        public DateTime StartOrTime
        {
            get { return progress.StartOrTime; }
            set
            {
                // Unchanged values raise nothing and skip OnChange.
                if (progress.StartOrTime != value)
                {
                    progress.StartOrTime = value;
                    RaisePropertyChangedEvent("StartOrTime", "Date", "Time");
                    OnChange();
                }
            }
        }




        /// <summary>
        /// Null whenever EndSpecified is off, even though progress.End may still hold a value.
        /// </summary>
        public DateTime? End
        {
            get
            {
                if (!progress.EndSpecified)
                    return null;
                else
                    return progress.End;
            }
        }

        public TimeSpan EndTime
        {
            get { return progress.End.TimeOfDay; }
            set
            {
                if (value != progress.End.TimeOfDay)
                {
                    // Recombines the new time with the existing end date, then calls OnChange.
                    progress.End = progress.End.Date.Add(value);
                    OnChange();
                }
            }
        }
        public DateTime EndDate
        {
            get { return progress.End.Date; }
            set
            {
                if (value != progress.End.Date)
                {
                    // Recombines the new date with the existing end time of day, then calls
                    // OnChange.
                    progress.End = value.Add(progress.End.TimeOfDay);
                    OnChange();
                }
            }
        }


        public virtual bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;

                    RaisePropertyChangedEvent("IsSelected");
                }
            }
        }


        /// <summary>
        /// Auto-properties holding their own values; they are neither read from nor written to the
        /// wrapped record.
        /// </summary>
        public TimeSpan TimeAmount { get; set; }
        public virtual int UnitAmount { get; set; }
        public virtual int SecondUnitAmount { get; set; }



        /// <summary>
        /// Builds the path from the codes field in list order, which is level order when
        /// CreateCodes built it; returns null when no list exists. Reading the field means no
        /// generation is triggered.
        /// </summary>
        protected TerminalCodePath GetCodePath()
        {
            if (codes != null)
                return new TerminalCodePath { TerminalCodes = codes.Select(c => c.Code).ToArray() };
            else
                return null;
        }

        public virtual ActivityProgress GetProgress()
        {
            if (codes != null)
            {
                // codesOK is true when at least one entry still has a null Code, and Item is
                // replaced only when it is false. An empty list has no null entries, so Item
                // becomes a path with no codes.
                bool codesOK = codes.Any(a => a.Code == null);
                if (codesOK == false)
                {
                    // After this, the ActivityItemSelectorViewModel getter no longer recognises
                    // Item and returns null.
                    progress.Item = GetCodePath();
                }
            }


            return progress;
        }






        #region Commands


        /// <summary>
        /// Set by both constructors to a command that assigns its parameter to
        /// ActivityItemSelectorViewModel.
        /// </summary>
        public ICommand SelectActivityCommand
        {
            get;
            set;
        }


        #endregion




    }
}
