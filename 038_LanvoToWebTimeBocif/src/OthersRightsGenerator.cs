using System;
using System.Security;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using PRITANEX.Localization;
using PRITANEX.License;
using PRITANEX.Collections;

using PRITANEX.Shared.Orm;

using LanvoTo.Component.Reports;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
	public class OthersRightsGenerator : HeaderedReportGenerator
	{
		public OthersRightsGenerator(string parameter) : base(parameter)
		{ }

		protected override string LayoutDocumentXml
		{
			get
			{
				return @"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>                
                <Item id='PageHeader'>
                  <Item id='Company' type='Header' />
                  <Item id='Name' type='Header' />
                  <Item id='Period' type='Header' />
                </Item>
                <Item id='Resources' type='Table'>
					<Column Width='30' />
					<Column Width='95' />                      
					<Column Width='50' />
                </Item>             
                </ReportLayout>
                ";
			}
		}

		public override string ReportName
		{
			get { return "Personuppgifter rättigheter"; }
		}

		public override object GetData()
		{
			return Selection.GetResourceMemberships("employment/employee", true);
		}

		/// <summary>
		/// Fetches the effective rights of the given organizational unit. This is done by
		/// gathering the organizational unit's historic parent units and their effective
		/// rights. Each such set is intersected with the time period of the historic unit,
		/// and the result summed (unioned). This is then unioned with the units own rights,
		/// intersected with the given period, which is the minimum and maximum value for
		/// recursive invocations (or actuall period).
		/// </summary>
		/// <param name="ouid">Identifier of organizational unit for which to fetch rights.</param>
		/// <param name="globalRights">Set of global rights. This is the initial value and used
		/// as bottom accumulator.</param>
		/// <param name="units">Dictionary of unit information, containing temporal rights of
		/// organizational units and their parent unit information.</param>
		/// <param name="path">Stack of organizational units to track the current path in the
		/// organizational unit tree. Used to detect circular dependencies in the unit tree.</param>
		/// <param name="from">The time when the expression is considered to be effective.</param>
		/// <param name="to">The time until which the expression is considered to be effective.
		/// </param>
		private TemporalRightsSet GetOrganizationalUnitRights(
			int ouid, TemporalRightsSet globalRights,
			Dictionary<int, TemporalRightsCache.TemporalUnitRights> units, Stack<int> path,
			DateTime from, DateTime to)
		{
			// The path is shared across the whole recursion; meeting a unit already on it means
			// the parent chain loops back on itself.
			if(path == null) path = new Stack<int>();
			else if(path.Contains(ouid))
				throw new CircularDependencyException("Circular reference in organizational unit tree.");
			try
			{
				path.Push(ouid);
				TemporalRightsCache.TemporalUnitRights unit;
				// Throws if the unit has no history entry, because units is filled only from
				// OUHistory.
				unit = units[ouid];
				TemporalRightsSet parentRights;
				// A history entry with no parent stands for the top of the tree and contributes
				// the global rights limited to that entry's period.
				parentRights = TemporalRightsSet.Union(
					(from p in unit.Parents
					 select p.ParentId.HasValue ? GetOrganizationalUnitRights(
					 	p.ParentId.Value, globalRights, units, path, p.From, p.To) :
					 	globalRights.Intersect(p.From, p.To)), null, ouid);
				return parentRights.Sum(new TemporalRightsSet(unit.Rights.Intersect(from, to)));
			}
			finally
			{
				// Popping in finally keeps the path matching the current chain even when a lookup
				// or the cycle check throws.
				path.Pop();
			}
		}

		public struct RowResource
		{
			public bool read;
			public bool update;
			public ResourceMembership resource;


		}
		private object GetResources()
		{
			var resources = new List<RowResource>();
			var organizations = (from o in Selection.GetResourceMemberships("employment/employee", true)
								 where o.OrganizationalUnit.Id.ToInternalId().HasValue
								 select o.OrganizationalUnit.Id.ToInternalId().Value).ToList();

			// The unit ids are collected before this switch, so the second call reads the same
			// selection as organizations rather than employees.
			Selection.Type = ReportResourceType.Organization;
			var employees = Selection.GetResourceMemberships("employment/employee", true);

			var ouHistory = QueryContext.Entities.OUHistory.Load(
					o => o.Oid_OUId | o.Oid_parentId | o.From | o.To, null, null, null, null,
					d => new { Id = (int)d[0], Parent = (int?)d[1], From = (DateTime?)d[2], To = (DateTime?)d[3] }).ToList();
			
			foreach(var employee in employees)
			{
				// Role assignments are found by login name, so employees without a login are never
				// listed.
				if(employee.Employment.Employee.Login.LoginName != null)
				{
					var attributeValueColumns = QueryContext.Entities.Employee2OURoleAssignment.Load(
						o => o.Oid_OUId | o.Role.RoleGrantedAttributeByRoleId.AttributeId | o.Role.RoleGrantedAttributeByRoleId.Denied,
						o => o.Oid_Emp.LoginName == employee.Employment.Employee.Login.LoginName, null, null,
						d => new { Ou = (int?)d[0], Attribute = (int)d[1], Denied = (bool)d[2] });

					var attributeIndex = attributeValueColumns.Index(a =>
						a.Ou.HasValue ? (long)a.Ou.Value : long.MaxValue);

					// Assignments without a unit are indexed under long.MaxValue, so
					// Get(long.MaxValue, ...) returns the global rights; a unit with no
					// assignments gets Rights.Empty.
					Rights Get(long ou, bool denied)
					{
						if(!attributeIndex.ContainsKey(ou)) return Rights.Empty;
						return Rights.Create(attributeIndex[ou],
							a => a.Denied == denied, a => new int?(a.Attribute));
					}
					var globalRights = new TemporalRights(
						null, null, Get(long.MaxValue, false), Get(long.MaxValue, true));
					var units = new Dictionary<int, TemporalRightsCache.TemporalUnitRights>();
					TemporalRightsCache.TemporalUnitRights unit;
					// Rights and parent history are rebuilt for every employee, since the unit
					// rights come from that employee's own role assignments.
					foreach(var h in ouHistory)
					{
						if(!units.TryGetValue(h.Id, out unit))
							units[h.Id] = unit = new TemporalRightsCache.TemporalUnitRights(
								Get(h.Id, false), Get(h.Id, true));
						unit.AddHistory(h.Parent, h.From, h.To);
					}
					var read = false; var update = false;
					// An employee counts as having read or update if the right is effective in any
					// one of the selected units; once a flag is true it stays true.
					foreach(var o in organizations)
					{
						// A null path starts a fresh cycle check for each unit, and the full
						// DateTime range means the unit's own rights are not narrowed in time at
						// the top level.
						var effective = GetOrganizationalUnitRights(
							o, new TemporalRightsSet(globalRights), units, null,
							DateTime.MinValue, DateTime.MaxValue);
						
						if(!read) read = effective.EffectiveRights[RightsAttribute.Read];
						if(!update) update = effective.EffectiveRights[RightsAttribute.Update];
					}

					// Employees with neither right are left out of the report.
					if(read || update)
					{
						resources.Add(new RowResource { read = read, update = update, resource = employee });
					}
				}
			}

			// One row is kept per employment id; Value assumes every listed employment has an
			// internal id.
			return resources.DistinctOrNull((r) => r.resource.Employment.Id.ToInternalId().Value);

		}
		public override XmlReportData GetReportData()
		{
			var data = GetData();
			var xrd = new XmlReportData();

			var comparison = this.Selection.SortComparison;
			var pageHeader = new XmlPageHeader("PageHeader");
			foreach (var header in new[]
			{					
				new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName },
				new XmlReportHeader { Id = "Name", Value = GetReportTitle(data)},
				new XmlReportHeader { Id = "Period", Value = Localization.GetText(Texts.Report_PeriodPrefix) + " " + FormatPeriod(this.ReportPeriod)},
			})
				pageHeader.AddHeader(header);
			xrd.AddPageHeader(pageHeader);

			// GetResources returns an object, so the cast assumes it is a sequence of RowResource;
			// rows are not sorted by SortComparison here.
			var sortedResources = (IEnumerable<RowResource>)this.GetResources();

			var table = new XmlReportTable("Resources",
				             new[]
				             {
				             	Localization.GetText(Texts.Report_Employeeno_Short),
				             	Localization.GetText(Texts.Report_Name),
				             	Localization.GetText(Texts.Report_Rights)
				             });

			table.Row = sortedResources.Select(a => new XmlReportTableRow
			                                        {
			                                        	column =
			                                        		new[]
			                                        		{
			                                        			a.resource.Employment.Employee.EmployeeNumber,
			                                        			a.resource.Employment.Employee.Name.Format(),

			                                        			a.read ? a.update ? "Läsa, Uppdatera" : "Läsa" : a.update ? "Uppdatera" : ""
			                                        		}.ToArray()
			                                        	
			                                        }).ToArray();

			xrd.AddTable(table);

			return xrd;
		}
	}
}
