/*
 * Builds, for one terminal, a TerminalContractGroup for each employee whose role grants the
 * terminal-register attribute, and keys each result by the employee's contract id. GetQuery runs
 * first: it needs a view start time and finds the terminal either by the context's serial number
 * or by a "getany" id parameter. It stores the OU hierarchy, the terminal's OU ids and an optional
 * account-balance query on a TerminalContractGroupEntityQuery. GetResultsInternal then walks the
 * OU tree from its root to settle grants and denials, and attaches resource memberships, time
 * account balances and contract data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class TerminalContractGroupEntityHandler : ManagedEntityHandler<object, TerminalContractGroup, ResourceFilter>
    {
        /// <summary>
        /// Throws ArgumentException when the view period has no start, and NotSupportedException
        /// when neither a terminal serial number nor a "getany" parameter is present.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            if (!QueryContext.ViewPeriod.StartSpecified)
            {
                throw new ArgumentException(Localization.GetText(Texts.StartMustBeSpecifiedForTerminalContractGroupQuery));
            }

            var query = new TerminalContractGroupEntityQuery();
            // This instant feeds every ValidAt filter, both here and in the member loads, so
            // hierarchy, histories and employments are all taken at the same moment.
            query.Time = QueryContext.ViewPeriod.Start;
            query.ViewFilter = QueryContext.ViewFilter.Current;

            int terminalId;
            if (ResourceContext.TerminalSerialNo != null)
            {
                OUHistory.Operands ouh = OUHistory.Op;
                // Each pair maps an OU to its parent as valid at Time. A null parent marks a
                // top-level OU, which the tree later hangs under long.MaxValue.
                query.OuHierarcyQuery = QueryContext.Entities.Load(ouh.Oid_OUId | ouh.Oid_parentId, ouh.ValidAt(query.Time), v => new KeyValuePair<int, int?>((int)v[0], (int?)v[1]));

                query.TerminalOuQuery = QueryContext.Entities.Load(Terminal.Op.Oid_OUId, Terminal.Op.SerialNo == ResourceContext.TerminalSerialNo.Value, v => (int)v[0]);

                // TryGetQuery may return null, and GetResultsInternal then yields no account
                // balances.
                query.AccountBalanceQuery = QueryContext.ViewFilter.TryGetQuery<AccountBalanceEntity, AccountBalance, ResourceFilter>(Resource.AccountBalance);
            }
            else if (this.Filter.HasParameters && this.Filter.Parameters.ContainsKey("getany"))
            {
                OUHistory.Operands ouh = OUHistory.Op;
                query.OuHierarcyQuery = QueryContext.Entities.Load(ouh.Oid_OUId | ouh.Oid_parentId, ouh.ValidAt(query.Time), v => new KeyValuePair<int, int?>((int)v[0], (int?)v[1]));

                // The parameter value must convert to an int, or Convert.ToInt32 throws before any
                // query is stored.
                terminalId = Convert.ToInt32(this.Filter.Parameters["getany"]);
                // Selects the OU of the terminal by this id, where the branch above matches on
                // serial number.
                query.TerminalOuQuery = QueryContext.Entities.Load<int>(Terminal.Op.Oid_OUId, null, null, terminalId, null, v => (int)v[0]);

                query.AccountBalanceQuery = QueryContext.ViewFilter.TryGetQuery<AccountBalanceEntity, AccountBalance, ResourceFilter>(Resource.AccountBalance);
            }
            else
            {
                throw new NotSupportedException();
            }

            return query;
        }

        #region Entity query

        public class TerminalContractGroupEntityQuery : EntityHandler<object, TerminalContractGroup, ResourceFilter>.EntityQuery
        {
            /// <summary>
            /// Pairs of (OU id, parent OU id or null), turned into a tree in GetResultsInternal.
            /// </summary>
            public IEnumerable<KeyValuePair<int, int?>> OuHierarcyQuery { get; set; }

            /// <summary>
            /// OU ids of the selected terminal. Only those present in the hierarchy at Time count
            /// as groups.
            /// </summary>
            public IEnumerable<int> TerminalOuQuery { get; set; }

            /// <summary>
            /// May be null when the view filter holds no account-balance query.
            /// </summary>
            public EntityHandler<AccountBalanceEntity, AccountBalance, ResourceFilter>.EntityQuery AccountBalanceQuery { get; set; }

            public DateTime Time { get; set; }

            public ViewFilterNode ViewFilter { get; set; }

            protected override IEnumerable<KeyValuePair<object, TerminalContractGroup>> GetResultsInternal()
            {
                // All top-level OUs are parented to the sentinel long.MaxValue, so there is a
                // single root. For example, pairs (3,null) and (5,3) give long.MaxValue → 3 → 5.
                Tree<long, int> ouHierarchy = this.OuHierarcyQuery.AsTree<long, int, KeyValuePair<int, int?>>(
                    k => k.Key,
                    p => p.Value == null ? long.MaxValue : p.Value.Value,
                    v => v.Key,
                    long.MaxValue);

                // Let's figure out the applicable contract groups
                List<int> groups = this.TerminalOuQuery.Where(o => ouHierarchy.ContainsKey(o)).ToList();

                // Now, load all account balances for employees that could be applicable
                ListDictionary<int, AccountBalance> accountBalanceDictionary = new ListDictionary<int, AccountBalance>();
                // Balances are grouped by resource membership id, and one id may carry several
                // balances.
                if (this.AccountBalanceQuery != null)
                {
                    foreach (KeyValuePair<AccountBalanceEntity, AccountBalance> ab in this.AccountBalanceQuery.GetResults())
                    {
                        accountBalanceDictionary.Add(ab.Key.ResourceMembershipId, ab.Value);
                    }
                }

                // Prepare list of contract information
                Dictionary<int, Object> contractInfo = new Dictionary<int, Object>();
                EntityHandler<LanvoTo.Entities.Contract, Contract, NameIdResourceFilter>.EntityQuery cq = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.Contract, Contract, NameIdResourceFilter>(Resource.Contract);
                if (cq != null)
                {
                    foreach (Contract c in cq.GetResources())
                    {
                        // Keyed by the internal id from the contract's first identifier.
                        // Dictionary.Add throws if two contracts map to the same id.
                        contractInfo.Add(c.Id[0].ToInternalId().Value, c);
                    }
                }

                // For each OU, load the group members
                // Inherited members are resolved by visiting the hierarchy in pre-order
                Dictionary<long, List<TerminalEmployeeRecord>> ouEmployeeIndex = (from em in this.LoadGroupMembers(ouHierarchy.Values, QueryContext.AttributeCache.GetIdFromAttribute(RightsAttribute.Terminal_Register)).Concat(this.LoadIndividualMembers(ouHierarchy.Values, QueryContext.AttributeCache.GetIdFromAttribute(RightsAttribute.Terminal_Register)))
                                                                                  group em by new { OU = em.Ouid == null ? long.MaxValue : em.Ouid.Value } into g
                                                                                  select g)
                                                                                  .ToDictionary(k => k.Key.OU, v => v.ToList());

                // Shared by every OU visited, so the final map holds each employee at most once,
                // as last set by the walk.
                Dictionary<int, TerminalEmployeeRecord> levelEmployees = new Dictionary<int, TerminalEmployeeRecord>();
                // Visits the sentinel root first, which holds records whose OU is null, then its
                // descendants. Records assigned at a parent are therefore seen before those of its
                // children.
                foreach (long ou in new[] { long.MaxValue }.Concat(ouHierarchy.GetDescendants(long.MaxValue, false).Select(v => (long)v)))
                {
                    List<TerminalEmployeeRecord> employees;
                    if (ouEmployeeIndex.TryGetValue(ou, out employees))
                    {
                        // Add employees on level
                        foreach (TerminalEmployeeRecord e in employees)
                        {
                            // A later grant for the same employee id replaces the earlier record,
                            // so Ouid and Contract come from the last granting level visited.
                            if (!e.Denied)
                            {
                                levelEmployees[e.Id] = e;
                            }
                        }

                        // Remove all denied people from the list
                        foreach (TerminalEmployeeRecord e in employees)
                        {
                            // Denials run after the grants of the same level, so a grant and a
                            // denial at one OU leave the employee out. For example, employee 7
                            // granted at root and denied at OU 5 is removed when OU 5 is visited;
                            // a grant at an OU visited later adds them back.
                            if (e.Denied)
                            {
                                levelEmployees.Remove(e.Id);
                            }
                        }
                    }
                }

                // Prepare the resource memberships per employment
                LanvoTo.Entities.ResourceMembership.Operands rm = LanvoTo.Entities.ResourceMembership.Op;
                // Loads resource memberships with no filter and sorts them by ascending
                // ResourceOID before grouping by employment, so the last entry in each list has
                // the highest ResourceOID.
                var resourceDict = QueryContext.Entities.Load(rm.Id | rm.Oid_OUId | rm.Oid_ResourceMembershipId | rm.Oid_ResourceMembership.Oid_EmploymentId, null, data => new ResourceMembershipRecord(data))
                    .OrderBy(v => v.ResourceOID)
                    .ToListDictionary(v => v.EmploymentId.Value);

                // Employees without an employment, without an identification or with no resource
                // membership produce no result.
                foreach (TerminalEmployeeRecord e in levelEmployees.Values.Where(e => e.EmploymentOId != null && e.Identification != null && resourceDict.ContainsKey(e.EmploymentOId.Value)))
                {
                    List<TimeAccountBalance> accountBalances = new List<TimeAccountBalance>();

                    int? resourceOID = null;
                    if (resourceDict[e.EmploymentOId.Value].Count > 0)
                    {
                        // Takes the last, and therefore highest, ResourceOID. For memberships with
                        // ResourceOIDs 12 and 40, the result id is 40.
                        resourceOID = resourceDict[e.EmploymentOId.Value][resourceDict[e.EmploymentOId.Value].Count - 1].ResourceOID;
                    }

                    // Add the account balance for all active users
                    foreach (ResourceMembershipRecord resourceRecord in resourceDict[e.EmploymentOId.Value])
                    {
                        // Only balances whose resource membership id matches one of this
                        // employment's ResourceOIDs are attached.
                        if (resourceRecord.ResourceOID.HasValue && accountBalanceDictionary.ContainsKey(resourceRecord.ResourceOID.Value))
                        {
                            foreach (TimeAccountBalance timeAccountBalance in accountBalanceDictionary[resourceRecord.ResourceOID.Value].Where(o => o is TimeAccountBalance))
                            {
                                // Deduplicates by account id. Because memberships are visited in
                                // ascending ResourceOID order, the balance from the lowest
                                // ResourceOID wins for each account.
                                if (!accountBalances.Any(o => o.Account.Id == timeAccountBalance.Account.Id))
                                {
                                    accountBalances.Add(timeAccountBalance);
                                }
                            }
                        }
                    }

                    // Create the result
                    ResourceMembership rmResult = new ResourceMembership()
                    {
                        Id = resourceOID.ToIdentifierArray(),
                        AccountBalance = accountBalances.ToArray(),
                        Employment = new Employment()
                        {
                            Id = e.EmploymentOId.ToIdentifierArray(),
                            Employee = new Employee()
                            {
                                Id = e.Id.ToIdentifierArray(),
                                Name = new EmployeeName()
                                {
                                    FirstName = e.FirstName,
                                    MiddleName = e.MiddleName,
                                    LastName = e.LastName,
                                },
                                Identification = e.Identification,
                                Signature = e.Signature,
                                EmployeeNumber = e.EmployeeNumber,
                            }
                        }
                    };

                    // IdCounter is the position of the employee's OU in the terminal's group list.
                    // It is -1 when the OU is null or is not one of those groups. Contract is null
                    // when the contract query was absent or lacked this id.
                    yield return new KeyValuePair<object, TerminalContractGroup>(e.Contract, new TerminalContractGroup()
                    {
                        IdCounter = e.Ouid == null ? -1 : groups.IndexOf(e.Ouid.Value),
                        Resources = new[] { rmResult },
                        Contract = (Contract)(contractInfo.ContainsKey(e.Contract) ? contractInfo[e.Contract] : null),
                    });
                }
            }

            /// <summary>
            /// Finds employees granted or denied the attribute through an employee group's role at
            /// one of the given OUs or at no OU. Employee history and employment must both be valid
            /// at Time.
            /// </summary>
            private IEnumerable<TerminalEmployeeRecord> LoadGroupMembers(IEnumerable<int> ous, int attributeId)
            {
                LanvoTo.Entities.EmployeeOID.Operands emp = LanvoTo.Entities.EmployeeOID.Op;
                LanvoTo.Entities.EmployeeHistory.Operands eh = emp.EmployeeHistoryByOid_EmpId;
                LanvoTo.Entities.Employment.Operands em = emp.EmploymentOIDByEmpId.EmploymentByOid_EmploymentId;
                LanvoTo.Entities.EmployeeGroup.Operands eg = emp.EmployeeGroupMembershipByEmpId.EmpGroup;
                LanvoTo.Entities.EmpGroup2OURoleAssignment.Operands egr = eg.EmpGroup2OURoleAssignmentByOid_EmpGroupId;
                LanvoTo.Entities.RoleGrantedAttribute.Operands rag = egr.Role.RoleGrantedAttributeByRoleId;

                // The record constructor reads these columns by position, so their order here must
                // stay in step with its indices 0 to 11.
                return QueryContext.Entities.Load(emp.Id | emp.FirstName | emp.MiddleName | emp.LastName |
                                                       emp.Signature | eh.Identification | eh.EmpNo | em.Id | em.ContractId | egr.Oid_OUId | rag.Denied | em.Oid_EmploymentId,
                                                       rag.AttributeId == attributeId & eh.ValidAt(this.Time) & em.ValidAt(this.Time) & (egr.Oid_OUId.In(ous) | egr.Oid_OUId.IsNull()),
                                                       data => new TerminalEmployeeRecord(data));
            }

            /// <summary>
            /// Same as LoadGroupMembers, but the role comes from the employee's direct OU
            /// assignment instead of a group. Its columns keep the same order, so both sources
            /// build the same record shape.
            /// </summary>
            private IEnumerable<TerminalEmployeeRecord> LoadIndividualMembers(IEnumerable<int> ous, int attributeId)
            {
                LanvoTo.Entities.EmployeeOID.Operands emp = LanvoTo.Entities.EmployeeOID.Op;
                LanvoTo.Entities.EmployeeHistory.Operands eh = emp.EmployeeHistoryByOid_EmpId;
                LanvoTo.Entities.Employment.Operands em = emp.EmploymentOIDByEmpId.EmploymentByOid_EmploymentId;
                LanvoTo.Entities.Employee2OURoleAssignment.Operands er = emp.Employee2OURoleAssignmentByOid_EmpId;
                LanvoTo.Entities.RoleGrantedAttribute.Operands rag = er.Role.RoleGrantedAttributeByRoleId;

                return QueryContext.Entities.Load(emp.Id | emp.FirstName | emp.MiddleName | emp.LastName |
                                                       emp.Signature | eh.Identification | eh.EmpNo | em.Id | em.ContractId | er.Oid_OUId | rag.Denied | em.Oid_EmploymentId,
                                                       rag.AttributeId == attributeId & eh.ValidAt(this.Time) & em.ValidAt(this.Time) & (er.Oid_OUId.In(ous) | er.Oid_OUId.IsNull()),
                                                       data => new TerminalEmployeeRecord(data));
            }

            private class TerminalEmployeeRecord
            {
                /// <summary>
                /// ContractId and Denied are unboxed into non-nullable types, so rows must carry
                /// values for them. Unboxing null into int or bool throws.
                /// </summary>
                public TerminalEmployeeRecord(object[] data)
                {
                    this.Id = (int)data[0];
                    this.FirstName = (string)data[1];
                    this.MiddleName = (string)data[2];
                    this.LastName = (string)data[3];
                    this.Signature = (string)data[4];
                    this.Identification = (string)data[5];
                    this.EmployeeNumber = (string)data[6];
                    this.EmploymentId = (int?)data[7];
                    this.Contract = (int)data[8];
                    this.Ouid = (int?)data[9];
                    this.Denied = (bool)data[10];
                    this.EmploymentOId = (int?)data[11];
                }

                public int Id { get; set; }

                public string FirstName { get; set; }

                public string MiddleName { get; set; }

                public string LastName { get; set; }

                public string Signature { get; set; }

                public string Identification { get; set; }

                public string EmployeeNumber { get; set; }

                private int? EmploymentId { get; set; }

                public int Contract { get; set; }

                public int? Ouid { get; set; }

                public bool Denied { get; set; }

                public int? EmploymentOId { get; set; }
            }

            private class ResourceMembershipRecord
            {
                /// <summary>
                /// Columns are read in load order: membership id, OU, resource membership id as
                /// ResourceOID, then employment id. Each is unboxed as a non-null int.
                /// </summary>
                public ResourceMembershipRecord(object[] data)
                {
                    this.Id = (int)data[0];
                    this.Ouid = (int)data[1];
                    this.ResourceOID = (int)data[2];
                    this.EmploymentId = (int)data[3];
                }

                public int Id { get; set; }

                public int? EmploymentId { get; set; }

                public int? Ouid { get; set; }

                public int? ResourceOID { get; set; }

                public int? From { get; set; }

                public int? To { get; set; }
            }
        }
        #endregion
    }
}
