using System;
using System.Linq;
using System.Xml;

namespace LanvoTo.Rule.Flex.Base
{
    /// <summary>
    /// This is the root of one flex rule's configuration. All members are public fields, so they
    /// are serialized by field name, and those names also appear as strings in the editors.
    /// </summary>
    public class FlexRuleConfiguration
    {
        /*
     * Retreave a single value.
     */
        public int? dummyId;

        /*
         * This decribes the core/header/envelope of the flex rule configuration.
         */
        public FlexRuleConfigurationHeader Header;

        /*
         * Defines a set of intervals that spans a whole work day. For every such
         * interval you define the valid flex times and the interval that by each
         * covered minute will be displayed when valid flex times are used.
         */
        public FlexRuleInterval[] flexIntervals;

        /*
         * Defines a set of "Cancelation"-registration reasons and if these are to
         * cancel plus/minus flex or the whole day. If registratonreason is NULL
         * then all reasons covered by this configuration are affected by this
         * rule.
         */
        public FlexRuleIntervalReason[] flexCancelationReasons;

        /*
         * Defines a set of "Selection"-registration reasons and setup these to
         * select the flex or not.
         */
        public FlexRuleIntervalReason[] flexSelectionReasons;

        /*
         * Defines scheduled interval types for with the "Resulting"-interval is to
         * be paid by flex if activated.
         */
        public FlexRuleResultingIntervalsPaidByFlex[] resultingIntervalsPaidByFlex;
    }

    /// <summary>
    /// Global settings of the rule. The int? members are interval subtype ids, and null means none
    /// is configured.
    /// </summary>
    public class FlexRuleConfigurationHeader
    {

	    /*
	     * A description of what type of flex this flex rule configuration
	     * provides.
	     */
	    public string Description;

	    /*
	     * MaxMinFlexTime describes the max minus and plus flex that is allowed to a
	     * plannend hour or a unplanned(single autoattend) day.
	     */
	    public FlexRuleRangeXmlCoded MaxMinFlexTime;

	    /*
	     * The SchemaInterval that this rule will subscribe on. This interval type
	     * will be the main interval when displaying result on terminals for
	     * flex/overtime in the in both the external and internal world..
	     * <p>
	     * For flex this rule interval describes when the employees work begins and
	     * ends all day counted.
	     */
	    public int? IntervalSubTypeIdPlannedAttendance;

	    /*
	     * The SchemaInterval that will be the result of this rule for work flex
	     * eg. a flex-interval is produced and will have its boundings set by this
	     * rule.
	     */
	    public int? IntervalSubTypeIdAttendanceAccordingToPlan;

	    /*
	     * This intervaltype will be the result when all flex is paid. It covers
	     * the interval(s) from the first 08:00 that is registred as 06:00-15:00
	     * and the last 15:00 registered as 06:00-15:00.
	     */
	    public int? IntervalSubTypeIdAttendance;

	    /*
	     * If this flag is set, the rule will be calculated on IntervalType but
	     * flex time for the day is calculated from PlannedInterval instead.
	     */
	    public bool flexReducesAbsence;
    }
    
    /// <summary>
    /// A single row in resultingIntervalsPaidByFlex. Both field names are referenced as strings by
    /// its editor.
    /// </summary>
    public class FlexRuleResultingIntervalsPaidByFlex
    {
        /*
	     * Retreave a single value.
	     */
        public int? dummyId;
        /*
         * The SchemaInterval that will be the result of this rule for work flex
         * eg. a flex-interval is produced and will have its boundings set by this
         * rule.
         */
        public int? IntervalSubTypeIdResultingInterval;
    }

    /// <summary>
    /// This one row type is shared by flexCancelationReasons and flexSelectionReasons. The field
    /// names are bound by string in both editors, so renaming a field requires updating both.
    /// </summary>
    public class FlexRuleIntervalReason
    {
        /*
         * Retreave a single value.
         */
        public int? dummyId;

        /*
         * The registration reason that this rule configuration should behave
         * differently on. If NULL this configuration applies to all reasons.
         */
        public int? reasonId;

        /*
         * If this flag is set plus-flex also must be paid.
         */
        public bool isPlusFlex;

        /*
         * If this flag is set the whole day will always be paid.
         */
        public bool isWholeDay;
    }

    /// <summary>
    /// One interval within a day, with its flex window and the interval subtypes that are produced
    /// for plus-flex and minus-flex.
    /// </summary>
    public class FlexRuleInterval
    {
        /*
         * Retreave a single value.
         */
        public int? dummyId;

        /*
         * Defines flags about the order of the subdivided complex interval which
         * is retrieved.
         */
        public IntervalSubTypeOrder intervalOrder;

        /*
         * If this flag is set flextype has to be checked and pay flex from time
         * defined hereund.
         * 
         * 
         * This subinterval will also be the interval that is used when paying flex
         * in any mode.
         */
        public int? IntervalSubTypeIdParent;

        /*
         * If this flag is set flex will be paid.
         */
        public int? IntervalSubTypeIdFlex;

        /// <summary>
        /// These are range limits kept as XML duration strings. FlexRuleRange converts them to
        /// TimeSpan.
        /// </summary>
        public FlexRuleRangeXmlCoded StartInterval;

        public FlexRuleRangeXmlCoded EndInterval;

        /*
         * This will be the interval generated for plus-flex.
         */
        public int? IntervalSubTypeIdPlusFlex;

        /*
         * This will be the interval generated for minus-flex.
         */
        public int? IntervalSubTypeIdMinusFlex;
    }

    /// <summary>
    /// Both values are stored as xs:duration text, for example "PT30M", so that they serialize as
    /// plain strings.
    /// </summary>
    public class FlexRuleRangeXmlCoded
    {
        public string plusFlex;
        public string minusFlex;
    }

    public class FlexRuleRange
    {
        public TimeSpan PlusFlex { get; set; }
        public TimeSpan MinusFlex { get; set; }
        public FlexRuleRange() {}
        /// <summary>
        /// xmlCoded must be non-null. XmlConvert.ToTimeSpan throws on a null or malformed duration.
        /// For example, "PT1H30M" becomes 01:30:00.
        /// </summary>
        public FlexRuleRange(FlexRuleRangeXmlCoded xmlCoded)
        {

            this.PlusFlex = XmlConvert.ToTimeSpan(xmlCoded.plusFlex);
            this.MinusFlex = XmlConvert.ToTimeSpan(xmlCoded.minusFlex);
        }
    }

    /// <summary>
    /// These are bit flags that can be combined. For example, First | Last = 3 marks an interval
    /// that is both the first and the last of the day.
    /// </summary>
    [Flags]
    public enum IntervalSubTypeOrder
    {
        First = 1,    // Interval is the first subinterval of day
        Last = 2,     // Interval is the last subinterval of day
        Other = 4,    // Interval is neither first nor last interval

        /// <summary>
        /// 7 is First | Last | Other (1+2+4), so All matches any position. A new flag would need a
        /// new bit and an updated All.
        /// </summary>
        All = 7,      // Any subinterval of the day

        // The day's only interval, both first and last (099); not written to the configuration XML.
        [System.Xml.Serialization.XmlIgnore] Single = First | Last,
    }
}
