/*
 * Converts five payroll account code enums between the service contract types in WebTime.Bocif and
 * the stored types in LanvoTo.Entities. There is one static extension class per enum, each with a
 * ToEntityType and a ToResourceType method. The entity handler calls ToEntityType when it copies a
 * resource into an entity and ToResourceType when it builds query results, so each pair must stay
 * exact inverses for a value to survive a write followed by a read. Every method maps by explicit
 * case rather than by a numeric cast, so the two enums in a pair need not share underlying values.
 * Any value without a case ends in a localized ArgumentException.
 */
using System;
using LanvoTo.WebTime;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Maps the twenty-one units name for name in both directions. A member added to either enum
    /// needs a case in both switches, or the conversion throws for it.
    /// </summary>
    public static class PayrollAccountCodeUnitExtensions
    {
        /// <summary>
        /// Returns the stored unit of the same name, for example service Hours gives entity Hours.
        /// CreateEntity also calls this on default(PayrollAccountCodeUnit) when a request names no
        /// unit, so the zero value of the service enum must keep a case here or creating such a
        /// code throws.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeUnit ToEntityType(this WebTime.Bocif.PayrollAccountCodeUnit unit)
        {
            // C# rejects two case labels with the same constant, so every member listed here must
            // have a distinct underlying value in the service enum. An alias that shares a value
            // with an existing member cannot get its own case.
            switch (unit)
            {
                case WebTime.Bocif.PayrollAccountCodeUnit.Day:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Day;
                case WebTime.Bocif.PayrollAccountCodeUnit.Hour:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Hour;
                case WebTime.Bocif.PayrollAccountCodeUnit.Minute:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Minute;
                case WebTime.Bocif.PayrollAccountCodeUnit.Money:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Money;
                case WebTime.Bocif.PayrollAccountCodeUnit.Moment:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Moment;
                case WebTime.Bocif.PayrollAccountCodeUnit.Quantity:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Quantity;
                case WebTime.Bocif.PayrollAccountCodeUnit.Time:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Time;
                case WebTime.Bocif.PayrollAccountCodeUnit.Week:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Week;
                case WebTime.Bocif.PayrollAccountCodeUnit.Text:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Text;
                case WebTime.Bocif.PayrollAccountCodeUnit.Fraction:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Fraction;
                case WebTime.Bocif.PayrollAccountCodeUnit.Unknown:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Unknown;
                case WebTime.Bocif.PayrollAccountCodeUnit.Percent:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Percent;
                // The units the account code editor offers (Days and Minutes are Day and Minute).
                case WebTime.Bocif.PayrollAccountCodeUnit.Default:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Default;
                case WebTime.Bocif.PayrollAccountCodeUnit.Hours:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Hours;
                case WebTime.Bocif.PayrollAccountCodeUnit.HoursMinutes:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.HoursMinutes;
                case WebTime.Bocif.PayrollAccountCodeUnit.HoursHundreds:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.HoursHundreds;
                case WebTime.Bocif.PayrollAccountCodeUnit.DaysHours:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.DaysHours;
                case WebTime.Bocif.PayrollAccountCodeUnit.DaysHoursMinutes:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.DaysHoursMinutes;
                case WebTime.Bocif.PayrollAccountCodeUnit.DaysHoursHundreds:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.DaysHoursHundreds;
                case WebTime.Bocif.PayrollAccountCodeUnit.CalendarDays:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.CalendarDays;
                case WebTime.Bocif.PayrollAccountCodeUnit.Number:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Number;
                default:
                    // Reached for any value that no case names, such as an integer cast to the
                    // enum. The message comes from the localized text table, and the exception
                    // carries no parameter name.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeUnit));
            }
        }

        /// <summary>
        /// Inverse of ToEntityType, used when query results are built. Every unit a stored row can
        /// hold needs a case here, or enumerating the query results throws when it reaches that
        /// row.
        /// </summary>
        public static WebTime.Bocif.PayrollAccountCodeUnit ToResourceType(this LanvoTo.Entities.PayrollAccountCodeUnit unit)
        {
            // The case list matches ToEntityType member for member, so any unit converted one way
            // converts back to the same name.
            switch (unit)
            {
                case LanvoTo.Entities.PayrollAccountCodeUnit.Day:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Day;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Hour:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Hour;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Minute:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Minute;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Money:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Money;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Moment:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Moment;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Quantity:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Quantity;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Time:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Time;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Week:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Week;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Text:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Text;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Fraction:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Fraction;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Unknown:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Unknown;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Percent:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Percent;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Default:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Default;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Hours:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Hours;
                case LanvoTo.Entities.PayrollAccountCodeUnit.HoursMinutes:
                    return WebTime.Bocif.PayrollAccountCodeUnit.HoursMinutes;
                case LanvoTo.Entities.PayrollAccountCodeUnit.HoursHundreds:
                    return WebTime.Bocif.PayrollAccountCodeUnit.HoursHundreds;
                case LanvoTo.Entities.PayrollAccountCodeUnit.DaysHours:
                    return WebTime.Bocif.PayrollAccountCodeUnit.DaysHours;
                case LanvoTo.Entities.PayrollAccountCodeUnit.DaysHoursMinutes:
                    return WebTime.Bocif.PayrollAccountCodeUnit.DaysHoursMinutes;
                case LanvoTo.Entities.PayrollAccountCodeUnit.DaysHoursHundreds:
                    return WebTime.Bocif.PayrollAccountCodeUnit.DaysHoursHundreds;
                case LanvoTo.Entities.PayrollAccountCodeUnit.CalendarDays:
                    return WebTime.Bocif.PayrollAccountCodeUnit.CalendarDays;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Number:
                    return WebTime.Bocif.PayrollAccountCodeUnit.Number;
                default:
                    // Same localized message as the other direction, so the text alone does not
                    // tell which side held the unmapped value.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeUnit));
            }
        }
    }

    /// <summary>
    /// Maps the eleven groupings name for name. Null is a real member of both enums, not a C# null
    /// reference, and CreateEntity stores it when a request gives no grouping.
    /// </summary>
    public static class PayrollAccountCodeGroupingExtensions
    {
        /// <summary>
        /// Returns the stored grouping of the same name, for example service ByPeriod gives entity
        /// ByPeriod. Anything outside the eleven cases throws.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeGrouping ToEntityType(this WebTime.Bocif.PayrollAccountCodeGrouping grouping)
        {
            // As with units, each listed member must have its own underlying value, since
            // duplicate case constants do not compile.
            switch (grouping)
            {
                case WebTime.Bocif.PayrollAccountCodeGrouping.Null:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Null;
                case WebTime.Bocif.PayrollAccountCodeGrouping.WageType:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.WageType;
                case WebTime.Bocif.PayrollAccountCodeGrouping.Project:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Project;
                case WebTime.Bocif.PayrollAccountCodeGrouping.Control:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Control;
                case WebTime.Bocif.PayrollAccountCodeGrouping.ProjectByIntervalLength:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.ProjectByIntervalLength;
                // The names the account code editor offers.
                case WebTime.Bocif.PayrollAccountCodeGrouping.Default:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Default;
                case WebTime.Bocif.PayrollAccountCodeGrouping.ByDay:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.ByDay;
                case WebTime.Bocif.PayrollAccountCodeGrouping.Continuous:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Continuous;
                case WebTime.Bocif.PayrollAccountCodeGrouping.ByPeriod:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.ByPeriod;
                case WebTime.Bocif.PayrollAccountCodeGrouping.ContinuousFullDays:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.ContinuousFullDays;
                case WebTime.Bocif.PayrollAccountCodeGrouping.EachTransaction:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.EachTransaction;
                default:
                    // Thrown for any service grouping value without a case, with the localized
                    // unknown-grouping text.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeGrouping));
            }
        }

        /// <summary>
        /// Inverse of ToEntityType. A grouping stored in the database but missing here makes the
        /// account code query throw while it builds that row's resource.
        /// </summary>
        public static WebTime.Bocif.PayrollAccountCodeGrouping ToResourceType(this LanvoTo.Entities.PayrollAccountCodeGrouping grouping)
        {
            switch (grouping)
            {
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Null:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.Null;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.WageType:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.WageType;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Project:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.Project;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Control:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.Control;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.ProjectByIntervalLength:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.ProjectByIntervalLength;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Default:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.Default;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.ByDay:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.ByDay;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Continuous:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.Continuous;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.ByPeriod:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.ByPeriod;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.ContinuousFullDays:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.ContinuousFullDays;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.EachTransaction:
                    return WebTime.Bocif.PayrollAccountCodeGrouping.EachTransaction;
                default:
                    // Thrown for any stored grouping without a case, with the same localized text
                    // as the other direction.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeGrouping));
            }
        }
    }

    /// <summary>
    /// Maps the ten round-off rules name for name. NoRound is the value CreateEntity passes through
    /// here when a request names no rule.
    /// </summary>
    public static class PayrollAccountCodeRoundOffRuleExtensions
    {
        /// <summary>
        /// Returns the stored rule of the same name, for example service NearestQuarter gives
        /// entity NearestQuarter.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeRoundOffRule ToEntityType(this WebTime.Bocif.PayrollAccountCodeRoundOffRule roundOffRule)
        {
            switch (roundOffRule)
            {
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.Round:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Round;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.NoRound:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoRound;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.NoThresholdDown:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdDown;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.NoThresholdUp:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdUp;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.Up:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Up;
                // The names the account code editor offers.
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.Default:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Default;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.Truncate:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Truncate;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.Floor:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Floor;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.Ceiling:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Ceiling;
                case WebTime.Bocif.PayrollAccountCodeRoundOffRule.NearestQuarter:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NearestQuarter;
                default:
                    // Thrown for any service rule value without one of the ten cases.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeRoundOffRule));
            }
        }

        /// <summary>
        /// Inverse of ToEntityType, used for every row the account code query returns.
        /// </summary>
        public static WebTime.Bocif.PayrollAccountCodeRoundOffRule ToResourceType(this LanvoTo.Entities.PayrollAccountCodeRoundOffRule roundOffRule)
        {
            // The cases are listed in a different order than in ToEntityType. Switch order does
            // not change the result, so the two methods can be checked against each other by name
            // alone.
            switch (roundOffRule)
            {
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoRound:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.NoRound;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdDown:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.NoThresholdDown;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdUp:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.NoThresholdUp;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Round:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.Round;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Up:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.Up;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Default:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.Default;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Truncate:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.Truncate;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Floor:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.Floor;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Ceiling:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.Ceiling;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NearestQuarter:
                    return WebTime.Bocif.PayrollAccountCodeRoundOffRule.NearestQuarter;
                default:
                    // Thrown for any stored rule without a case, which stops the enumeration of
                    // query results at that row.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeRoundOffRule));
            }
        }
    }

    /// <summary>
    /// All and Week, and the editor's PeriodBalance and CumulativeBalance; the default value of the
    /// service enum (PeriodBalance) is what a new code without a period gets.
    /// </summary>
    public static class PayrollAccountCodePeriodExtensions
    {
        /// <summary>
        /// Four cases. CreateEntity calls this on default(PayrollAccountCodePeriod) when no period
        /// is sent, so that zero value must keep a case here.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodePeriod ToEntityType(this WebTime.Bocif.PayrollAccountCodePeriod period)
        {
            switch (period)
            {
                case WebTime.Bocif.PayrollAccountCodePeriod.All:
                    return LanvoTo.Entities.PayrollAccountCodePeriod.All;
                case WebTime.Bocif.PayrollAccountCodePeriod.Week:
                    return LanvoTo.Entities.PayrollAccountCodePeriod.Week;
                // The names the account code editor offers.
                case WebTime.Bocif.PayrollAccountCodePeriod.PeriodBalance:
                    return LanvoTo.Entities.PayrollAccountCodePeriod.PeriodBalance;
                case WebTime.Bocif.PayrollAccountCodePeriod.CumulativeBalance:
                    return LanvoTo.Entities.PayrollAccountCodePeriod.CumulativeBalance;
                default:
                    // Thrown for any service period value outside the four cases.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodePeriod));
            }
        }

        /// <summary>
        /// Inverse of ToEntityType. Each of the four stored periods maps back to the service member
        /// of the same name.
        /// </summary>
        public static WebTime.Bocif.PayrollAccountCodePeriod ToResourceType(this LanvoTo.Entities.PayrollAccountCodePeriod period)
        {
            switch (period)
            {
                case LanvoTo.Entities.PayrollAccountCodePeriod.All:
                    return WebTime.Bocif.PayrollAccountCodePeriod.All;
                case LanvoTo.Entities.PayrollAccountCodePeriod.Week:
                    return WebTime.Bocif.PayrollAccountCodePeriod.Week;
                case LanvoTo.Entities.PayrollAccountCodePeriod.PeriodBalance:
                    return WebTime.Bocif.PayrollAccountCodePeriod.PeriodBalance;
                case LanvoTo.Entities.PayrollAccountCodePeriod.CumulativeBalance:
                    return WebTime.Bocif.PayrollAccountCodePeriod.CumulativeBalance;
                default:
                    // Thrown for any stored period value outside the four cases.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodePeriod));
            }
        }
    }

    /// <summary>
    /// The only pair in which names differ between the two sides: Ignore and Skip, AccountData and
    /// Use, PayrollAccountCode and Override, and Default and UseDefault correspond. Matching by
    /// name does not work here, so the cases must be read pairwise.
    /// </summary>
    public static class PayrollAccountCodeCostCentreCodeModeExtensions
    {
        /// <summary>
        /// For example, a request with CostCentreMode PayrollAccountCode is stored as Override. A
        /// request without one goes through Ignore and is stored as Skip.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode ToEntityType(this WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode mode)
        {
            switch (mode)
            {
                case WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.Ignore:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Skip;
                case WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.AccountData:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Use;
                case WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.PayrollAccountCode:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Override;
                case WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.Default:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.UseDefault;
                default:
                    // Thrown for any service mode without one of the four cases.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeCostCentreCodeMode));
            }
        }

        /// <summary>
        /// Reverses the four renames exactly, so Override read back from storage is reported as
        /// PayrollAccountCode. Changing one side of a rename means changing the matching case in
        /// ToEntityType too.
        /// </summary>
        public static WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode ToResourceType(this LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode mode)
        {
            switch (mode)
            {
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Skip:
                    return WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.Ignore;
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Use:
                    return WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.AccountData;
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Override:

                    return WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.PayrollAccountCode;
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.UseDefault:

                    return WebTime.Bocif.PayrollAccountCodeCostCentreCodeMode.Default;
                default:
                    // Thrown for any stored mode without one of the four cases.
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeCostCentreCodeMode));

            }
        }
    }
}
