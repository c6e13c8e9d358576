/*
 * Wraps one Registration for correction editing. The date and time of day are kept in separate
 * fields that the setters change, while type, deletion and reason are written straight into the
 * wrapped registration. When the date moves, the optional owner is told to invalidate events for
 * both the old and new day. GetRegistration builds the outgoing registration from these edited
 * values.
 */
using System;
using System.ComponentModel;
using M3.Presentation.ViewModel;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using System.Windows.Input;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionRegistrationModel : ViewModel
    {
        private IRegistrationOwner owner;
        private Registration registration;
        
        // Values
        private DateTime date;
        private TimeSpan time;
        private bool isSelected;
        private TimeSpan offset;

        public ICommand ToggleTypeCommand { get; private set; }

        public CorrectionRegistrationModel(ViewModel parent, IRegistrationOwner owner, Registration registration)
            : base(parent)
        {
            this.owner = owner;
            this.registration = registration;
            // The edited date and time start from the registration and are changed only in these
            // fields, not in registration.Time.
            date = registration.Time.Date;
            time = registration.Time.TimeOfDay;
            ToggleTypeCommand = new DelegateCommand(OnToggleType);
        }

        public bool IsSelected
        {
            get
            {
                // A deleted registration never reports as selected, whatever was stored before.
                return !IsDeleted && isSelected;
            }
            set
            {
                if (!IsDeleted)
                {
                    isSelected = value;
                }
                else
                {
                    // Selecting a deleted registration is refused by forcing the flag to false.
                    isSelected = false;
                }

                RaisePropertyChangedEvent<Object>(() => this.IsSelected);
            }
        }

        public bool IsBackground
        {
            get
            {
                return IsDeleted;
            }
        }

        public bool IsAssumedType
        {
            get
            {
                // Checked on the raw type, because the Type getter hides the assumed variants.
                return registration.Type == RegistrationType.AssumedEntry || registration.Type == RegistrationType.AssumedExit;
            }
        }

        public DateTime DateTime
        {
            get
            {
                return date.Add(time);
            }
            // Not clamped, unlike the Time setter. A value such as 2024-03-05 08:30 sets date to
            // 2024-03-05 and time to 08:30.
            set
            {
                DateTime oldDate = date;
                date = value.Date;
                time = value.TimeOfDay;

                // Both days are invalidated because the registration leaves one day and joins the
                // other. Without an owner nothing is invalidated.
                if (oldDate != date && owner != null)
                {
                    owner.InvalidateEvents(oldDate);
                    owner.InvalidateEvents(date);
                }

                RaisePropertyChangedEvent<Object>(() => this.DateTime);
                RaisePropertyChangedEvent<Object>(() => this.Time);
                RaisePropertyChangedEvent<Object>(() => this.Date);
            }
        }

        public TimeSpan Time
        {
            get
            {
                return time;
            }
            set
            {
                // Keeps time inside one day: -5 minutes becomes 00:00 and 25 hours becomes 23:59.
                // The date is never changed here, so no owner invalidation happens.
                time = ClampTime(value);
                RaisePropertyChangedEvent<Object>(() => this.Time);
                RaisePropertyChangedEvent<Object>(() => this.DateTime);
            }
        }

        private static TimeSpan ClampTime(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }
            if (time >= TimeSpan.FromDays(1))
            {
                return TimeSpan.FromDays(1).Subtract(TimeSpan.FromMinutes(1));
            }

            return time;
        }

        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                // Goes through the DateTime setter, so a changed date triggers the owner
                // invalidation.
                DateTime = value.Add(time);
                RaisePropertyChangedEvent<Object>(() => this.Date);
                RaisePropertyChangedEvent<Object>(() => this.DateTime);
            }
        }

        public RegistrationType Type
        {
            get
            {
                // Assumed types shows up as IN and OUT
                switch (registration.Type)
                {
                    case RegistrationType.AssumedEntry:
                        return RegistrationType.Entry;
                    case RegistrationType.AssumedExit:
                        return RegistrationType.Exit;
                    default:
                        return registration.Type;
                }
            }
            set
            {
                // Stores the raw value, so setting a type replaces an assumed type with a concrete
                // one, and IsAssumedType then turns false.
                registration.Type = value;
                RaisePropertyChangedEvent<Object>(() => this.Type);
                RaisePropertyChangedEvent<Object>(() => this.IsAssumedType);
            }
        }

        private void OnToggleType()
        {
            if (Type == RegistrationType.Entry)
            {
                Type = RegistrationType.Entry;
            }
            else if (Type == RegistrationType.Entry)
            {
                Type = RegistrationType.Exit;
            }
            else if (Type == RegistrationType.Exit)
            {
                Type = RegistrationType.Entry;
            }
        }

        public bool IsDeleted
        {
            get
            {
                return registration.IsDeleted;
            }
            set
            {
                registration.IsDeleted = value;
                RaisePropertyChangedEvent<Object>(() => this.IsDeleted);
                RaisePropertyChangedEvent<Object>(() => this.IsBackground);
                RaisePropertyChangedEvent<Object>(() => this.IsSelected);
            }
        }

        public RegistrationReasonSelectorModelItem RegistrationReason
        {
            get
            {
                if (owner == null)
                {
                    return null;
                }

                // The reason is matched against the owner's list by its internal int id; null
                // without an owner.
                int? reasonId = registration.Reason == null ? null : registration.Reason.Id.ToInternalInt();

                return owner.RegistrationReasons.Where(r => r.Id == reasonId).FirstOrDefault();
            }
            set
            {
                // A null value leaves the current reason unchanged, but change notifications are
                // raised anyway.
                if (value != null)
                {
                    registration.Reason = value.GetRegistrationReason();
                }
                RaisePropertyChangedEvent<Object>(() => this.RegistrationReason);
                RaisePropertyChangedEvent<Object>(() => this.HasReason);
                RaisePropertyChangedEvent<Object>(() => this.ReasonText);
            }
        }

        public string Source
        {
            get
            {
                if (registration.Source == null)
                {
                    return null;
                }

                // For Application, Terminal, TouchTerminal and Device, the source's own name is
                // preferred over a localized label. Automatic, Manual and Web always use a label,
                // and unknown types get the Unknown label.
                switch(registration.Source.Type)
                {
                    case RegistrationSourceType.Application:
                        return (registration.Source.Name ?? Localization.GetString("Text-RegistrationSourceApplication"));

                    case RegistrationSourceType.Automatic:
                        return (Localization.GetString("Text-RegistrationSourceAuto"));

                    case RegistrationSourceType.Manual:
                        return (Localization.GetString("Text-RegistrationSourceManual"));

                    case RegistrationSourceType.Web:
                        return (Localization.GetString("Text-RegistrationSourceWeb"));

                    case RegistrationSourceType.Terminal:
                        return (registration.Source.Name ?? Localization.GetString("Text-RegistrationSourceTerminal"));

                    case RegistrationSourceType.TouchTerminal:
                        return (registration.Source.Name ?? Localization.GetString("Text-RegistrationSourceTouch"));
                    
                    case RegistrationSourceType.Device:
                        return (registration.Source.Name ?? Localization.GetString("Text-RegistrationSourceDevice"));

                    default:
                        return (Localization.GetString("Text-RegistrationSourceUnknown"));
                }
            }
        }

        public bool IsFromTerminal
        {
            get
            {
                // True for any source type except Manual, including Web and Automatic.
                return registration.Source != null && registration.Source.Type != RegistrationSourceType.Manual;
            }
        }

        public bool HasReason
        {
            get
            {
                return registration.Reason != null;
            }
        }
        
        public string ReasonText
        {
            get
            {
                if(registration.Reason != null)
                {
                    return registration.Reason.Text;
                }

                return null;
            }
        }

        public string ReasonDescription
        {
            get
            {
                if (registration.Reason != null)
                {
                    return registration.Reason.Description;
                }

                return null;
            }
        }
    
        public Registration GetRegistration()
        {
            // Time comes from the edited date and time. TypeSpecified is false for assumed types,
            // so an untouched assumed type is not sent as explicit. The reason is reduced to just
            // its identifier.
            return new Registration
            {
                Time = this.DateTime,
                TimeSpecified = true,

                IsDeleted = registration.IsDeleted,
                IsDeletedSpecified = true,

                Type = registration.Type,
                TypeSpecified = registration.Type != RegistrationType.AssumedEntry && registration.Type != RegistrationType.AssumedExit,

                Reason = registration.Reason == null ? null : new RegistrationReason { Id = registration.Reason.Id.ToInternalInt().ToIdentifierArray() }
            };
        }

        public CorrectionRegistrationModel Clone()
        {
            // The clone uses the same Reason, Source and Employee values and the same owner and
            // parent as this model.
            return new CorrectionRegistrationModel(this.ParentModel, this.owner, new Registration
                {
                    Employee = registration.Employee,
                    IsDeleted = registration.IsDeleted,
                    IsDeletedSpecified = registration.IsDeletedSpecified,
                    Reason = registration.Reason,
                    Source = registration.Source,
                    Time = registration.Time,
                    TimeSpecified = registration.TimeSpecified,
                    Type = registration.Type,
                    TypeSpecified = registration.TypeSpecified
                });
        }
    }
}
