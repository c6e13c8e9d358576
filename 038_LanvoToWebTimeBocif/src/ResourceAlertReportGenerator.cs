/*
 * Builds an alert table of selected workday intervals, one row per interval. Each row shows the
 * employee, the interval date, a message and, when approved, who approved it and when. GetData
 * fetches memberships with employee and workday interval administration data. GenerateReportData
 * flattens each membership's workdays into intervals, keeps those accepted by the virtual
 * WorkdayIntervalFilter and writes them under the virtual Headers. The base class selects absence,
 * absent and invalid intervals. The doctor's note subclass overrides only the name, filter and
 * headers, and reuses the row building and layout.
 */
#region

using System;
using System.Data;
using System.Resources;
using System.Collections.Generic;
using System.Linq;

using LanvoTo;
using LanvoTo.Component.Reports;
using PRITANEX.Collections;
using LanvoTo.Transformations;

#endregion
namespace LanvoTo.WebTime.Bocif
{
    #region

    using System;
    using System.Data;
    using System.Resources;
    using System.Collections.Generic;
    using System.Linq;

    using LanvoTo;
    using LanvoTo.Component.Reports;
    using LanvoTo.Transformations;

    using PRITANEX.Collections;
    using PRITANEX.Localization;

    #endregion

    /// <summary>
    /// Implements a report that lists the absent, absence and invalid workday intervals
    /// of each resource in the organization together with their approval.
    /// </summary>
    public class ResourceAlertReportGenerator : HeaderedReportGenerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceAlertReportGenerator"/> class.
        /// </summary>
        /// <param name="parameter">The parameter. Unused.</param>
        public ResourceAlertReportGenerator(string parameter) : base(parameter) { }

        protected override string LayoutDocumentXml
        {
            get
            {
                // Five columns, one for each header text and each cell built in
                // GenerateReportData.
                return @"<?xml version='1.0' encoding='utf-8'?>
                 <ReportLayout>
                  <Item id='PageHeader'>
                    <Item id='Company' type='Header' />
                    <Item id='Name' type='Header' />
                    <Item id='Period' type='Header' />
                  </Item>
                  <Item id='Resources' type='Table'>
                    <Column Width='15' />
                    <Column Width='42' />
                    <Column Width='18' />
                    <Column Width='50' />
                    <Column Width='50' />
                  </Item>
                </ReportLayout>
                ";
            }
        }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public override string ReportName
        {
            get
            {
                return Localization.GetText(Texts.Report_AlertReport);
            }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public override object GetData()
        {
            // The path string lists employment/employee and
            // workday/workdayinterval/workdayintervaladministration, which are the relations
            // GenerateReportData reads.
            return Selection.GetResourceMemberships("employment/employee|workday/workdayinterval/workdayintervaladministration");
        }

        /// <summary>
        /// Override this to change which intervals produce rows. The default accepts intervals
        /// whose status is Absence or Absent, or that are flagged invalid.
        /// </summary>
        protected virtual Func<WorkdayInterval, bool> WorkdayIntervalFilter
        {
            get 
            {
                return wi => wi.Status == WorkdayStatus.Absence ||
                            wi.Status == WorkdayStatus.Absent ||
                            wi.IsInvalid;
            }
        }

        /// <summary>
        /// Must return five texts, matching the five layout columns and the five cells in each row.
        /// </summary>
        protected virtual string[] Headers
        {
            get 
            {
                return new[] { 
                        Localization.GetText(Texts.Report_Employeeno_Short), 
                        Localization.GetText(Texts.Report_Name),
                        Localization.GetText(Texts.Report_Date), 
                        Localization.GetText(Texts.Report_Alert), 
                        Localization.GetText(Texts.Report_Approved)
                    };
            }
        }

        public override void GenerateReportData(XmlReportData report, object data)
        {
            // A membership with several matching intervals yields several rows, in workday order
            // and then interval order. A membership with no matching intervals yields no row.
            var resources = from r in ((IEnumerable<ResourceMembership>)data)
                            from wi in r.Workdays.SelectMany(wd => wd.WorkdayIntervals).Where(WorkdayIntervalFilter)
                            select new
                            {
                                // Invalid intervals show a fixed localized text instead of their
                                // violation description and never count as approved, because
                                // IsApproved is false whenever IsInvalid is true. Without an
                                // approval, ApprovalDate is DateTime.MinValue. ApprovedBy is null
                                // unless the approval has an approver with an employee.
                                EmployeeNumber = r.Employment.Employee.EmployeeNumber,
                                Name = r.Employment.Employee.Name,
                                Date = wi.Time,
                                Text = wi.IsInvalid ? Localization.GetText(Texts.WorkdayIntervalInvalid) : wi.ViolationDescription,
                                IsApproved = !wi.IsInvalid && wi.Administration.Approval != null ? wi.Administration.Approval.IsFulfilled : false,
                                ApprovalDate = wi.Administration.Approval != null ? wi.Administration.Approval.Time : DateTime.MinValue,
                                ApprovedBy = wi.Administration.Approval != null && wi.Administration.Approval.Approver != null && wi.Administration.Approval.Approver.Employee != null ? wi.Administration.Approval.Approver.Employee.Name : null
                            };
            // Dates are written as yyyy-MM-dd. The last cell is empty unless IsApproved is true;
            // otherwise it holds the approval date, the localized 'by' text and the approver's
            // formatted name.
            report.AddTable(new XmlReportTable("Resources", Headers) { Row = resources.Select(a => new XmlReportTableRow() { column =new[] {  a.EmployeeNumber, 
                                                                                                                                              a.Name.Format(), 
                                                                                                                                              a.Date.ToString("yyyy-MM-dd"),
                                                                                                                                              a.Text, 
                                                                                                                                              a.IsApproved ? a.ApprovalDate.ToString("yyyy-MM-dd") + " " + Localization.GetText(Texts.Report_By) + " " + a.ApprovedBy.Format() : string.Empty
                                                                                                                                      }
                                                                                          }).ToList().ToArray()
            });
        }
    }


        /// <summary>
    /// Implements a report that lists the doctor's note violations
    /// of each resource in the organization.
    /// </summary>
    public class OrganizationalUnitDoctorsNoteReportGenerator : ResourceAlertReportGenerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationalUnitDoctorsNoteReportGenerator"/> class.
        /// </summary>
        /// <param name="parameter">The parameter. Unused.</param>
        public OrganizationalUnitDoctorsNoteReportGenerator(string parameter) : base(parameter) { }

        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public override string ReportName
        {
            get
            {
                // The name is a fixed string rather than a text looked up through Localization.
                return "Läkarintygslista";
            }
        }

        /// <summary>
        /// Replaces the last two headings with message and received. The cells are still filled by
        /// the base GenerateReportData with the interval text and approval details.
        /// </summary>
        protected override string[] Headers
        {
            get 
            {
                return new[] { 
                        Localization.GetText(Texts.Report_Employeeno_Short), 
                        Localization.GetText(Texts.Report_Name),
                        Localization.GetText(Texts.Report_Date), 
                        Localization.GetText(Texts.Report_Message), 
                        Localization.GetText(Texts.Report_Received)
                    };
            }
        }

        /// <summary>
        /// Only intervals whose violation type is set and equals DoctorsNoteViolation produce rows.
        /// Because &amp;&amp; short-circuits, ViolationType is compared only when
        /// ViolationTypeSpecified is true.
        /// </summary>
        protected override Func<WorkdayInterval, bool> WorkdayIntervalFilter
        {
            get 
            {
                return wi => wi.ViolationTypeSpecified &&
                             wi.ViolationType == WorkdayViolationType.DoctorsNoteViolation;
            }
        }
    }
}
