/*
 * Builds a contract's work-day model: it holds the contract config, its rules and localized text,
 * and turns schedule intervals, clock registrations and manual transactions into workpass
 * providers. SetStandardIntervalMap hands the standard-interval id map to the contract and every
 * rule, and the extra interval configs read their standard ids from that map. Initialize groups
 * the rules by interval group; GetRule, GetRuleOrdered and GetIntervalTypes read only that
 * grouping, so they return nothing for any group until it has run. CreateWorkpassProviders first
 * adds planned providers from the schedule, then places registrations into existing providers or
 * new ones, then adds manual transactions, then sorts the collection. Virtual members supply
 * default options and empty results that a derived contract can replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Logger;
using System.Collections;
using PRITANEX.Collections;
using System.Xml.Serialization;
using System.IO;

using LanvoTo.Contracts;
using LanvoTo.WebTime.Bocif;
using Registration = LanvoTo.Contracts.Registration;
using CostCentreRegistration = LanvoTo.Contracts.CostCentreRegistration;
using AccountTransaction = LanvoTo.Contracts.AccountTransaction;
using ScheduleIntervalType = LanvoTo.Contracts.ScheduleIntervalType;
using PRITANEX.Localization;

using LanvoTo.Component.Organization.Items;

namespace LanvoTo.Contract.Base
{
    public class ContractBase
    {
        private static Log log = LogHandler.CreateLogger("contract");
        protected ContractConfig config;
        /// <summary>
        /// Rules keyed by interval group, filled only by Initialize, which only appends and never
        /// clears.
        /// </summary>
        private Dictionary<IntervalGroup, List<IRule>> ruleDictionaryList = new Dictionary<IntervalGroup, List<IRule>>();
        /// <summary>
        /// Every rule of the contract in the order given to the constructor; all per-rule loops
        /// except GetRule walk this list rather than the grouped dictionary.
        /// </summary>
        protected List<IRule> rules;
        /// <summary>
        /// Stays null until SetStandardIntervalMap is called, and GetScheduleStandardIntervalTypeId
        /// then answers null for every type.
        /// </summary>
        protected Dictionary<ScheduleStandardIntervalType, int> standardIntervalIdMap;

        #region Localization
        protected LocalizedTextCache localizedTextCache = null;

        #endregion // Localization

        /// <summary>
        /// Keeps the given list and cache as references, so changes the caller makes to the list
        /// later are seen by this contract.
        /// </summary>
        protected ContractBase(ContractConfig config, List<IRule> rules, LocalizedTextCache textCache)
        {
            this.config = config;
            this.rules = rules;
            this.localizedTextCache = textCache;
        }

        /// <summary>
        /// Stores the map and passes the same map to every rule, so the contract and its rules
        /// share one lookup of standard types to ids.
        /// </summary>
        public void SetStandardIntervalMap(Dictionary<ScheduleStandardIntervalType, int> map)
        {
            this.standardIntervalIdMap = map;
            foreach (IRule rule in this.rules)
                rule.SetStandardIntervalMap(map);
        }

        /// <summary>
        /// Returns null both when no map has been set and when the type is absent; for example,
        /// with a map holding only Break, asking for Attendence gives null.
        /// </summary>
        protected int? GetScheduleStandardIntervalTypeId(ScheduleStandardIntervalType standardIntervalType)
        {
            if (object.ReferenceEquals(this.standardIntervalIdMap, null))
                return null;

            if (this.standardIntervalIdMap.ContainsKey(standardIntervalType))
                return this.standardIntervalIdMap[standardIntervalType];

            return null;
        }




        /// <summary>
        /// Groups the rules by GetIntervalGroup while keeping their relative order; for example,
        /// rules A (group X), B (group Y) and C (group X) give X to [A, C] and Y to [B].
        /// </summary>
        public void Initialize()
        {
            foreach (IRule rule in this.rules)
            {
                if (!ruleDictionaryList.ContainsKey(rule.GetIntervalGroup()))
                {
                    ruleDictionaryList.Add(rule.GetIntervalGroup(), new List<IRule>());
                }

                List<IRule> ruleList = this.ruleDictionaryList[rule.GetIntervalGroup()];
                ruleList.Add(rule);

            }
           
        }

        /// <summary>
        /// ID is equal to config.Uri
        /// </summary>
        public string GetId()
        {
            return this.config.Uri;
        }

        /// <summary>
        /// Concatenates each rule's intervals for the group in rule order, keeping duplicates;
        /// since it walks the full rule list it also works before Initialize.
        /// </summary>
        public ScheduleIntervalType[] GetIntervalsForGroup(IntervalGroup group)
        {
            List<ScheduleIntervalType> result = new List<ScheduleIntervalType>();

            foreach (IRule rule in this.rules)
            {
                result.AddRange(rule.GetIntervalsForGroup(group)); 
            }

            return result.ToArray();
        }

        /// <summary>
        /// Same concatenation as GetIntervalsForGroup, but of the rules' standard interval ids;
        /// repeated ids are kept.
        /// </summary>
        public int[] GetStandardIntervalsForGroup(IntervalGroup group)
        {
            List<int> result = new List<int>();

            foreach (IRule rule in this.rules)
            {
                result.AddRange(rule.GetStandardIntervalsForGroup(group));
            }

            return result.ToArray();
        }

        #region IContractAccountProvider Members

        /// <summary>
        /// Optional. Null if not implemented.
        /// </summary>
        public int[] GetManualTransactionAccounts()
        {
            return null;
        }

        /// <summary>
        /// Optional. Null if not implemented
        /// </summary>
        public int[] GetProjectAccounts()
        {
            return null;
        }

        /// <summary>
        /// Optional. Null if not implemented
        /// </summary>
        public int[] GetCostCentreAccounts()
        {
            return null;
        }

        #endregion

        #region IContractRegistrationProvider Members

        /// <summary>
        /// GetRegistrationOptions is called virtually by CreateWorkpassProviders and
        /// FindOrCreateWorkpassProviderForRegistration, so an override also changes how far
        /// registrations may lie from a provider and still be matched.
        /// </summary>
        public virtual RegistrationOptions GetRegistrationOptions()
        {
            // standard values, override in contract to define others
            return new RegistrationOptions()
            {
                MinimumTimeBetweenRegistrations = TimeSpan.FromMinutes(5),
                RangeBeforeInterval = TimeSpan.FromHours(4),
                RangeAfterInterval = TimeSpan.FromHours(4),
                RangeAfterRegistration = TimeSpan.FromHours(13)
            };
        }

        #endregion

        #region IContractWorkDayProvider Members

        /// <summary>
        /// ExtendFrom is added to RangeAfterInterval in CreateWorkpassProviders to cap the gap
        /// between a paired in and out registration.
        /// </summary>
        public virtual WorkDayOptions GetWorkDayOptions()
        {
            // standard values, override in contract to define others
            return new WorkDayOptions()
            {
                ExtendFrom = TimeSpan.FromHours(20),
                ExtendTo = TimeSpan.FromHours(20),
                MaxFreePeriodDuringWorkDay = TimeSpan.FromHours(4),
                MaxWorkDayLength = TimeSpan.FromHours(13),
                MinDailyRestingPeriod = TimeSpan.FromHours(11),
                MinWeeklyRestPeriod = TimeSpan.FromHours(36)
            };
        }

        #endregion

        #region IContractScheduleProvider Members

        /// <summary>
        /// With no override the contract has no effective schedule, so the result is an empty
        /// array, not null.
        /// </summary>
        public virtual EffectiveScheduleInterval[] GetEffectiveSchedule(IContractScheduleProvider scheduleProvider, DateTime from, DateTime to)
        {
            return new EffectiveScheduleInterval[0];
        }
        #endregion

        /// <summary>
        /// Leading spaces, tabs and line breaks are removed first because an XML declaration must
        /// be the very first text of the document; malformed XML makes XmlSerializer throw.
        /// </summary>
        protected T DeSerialize<T>(string xmlConfig)
        {
            xmlConfig = xmlConfig.TrimStart(new char[] { ' ', '\n', '\r', '\t' });

            StringReader stringReader = new StringReader(xmlConfig);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stringReader);
        }

        /// <summary>
        /// Maps interval sub type id to standard type id over every rule and then the extra
        /// configs, later entries overwriting earlier ones; for example, rule 1 giving 5 to 2 and
        /// rule 2 giving 5 to 3 ends as 5 to 3, and an extra config for sub type 5 whose type is
        /// not in the standard map ends as 5 to null.
        /// </summary>
        protected IDictionary<int, int?> GetIntervalStandardTypes()
        {
            IDictionary<int, int?> map = new Dictionary<int, int?>();
            foreach (IRule rule in rules)
            {
                foreach(RuleIntervalConfig item in rule.GetIntervals())
                {
                    map[item.IntervalSubTypeId] = item.IntervalStandardTypeId;
                }
            }

            IDictionary<KeyIntervalReason, RuleIntervalConfig> extraMap = GetRuleIntervalConfigExtra();
            foreach (KeyValuePair<KeyIntervalReason, RuleIntervalConfig> pair in extraMap)
            {
                map[pair.Value.IntervalSubTypeId] = pair.Value.IntervalStandardTypeId;
            }

            return map;
        }

        /// <summary>
        /// Relies on the Initialize grouping, so it is empty before that; the rules of the group
        /// are returned in ascending GetOrder.
        /// </summary>
        protected IRule[] GetRuleOrdered(IntervalGroup group)
        {
            var rules = this.GetRule(group).OrderBy((a, b) => a.GetOrder().CompareTo(b.GetOrder())).ToList();
            return rules.ToArray();
        }

        /// <summary>
        /// The rules this contract holds: each rule's Uri with the interval group it applies to.
        /// </summary>
        public RuleGroup[] GetCompatibleRules()
        {
            return this.rules.Select(r => new RuleGroup() { IntervalGroup = r.GetIntervalGroup(), Uri = r.GetId() }).ToArray();
        }

        /// <summary>
        /// Returns a new array each time, so a caller changing it does not change the grouping; an
        /// unknown group, or any group before Initialize, gives an empty array.
        /// </summary>
        public IRule[] GetRule(IntervalGroup group) 
        {
            if(ruleDictionaryList.ContainsKey(group)){
                return ruleDictionaryList[group].ToArray();
            }
            return new IRule[] { };
        }

        /// <summary>
        /// used by workpass provider to decide what schedule interval type id to 
        /// put on provider.
        /// </summary>
        protected IDictionary<int, int> GetIntervalTypes(IntervalGroup intervalGroup)
        {
            IDictionary<int, int> map = new Dictionary<int, int>();

            IRule rule = this.GetRule(intervalGroup).FirstOrNull();

            // A group without rules gives an empty map rather than null.
            if (rule == null) return map;

            foreach (RuleIntervalConfig config in rule.GetIntervals())
            {
                if (config.IntervalStandardTypeId != null)
                {

                    if (!map.ContainsKey(config.IntervalStandardTypeId.Value))
                    {
                        map.Add(config.IntervalStandardTypeId.Value, config.IntervalSubTypeId);
                    }

                }
            }

            return map;


        }

        /// <summary>
        /// returns the first implementation of a rule config making it unique
        /// </summary>
        protected IDictionary<KeyIntervalReason, RuleIntervalConfig> GetRuleIntervalConfig() 
        {
            IDictionary<KeyIntervalReason, RuleIntervalConfig> map = new Dictionary<KeyIntervalReason, RuleIntervalConfig>();
            foreach (IRule rule in this.rules)
            {
                foreach (RuleIntervalConfig config in rule.GetIntervals())
                {
                    if (!map.ContainsKey(config.Key))
                    {
                        map.Add(config.Key, config);
                    }
                    
                }
            }


            return map;
        }

        /// <summary>
        /// First config per key wins, as in GetRuleIntervalConfig.
        /// </summary>
        protected IDictionary<KeyIntervalReason, RuleIntervalConfig> GetRuleIntervalConfigExtra()
        {
            IDictionary<KeyIntervalReason, RuleIntervalConfig> map = new Dictionary<KeyIntervalReason, RuleIntervalConfig>();
            foreach (IRule rule in this.rules)
            {
                foreach (RuleIntervalConfigExtra config in rule.GetIntervalsExtra())
                {
                    if (!map.ContainsKey(config.Key))
                    {
                        // Writes the looked-up id onto the config object before keeping it, so it
                        // holds null when SetStandardIntervalMap has not been called or does not
                        // list that type.
                        config.IntervalStandardTypeId = GetScheduleStandardIntervalTypeId(config.ScheduleStandardIntervalType);
                        map.Add(config.Key, config);
                    }

                }
            }


            return map;
        }

        /// <summary>
        /// Gathers the non-deleted registrations of every workpass provider of the day into one
        /// list and sorts it by time; List.Sort is not stable, so registrations with equal times
        /// may come out in any order.
        /// </summary>
        protected virtual List<Registration> GetRegistrations(IWorkDay workDay)
        {
            List<Registration> registrations= new List<Registration>();
            foreach (IContractWorkpassProvider provider in workDay.List<IContractWorkpassProvider>())
            {
                foreach (Registration registration in provider.GetRegistrations())
                {
                    if(!registration.IsDeleted)
                        registrations.Add(registration);

                }
            }

            // registration is sorted so that in comes att In and out event after in. 
            registrations.Sort(delegate(Registration a, Registration b)
            {
                return a.Time.CompareTo(b.Time);
            });

            return registrations;
        }
        /// <summary>
        /// Set the direction of the registrations, exclude deleted ones.
        /// </summary>
        protected virtual void SetRegistrationDirection(IWorkDay workDay)
        {
            bool direction = true;
            foreach (Registration registration in this.GetRegistrations(workDay))
            {
                if (!registration.IsDeleted)
                {
                    if (registration.Direction == RegistrationDirection.Normal)
                    {
                        if (direction)
                        {
                            ProviderRegistrationDirectionUpdate(workDay, registration.Time, RegistrationDirection.In);    
                        }
                        else
                        {
                            ProviderRegistrationDirectionUpdate(workDay, registration.Time, RegistrationDirection.Out);    
                        }
                        direction = !direction;
                    }
                    else if (registration.Direction == RegistrationDirection.In)
                    {
                        direction = false;
                    }
                    else if (registration.Direction == RegistrationDirection.Out)
                    {
                        direction = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the direction through the first provider holding a registration at exactly that
        /// time, deleted or not, and stops there, so only one provider is updated even if several
        /// hold that time.
        /// </summary>
        private void ProviderRegistrationDirectionUpdate(IWorkDay workDay, DateTime regTime, RegistrationDirection direction)
        {
            foreach (IContractWorkpassProvider provider in workDay.List<IContractWorkpassProvider>())
            {
                foreach (Registration registration in provider.GetRegistrations())
                {
                    if (registration.Time.Equals(regTime))
                    {
                        provider.SetRegistrationDirection(regTime, direction);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same alternation as SetRegistrationDirection, but it walks each provider's registrations
        /// as stored, without a time sort, and carries the in/out state from one provider into the
        /// next.
        /// </summary>
        protected virtual void SetRegistrationDirection_old(IWorkDay workDay)
        {
            bool direction = true;
            foreach (IContractWorkpassProvider provider in workDay.List<IContractWorkpassProvider>())
            {
                foreach (Registration registration in provider.GetRegistrations())
                {
                    if (!registration.IsDeleted)
                    {
                        if (registration.Direction == RegistrationDirection.Normal)
                        {

                            if (direction)
                                provider.SetRegistrationDirection(registration.Time, RegistrationDirection.In);
                            else
                                provider.SetRegistrationDirection(registration.Time, RegistrationDirection.Out);
                            direction = !direction;
                        }
                        else if (registration.Direction == RegistrationDirection.In)
                        {
                            direction = false;
                        }
                        else if (registration.Direction == RegistrationDirection.Out)
                        {
                            direction = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// evaluates the registrations and concludes if the provided set has at least contains 
        /// an even number of registrations. 
        /// </summary>
        /// <param name="registrations"></param>
        protected virtual bool IsValid(List<Registration> registrations)
        {
            // check for an even number of registrations;
            if (registrations.Count % 2 != 0)
            {
                // there isn't an equal amount of registrations;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Order matters: planned providers are added first, so the registration steps can attach
        /// to them; live registrations come before deleted ones, so deleted ones can join providers
        /// the live ones created; the final sort puts everything in date order.
        /// </summary>
        public virtual void CreateWorkpassProviders(IContractWorkpasProviderCollection contractWorkpassCollection, 
                                                    IContractWorkpassProviderCreator providerCreator, 
                                                    List<EffectiveScheduleInterval> intervals, 
                                                    List<Registration> registrations, 
                                                    List<AccountTransaction> manualTransactions, 
                                                    ViewPeriod savePeriod,
                                                    bool oncallWorkpasses)
        {
            #region Create a workpassProvider from the schedule to represent a regular planned workpass provider
            // Standard interval ids whose schedule intervals each get a planned provider of their
            // own.
            List<Int32> plannedStandardIntervalIds = new List<Int32>();
            
            // Ids come from the cached enum handler here, not from standardIntervalIdMap.
            ScheduleStandardIntervalTypeEnumHandler handler = EnumCache.Get<ScheduleStandardIntervalTypeEnumHandler>(true);

            // On-call processing builds planned providers only from on-call schedule intervals (OnCallSchedule, as
            // 038 reads them). Regular processing builds them from planned attendance (Attendence) and Break intervals.
            if (oncallWorkpasses)
            {
                plannedStandardIntervalIds.Add(handler.GetId(ScheduleStandardIntervalType.OnCallSchedule));     
            }
            else
            {

                plannedStandardIntervalIds.Add(handler.GetId(ScheduleStandardIntervalType.Attendence));
                plannedStandardIntervalIds.Add(handler.GetId(ScheduleStandardIntervalType.Break));
            }

            // Intervals of any other standard type, or with none, get no planned provider;
            // attendance providers are added before break providers.
            foreach (int plannedStandardInterval in plannedStandardIntervalIds)
                contractWorkpassCollection.AddRange(intervals.Where(i => i.IntervalStandardTypeId == plannedStandardInterval).Select(i =>
                                                            providerCreator.CreateContractWorkpassProvider(i)).ToList());
            
            #endregion

            #region Create workpass provider for registrations

            // A null list skips every registration step, the deleted registrations included.
            if (registrations != null)
            {
                // Normal-direction registrations are placed one by one, without pairing, and any
                // providers they create are visible to the pairing below.
                foreach (Registration registration in registrations.Where(r => r.Direction == RegistrationDirection.Normal && !r.IsDeleted))
                {
                    this.FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, registration);
                }

                // Holds the In registration still waiting for its Out.
                Registration inRegistration = null;
                // Registrations with explicit directions are paired in the order of the list as
                // passed in.
                foreach (Registration registration in registrations.Where(r => r.Direction != RegistrationDirection.Normal && !r.IsDeleted).ToList())
                {
                    // in registration
                    if (RegistrationDirection.In == registration.Direction && inRegistration != null)
                    {
                        // prevous in registration was not closed
                        this.FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, inRegistration);

                        // take the last
                        inRegistration = registration;

                    } // out registration
                    else if (RegistrationDirection.Out == registration.Direction && inRegistration == null)
                    {
                        // An Out with no open In has nothing to pair with and is placed alone.
                        this.FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, registration);
                    }
                    else if (inRegistration == null)
                    {
                        // Reaching here with no open In means this registration is an In, since an
                        // Out was handled just above.
                        inRegistration = registration;
                    }
                    else if (inRegistration != null)
                    {
                        // An Out closing the open In: the pair is placed together when possible.
                        Registration outRegistration = registration;
                        // With the default options this is 20 h + 4 h = 24 h; an In at 07:00 and
                        // an Out at 08:00 the next day are 25 h apart, so each is placed on its
                        // own.
                        TimeSpan outRegMaxdistance = this.GetWorkDayOptions().ExtendFrom + this.GetRegistrationOptions().RangeAfterInterval;
                        if (outRegistration.Time.Subtract(inRegistration.Time) > outRegMaxdistance)
                        {
                            /**
                             * If there is to long time from the inReg to the outReg, close them
                             */
                            this.FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, inRegistration);
                            this.FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, outRegistration);
                            inRegistration = null;
                            continue;
                        }

                        // Providers whose span overlaps the open interval between the two times;
                        // for example, a provider from 08:00 to 16:00 overlaps an In at 07:00 and
                        // an Out at 15:30.
                        IList<IContractWorkpassProvider> workpassProviders = contractWorkpassCollection.Items
                            .Where(w => w.From < outRegistration.Time && inRegistration.Time < w.To)
                            .ToList();

                        if (workpassProviders.Any())
                        {
                            // Copied to a list because it is searched twice, once for the In and
                            // once for the Out.
                            List<IContractWorkpassProvider> workpassProvidersList = workpassProviders.ToList();
                            // The overlapping provider nearest the In time by GetIntervalDistance;
                            // providers that report no distance are skipped, and if none is left
                            // the In stays open.
                            var provider =  
                                workpassProvidersList
                                    .Select(w => new { Distance = w.GetIntervalDistance(inRegistration.Time), WorkpassProvider = w })
                                        .Where(w => w.Distance != null)
                                        .OrderBy((a, b) => a.Distance.Value.CompareTo(b.Distance.Value))
                                        .Select(w => w.WorkpassProvider)
                                            .FirstOrNull();

                            if (provider != null)
                            {
                                provider.AddRegistration(inRegistration);
                                inRegistration = null;
                            }
                            // The Out is matched on its own, so it may land in a different
                            // overlapping provider than the In.
                            provider = 
                                workpassProvidersList
                                    .Select(w => new { Distance = w.GetIntervalDistance(outRegistration.Time), WorkpassProvider = w })
                                        .Where(w => w.Distance != null)
                                        .OrderBy((a, b) => a.Distance.Value.CompareTo(b.Distance.Value))
                                        .Select(w=>w.WorkpassProvider)
                                            .FirstOrNull();

                            if (provider != null)
                            {
                                provider.AddRegistration(outRegistration);
                                outRegistration = null;
                            }
                            // All providers should on duty be started on the same account time
                            if (inRegistration == null && outRegistration == null)
                            {
                                // Reached only when both sides were placed; every overlapping
                                // provider gets the earliest AccountTime among them, and the
                                // foreach casts each to ContractWorkpassProvider, so another
                                // implementation there would throw.
                                DateTime onDutyAccDate = workpassProvidersList.Select(w => w.AccountTime).Min();
                                foreach (ContractWorkpassProvider contractWorkpassProvider in workpassProvidersList)
                                {
                                    contractWorkpassProvider.AccountTime = onDutyAccDate;
                                }
                            }
                        }

                        // if both registrations are still avaiable create a new workpass provider
                        if (inRegistration != null && outRegistration != null)
                        {
                            // Neither side found a provider, so one new provider is built from the
                            // In and given the Out.
                            IContractWorkpassProvider onDutyProvider = providerCreator.CreateContractWorkpassProvider(inRegistration);
                            onDutyProvider.AddRegistration(outRegistration);
                            contractWorkpassCollection.Add(onDutyProvider);
                            inRegistration = null;
                            outRegistration = null;
                        }

                        // When only one side was placed, the other goes through
                        // FindOrCreateWorkpassProviderForRegistration and may end in a provider of
                        // its own.
                        if (inRegistration != null)
                            this.FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, inRegistration);
                        if (outRegistration != null)
                            this.FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, outRegistration);

                        // Clear the in registration in every case. If only one side of the pair
                        // was placed, the other side is placed on its own just above.
                        inRegistration = null;
                    }
                }

                #region close remaining in-registration
                // An In left open at the end of the list is placed alone.
                if (inRegistration != null)
                {
                    FindOrCreateWorkpassProviderForRegistration(providerCreator, intervals, contractWorkpassCollection, inRegistration);
                    inRegistration = null;
                };
                #endregion

                #region create a new workpass
                // Deleted registrations are handled last, so providers made from live
                // registrations can take them.
                foreach (Registration registration in registrations.Where(r => r.IsDeleted))
                {
                    // The first provider in collection order, not the nearest, whose span strictly
                    // contains the time.
                    IContractWorkpassProvider provider = contractWorkpassCollection.Items.Where(
                        w => w.From < registration.Time && registration.Time < w.To).FirstOrNull();

                    if (provider != null)
                    {
                        provider.AddRegistration(registration);
                    }
                    else
                    {
                        // Falls back to a window widened by RangeAfterRegistration on both ends;
                        // with the default 13 h, a provider from 08:00 to 16:00 takes a deleted
                        // registration at 05:00 because 08:00 < 18:00 and 05:00 < 29:00.
                        var options = this.GetRegistrationOptions();
                        provider = contractWorkpassCollection.Items.Where(
                            w => w.From < registration.Time + options.RangeAfterRegistration && registration.Time < w.To + options.RangeAfterRegistration)
                            .FirstOrNull();

                        if (provider != null)
                        {
                            provider.AddRegistration(registration);
                        }
                        else
                        {
                            // No provider is near enough, so the deleted registration gets a
                            // provider of its own.
                            var deletedProvider = providerCreator.CreateContractWorkpassProvider(registration);
                            contractWorkpassCollection.Add(deletedProvider);
                        }
                    }
                }

                #endregion create a new workpass
            }

            #endregion

            #region Create a workpass provider for the manual transactions

            if (manualTransactions != null)
            {
                // Every manual transaction gets its own provider, with no matching against
                // existing ones.
                foreach (AccountTransaction transaction in manualTransactions)
                {
                    contractWorkpassCollection.Add(providerCreator.CreateContractWorkpassProvider(transaction));
                }
            }

            #endregion Create a workpass provider for the manual transactions

            //Sorts the workpass collection by date
            contractWorkpassCollection.Sort(new IContractWorkpassProviderComparer());
        }

        /// <summary>
        /// Tries three steps in turn: the nearest non-on-call provider within RangeBeforeInterval
        /// and RangeAfterInterval (4 h each by default), else the first non-on-call provider within
        /// RangeAfterRegistration, else a new provider made from the registration and added to the
        /// collection.
        /// </summary>
        private void FindOrCreateWorkpassProviderForRegistration(IContractWorkpassProviderCreator providerCreator, List<EffectiveScheduleInterval> intervalList, IContractWorkpasProviderCollection workpassProviders, Registration registration)
        {
            var options = this.GetRegistrationOptions();

            // select the closest interval taking into account the interval distance
            var closestWorkpass =
                    workpassProviders.Items
                                .Select(w => 
                                    new {
                                        Distance = w.GetIntervalDistance(registration.Time, options.RangeBeforeInterval, options.RangeAfterInterval), 
                                        WorkpassProvider = w
                                    })
                                .Where(w => w.Distance != null && w.WorkpassProvider.IsOnCall == false)
                                .HavingMinOrDefault((a, b) => a.Distance.Value.CompareTo(b.Distance.Value));

            if (closestWorkpass != null)
            {
                closestWorkpass.WorkpassProvider.AddRegistration(registration);
            }else{
                    IContractWorkpassProvider selectedWorkpass =
                        workpassProviders.Items.Where(
                            w => w.IsWithinRegistrationDistance(registration.Time, options.RangeAfterRegistration) && w.IsOnCall == false)
                            .FirstOrNull(); 

                    if (selectedWorkpass != null)
                    {
                        selectedWorkpass.AddRegistration(registration);
                    }
                    else
                    {
                        workpassProviders.Add(providerCreator.CreateContractWorkpassProvider(registration));
                    }
            }


        }
        
        /// <summary>
        /// Hook for derived contracts, run with the built collection; the base contract does
        /// nothing here.
        /// </summary>
        public virtual void PostWorkpassCreator(List<object> helpers, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, IWorkDayCollection workdayCollection, DateTime from, DateTime to)
        {
        }

        /// <summary>
        /// The base contract adds no cost-centre providers and returns a new empty list, never
        /// null.
        /// </summary>
        public virtual List<IContractWorkpassProvider> CostCentreCalculation(List<object> helpers, List<IContractWorkpassProvider> contractWorkpassList, IContractWorkpasProviderCollection contractWorkpassCollection, IContractWorkpassProviderCreator providerCreator, List<CostCentreRegistration> costCentreRegistrations, DateTime from, DateTime to)
        {
            return new List<IContractWorkpassProvider>();
        }
    }
}
