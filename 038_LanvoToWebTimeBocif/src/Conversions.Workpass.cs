/*
 * Converts the workpass status, violation type and violation level between the storage enums in
 * Entities and the resource enums of the web time interface, as extension methods. The
 * storage-to-resource methods use explicit switches that fold several storage values onto one
 * resource value. The reverse methods cover fewer values or match by name, so a round trip need
 * not return the starting value. Unmapped input throws rather than falling back to a default, so a
 * caller that enumerates results, such as the workday interval query, stops at the first such
 * value.
 */
using System;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
    public static class WorkpassStatusExtensions
    {
        /// <summary>
        /// Every known storage status maps to the value of the same name, and the calculation's
        /// statuses to the one the contracts' statuses (047) alias them to; any other value throws with a localized message
        /// rather than passing through.
        /// </summary>
        public static WorkdayStatus ToWorkdayStatus(this Entities.WorkpassStatus status)
        {
            switch (status)
            {
                case Entities.WorkpassStatus.Created: return WorkdayStatus.Created;
                case Entities.WorkpassStatus.Unprocessed: return WorkdayStatus.Unprocessed;
                case Entities.WorkpassStatus.Processed: return WorkdayStatus.Processed;
                // Estimate, NotCalculated and Unknown all read as Estimate, so a caller cannot
                // tell these three stored states apart.
                case Entities.WorkpassStatus.Estimate: case Entities.WorkpassStatus.NotCalculated: case Entities.WorkpassStatus.Unknown: return WorkdayStatus.Estimate;
                // Error and Warning are reported as Violation, so converting back by name with
                // ToWorkpassStatus gives Violation, not the stored value.
                case Entities.WorkpassStatus.Violation: case Entities.WorkpassStatus.Error: case Entities.WorkpassStatus.Warning: return WorkdayStatus.Violation;
                case Entities.WorkpassStatus.NotProcessable: case Entities.WorkpassStatus.Ignore: return WorkdayStatus.NotProcessable;
                case Entities.WorkpassStatus.Future: return WorkdayStatus.Future;
                case Entities.WorkpassStatus.AttestNotNeeded: case Entities.WorkpassStatus.Ok: return WorkdayStatus.AttestNotNeeded;
                // InvalidAttestation has no resource value of its own and is reported as Updated,
                // the same as the Updated storage value below.
                case Entities.WorkpassStatus.InvalidAttestation: return WorkdayStatus.Updated;
                case Entities.WorkpassStatus.Existing: return WorkdayStatus.Existing;
                case Entities.WorkpassStatus.Updated: return WorkdayStatus.Updated;
                case Entities.WorkpassStatus.UpdatedWithJournalNotAllowed: return WorkdayStatus.UpdatedWithJournalNotAllowed;
                case Entities.WorkpassStatus.UpdatingRequired: return WorkdayStatus.UpdatingRequired;
                case Entities.WorkpassStatus.UpdatingRequiredAndJournalNotAllowed: return WorkdayStatus.UpdatingRequiredAndJournalNotAllowed;
                case Entities.WorkpassStatus.UpdatingStopped: return WorkdayStatus.UpdatingStopped;
                case Entities.WorkpassStatus.UpdatingStoppedAndJournalNotAllowed: return WorkdayStatus.UpdatingStoppedAndJournalNotAllowed;
                case Entities.WorkpassStatus.Locked: return WorkdayStatus.Locked;
                // Reached for any value without a case, including integers cast to the enum that
                // have no name; the message is the localized text and does not name the value.
                default: throw new ArgumentException(Localization.GetText(Texts.UnknownWorkpassStatus));
            }
        }

        public static Entities.WorkpassStatus ToWorkpassStatus(this WorkdayStatus status)
        {
            // Matches by name rather than by a table: the resource value's name must exist in the
            // storage enum or Enum.Parse throws ArgumentException. Because storage values collapse
            // on the way out, Ok read as AttestNotNeeded converts back to AttestNotNeeded, not Ok.
            return (Entities.WorkpassStatus)Enum.Parse(typeof(Entities.WorkpassStatus), status.ToString());
        }
    }

    /// <summary>
    /// Maps violation types in both directions; the calculation's types (none, conflict, direction,
    /// rule) are read out too.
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
                // Conflict, RegistrationDirection and RuleViolation fold into the general
                // Violation, so ToEntity on the result gives Violation, not the original type.
                case Entities.ViolationType.Violation: case Entities.ViolationType.Conflict: case Entities.ViolationType.RegistrationDirection: case Entities.ViolationType.RuleViolation: return WorkdayViolationType.Violation;
                case Entities.ViolationType.None: return WorkdayViolationType.None;
                case Entities.ViolationType.Truancy: return WorkdayViolationType.Truancy;
                case Entities.ViolationType.DoctorsNoteRequired: return WorkdayViolationType.DoctorsNoteRequired;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only Violation, OvertimeError and RestTimeError convert back; None, Truancy and
        /// DoctorsNoteRequired, although ToResource produces them, reach the default and throw
        /// here.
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
    /// Maps violation levels in both directions; NoViolation, IndividualViolation and
    /// CommonViolation (and, read out, Low, Medium and High) are the only accepted values.
    /// </summary>
    public static class WorkpassViolationLevelExtensions
    {
        public static WorkdayViolationLevel ToResource(this Entities.ViolationLevel type)
        {
            switch (type)
            {
                case Entities.ViolationLevel.NoViolation: return WorkdayViolationLevel.NoViolation;
                case Entities.ViolationLevel.IndividualViolation: return WorkdayViolationLevel.IndividualViolation;
                case Entities.ViolationLevel.CommonViolation: return WorkdayViolationLevel.CommonViolation;
                // The levels both enums name alike.
                case Entities.ViolationLevel.Low: return WorkdayViolationLevel.Low;
                case Entities.ViolationLevel.Medium: return WorkdayViolationLevel.Medium;
                case Entities.ViolationLevel.High: return WorkdayViolationLevel.High;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Writes only the three violation-state levels; Low, Medium and High can be read from
        /// storage but throw ArgumentOutOfRangeException here, so a resource carrying one of them
        /// cannot be written back unchanged.
        /// </summary>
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
