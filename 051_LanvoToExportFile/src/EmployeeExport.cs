/*
 * Writes a list of Employee objects to a text file, one ToString line per employee, and reports
 * each step as a message through the ExportStatus event instead of throwing. The file name and
 * date range live in EmployeeExportDetails, which SerializeDetails turns into XML in the inherited
 * Details string and DeserializeDetails reads back. The constructors either build those details
 * from their arguments or, when given a stored FileExport, rebuild them from its Details.
 * RunExport needs Data to hold a List<Employee>; otherwise it only raises a status message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Export.File
{
    public class EmployeeExport : FileExport, IFileExport
    {
        public EmployeeExportDetails EmployeeExportDetails { get; set; }

        public event Action<ExportStatusEventArgs> ExportStatus = delegate { };

        public EmployeeExport(string name, DateTime start, DateTime end)
            : this(name, null, null, start, end)
        {
        }

        public EmployeeExport(string name, string fileName, DateTime start, DateTime end)
            : this(name, fileName, null, start, end)
        {
        }

        /// <summary>
        /// As with the project export, supplied data means the settings are read from Details
        /// when it is already set.
        /// </summary>
        public EmployeeExport(string name, string fileName, List<Employee> data, DateTime start, DateTime end)
        {
            Content = new StringBuilder();
            Name = name;
            Data = data;
            if (Data != null && Details != null)
            {
                DeserializeDetails();
            }
            else
                EmployeeExportDetails = new EmployeeExportDetails
                {
                    FileName = fileName,
                    Start = start,
                    End = end
                };
        }

        public EmployeeExport(FileExport fileExport)
        {
            Content = new StringBuilder();
            // Throws unless the type is set and is Employee, so a stored export of another kind
            // never reaches DeserializeDetails with XML for a different details type.
            if (!fileExport.TypeSpecified || (fileExport.TypeSpecified && (fileExport.Type != ExportType.Employee)))
                throw new NotSupportedException("ExportType " + fileExport.Type + " not supported.");
            Name = fileExport.Name;
            Details = fileExport.Details;
            DeserializeDetails();
        }

        public void RunExport()
        {
            // A new builder on each run keeps lines from an earlier call out of the file.
            Content = new System.Text.StringBuilder();
            if (Data == null)
            {
                // The event starts with an empty handler, so it can be raised without a subscriber.
                ExportStatus(new ExportStatusEventArgs("Ingen data att exportera."));
                return;
            }
            else
            {
                // The check compares exact runtime types, so a class derived from List<Employee>
                // is also reported as the wrong data type.
                if (Data.GetType() != typeof(List<Employee>))
                {
                    ExportStatus(new ExportStatusEventArgs("Fel typ på data objektet."));
                    return;
                }
                foreach (var employee in (List<Employee>)Data)
                {
                    Content.AppendLine(employee.ToString());
                    ExportStatus(new ExportStatusEventArgs(employee.ToString() + " added."));
                }
                // Failures while writing, such as a missing directory or a null FileName, become
                // an "Error:" status message rather than an exception.
                try
                {
                    ExportStatus(new ExportStatusEventArgs("Writing file " + EmployeeExportDetails.FileName));
                    // Without an encoding argument, WriteAllText writes UTF-8 without a byte order
                    // mark and replaces any existing file.
                    System.IO.File.WriteAllText(EmployeeExportDetails.FileName, Content.ToString());
                    ExportStatus(new ExportStatusEventArgs("Export done."));
                }
                catch (Exception ex)
                { ExportStatus(new ExportStatusEventArgs("Error: " + ex.Message)); }
            }
        }

        public void SerializeDetails()
        {
            System.IO.TextWriter writer = new StringWriter();
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(EmployeeExportDetails));
            serializer.Serialize(writer, EmployeeExportDetails);
            // Details then holds the XML that DeserializeDetails and the FileExport constructor
            // read back.
            Details = writer.ToString();
        }
        public void DeserializeDetails()
        {
            StringReader reader = new StringReader(Details);
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(EmployeeExportDetails));
            // Replaces the whole details object; Details must hold XML for EmployeeExportDetails,
            // or Deserialize throws InvalidOperationException.
            EmployeeExportDetails = (EmployeeExportDetails)serializer.Deserialize(reader);
        }
    }

    public class EmployeeExportDetails : IFileExportDetails
    {
        public string Test { get; set; }
        public string FileName { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
