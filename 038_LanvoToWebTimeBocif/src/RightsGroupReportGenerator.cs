/*
 * Builds a report of which employees hold each rights group. GetData loads employees sorted by
 * last name and rights groups sorted by name. If the selection names rights groups, it keeps only
 * those. It then places each employee under every group that one of their permissions refers to.
 * GenerateReportData writes one table per group that has members, showing each member's permitted
 * unit paths for that group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PRITANEX.Collections;
using PRITANEX.License;
using LanvoTo.Component.Reports;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public class RightsGroupReportGenerator : HeaderedReportGenerator
    {
        #region Constructors

        public RightsGroupReportGenerator(string parameter) : base(parameter)
        {
            // This text describes what the report's selection lists.
            Selection.SelectionDescription = "användare";
        }

        #endregion

        #region Overrides

        public override object GetData()
        {
            Dictionary<RightsGroup, List<Employee>> data = new Dictionary<RightsGroup, List<Employee>>();

            // The "permission/organizationalunit" string is added to the employee filter step. The
            // permissions' Rights and OrganizationalUnit are read later in this class.
            QueryContext.ViewFilter.Current.AddNext<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee).AddFromString("permission/organizationalunit");
            var eQuery = QueryContext.ViewFilter.TryGetQuery<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
            QueryContext.Commit();
            var employees = eQuery.GetResourcesOrNull().ToList().OrderBy((a, b) => a.Name.LastName.CompareTo(b.Name.LastName));

            QueryContext.ViewFilter.Current.AddNext<Role, RightsGroup, NameIdResourceFilter>(Resource.RightsGroup);
            var rQuery = QueryContext.ViewFilter.TryGetQuery<Role, RightsGroup, NameIdResourceFilter>(Resource.RightsGroup);
            QueryContext.Commit();
            var rightsGroups = rQuery.GetResourcesOrNull().ToList().OrderBy((a, b) => a.Name.CompareTo(b.Name));

            // Name filtering applies only when the selection type is RightsGroup and at least one
            // identifier is given. Names match case-insensitively, so a selection of "admin" keeps
            // a group named "Admin".
            if (Selection.Type == ReportResourceType.RightsGroup && Selection.ReportIdentifiers != null && Selection.ReportIdentifiers.Length > 0)
            {
                List<string> itemsToKeep = Selection.ReportIdentifiers.Select(o => o.ToLowerInvariant()).ToList();
                rightsGroups = rightsGroups.Where(o => itemsToKeep.Contains(o.Name.ToLowerInvariant())).ToList();
            }

            // Every remaining group gets an empty list first. Groups without members therefore
            // still appear in the dictionary and are skipped later in GenerateReportData.
            foreach (var r in rightsGroups)
            {
                data.Add(r, new List<Employee>());
            }

            foreach (var e in employees)
            {              
                foreach (var p in e.Permissions)
                {
                    // Groups are matched by name, not by object. An employee with several
                    // permissions in one group is added only once, and permissions for
                    // filtered-out groups are ignored.
                    if (data.Any(o => o.Key.Name == p.Rights.Name) && data.First(o => o.Key.Name == p.Rights.Name).Value.Contains(e) == false)
                    {
                        data.First(o => o.Key.Name == p.Rights.Name).Value.Add(e);
                    }
                }
            }

            return data;
        }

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
                  <Item id='RightsGroup' type='Repeater'>
                    <Item id='Resources_*' type='Table'>
                      <Column Width='40' />
                      <Column Width='15' /> 
                      <Column Width='120' />                      
                    </Item>
                  </Item>
                </ReportLayout>
                ";
            }
        }

        public override string ReportName { get { return "Rolltilldelningar"; } }

        public override XmlReportData GetReportData()
        {
            // Only the Company and Name headers are filled here.
            var data = GetData();

            XmlReportData report = new XmlReportData();
            XmlPageHeader pageHeader = new XmlPageHeader("PageHeader");
            pageHeader.AddHeader(new XmlReportHeader { Id = "Company", Value = LicenseRuntimeCaller.LicensedCustomer.CustomerName });
            pageHeader.AddHeader(new XmlReportHeader { Id = "Name", Value = GetReportTitle(data) });
            report.AddPageHeader(pageHeader);

            GenerateReportData(report, data);

            return report;
        }

        public override void GenerateReportData(XmlReportData report, object data)
        {
            var employeeWithPermissionList = (Dictionary<RightsGroup, List<Employee>>)data;

            int number = 1;
            // Groups with no employees are skipped. number advances only for emitted tables, so
            // the Resources_n ids stay consecutive.
            foreach (var item in employeeWithPermissionList.Where(o => o.Value.Count > 0))
            {
                XmlReportTable table = new XmlReportTable(string.Format("Resources_{0}", number), new[]
                    {
                        item.Key.Name,
                        "Anst #",
                        "Organisationsenhet"
                    }); 
                // Rows keep the last-name order from GetData. The third column lists only the
                // employee's permissions for this group.
                table.Row = item.Value.Select(o => new XmlReportTableRow()
                    {
                        column = new[]
                            {
                                o.Name.Format()
                            }.Append(o.EmployeeNumber)
                            .Append(FormatPermissions(o.Permissions.Where(p => p.Rights.Name == item.Key.Name)))
                            .ToList()
                            .ToArray()
                    }).ToList().ToArray();

                report.AddTable(table);

                number++;
            }
        }

        private string GetUnitPath(OrganizationalUnit ou)
        {
            // Joins the unit's Path with hyphens and then appends the unit name, so a Path of A
            // and B under name C becomes "A-B-C".
            return ou.Path.JoinString("-") + "-" + ou.Name;
        }

        private string FormatPermissions(IEnumerable<Permission> permissions)
        {
            string value = "";
            foreach (var p in permissions)
            {
                // One global permission makes the whole cell "Global", discarding any paths
                // already added.
                if (p.IsGlobal)
                {
                    return "Global";
                }

                // Each unit path ends with a comma and a newline, including the last. No
                // permissions gives an empty cell.
                value += GetUnitPath(p.OrganizationalUnit) + "," + Environment.NewLine;
            }
            return value;
        }

        #endregion
    }
}
