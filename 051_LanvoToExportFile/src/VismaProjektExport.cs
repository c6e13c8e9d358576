/*
 * Writes a list of projects as an XML project time report, with one Employee element per employee
 * and one Time element per time transaction. RunExport builds the ProjectTimeReport root and its
 * TimeData period from VismaProjektExportDetails. It then groups time posts by employee id in a
 * dictionary of VismaProjectTimePost lists, turns each group into XML and saves the document. The
 * details object is either built from constructor arguments or read from the XML in Details.
 * Status messages and save errors are reported through the ExportStatus event.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

using LanvoTo.WebTime.Bocif;

#endregion

namespace LanvoTo.Export.File
{
    public class VismaProjektExport : FileExport, IFileExport
    {
        /// <summary>
        /// Holds the file name, the period and the company fields used in the report header; it
        /// round-trips through Details as XML.
        /// </summary>
        public VismaProjektExportDetails VismaProjektExportDetails { get; set; }

        private Action<ExportStatusEventArgs> _actionExportStatus = delegate { };

        private const string Seperator = ",";

        /// <summary>
        /// Passes null for both the file name and the data.
        /// </summary>
        public VismaProjektExport(
            string name,
            DateTime start,
            DateTime end)
            : this(
                name,
                null,
                null,
                start,
                end)
        {
        }

        public VismaProjektExport(
            string name,
            string fileName,
            List<Project> data,
            DateTime start,
            DateTime end)
        {
            // Content is not created here; RunExport creates it at the start of each run.
            Name = name;
            Data = data;
         

            // When data is passed and Details is set, settings are read from Details and the file
            // name and date arguments are unused.
            if (Data != null && Details != null){
                DeserializeDetails();
                return;
            }
            VismaProjektExportDetails = new VismaProjektExportDetails
            {
                FileName = fileName,
                Start = start,
                End = end
            };
        }

        /// <summary>
        /// Uses the same lock-free accessor pattern: CompareExchange stores the new delegate only
        /// if no other thread replaced the field since it was read, and otherwise the loop retries.
        /// </summary>
        public event Action<ExportStatusEventArgs> ExportStatus
        {
            add
            {
                var handler = _actionExportStatus;
                Action<ExportStatusEventArgs> comparand;
                do
                {
                    comparand = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _actionExportStatus, (Action<ExportStatusEventArgs>)Delegate.Combine(comparand, value), comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = _actionExportStatus;
                Action<ExportStatusEventArgs> comparand;
                do
                {
                    comparand = handler;
                    handler = System.Threading.Interlocked.CompareExchange<Action<ExportStatusEventArgs>>(ref _actionExportStatus, (Action<ExportStatusEventArgs>)System.Delegate.Remove(comparand, value), comparand);
                }
                while (handler != comparand);
            }
        }

        /// <summary>
        /// Throws unless Type is specified and is VismaProjekt. Settings come from the record's
        /// Details XML, and Data is not copied from the record.
        /// </summary>
        public VismaProjektExport(FileExport fileExport)
        {
            if (!fileExport.TypeSpecified || fileExport.TypeSpecified && fileExport.Type != ExportType.VismaProjekt)
                throw new NotSupportedException("ExportType " + fileExport.Type + " not supported.");

            Name = fileExport.Name;
            Details = fileExport.Details;
            DeserializeDetails();
        }

        /// <summary>
        /// Status messages go through the handler, which starts empty, so no subscriber is needed.
        /// </summary>
        public void RunExport()
        {
            
            Content = new StringBuilder();

            if (Data == null)
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Ingen data att exportera."));
                return;
            }

            // Only an object of exactly List<Project> passes this check.
            if (Data.GetType() != typeof(List<Project>))
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Fel typ på data objektet."));
                return;
            }

            // XDocument.Save also uses the ISO-8859-1 encoding named in this declaration when it
            // writes the file.
            var xdoc = new XDocument(new XDeclaration("1.0", "ISO-8859-1", null));

            xdoc.Add(new XElement("ProjectTimeReport"));
            xdoc.Element("ProjectTimeReport").SetAttributeValue("ProgramName", "WebTime");
            xdoc.Element("ProjectTimeReport").SetAttributeValue("Version", "2.0  2005-07-06");
            xdoc.Element("ProjectTimeReport").SetAttributeValue("ExportVersion", "1.2");
            // Created and the period dates use ToShortDateString, so their format follows the
            // current culture.
            xdoc.Element("ProjectTimeReport").SetAttributeValue("Created", DateTime.Today.ToShortDateString());
            xdoc.Element("ProjectTimeReport").SetAttributeValue("Type", "ProjectTimeData");
            xdoc.Element("ProjectTimeReport").SetAttributeValue("Language", "Swedish");
            xdoc.Element("ProjectTimeReport").SetAttributeValue("CompanyName", VismaProjektExportDetails.CompanyName);
            xdoc.Element("ProjectTimeReport").SetAttributeValue("OrgNo", VismaProjektExportDetails.CompanyRegistrationNumber);
            xdoc.Element("ProjectTimeReport").SetAttributeValue("Imported", "0");

            xdoc.Element("ProjectTimeReport").Add(new XElement("TimeData"));
            xdoc.Element("ProjectTimeReport").Element("TimeData").SetAttributeValue("FromDate", VismaProjektExportDetails.Start.ToShortDateString());
            xdoc.Element("ProjectTimeReport").Element("TimeData").SetAttributeValue("ToDate", VismaProjektExportDetails.End.ToShortDateString());
            




            // Keyed by the integer form of the employee's first Id value; each list collects that
            // employee's posts across all projects and activities.
            var timePostsByEmployees = new Dictionary<int, List<VismaProjectTimePost>>();

            // A project is kept only if its first activity has a non-empty Amount. Any is
            // evaluated before First, so a project with an empty activity list is skipped rather
            // than throwing; a null list still throws.
            var projects = ((List<Project>)Data).Where(o => o.Activities.Any() && !string.IsNullOrEmpty(o.Activities.First().Amount)).ToList();

            foreach (var project in projects)
            {
                // Only direct sub-activities of that first activity with a non-empty Amount
                // contribute; deeper levels are not visited.
                foreach (var activity in project.Activities.First().SubActivities.Where(o => !string.IsNullOrEmpty(o.Amount)))
                {
                    foreach (var employeeAccountTransaction in activity.Employees)
                    {
                        // Convert.ToInt32 throws if the first Id value is not a number that fits
                        // in an int.
                        var key = Convert.ToInt32(employeeAccountTransaction.Employee.Id.First().Value);

                        // Both branches add the same posts; the else branch first creates the
                        // list.
                        if (timePostsByEmployees.ContainsKey(key))
                        {
                            foreach (var transaction in employeeAccountTransaction.AccountTransactions)
                            {
                                // Every transaction must be a TimeAccountTransaction, since any
                                // other type makes this cast throw. The throw happens outside the
                                // try, so it reaches the caller.
                                var currentTransaction = (TimeAccountTransaction)transaction;

                                timePostsByEmployees[key].Add(new VismaProjectTimePost
                                {
                                    Employee = employeeAccountTransaction.Employee,
                                    DateOfReport = currentTransaction.TransactionTime,
                                    ProjectCode = project.Name,
                                    ProjectName = project.Description,
                                    ActivityCode = activity.Name,
                                    ActivityName = activity.Description,
                                    SumOfHours = currentTransaction.AmountTS
                                });
                            }   
                        }
                        else
                        {
                            timePostsByEmployees.Add(key, new List<VismaProjectTimePost>());                            
                            foreach (var transaction in employeeAccountTransaction.AccountTransactions)
                            {
                                var currentTransaction = (TimeAccountTransaction)transaction;
                                timePostsByEmployees[key].Add( new VismaProjectTimePost
                                {
                                    Employee = employeeAccountTransaction.Employee,
                                    DateOfReport = currentTransaction.TransactionTime,
                                    ProjectCode = project.Name,
                                    ProjectName = project.Description,
                                    ActivityCode = activity.Name,
                                    ActivityName = activity.Description,
                                    SumOfHours = currentTransaction.AmountTS
                                });
                            }
                        }
                    }
                }
            }

            foreach (var timePostsByEmployee in timePostsByEmployees)
            {
                // An employee with no transactions still gets an empty list, which is skipped here
                // so that no empty Employee element is written.
                if (!timePostsByEmployee.Value.Any())
                    continue;
                // Employee attributes come from the first post, since every post in the list
                // shares the same id key.
                var employee = timePostsByEmployee.Value.First().Employee;

                var xEmployee = new XElement("Employee");

                xEmployee.SetAttributeValue("EmploymentNo", employee.EmployeeNumber);
                xEmployee.SetAttributeValue("Signature", employee.Signature);
                xEmployee.SetAttributeValue("FirstName", employee.Name.FirstName);
                xEmployee.SetAttributeValue("Name", employee.Name.LastName);
                // PersonalNo is written as an empty string when the personal information or its
                // number is missing.
                xEmployee.SetAttributeValue("PersonalNo", employee.PersonalInformation!=null && employee.PersonalInformation.NationalIdentityNumber != null ? employee.PersonalInformation.NationalIdentityNumber : "");
                xEmployee.SetAttributeValue("HourlyWage", "0");
                xEmployee.SetAttributeValue("FromDate", VismaProjektExportDetails.Start.ToShortDateString());
                xEmployee.SetAttributeValue("ToDate", VismaProjektExportDetails.End.ToShortDateString());

                var xTimes = new XElement("Times");

                foreach (var vismaProjectTimePost in timePostsByEmployee.Value)
                {
                    var xTime = new XElement("Time");
                    xTime.SetAttributeValue("DateOfReport", vismaProjectTimePost.DateOfReport.ToShortDateString());
                    // TimeStart is the clock time of the transaction itself, in 24-hour form.
                    xTime.SetAttributeValue("TimeStart", vismaProjectTimePost.DateOfReport.ToString("HH:mm"));
                    xTime.SetAttributeValue("ProjectCode", vismaProjectTimePost.ProjectCode);
                    xTime.SetAttributeValue("ProjectName", vismaProjectTimePost.ProjectName);
                    xTime.SetAttributeValue("ActivityCode", vismaProjectTimePost.ActivityCode);
                    xTime.SetAttributeValue("ActivityName", vismaProjectTimePost.ActivityName);
                    // Math.Round to two places uses banker's rounding by default, so 1.125 hours
                    // becomes 1.12, unlike the away-from-zero rounding in the Scala export.
                    xTime.SetAttributeValue("SumOfHours", Math.Round(vismaProjectTimePost.SumOfHours.TotalHours, 2));
                    
                    xTimes.Add(xTime);
                }
                xEmployee.Add(xTimes);
                xdoc.Element("ProjectTimeReport").Element("TimeData").Add(xEmployee);
            }


            // Only the status messages and the save are guarded; a save failure is reported as an
            // Error status instead of being thrown.
            try
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Writing file " + VismaProjektExportDetails.FileName));
                xdoc.Save(VismaProjektExportDetails.FileName);
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Export done."));
            }
            catch (Exception ex)
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Error: " + ex.Message));
            }
        }
        
        /// <summary>
        /// Writes VismaProjektExportDetails into Details as XML text for DeserializeDetails to read
        /// back.
        /// </summary>
        public void SerializeDetails()
        {

            TextWriter textWriter = new StringWriter();

            var serializer = new XmlSerializer(typeof(VismaProjektExportDetails));
            serializer.Serialize(textWriter, VismaProjektExportDetails);
            Details = textWriter.ToString();
        }

        /// <summary>
        /// Replaces VismaProjektExportDetails with the object parsed from Details; a null Details
        /// makes StringReader throw ArgumentNullException.
        /// </summary>
        public void DeserializeDetails()
        {
            var stringReader = new StringReader(Details);
            var deserializer = new XmlSerializer(typeof (VismaProjektExportDetails));
            VismaProjektExportDetails = (VismaProjektExportDetails) deserializer.Deserialize(stringReader);
        }
    }

    /// <summary>
    /// Settings serialised into Details; CompanyName and CompanyRegistrationNumber fill the
    /// CompanyName and OrgNo attributes on the report root.
    /// </summary>
    public class VismaProjektExportDetails : IFileExportDetails
    {
        public string FileName { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string CompanyName { get; set; }
        public string CompanyRegistrationNumber { get; set; }
    }
}
