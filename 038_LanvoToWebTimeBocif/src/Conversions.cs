using System;
using LanvoTo.WebTime;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Converts between the service and stored unit enums member by member rather than by number,
    /// so the two may differ in order or value.
    /// </summary>
    public static class PayrollAccountCodeUnitExtensions
    {
        /// <summary>
        /// Any value outside the listed members, such as an unchecked cast, throws instead of being
        /// stored.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeUnit ToEntityType(this WebTime.PayrollAccountCodeUnit unit)
        {
            switch (unit)
            {
                case WebTime.PayrollAccountCodeUnit.Day:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Day;
                case WebTime.PayrollAccountCodeUnit.Hour:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Hour;
                case WebTime.PayrollAccountCodeUnit.Minute:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Minute;
                case WebTime.PayrollAccountCodeUnit.Money:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Money;
                case WebTime.PayrollAccountCodeUnit.Moment:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Moment;
                case WebTime.PayrollAccountCodeUnit.Quantity:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Quantity;
                case WebTime.PayrollAccountCodeUnit.Time:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Time;
                case WebTime.PayrollAccountCodeUnit.Week:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Week;
                case WebTime.PayrollAccountCodeUnit.Text:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Text;
                case WebTime.PayrollAccountCodeUnit.Fraction:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Fraction;
                case WebTime.PayrollAccountCodeUnit.Unknown:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Unknown;
                case WebTime.PayrollAccountCodeUnit.Percent:
                    return LanvoTo.Entities.PayrollAccountCodeUnit.Percent;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeUnit));
            }
        }

        /// <summary>
        /// Reading back throws for a stored unit the service enum does not list, which fails the
        /// whole query result.
        /// </summary>
        public static WebTime.PayrollAccountCodeUnit ToResourceType(this LanvoTo.Entities.PayrollAccountCodeUnit unit)
        {
            switch (unit)
            {
                case LanvoTo.Entities.PayrollAccountCodeUnit.Day:
                    return WebTime.PayrollAccountCodeUnit.Day;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Hour:
                    return WebTime.PayrollAccountCodeUnit.Hour;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Minute:
                    return WebTime.PayrollAccountCodeUnit.Minute;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Money:
                    return WebTime.PayrollAccountCodeUnit.Money;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Moment:
                    return WebTime.PayrollAccountCodeUnit.Moment;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Quantity:
                    return WebTime.PayrollAccountCodeUnit.Quantity;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Time:
                    return WebTime.PayrollAccountCodeUnit.Time;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Week:
                    return WebTime.PayrollAccountCodeUnit.Week;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Text:
                    return WebTime.PayrollAccountCodeUnit.Text;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Fraction:
                    return WebTime.PayrollAccountCodeUnit.Fraction;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Unknown:
                    return WebTime.PayrollAccountCodeUnit.Unknown;
                case LanvoTo.Entities.PayrollAccountCodeUnit.Percent:
                    return WebTime.PayrollAccountCodeUnit.Percent;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeUnit));
            }
        }
    }

    /// <summary>
    /// Grouping conversions; Null is a real member and the default used when creating a code
    /// without grouping.
    /// </summary>
    public static class PayrollAccountCodeGroupingExtensions
    {
        /// <summary>
        /// Unlisted values throw with a localized message rather than mapping to Null.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeGrouping ToEntityType(this WebTime.PayrollAccountCodeGrouping grouping)
        {
            switch (grouping)
            {
                case WebTime.PayrollAccountCodeGrouping.Null:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Null;
                case WebTime.PayrollAccountCodeGrouping.WageType:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.WageType;
                case WebTime.PayrollAccountCodeGrouping.Project:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Project;
                case WebTime.PayrollAccountCodeGrouping.Control:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.Control;
                case WebTime.PayrollAccountCodeGrouping.ProjectByIntervalLength:
                    return LanvoTo.Entities.PayrollAccountCodeGrouping.ProjectByIntervalLength;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeGrouping));
            }
        }

        public static WebTime.PayrollAccountCodeGrouping ToResourceType(this LanvoTo.Entities.PayrollAccountCodeGrouping grouping)
        {
            switch (grouping)
            {
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Null:
                    return WebTime.PayrollAccountCodeGrouping.Null;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.WageType:
                    return WebTime.PayrollAccountCodeGrouping.WageType;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Project:
                    return WebTime.PayrollAccountCodeGrouping.Project;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.Control:
                    return WebTime.PayrollAccountCodeGrouping.Control;
                case LanvoTo.Entities.PayrollAccountCodeGrouping.ProjectByIntervalLength:
                    return WebTime.PayrollAccountCodeGrouping.ProjectByIntervalLength;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeGrouping));
            }
        }
    }

    /// <summary>
    /// Round-off conversions; NoRound is the value used when a new code omits the rule.
    /// </summary>
    public static class PayrollAccountCodeRoundOffRuleExtensions
    {
        /// <summary>
        /// Unlisted values throw rather than falling back to NoRound.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeRoundOffRule ToEntityType(this WebTime.PayrollAccountCodeRoundOffRule roundOffRule)
        {
            switch (roundOffRule)
            {
                case WebTime.PayrollAccountCodeRoundOffRule.Round:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Round;
                case WebTime.PayrollAccountCodeRoundOffRule.NoRound:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoRound;
                case WebTime.PayrollAccountCodeRoundOffRule.NoThresholdDown:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdDown;
                case WebTime.PayrollAccountCodeRoundOffRule.NoThresholdUp:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdUp;
                case WebTime.PayrollAccountCodeRoundOffRule.Up:
                    return LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Up;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeRoundOffRule));
            }
        }

        public static WebTime.PayrollAccountCodeRoundOffRule ToResourceType(this LanvoTo.Entities.PayrollAccountCodeRoundOffRule roundOffRule)
        {
            switch (roundOffRule)
            {
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoRound:
                    return WebTime.PayrollAccountCodeRoundOffRule.NoRound;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdDown:
                    return WebTime.PayrollAccountCodeRoundOffRule.NoThresholdDown;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.NoThresholdUp:
                    return WebTime.PayrollAccountCodeRoundOffRule.NoThresholdUp;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Round:
                    return WebTime.PayrollAccountCodeRoundOffRule.Round;
                case LanvoTo.Entities.PayrollAccountCodeRoundOffRule.Up:
                    return WebTime.PayrollAccountCodeRoundOffRule.Up;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeRoundOffRule));
            }
        }
    }

    /// <summary>
    /// Only All and Week exist; the default value of the service enum is what a new code without a
    /// period gets.
    /// </summary>
    public static class PayrollAccountCodePeriodExtensions
    {
        /// <summary>
        /// Any other value throws, so adding a period to one enum needs a case here and in the
        /// reverse method.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodePeriod ToEntityType(this WebTime.PayrollAccountCodePeriod period)
        {
            switch (period)
            {
                case WebTime.PayrollAccountCodePeriod.All:
                    return LanvoTo.Entities.PayrollAccountCodePeriod.All;
                case WebTime.PayrollAccountCodePeriod.Week:
                    return LanvoTo.Entities.PayrollAccountCodePeriod.Week;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodePeriod));
            }
        }

        public static WebTime.PayrollAccountCodePeriod ToResourceType(this LanvoTo.Entities.PayrollAccountCodePeriod period)
        {
            switch (period)
            {
                case LanvoTo.Entities.PayrollAccountCodePeriod.All:
                    return WebTime.PayrollAccountCodePeriod.All;
                case LanvoTo.Entities.PayrollAccountCodePeriod.Week:
                    return WebTime.PayrollAccountCodePeriod.Week;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodePeriod));
            }
        }
    }

    /// <summary>
    /// Member names differ between the two enums, so this mapping is the only link between them:
    /// Ignore to Skip, AccountData to Use, PayrollAccountCode to Override, Default to UseDefault.
    /// </summary>
    public static class PayrollAccountCodeCostCentreCodeModeExtensions
    {
        /// <summary>
        /// Ignore maps to Skip, which is also what a new code gets when no mode is sent.
        /// </summary>
        public static LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode ToEntityType(this WebTime.PayrollAccountCodeCostCentreCodeMode mode)
        {
            switch (mode)
            {
                case WebTime.PayrollAccountCodeCostCentreCodeMode.Ignore:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Skip;
                case WebTime.PayrollAccountCodeCostCentreCodeMode.AccountData:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Use;
                case WebTime.PayrollAccountCodeCostCentreCodeMode.PayrollAccountCode:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Override;
                case WebTime.PayrollAccountCodeCostCentreCodeMode.Default:
                    return LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.UseDefault;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeCostCentreCodeMode));
            }
        }

        /// <summary>
        /// Inverse of the mapping above; the pair must stay symmetric so a read followed by a write
        /// keeps the stored mode.
        /// </summary>
        public static WebTime.PayrollAccountCodeCostCentreCodeMode ToResourceType(this LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode mode)
        {
            switch (mode)
            {
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Skip:
                    return WebTime.PayrollAccountCodeCostCentreCodeMode.Ignore;
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Use:
                    return WebTime.PayrollAccountCodeCostCentreCodeMode.AccountData;
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.Override:

                    return WebTime.PayrollAccountCodeCostCentreCodeMode.PayrollAccountCode;
                case LanvoTo.Entities.PayrollAccountCodeCostCentreCodeMode.UseDefault:

                    return WebTime.PayrollAccountCodeCostCentreCodeMode.Default;
                default:
                    throw new ArgumentException(Localization.GetText(Texts.UnknownPayrollAccountCodeCostCentreCodeMode));

            }
        }
    }
}
