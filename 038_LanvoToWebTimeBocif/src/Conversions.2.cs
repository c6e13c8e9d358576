using System;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Maps workpass status between the storage enum and the exchange enum.
    /// </summary>
    public static class WorkpassStatusExtensions
    {
        /// <summary>
        /// Every known storage status maps to the value of the same name or, for the calculation's
        /// results, to the one the contracts name; any other value throws with a localized message.
        /// </summary>
        public static WorkdayStatus ToWorkdayStatus(this Entities.WorkpassStatus status)
        {
            switch (status)
            {
                case Entities.WorkpassStatus.Existing: return WorkdayStatus.Existing;
                case Entities.WorkpassStatus.Updated: return WorkdayStatus.Updated;
                case Entities.WorkpassStatus.UpdatedWithJournalNotAllowed: return WorkdayStatus.UpdatedWithJournalNotAllowed;
                case Entities.WorkpassStatus.UpdatingRequired: return WorkdayStatus.UpdatingRequired;
                case Entities.WorkpassStatus.UpdatingRequiredAndJournalNotAllowed: return WorkdayStatus.UpdatingRequiredAndJournalNotAllowed;
                case Entities.WorkpassStatus.UpdatingStopped: return WorkdayStatus.UpdatingStopped;
                case Entities.WorkpassStatus.UpdatingStoppedAndJournalNotAllowed: return WorkdayStatus.UpdatingStoppedAndJournalNotAllowed;
                case Entities.WorkpassStatus.Locked: return WorkdayStatus.Locked;
                // The calculation's results (ContractWorkpassProvider) as the contracts' statuses (047) name them.
                case Entities.WorkpassStatus.Future: return WorkdayStatus.Future;
                case Entities.WorkpassStatus.NotCalculated: return WorkdayStatus.Estimate;
                case Entities.WorkpassStatus.Ok: return WorkdayStatus.AttestNotNeeded;
                case Entities.WorkpassStatus.Unknown: case Entities.WorkpassStatus.Ignore: return WorkdayStatus.NotProcessable;
                case Entities.WorkpassStatus.Error: case Entities.WorkpassStatus.Warning: return WorkdayStatus.Violation;
                default: throw new ArgumentException(Localization.GetText(Texts.UnknownWorkpassStatus));
            }
        }

        /// <summary>
        /// Maps by member name, so each exchange value needs a storage member spelled the same;
        /// Enum.Parse throws ArgumentException on a name with no match.
        /// </summary>
        public static Entities.WorkpassStatus ToWorkpassStatus(this WorkdayStatus status)
        {
            return (Entities.WorkpassStatus)Enum.Parse(typeof(Entities.WorkpassStatus), status.ToString());
        }
    }

    /// <summary>
    /// Maps violation types in both directions; the reverse takes only Violation, OvertimeError and
    /// RestTimeError.
    /// </summary>
    public static class WorkpassViolationTypeExtensions
    {
        /// <summary>
        /// Any storage value not listed throws ArgumentOutOfRangeException, which would abort the
        /// whole result enumeration.
        /// </summary>
        public static WorkdayViolationType ToResource(this Entities.ViolationType type)
        {
            switch (type)
            {
                case Entities.ViolationType.OvertimeError: return WorkdayViolationType.OvertimeError;
                case Entities.ViolationType.RestTimeError: return WorkdayViolationType.RestTimeError;
                case Entities.ViolationType.Violation: return WorkdayViolationType.Violation;
                // The exchange format's own values, and the calculation's (ContractWorkpassProvider) as a violation.
                case Entities.ViolationType.None: return WorkdayViolationType.None;
                case Entities.ViolationType.Truancy: return WorkdayViolationType.Truancy;
                case Entities.ViolationType.DoctorsNoteRequired: return WorkdayViolationType.DoctorsNoteRequired;
                case Entities.ViolationType.Conflict: case Entities.ViolationType.RegistrationDirection: case Entities.ViolationType.RuleViolation: return WorkdayViolationType.Violation;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The reverse mapping accepts the same three values and throws on anything else.
        /// </summary>
        public static Entities.ViolationType ToEntity(this WorkdayViolationType type)
        {
            switch (type)
            {
                case WorkdayViolationType.Violation: return Entities.ViolationType.Violation;
                case WorkdayViolationType.OvertimeError: return Entities.ViolationType.OvertimeError;
                case WorkdayViolationType.RestTimeError: return Entities.ViolationType.RestTimeError;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Maps violation levels in both directions; the reverse takes only NoViolation,
    /// IndividualViolation and CommonViolation.
    /// </summary>
    public static class WorkpassViolationLevelExtensions
    {
        /// <summary>
        /// An unknown stored level throws, so a new storage member needs a case here before it can
        /// be read out.
        /// </summary>
        public static WorkdayViolationLevel ToResource(this Entities.ViolationLevel type)
        {
            switch (type)
            {
                case Entities.ViolationLevel.NoViolation: return WorkdayViolationLevel.NoViolation;
                case Entities.ViolationLevel.IndividualViolation: return WorkdayViolationLevel.IndividualViolation;
                case Entities.ViolationLevel.CommonViolation: return WorkdayViolationLevel.CommonViolation;
                // The exchange format's own levels; the calculation's (ContractWorkpassProvider) levels 1-3 in their order.
                case Entities.ViolationLevel.Low: case Entities.ViolationLevel.Fox_1: return WorkdayViolationLevel.Low;
                case Entities.ViolationLevel.Medium: case Entities.ViolationLevel.Fox_2: return WorkdayViolationLevel.Medium;
                case Entities.ViolationLevel.High: case Entities.ViolationLevel.Fox_3: return WorkdayViolationLevel.High;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public static Entities.ViolationLevel ToEntity(this WorkdayViolationLevel type)
        {
            switch (type)
            {
                case WorkdayViolationLevel.NoViolation: return Entities.ViolationLevel.NoViolation;
                case WorkdayViolationLevel.IndividualViolation: return Entities.ViolationLevel.IndividualViolation;
                case WorkdayViolationLevel.CommonViolation: return Entities.ViolationLevel.CommonViolation;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
