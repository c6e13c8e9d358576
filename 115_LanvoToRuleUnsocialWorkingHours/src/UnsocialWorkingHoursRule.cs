using System;
using System.Collections.Generic;

using LanvoTo.Contracts;
using LanvoTo.Rule.Base;

using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;

using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using LanvoTo.Items.Rubberband;

using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.Rule.UnsocialWorkingHours
{
    /// <summary>
    /// This class evaluates registrations
    /// using a configuration artifact and a bunch of reference artifacts.
    /// It also contains methods to produce the planned schedule and related data.
    /// 
    /// Time that falls within the configured unsocial periods produces
    /// intervals of the configured interval subtypes.
    /// </summary>
    public class UnsocialWorkingHoursRule : BaseRule, IRule
    {
        /// <summary>
        /// the configuration object
        /// </summary>
        UnsocialWorkingHoursRuleConfiguration configuration;

        /// <summary>
        /// stores qualifying intervals
        /// </summary>
        Dictionary<int, int> qualifyingIntervals;

        /// <summary>
        /// c-tor
        /// wont put any configuration claims.
        /// </summary>
        /// <param name="config"></param>
        public UnsocialWorkingHoursRule(RuleConfig config, LocalizedTextCache textCache)
            : base(IntervalGroup.Any, config, textCache)
        {
            // The deserialized configuration holds ids from the exporting side. The steps below
            // overwrite them in place with local ids from the reference maps, so everything after
            // the constructor sees only mapped ids.
            this.configuration = base.DeSerialize<UnsocialWorkingHoursRuleConfiguration>(this.config.Config);

            ReferenceMapCollection references = ReferenceMapCollection.Create(this.config.References);

            //map interval types.
            this.configuration.Header.IntervalSubTypeIdPlannedAttendance = references.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                this.configuration.Header.IntervalSubTypeIdPlannedAttendance);

            this.configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan = references.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                this.configuration.Header.IntervalSubTypeIdAttendanceAccordingToPlan);

            this.configuration.Header.IntervalSubTypeIdAttendance = references.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                this.configuration.Header.IntervalSubTypeIdAttendance);


            foreach (UnsocialWorkingHoursRuleInterval ruleInterval in this.configuration.Intervals)
            {
                //interval type
                ruleInterval.IntervalSubTypeIdPlannedAttendance = references.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                    ruleInterval.IntervalSubTypeIdPlannedAttendance);

                //named periods.
                foreach (DateSet ds in ruleInterval.condition.GetDateSetNamed())
                {
                    // Only named date sets carry an id that needs mapping. Other kinds returned by
                    // GetDateSetNamed are left unchanged.
                    DateSetNamed dsn = ds as DateSetNamed;
                    if (dsn != null)
                    {
                        dsn.Id = references.GetMapFk(ReferenceMapCollection.NamedPeriodMap, dsn.Id);
                    }
                }
            }

            // This is used as a set: key and value are always the same subtype id, and only
            // ContainsKey is ever read.
            this.qualifyingIntervals = new Dictionary<int, int>();

            // QuilifyingIntervals can be null after deserialization. In that case the set stays
            // empty, Evaluate finds no qualifying time and adds no resulting intervals.
            if ( ! Object.ReferenceEquals(null, this.configuration.QuilifyingIntervals))
            {
                //map all interval subtype ids from references.
                foreach (QualifyingInterval ruleInterval in this.configuration.QuilifyingIntervals)
                {
                    ruleInterval.IntervalSubTypeId = references.GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap,
                        ruleInterval.IntervalSubTypeId);

                    // Duplicate qualifying subtypes are added only once. .Value throws if the
                    // mapped id is null, so every qualifying interval needs a subtype that maps.
                    if (!qualifyingIntervals.ContainsKey(ruleInterval.IntervalSubTypeId.Value))
                    {
                        qualifyingIntervals.Add(ruleInterval.IntervalSubTypeId.Value, ruleInterval.IntervalSubTypeId.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Fallback method.
        /// </summary>
        /// <param name="plannedSchedule"></param>
        /// <param name="effectiveSchedule"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IWorkDayCollection plannedSchedule,
            List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // The work-day collection is flattened to its work passes and handled by the overload
            // below.
            return GetEffectiveSchedule(plannedSchedule.WorkPassList<EffectiveScheduleInterval>(),
                effectiveSchedule,
                from, to);
        }

        /// <summary>
        /// The order comes only from configuration, so two rules set to the same value have no
        /// defined order between them.
        /// </summary>
        public override int GetOrder()
        {
            //use value from configuration.
            return configuration.Header.EvaluationOrder;
        }

        /// <summary>
        /// Adds the unsocial intervals to the effective schedule,
        /// either for the whole period or within planned attendance only,
        /// according to the rule configuration.
        /// </summary>
        /// <param name="plannedSchedule"></param>
        /// <param name="effectiveSchedule"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public override List<EffectiveScheduleInterval> GetEffectiveSchedule(IEnumerable<EffectiveScheduleInterval> plannedSchedule,
            List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
        {
            // allAttendance chooses between the whole evaluated period and planned attendance only
            // as the boundary for the intervals.
            if (configuration.Header.allAttendance)
            {
                return GetEffectiveScheduleAllAttendance(plannedSchedule,
                    effectiveSchedule,
                    from, to);
            }
            else
            {
                //Only within planned attendance.
                return GetEffectiveSchedulePlannedAttendance(plannedSchedule,
                    effectiveSchedule,
                    from, to);
            }

        }

        /// <summary>
        /// every match of the unsocial periods within the evaluated period generates an interval.
        /// </summary>
        /// <param name="plannedSchedule"></param>
        /// <param name="effectiveSchedule"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        private List<EffectiveScheduleInterval> GetEffectiveScheduleAllAttendance(IEnumerable<EffectiveScheduleInterval> plannedSchedule,
            List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)
            
        {
            TimeCollection toEvaluate = new TimeCollection(from, to);

            int? resourceMemberShipId = null;

            foreach (EffectiveScheduleInterval src in plannedSchedule)
            {
                // The first interval with a membership id fixes it for the run. Intervals without
                // one never set it and never trip the check below. With an empty planned schedule
                // every generated interval gets a null membership.
                if (!resourceMemberShipId.HasValue)
                {
                    resourceMemberShipId = src.ResourceMembershipId;
                }

                //one and only one resource membership is supported.
                if (resourceMemberShipId != src.ResourceMembershipId
                    && src.ResourceMembershipId.HasValue)
                {
                    // A second, different non-null membership id aborts the whole schedule build
                    // for this rule.
                    throw new NotImplementedException("One and only one Resourcemembership supported.");
                }
            }

            foreach (UnsocialWorkingHoursRuleInterval interval in configuration.Intervals)
            {
                //need datesetagent to produce time interval match.
                interval.condition.Enumerate(toEvaluate);

                // Every match in from..to becomes an interval, whether or not anyone is planned
                // then.
                effectiveSchedule.AddRange(interval.condition.Enumerate(toEvaluate).List.Select(e => new EffectiveScheduleInterval
                {
                    Start = e.D0,
                    End = e.D1,
                    IntervalSubTypeId = interval.IntervalSubTypeIdPlannedAttendance.Value,
                    IntervalStandardTypeId = null,
                    ResourceMembershipId = resourceMemberShipId
                }));
            }

            return effectiveSchedule;
        }

        /// <summary>
        /// only matches of the unsocial periods within planned attendance generate intervals.
        /// </summary>
        /// <param name="plannedSchedule"></param>
        /// <param name="effectiveSchedule"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        private List<EffectiveScheduleInterval> GetEffectiveSchedulePlannedAttendance(IEnumerable<EffectiveScheduleInterval> plannedSchedule,
            List<EffectiveScheduleInterval> effectiveSchedule, DateTime from, DateTime to)

        {
            TimeCollection toEvaluate = new TimeCollection(from, to);

            TimeCollection onlyPlannedAttendance = new TimeCollection();

            //is this really the way I want to use the resourcemembershipid?
            //what If two resources are planned in parallell?.
            //What If a resource is borrowed from another organisation?
            //No problem-no resource membership id on the Resulting Intervals
            int? resourceMemberShipId = null;

            foreach (EffectiveScheduleInterval src in plannedSchedule)
            {
                // The same membership rule as the all-attendance path applies: the first non-null
                // id wins, null ids are ignored, and a different id throws.
                if (!resourceMemberShipId.HasValue)
                {
                    resourceMemberShipId = src.ResourceMembershipId;
                }

                //one and only one resource membership is supported.
                if (resourceMemberShipId != src.ResourceMembershipId
                    && src.ResourceMembershipId.HasValue)
                {
                    throw new NotImplementedException("One and only one Resourcemembership supported.");
                }

                //get planned attendance interval subtype only and use as boundaries for the results.
                if (src.IntervalSubTypeId == configuration.Header.IntervalSubTypeIdPlannedAttendance)
                {
                    onlyPlannedAttendance.Add(new TimeEntry(src.Start, src.End));
                }
            }

            // Every configured interval adds its own intervals. Two intervals with overlapping
            // conditions both produce intervals for the shared time.
            foreach (UnsocialWorkingHoursRuleInterval ruleInterval in configuration.Intervals)
            {
                //storage for the events produced.
                //currently I'm scheduling an event for every match.
                TimeCollection res1 = ruleInterval.condition.Enumerate(toEvaluate);
                // Matches are clipped to planned attendance. For example, an unsocial match of
                // 18:00-22:00 and planned attendance of 08:00-20:00 give one interval of
                // 18:00-20:00.
                TimeCollection inThePlannedSpace = res1.Intersect(onlyPlannedAttendance);

                //for every one generate an interval.
                foreach (TimeEntry te in inThePlannedSpace.List)
                {
                    // The caller's list is changed and returned, so intervals from earlier rules
                    // stay in front of these.
                    effectiveSchedule.Add(new EffectiveScheduleInterval
                    {
                        Start = te.D0,
                        End = te.D1,
                        IntervalSubTypeId = ruleInterval.IntervalSubTypeIdPlannedAttendance.Value,
                        IntervalStandardTypeId = null,
                        ResourceMembershipId = resourceMemberShipId
                    });
                }
            }

            return effectiveSchedule;
        }

        /// <summary>
        /// Generates resulting intervals for qualifying time within the unsocial intervals.
        /// </summary>
        /// <param name="resultingIntervals"></param>
        /// <param name="registrations"></param>
        /// <param name="effectiveScheduleIntervals"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public override List<ResultingInterval> Evaluate(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            return EvaluateTheOne(resultingIntervals, registrations, effectiveScheduleIntervals, period);
        }

        /// <summary>
        /// Qualifying resulting intervals are intersected with the effective schedule intervals
        /// of the unsocial interval subtypes and every overlap becomes a resulting interval.
        /// </summary>
        /// <param name="resultingIntervals"></param>
        /// <param name="registrations"></param>
        /// <param name="effectiveScheduleIntervals"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        private List<ResultingInterval> EvaluateTheOne(List<ResultingInterval> resultingIntervals, List<Registration> registrations, List<EffectiveScheduleInterval> effectiveScheduleIntervals, TimeCollection period)
        {
            TimeCollection period_tc = new TimeCollection();

            //worktime/break
            foreach (ResultingInterval ri in resultingIntervals)
            {
                // Only resulting intervals of a qualifying subtype count as worked time. All other
                // subtypes are skipped.
                if ( ! qualifyingIntervals.ContainsKey(ri.IntervalSubTypeId))
                {
                    continue;
                }

                // Adjacent or overlapping qualifying intervals are all added to one collection
                // before it is intersected.
                period_tc.Add(new TimeEntry(ri.Start, ri.End));
            }

            //possibly rely on the maps and only create interval subtypes 
            //that are valid for the interval type group
            Dictionary<int, UnsocialWorkingHoursRuleInterval> intervalSubTypeToRuleInterval = new Dictionary<int, UnsocialWorkingHoursRuleInterval>();

            foreach (UnsocialWorkingHoursRuleInterval ruleInterval in configuration.Intervals)
            {
                //normally alot of thes... intervals will map to the same interval type.
                if (!intervalSubTypeToRuleInterval.ContainsKey(ruleInterval.IntervalSubTypeIdPlannedAttendance.Value))
                {
                    intervalSubTypeToRuleInterval.Add(ruleInterval.IntervalSubTypeIdPlannedAttendance.Value, ruleInterval);
                }
            }

            //we use map here to repeate the effective schedule...
            //or worktime... in order to use the datesets
            
            Dictionary<int, TimeCollection> intervalSubTypeIdToTimeCollection = new Dictionary<int, TimeCollection>();
            TimeCollection tmp;

            foreach (EffectiveScheduleInterval prs in effectiveScheduleIntervals)
            {
                // Only effective schedule intervals of a subtype this rule produces are collected,
                // grouped per subtype.
                if (intervalSubTypeToRuleInterval.ContainsKey(prs.IntervalSubTypeId))
                {
                    if (!intervalSubTypeIdToTimeCollection.TryGetValue(prs.IntervalSubTypeId, out tmp))
                    {
                        tmp = new TimeCollection();
                        intervalSubTypeIdToTimeCollection.Add(prs.IntervalSubTypeId, tmp);
                    }

                    tmp.Add( new TimeEntry(prs.Start, prs.End));
                }
            }

            //for every interval subtype generate the intervals.
            TimeCollection te;
            foreach (KeyValuePair<int, TimeCollection> kv in intervalSubTypeIdToTimeCollection)
            {
                // Qualifying time is intersected with the unsocial time of one subtype. For
                // example, worked time of 16:00-23:00 and unsocial time of 19:00-07:00 give
                // 19:00-23:00 with a Length of 4 hours.
                te = period_tc.Intersect(kv.Value);
                
                //foreach working period with a id at least one result may be generated.
                foreach (TimeEntry tek in te)
                {
                    // Results are appended only after the loop over resultingIntervals has
                    // finished. Adding them during that foreach would throw, and appended results
                    // are not read again in this pass.
                    resultingIntervals.Add(new ResultingInterval()
                    {
                        Start = tek.D0,
                        End = tek.D1,
                        IntervalSubTypeId = kv.Key,
                        Length = tek.D1.Subtract(tek.D0),
                        IntervalStandardTypeId = null
                    });
                }
            }
            
            return resultingIntervals;
        }

        /// <summary>
        /// These explicit interface members only forward to the base class.
        /// </summary>
        string IRule.GetId()
        {
            return base.GetId();
        }

        IntervalGroup IRule.GetIntervalGroup()
        {
            return base.GetIntervalGroup();
        }
       
        void IRule.SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> arg)
        {
            base.SetStandardIntervalMap(arg);
        }
    }

    public class UnsocialWorkingHoursRuleConfiguration
    {
        ///how and where to get heavy coded ids without editing the hppf file...
        public int dummyId;
        public UnsocialWorkingHoursRuleConfigurationHeader Header;
        public UnsocialWorkingHoursRuleInterval[] Intervals;

        public QualifyingInterval[] QuilifyingIntervals;

    }

    /// <summary>
    /// Configuration header.
    /// </summary>
    public class UnsocialWorkingHoursRuleConfigurationHeader
    {
        public string Description;

        //plannedatt -the plugged in planned schedule
        //att - planned atendancce changed
        //(atteleted - deleted)
        //(attadd -added)

        public int? IntervalSubTypeIdPlannedAttendance;

       
        
        /// <summary>
        /// do not use at this stage... we need to think a bit more.
        /// </summary>
        public int? IntervalSubTypeIdAttendanceAccordingToPlan;
        
        /// <summary>
        /// stategy for resulting interval
        /// </summary>
        public int? IntervalSubTypeIdAttendance;

       
        /// <summary>
        /// decides all attendance or planned only.
        /// </summary>
        public bool allAttendance;

        /// <summary>
        /// evaluation order of the rule.
        /// </summary>
        public Int32 EvaluationOrder;
    }

    /// <summary>
    /// an unsocial period and the interval subtype it generates.
    /// </summary>
    public class UnsocialWorkingHoursRuleInterval
    {
        public int dummyId;

        /// <summary>
        /// the conditional part
        /// </summary>
        public DateSet condition;

        /// <summary>
        /// interval to be used in the statement at a later section.
        /// </summary>
        public int? IntervalSubTypeIdPlannedAttendance;

    }

    public class QualifyingInterval
    {
        //how and where to get heavy coded ids without editing the hppf file...
        public int dummyId;

        public int? IntervalSubTypeId;
    }

    public class UnsocialWorkingHoursRuleControl : RuleControlBase
    {
        //editor and Interface start
        public static string URI = "LanvoTo.zalnebex.se/Rules/UnsocialWorkingHours";
        public static string URIComponentControl = URI + "/Component";

        private SimpleClientEditor unsocialWorkingHoursRuleIntervalEditor;
        private SimpleClientInterface unsocialWorkingHoursRuleIntervalInterface;

        private SimpleClientEditor unsocialWorkingHoursRuleQualifyingIntervalEditor;
        private SimpleClientInterface unsocialWorkingHoursRuleQualifyingIntervalInterface;


        /// <summary>
        /// UriEditor is set through RuleControlBase, so it is static and shared. The most recently
        /// constructed control decides its value.
        /// </summary>
        public UnsocialWorkingHoursRuleControl() :
            base(URIComponentControl)
        {
            RuleControlBase.UriEditor = URIComponentControl + "/Editor";
        }

        public override LanvoTo.Contracts.RuleTypeIdentifier GetIdentifier()
        {
            return new LanvoTo.Contracts.RuleTypeIdentifier()
            {
                Name = "regel för Obekväm arbetstid",
                Uri = URIComponentControl
            };
        }

        public override void setup(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            //it is perfectly ok to have several interfaces and editors
            UnsocialWorkingHoursRuleIntervalEditor uwei = new UnsocialWorkingHoursRuleIntervalEditor();
            // The editors must exist before base.setup and before the interfaces that wrap them.
            // GetConfigurationEditor also uses them later.
            this.unsocialWorkingHoursRuleIntervalEditor = uwei.Create(RuleControlBase.UriEditor + "/Configuration/Interval");
            UnsocialWorkingHoursRuleQuilifyingIntervalEditor UnsocialWorkingHoursRuleQuilifyingIntervalEditor = new UnsocialWorkingHoursRuleQuilifyingIntervalEditor();
            this.unsocialWorkingHoursRuleQualifyingIntervalEditor = UnsocialWorkingHoursRuleQuilifyingIntervalEditor.Create(RuleControlBase.UriEditor + "/Configuration/Qualifying.Interval");

            base.setup(master, cm, logLevel, logMask);

            // Each interface is registered with the base class before its own setup runs.
            base.AddLocalizedClientInterface(this.unsocialWorkingHoursRuleIntervalInterface = new SimpleClientInterface(master, this.unsocialWorkingHoursRuleIntervalEditor));
            this.unsocialWorkingHoursRuleIntervalInterface.setup(master, cm, logLevel, logMask);

            base.AddLocalizedClientInterface(this.unsocialWorkingHoursRuleQualifyingIntervalInterface = new SimpleClientInterface(master, this.unsocialWorkingHoursRuleQualifyingIntervalEditor));
            this.unsocialWorkingHoursRuleQualifyingIntervalInterface.setup(master, cm, logLevel, logMask);

        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Both languages use the same resource manager. The culture picks the text at lookup
            // time.
            yield return new LanguageResource() { Language = "sv-SE", ResourceManger = UnsocialWorkingHoursRuleTxt.ResourceManager };
            yield return new LanguageResource() { Language = "en-GB", ResourceManger = UnsocialWorkingHoursRuleTxt.ResourceManager };

            // This rule's own resources are yielded before the base resources.
            foreach (LanguageResource lr in base.GetLanguageResources())
            {
                yield return lr;
            }
        }

        public override void start()
        {
            // The interfaces are created in setup, so start must only be called after setup, or
            // they are null here.
            base.start();
            unsocialWorkingHoursRuleIntervalInterface.start();
            unsocialWorkingHoursRuleQualifyingIntervalInterface.start();
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            return new ContractTypeIdentifier[]
                {
                    //-Component skapar tolkning av delade värden
                    new ContractTypeIdentifier()
                    {
                        // These are the contract types this rule control declares through
                        // Contracts().
                        Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component"
                    },
                    new ContractTypeIdentifier()
                    {
                        Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component"
                    },
                    new ContractTypeIdentifier()
                    {
                        Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"
                    },
                };
        }

        //========================================================================
        // contract - initial implementation
        //========================================================================

        /// <summary>
        /// Create rule instance
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public override IRule CreateRule( RuleConfig config )
        {
            //using localizedCache, system and userdefined localization
            return new UnsocialWorkingHoursRule(config, GetLocalizedTextCache(UnsocialWorkingHoursRuleTxt.ResourceManager.BaseName));
        }

        /// <summary>
        /// wma and json editing
        /// </summary>
        /// <returns></returns>
        protected override SimpleClientEditor GetConfigurationEditor()
        {

            UnsocialWorkingHoursRuleEditor Editor = new UnsocialWorkingHoursRuleEditor();
            // The text domain of the child editors is set before they are composed into the
            // configuration editor.
            this.unsocialWorkingHoursRuleIntervalEditor.DefaultTextDomain = UnsocialWorkingHoursRuleTxt.ResourceManager.BaseName;
            this.unsocialWorkingHoursRuleQualifyingIntervalEditor.DefaultTextDomain = UnsocialWorkingHoursRuleTxt.ResourceManager.BaseName;

            SimpleClientEditor UnsocialWorkingHoursRuleConfigurationEditor = Editor.Create(
                RuleControlBase.UriEditor + "/Configuration",
                this.unsocialWorkingHoursRuleIntervalEditor,
                this.unsocialWorkingHoursRuleQualifyingIntervalEditor
                );

            // The parent editor gets the same text domain, so all three editors look up texts in
            // this rule's resources.
            UnsocialWorkingHoursRuleConfigurationEditor.DefaultTextDomain = UnsocialWorkingHoursRuleTxt.ResourceManager.BaseName;

            return UnsocialWorkingHoursRuleConfigurationEditor;
        }
        
    }
}
