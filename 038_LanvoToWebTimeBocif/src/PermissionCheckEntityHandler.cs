/*
 * Reports which of a requested set of rights an employee holds. GetQuery takes the employee from
 * the employeeid filter parameter or from the current authorization, then splits the
 * comma-separated attributes parameter. It evaluates each recognized right at once and stores the
 * results in a query object that only replays them. A missing employee, missing attributes, or no
 * recognized attribute all yield EmptyQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;
using LanvoTo.Component;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class PermissionCheckEntityHandler : ManagedEntityHandler<object, PermissionCheck, IdentifierResourceFilter>
    {
        public override EntityQuery GetQuery()
        {
            string employeeId;

            // An explicit employeeid parameter takes precedence over the logged-in employee.
            if (Filter.HasParameters && Filter.Parameters.ContainsKey("employeeid"))
            {
                employeeId = Filter.Parameters["employeeid"];
            }
            else if (Authorization.CurrentEmployeeId != null)
            {
                employeeId = Authorization.CurrentEmployeeId.ToString();
            }
            else
            {
                return EmptyQuery;
            }

            string[] attributes;

            if (Filter.Parameters.ContainsKey("attributes"))
            {
                attributes = Filter.Parameters["attributes"].Split(new[] { ',' });
            }
            else
            {
                return EmptyQuery;
            }

            var query = new PermissionCheckEntityQuery
            {
                PermissionChecks = new List<PermissionCheck>()
            };

            foreach (var attribute in attributes)
            {
                try
                {
                    // Parsing ignores case. An unknown name throws ArgumentException, and the
                    // catch below turns that into a skipped attribute. Enum.Parse also accepts
                    // numeric strings, so IsDefined drops numbers that match no member.
                    var rightsAttribute = (RightsAttribute)Enum.Parse(typeof(RightsAttribute), attribute, true);
                    if (Enum.IsDefined(typeof(RightsAttribute), rightsAttribute))
                    {
                            // Each check runs now, so the result reflects the moment GetQuery is
                            // called. Repeating an attribute in the list yields repeated entries.
                            query.PermissionChecks.Add(
                                new PermissionCheck
                                {
                                    EmployeeId = new[] { new Identifier("PermissionCheckEntityHandler", employeeId) },
                                    RightsAttribute = rightsAttribute,
                                    RightsAttributeSpecified = true,
                                    HasPermission = Authorization.TryAssertEmployeeRight(Convert.ToInt32(employeeId), rightsAttribute),
                                    HasPermissionSpecified = true
                                }                            );
                    }
                }
                catch (ArgumentException)
                { }
            }

            if (!query.PermissionChecks.Any())
            {
                return EmptyQuery;
            }

            return query;
        }

        public class PermissionCheckEntityQuery : EntityQuery
        {
            public List<PermissionCheck> PermissionChecks { get; set; }

            protected override IEnumerable<KeyValuePair<object, PermissionCheck>> GetResultsInternal()
            {
                // The results have no key, so every pair carries null as its key.
                return PermissionChecks.Select(o => new KeyValuePair<object, PermissionCheck>(null, o));
            }
        }
    }
}
