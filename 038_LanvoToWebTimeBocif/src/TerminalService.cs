/*
 * Handles terminal records, creating, reading, updating and deleting them, with each call running
 * inside a query context bound to an organization and view period. Reads build a tree of
 * view-filter nodes under the terminal resource and then take that resource's query results. The
 * children in the tree, such as software, contract groups, contracts and registration reasons,
 * decide which related data is loaded. Serial-number lookups share a process-wide static cache
 * that holds one fully loaded terminal and a flag saying whether its contract data is current.
 * GetAnyTerminal can clear that flag before it delegates to the serial-number lookup. Writes open
 * a transaction and commit the query context before the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Rule.Helpers;
using LanvoTo.Transformations;
using PRITANEX.Shared.Orm;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public class TerminalService : BocifService, ITimeRTerminalService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ITerminalService";

        public TerminalService()
            : base(ServiceUri)
        {
        }

        #region TimeRTerminalCache class

        /// <summary>
        /// Because the class is static, its single cached terminal and its flag are shared by every
        /// TerminalService instance and every call in the process. They are not kept per
        /// organization or per period.
        /// </summary>
        static class TimeRTerminalCache
        {
            const int LifeSpan = 2;

            /// <summary>
            /// False means the cached contract groups must be reloaded on the next serial-number
            /// lookup. GetAnyTerminal with forceUpdate sets it false, and GetTerminalBySerialNo
            /// sets it true after loading.
            /// </summary>
            public static bool IsContractUpToDate
            {
                get { return _isContractUpToDate; }
                set { _isContractUpToDate = value; }
            }

            public static TimeRTerminal TimeR
            {
                get
                {
                    if (_timeR != null)
                    {
                        return _timeR;
                    }

                    return null;
                }

                set
                {
                    _timeR = value;
                    _lastUpdate = DateTime.Now;
                }
            }

            static TimeRTerminal _timeR = null;
            static bool _isContractUpToDate = false;
            static DateTime _lastUpdate;
        }
        #endregion

        protected override void OnStart()
        {
        }

        public TimeRTerminal CreateTerminal(OrganizationIdentifier oid, Identifier parentOuIdentifier, TimeRTerminal terminal, ViewPeriod period)
        {
            int newTerminalId;
            using (QueryContext.Create(this, oid, period, "TerminalService.CreateTerminal"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // The parent unit must resolve to an internal id. Otherwise the
                    // ArgumentException is thrown before anything is written or committed.
                    int? restId = parentOuIdentifier.ToInternalId();
                    if (!restId.HasValue)
                        throw new ArgumentException("Organizational unit not specified.");

                    // This overwrites whatever unit the caller's terminal object carried with one
                    // holding only the resolved id, so the terminal is created under
                    // parentOuIdentifier.
                    terminal.OrganizationalUnit = new OrganizationalUnit() { Id = restId.ToIdentifierArray() };
                    newTerminalId = Resource.Terminal.Create(terminal);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                    return new TimeRTerminal() { Id = newTerminalId.ToIdentifierArray() };
                }
            }
        }

        public TimeRTerminal GetTerminal(OrganizationIdentifier oid, Identifier terminalId, ViewPeriod period)
        {
            ViewFilterNode parent;

            using (QueryContext.Create(this, oid, period, "TerminalService.GetTerminal"))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // Only internal ids are handled here. Any other identifier ends the call with
                    // an exception before a filter is built.
                    int? internalId = terminalId.ToInternalId();
                    if (!internalId.HasValue)
                        throw new NotImplementedException("External identifiers are not yet implemented for Terminals.");

                    // The terminal node is filtered to the one id. The children added below bring
                    // back both software kinds and contract groups, along with their contracts and
                    // registration reason groups.
                    parent = QueryContext.ViewFilter.Root.AddNext(Resource.Terminal, (f => f.Id == internalId));

                    parent.AddNext(Resource.TerminalOsSoftware);
                    parent.AddNext(Resource.TerminalAppSoftware);
                    parent.AddNext<object, TerminalContractGroup, ResourceFilter>(Resource.TerminalContractGroup)
                          .AddNext(Resource.Contract)
                          .AddNext(Resource.RegistrationReasonGroup);

                    return QueryContext.ViewFilter.TryGetQuery(Resource.Terminal).GetResources().FirstOrNull();
                }
            }
        }

        public TimeRTerminal GetAnyTerminal(OrganizationIdentifier oid, ViewPeriod period, bool forceUpdate)
        {
            int serialNo = 0;

            using (QueryContext.Create(this, oid, period, "TerminalService.GetAnyTerminal", true))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // Clearing the shared flag here makes the delegated GetTerminalBySerialNo
                    // reload contract data even when a terminal is already cached.
                    if (forceUpdate)
                        TimeRTerminalCache.IsContractUpToDate = false;

                    // The first terminal entity the load returns is used. If there is none, the
                    // method returns null.
                    var terminal = QueryContext.Entities.Terminal.Load().FirstOrNull();
                    if (terminal == null)
                        return null;

                    serialNo = terminal.SerialNo;
                }
            }

            // This runs after this method's context and batch are disposed, and the delegate opens
            // its own context and batch.
            return GetTerminalBySerialNo(oid, serialNo, period);
        }

        public TimeRTerminal GetTerminalBySerialNo(OrganizationIdentifier oid, int serialNo, ViewPeriod period)
        {
            ViewFilterNode parent;

            using (QueryContext.Create(this, oid, period, "TerminalService.GetTerminalBySerialNo", true))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    // The raw entity load acts as an existence check: an unknown serial number
                    // returns null before the cache is read or filled.
                    var terminal = QueryContext.Entities.Terminal.Load(o => o.SerialNo == serialNo).FirstOrNull();
                    if (terminal == null)
                        return null;

                    TimeRTerminal timeR = TimeRTerminalCache.TimeR;
                    
                    // On an empty cache, the full tree is built. Under the terminal go both
                    // software kinds and the contract groups. Each group gets its account balance
                    // and contract, and each contract gets its rules and its reasons, down to
                    // registration reason groups and registration reasons.
                    if (timeR == null)
                    {
                        parent = QueryContext.ViewFilter.Root.AddNext(Resource.Terminal, f => f.SerialNo == serialNo);
                        parent.AddNext(Resource.TerminalOsSoftware);
                        parent.AddNext(Resource.TerminalAppSoftware);
                        ViewFilterNode contractNode = parent.AddNext<object, TerminalContractGroup, ResourceFilter>(Resource.TerminalContractGroup);
                        contractNode.AddNext(Resource.AccountBalance);
                        ViewFilterNode contract = contractNode.AddNext(Resource.Contract);
                        ViewFilterNode regReasonGroups = contract.AddNext(Resource.ContractReason)
                            .AddNext(Resource.RegistrationReasonGroup);
                        regReasonGroups.AddNext(Resource.RegistrationReason);
                        contract.AddNext(Resource.ContractRule);

                        TimeRTerminal timeRTerminal = QueryContext.ViewFilter.TryGetQuery(Resource.Terminal).GetResources().FirstOrNull();
                        // The loaded terminal, which may be null, becomes the cache entry and the
                        // flag is set, so later calls take the cheaper branch below. A null entry
                        // sends the next call down this full-load path again.
                        TimeRTerminalCache.TimeR = timeRTerminal;
                        TimeRTerminalCache.IsContractUpToDate = true;
                        return timeRTerminal;
                    }
                    else
                    {
                        // On a cache hit, the terminal node gets no software children. Its
                        // software fields can only come from the cached terminal.
                        parent = QueryContext.ViewFilter.Root.AddNext(Resource.Terminal, f => f.SerialNo == serialNo);

                        // The contract subtree, the same as in the full load, is added only when
                        // the flag says the cached contract data is stale.
                        if (!TimeRTerminalCache.IsContractUpToDate)
                        {
                            ViewFilterNode contractNode = parent.AddNext<object, TerminalContractGroup, ResourceFilter>(Resource.TerminalContractGroup);
                            contractNode.AddNext(Resource.AccountBalance);
                            ViewFilterNode contract = contractNode.AddNext(Resource.Contract);
                            ViewFilterNode regReasonGroups = contract.AddNext(Resource.ContractReason)
                                .AddNext(Resource.RegistrationReasonGroup);
                            regReasonGroups.AddNext(Resource.RegistrationReason);
                            contract.AddNext(Resource.ContractRule);
                        }

                        TimeRTerminal res = QueryContext.ViewFilter.TryGetQuery(Resource.Terminal).GetResources().FirstOrNull();

                        if (res != null)
                        {
                            // When stale, res holds fresh contract groups, so it takes the
                            // software fields from the cache and the cache takes its groups. When
                            // current, res takes the cached groups. For example, after
                            // GetAnyTerminal with forceUpdate true, this call reloads contracts;
                            // the next call loads only the terminal and reuses them.
                            if (!TimeRTerminalCache.IsContractUpToDate)
                            {
                                TimeRTerminalCache.IsContractUpToDate = true;
                                res.PrimaryApplication = timeR.PrimaryApplication;
                                res.PrimaryOperatingSystem = timeR.PrimaryOperatingSystem;
                                res.SecondaryApplication = timeR.SecondaryApplication;
                                res.SecondaryOperatingSystem = timeR.SecondaryOperatingSystem;
                                timeR.ContractGroups = res.ContractGroups;
                            }
                            else
                            {
                                res.ContractGroups = timeR.ContractGroups;
                            }
                        }

                        return res;
                    }
                }
            }
        }

        public TimeRTerminal[] GetTerminals(OrganizationIdentifier oid, Identifier[] terminalIds, ViewPeriod period)
        {
            // The default include names the two software resources joined by '|', so plain
            // listings carry software but no contract data.
            return GetTerminalsWithIncludeInternal(oid, terminalIds, period, "TerminalOsSoftware|TerminalAppSoftware");
        }

        private TimeRTerminal[] GetTerminalsWithIncludeInternal(OrganizationIdentifier oid, Identifier[] terminalIds, ViewPeriod period, string include)
        {
            ViewFilterNode node;

            using (QueryContext.Create(this, oid, period, "TerminalService.GetTerminalsWithIncludeInternal"))
            {
                using (QueryContext.Entities.Database.BeginBatch())
                {
                    List<TimeRTerminal> terminals = null;
                    terminals = new List<TimeRTerminal>();

                    // A null id array lists every terminal with the include applied. Otherwise
                    // each id gets its own query.
                    if (terminalIds == null)
                    {
                        node = QueryContext.ViewFilter.Root.AddNext(Resource.Terminal);
                        node.AddFromString(include);

                        var query = QueryContext.ViewFilter.TryGetQuery(Resource.Terminal);
                        terminals = new List<TimeRTerminal>(query.GetResources());
                    }
                    else
                    {
                        foreach (Identifier id in terminalIds)
                        {
                            int? internalId = id.ToInternalId();
                            if (!internalId.HasValue)
                                throw new NotImplementedException("External identifiers are not yet implemented for Terminals.");

                            // Each id gets one filtered terminal node, and an id with no match is
                            // skipped. For example, ids 5 and 9 with only 5 stored give a
                            // one-element array.
                            node = QueryContext.ViewFilter.Root.AddNext(Resource.Terminal, (t => t.Id == internalId));
                            node.AddFromString(include);
                            var query = QueryContext.ViewFilter.TryGetQuery(Resource.Terminal);
                            var res = query.GetResources().FirstOrNull();
                            if (res != null)
                                terminals.Add(res);
                            // Clearing removes this id's terminal node, so the next id's query is
                            // built from an empty root and not alongside the previous filter.
                            QueryContext.ViewFilter.Clear();
                        }
                    }

                    return terminals.ToArray();
                }
            }
        }

        public TimeRTerminal[] GetTerminalsWithInclude(OrganizationIdentifier oid, TerminalIdentifier[] ids, ViewPeriod period, string include)
        {
            ViewFilterNode node;

            using (QueryContext.Create(this, oid, period, "TerminalService.GetTerminalsWithInclude"))
            {
                List<TimeRTerminal> terminals = new List<TimeRTerminal>();

                foreach (TerminalIdentifier id in ids)
                {
                    // An item that is an Identifier is matched against the terminal id. Any other
                    // item is cast to int and matched against the serial number.
                    node = QueryContext.ViewFilter.Root.AddNext(Resource.Terminal, (f =>
                        (id.Item is Identifier ? f.Id == (Identifier)id.Item : f.SerialNo == (int)id.Item)));

                    node.AddFromString(include);
                    terminals.AddRange(QueryContext.ViewFilter.TryGetQuery(Resource.Terminal).GetResources());
                }

                return terminals.ToArray();
            }
        }

        public void UpdateTerminal(OrganizationIdentifier oid, Identifier terminalId, TimeRTerminal terminal, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "TerminalService.UpdateTerminal"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // An id already on the terminal object wins, and terminalId only fills an
                    // empty one. For example, terminalId 7 with terminal.Id null sets Id to a
                    // one-element array holding 7.
                    if (terminalId != null && terminal.Id == null)
                        terminal.Id = new[] { terminalId };

                    Resource.Terminal.Update(terminal);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }

        public void DeleteTerminal(OrganizationIdentifier oid, TimeRTerminal terminal, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "TerminalService.DeleteTerminal"))
            {
                using (QueryContext.Entities.Database.BeginTransaction())
                {
                    // The whole terminal object goes to Delete, followed by the context and
                    // database commits in the usual order.
                    Resource.Terminal.Delete(terminal);

                    QueryContext.Commit();
                    QueryContext.Entities.Database.Commit();
                }
            }
        }
    }
}
