/*
 * Builds rules from configuration XML through their controls and checks how exported ids become
 * local ids through the contract references. Config returns one RuleConfig whose reference tables
 * all tests share, and the other test classes reuse it. The tests also cover missing lists, empty
 * XML, ids the contract did not export, and XML carrying a DTD.
 */
using System;
using System.Xml;
using LanvoTo.Contracts;
using LanvoTo.Rule.Absence;
using LanvoTo.Rule.Absence.Sick;
using Xunit;

namespace Rules.Tests
{
    // A rule control creates its rule from the configuration XML stored on the contract rule.
    public class RuleConfigTests
    {
        /// <summary>
        /// The header names exported subtype 7 and account 30, and the single interval covers days
        /// 1 to 14 with exported subtype 8. Both lists are present, which the sick rule needs.
        /// </summary>
        const string Sick = "<AbsenceSickRuleConfiguration><Header><IntervalSubTypeIdAbsenceSick>7</IntervalSubTypeIdAbsenceSick><unitAccountDaysUntilMedicalCertificate>30</unitAccountDaysUntilMedicalCertificate>" +
            "<DaysBeforeWarning>2</DaysBeforeWarning><WarnAfterXDays>true</WarnAfterXDays></Header>" +
            "<absenceSickIntervals><AbsenceSickRuleInterval><Rule>SickPeriod</Rule><startDay>1</startDay><endDay>14</endDay><IntervalSubTypeIdInterval>8</IntervalSubTypeIdInterval></AbsenceSickRuleInterval></absenceSickIntervals>" +
            "<unsocialHoursIntervals /></AbsenceSickRuleConfiguration>";

        // Exported ids 7 and 8 (schedule interval types) and 30 (account) stand for local ids 107, 108 and 130.
        internal static RuleConfig Config(string xml)
        {
            // The Uri is always the sick control's, even when an absence control reads the result.
            return new RuleConfig
            {
                Uri = AbsenceSickRuleControl.URIComponentControl, Config = xml, RuleIntervalConfigs = new RuleIntervalConfig[0],
                References = new ContractReferenceConfig
                {
                    NamedPeriods = new ContractReference[0], RegistrationReasons = new ContractReference[0],
                    ScheduleIntervals = new[] { new ContractReference { Value = 7, Id = 107 }, new ContractReference { Value = 8, Id = 108 } },
                    Accounts = new[] { new ContractReference { Value = 30, Id = 130 } },
                }
            };
        }

        /// <summary>
        /// The cast assumes the sick control creates an AbsenceSickRule.
        /// </summary>
        internal static AbsenceSickRule SickRule() { return (AbsenceSickRule)new AbsenceSickRuleControl().CreateRule(Config(Sick)); }

        [Fact]
        public void RuleIsCreatedFromItsXmlWithExportedIdsMappedToLocalOnes()
        {
            AbsenceSickRule rule = SickRule();
            Assert.Equal(IntervalGroup.SickHelper, rule.GetIntervalGroup());
            // Exported 7 in the header becomes local 107 through the schedule interval references.
            Assert.Equal(107, rule.Configuration.Header.IntervalSubTypeIdAbsenceSick);
            // The account id maps through Accounts, 30 to 130.
            Assert.Equal(130, rule.Configuration.Header.unitAccountDaysUntilMedicalCertificate);
            // Only the interval's subtype (exported 8) is listed, as 108; the header's 107 is not.
            Assert.Equal(new[] { 108 }, rule.GetIntervalSubTypes());
            // The Sick XML has no improper-absence element, so the property stays null.
            Assert.Null(rule.Configuration.Header.IntervalSubTypeIdImproperAbsence);

            // The absence control maps its header's 8 and its part-day interval's 7 and 30 through
            // the same tables.
            IRule absence = new AbsenceRuleControl().CreateRule(Config("<AbsenceRuleConfiguration><Header><IntervalSubTypeIdImproperAbsence>8</IntervalSubTypeIdImproperAbsence></Header>" +
                "<partdayAbsenceIntervalRule><PartDayAbsenceIntervalRule><IntervalSubTypeId>7</IntervalSubTypeId><accountId>30</accountId></PartDayAbsenceIntervalRule></partdayAbsenceIntervalRule></AbsenceRuleConfiguration>"));
            Assert.Equal(IntervalGroup.Absence, absence.GetIntervalGroup());
        }

        [Fact]
        public void EmptyConfigurationsAndUnknownIds()
        {
            // Only a header: 082 skips the lists it lacks; 083 needs both of its lists.
            Assert.NotNull(new AbsenceRuleControl().CreateRule(Config("<AbsenceRuleConfiguration><Header /></AbsenceRuleConfiguration>")));
            Assert.NotNull(new AbsenceSickRuleControl().CreateRule(Config("<AbsenceSickRuleConfiguration><Header /><absenceSickIntervals /><unsocialHoursIntervals /></AbsenceSickRuleConfiguration>")));
            // Without its two lists the sick control fails with NullReferenceException.
            Assert.Throws<NullReferenceException>(() => new AbsenceSickRuleControl().CreateRule(Config("<AbsenceSickRuleConfiguration><Header /></AbsenceSickRuleConfiguration>")));
            // No XML at all is no configuration (BaseRule.DeSerialize, shared by every rule).
            Assert.Throws<InvalidOperationException>(() => new AbsenceRuleControl().CreateRule(Config("")));
            // An id the contract did not export is refused.
            Assert.Throws<ArgumentException>(() => new AbsenceSickRuleControl().CreateRule(Config(Sick.Replace(">7<", ">9<"))));
        }

        [Fact]
        public void ConfigurationWithDtdIsRefused()
        {
            // The DTD declares an internal entity that the Description element uses.
            string xml = "<?xml version=\"1.0\"?><!DOCTYPE AbsenceRuleConfiguration [<!ENTITY d \"x\">]><AbsenceRuleConfiguration><Header><Description>&d;</Description></Header></AbsenceRuleConfiguration>";
            var e = Assert.Throws<InvalidOperationException>(() => new AbsenceRuleControl().CreateRule(Config(xml)));
            // The parse error comes through as the inner exception of the
            // InvalidOperationException.
            Assert.IsType<XmlException>(e.InnerException);
        }
    }
}
