/*
 * Turns the time transactions in a tree of projects and activities into comma-separated lines, one
 * per employee, transaction time and project, and writes them as UTF-16 text to the file named in
 * LandeNiaExportDetails. RunExport walks each project's first activity through StoreActivitySumsR,
 * which recurses down the tree and calls StoreActivitySums to fill _scalaContainer. The stored
 * entries are then sorted by employee number and rendered by LandeNiaSortContainer.ToString.
 * _scalaContainer and _maxLevels are instance state that RunExport does not reset, so a second run
 * on the same object starts with the entries of the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Export.File
{
    public class LandeNiaExport : FileExport, IFileExport
    {
        public LandeNiaExportDetails LandeNiaExportDetails { get; set; }

        public event Action<ExportStatusEventArgs> ExportStatus = delegate { };
        /// <summary>
        /// Holds the largest last index returned by GetActivitiesByLevelsStartingAtLastLevel; a
        /// path "A:B:C" (indexes 0 to 2) raises it to 2.
        /// </summary>
        public int _maxLevels = 0;
        /// <summary>
        /// Keyed by employee number, transaction time and project, joined by "+", so a second
        /// transaction with the same employee, time and project is not added again; only its
        /// activity path may be replaced.
        /// </summary>
        private Dictionary<string, LandeNiaSortContainer> _scalaContainer = new Dictionary<string, LandeNiaSortContainer>();

        public LandeNiaExport(string name, DateTime start, DateTime end)
            : this(name, null, null, start, end)
        {
        }

        /// <summary>
        /// When data is supplied and Details is set, the details come from Details rather than from
        /// fileName, start and end.
        /// </summary>
        public LandeNiaExport(string name, string fileName, List<Project> data, DateTime start, DateTime end)
        {
            Content = new System.Text.StringBuilder();
            Name = name;
            Data = data;
            if (Data != null && Details != null)
            {
                DeserializeDetails();
            }
            else
                LandeNiaExportDetails = new LandeNiaExportDetails
                {
                    FileName = fileName,
                    Start = start,
                    End = end
                };
        }

        public LandeNiaExport(FileExport fileExport)
        {
            Content = new System.Text.StringBuilder();
            // Rejects any export whose type is unset or is not LandeNia.
            if (!fileExport.TypeSpecified || (fileExport.TypeSpecified && (fileExport.Type != ExportType.LandeNia)))
                throw new NotSupportedException("ExportType " + fileExport.Type + " not supported.");
            Name = fileExport.Name;
            Details = fileExport.Details;
            DeserializeDetails();
        }

        /// <summary>
        /// Walks down to the leaf activities, building the path as name:subName, and records sums
        /// at every level it descends through. An activity is skipped only when neither it nor any
        /// activity below it has employee transactions.
        /// </summary>
        private void StoreActivitySumsR(Activity activity, int level, string name, string subName)
        {
            if (!ActivityContainsTransactions(activity))
                return;

            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                level++;
                foreach (var subActivity in activity.SubActivities.OrderBy(a => a.Name))
                {
                    // From the root call with name "P" and subName "", a child S gets name "P:"
                    // and subName "S", so StoreActivitySums builds the key "P::S"; a grandchild T
                    // then gives "P::S:T".
                    StoreActivitySumsR(subActivity, level, name + ":" + subName, subActivity.Name);
                    // For a leaf child, the recursive call above has already stored its
                    // transactions, so this call finds every key present with a path of equal
                    // length and changes nothing. For a child with sub-activities, it stores the
                    // transactions booked directly on that child, after its descendants' entries.
                    StoreActivitySums(subActivity, level, name + ":" + subName, subActivity.Name);
                }
                level--;
            }
            else
            {
                // A root with no sub-activities is stored under key "P:", whose activity path is
                // empty.
                StoreActivitySums(activity, level, name, subName);
            }
        }

        private void StoreActivitySums(Activity activity, int level, string name, string subName)
        {
            if (activity.Employees == null)
                return;
            var transactions = activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any());
            foreach (var employee in transactions)
            {
                var key = name + ":" + subName;
                // Other kinds of account transaction are dropped; only time transactions give
                // hours.
                var timeTransactions = employee.AccountTransactions.Where(o => o is TimeAccountTransaction).Cast<TimeAccountTransaction>().ToList();

                foreach (var transaction in timeTransactions)
                {
                    // Hours are not added up: the first transaction for this employee, time and
                    // project sets the amount, and later ones are ignored.
                    var scalaKey = employee.Employee.EmployeeNumber + "+" + transaction.TransactionTime + "+" + key.Substring(0, key.IndexOf(":"));
                    // The project is the text before the first ':' and the path is the rest, so
                    // key "P::S:T" gives project "P" and path ":S:T".
                    var separatorAt = key.IndexOf(":");

                    // The key uses the default text of TransactionTime, time of day included,
                    // while Date keeps only yyyyMMdd, so two transactions at different times on
                    // one day give two lines with the same date.
                    if (!_scalaContainer.ContainsKey(scalaKey))
                    {
                        // Duration makes a negative span positive; 90 minutes gives 1.5 hours and
                        // then "01,50".
                        var totalHours = transaction.AmountTS.Duration().TotalHours;
                        _scalaContainer[scalaKey] = new LandeNiaSortContainer
                        {
                            Project = key.Substring(0, separatorAt),
                            Activities = GetActivitiesByLevelsStartingAtLastLevel(key.Substring(separatorAt+1)),
                            EmployeeNumber = employee.Employee.EmployeeNumber,
                            Date = transaction.TransactionTime.ToString("yyyyMMdd"),
                            Amount = FormatDecimalHours(totalHours)
                        };
                    }
                    else
                    {
                        var newActivities = GetActivitiesByLevelsStartingAtLastLevel(key.Substring(separatorAt+1));
                        // A longer path replaces the stored one, so the deepest activity seen wins
                        // while the hours stay those of the first transaction.
                        if (_scalaContainer[scalaKey].Activities.Count() < newActivities.Count())
                        {
                            _scalaContainer[scalaKey].Activities = newActivities;
                        }
                    }
                }
            }
        }

        public void RunExport()
        {
            Content = new System.Text.StringBuilder();
            if (Data == null)
            {
                // The event starts with an empty handler, so it can be raised without a subscriber.
                ExportStatus(new ExportStatusEventArgs("Ingen data att exportera."));
                return;
            }
            else
            {
                if (Data.GetType() != typeof(List<Project>))
                {
                    ExportStatus(new ExportStatusEventArgs("Fel typ på data objektet."));
                    return;
                }
                foreach (var project in (List<Project>)Data)
                {
                    // Only the first activity of each project is read. Both branches make the same
                    // walk; the else branch first attaches a new Project holding the name and
                    // description to that activity.
                    if (project.Activities.First().SubActivities != null && project.Activities.First().SubActivities.Any())
                    {
                        StoreActivitySumsR(project.Activities.First(), 0, project.Name, "");
                    }
                    else
                    {
                        //Spara utan aktiviteter
                        var firstActivity = project.Activities.First();
                        firstActivity.Project = new Project
                        {
                            Name = project.Name,
                            Description = project.Description,
                        };
                        StoreActivitySumsR(project.Activities.First(), 0, project.Name, "");
                    }
                }

                // Employee numbers are strings, so the order is textual: "10" sorts before "9".
                foreach (var value in _scalaContainer.OrderBy(o => o.Value.EmployeeNumber).Select(c => c.Value))
                {
                    Content.AppendLine(value.ToString());
                }
                try
                {
                    ExportStatus(new ExportStatusEventArgs("Writing file " + LandeNiaExportDetails.FileName));
                    // Encoding.Unicode writes UTF-16 little-endian with a byte order mark,
                    // replacing any existing file.
                    System.IO.File.WriteAllText(LandeNiaExportDetails.FileName, Content.ToString(), System.Text.Encoding.Unicode);
                    ExportStatus(new ExportStatusEventArgs("Export done."));
                }
                catch (Exception ex)
                { ExportStatus(new ExportStatusEventArgs("Error: " + ex.Message)); }
            }
        }

        /// <summary>
        /// Splits a ':'-separated path into a map from position to segment: ":S:T" gives {0:"",
        /// 1:"S", 2:"T"}, and "" gives {0:""}. The text after the last separator becomes the final
        /// level.
        /// </summary>
        private Dictionary<int, string> GetActivitiesByLevelsStartingAtLastLevel(string name)
        {
            int level = 0;
            var levels = new Dictionary<int, string>();
            while (name.IndexOf(":") >= 0)
            {
                var separatorAt = name.IndexOf(":");
                levels.Add(level++, name.Substring(0, separatorAt));
                name = name.Substring(separatorAt + 1);
            }
            levels.Add(level, name);
            if (_maxLevels < level)
                _maxLevels = level;

            return levels;
        }

        /// <summary>
        /// Only the first activity and its subtree are checked; a project without activities gives
        /// false.
        /// </summary>
        public static bool ProjectContainsTransactions(Project project)
        {
            if (project.Activities == null || !project.Activities.Any())
                return false;

            return ActivityContainsTransactions(project.Activities.First());
        }

        /// <summary>
        /// Depth-first: true as soon as this activity or any descendant has an employee with a
        /// non-empty transaction list.
        /// </summary>
        public static bool ActivityContainsTransactions(Activity activity)
        {
            if (activity.Employees != null)
            {
                if (activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
                    return true;
            }
            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                foreach (Activity subActivity in activity.SubActivities)
                {
                    if (ActivityContainsTransactions(subActivity))
                        return true;
                }
            }
            return false;
        }
        public string FormatDecimalHours(double totalHours)
        {
            string time = "";
            // Rounding to hundredths first carries a fraction of 0.995 or more into the next hour,
            // so 7.999 gives "8,00".
            totalHours = Math.Round(totalHours, 2, MidpointRounding.AwayFromZero);
            // Writes whole hours, a comma, then the fraction times 100 with the custom "00"
            // format, which rounds floating remainders: 7.29 leaves about 28.99999, printed as
            // "29", giving "7,29".
            time = string.Format("{0}{1}{2:00}", (int)totalHours, ',', (((totalHours - (int)totalHours)) * 100));
            // Pads to at least five characters: "7,50" becomes "07,50" and "0,25" becomes "00,25",
            // while "123,50" stays as is.
            time = time.PadLeft(5, '0');
            return time;
        }
        private string FormatMinMax(string text, int min, int max)
        {
            // Text already between min and max is returned as is; shorter text is padded with
            // spaces on the right to min, longer text is cut to max.
            if (text.Length >= min && text.Length <= max)
                return text;
            else if (text.Length < min)
                return text.PadRight(min);
            else return text.Substring(0, max);
        }

        public void SerializeDetails()
        {
            System.IO.TextWriter writer = new StringWriter();
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LandeNiaExportDetails));
            serializer.Serialize(writer, LandeNiaExportDetails);
            Details = writer.ToString();
        }
        public void DeserializeDetails()
        {
            StringReader reader = new StringReader(Details);
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LandeNiaExportDetails));
            LandeNiaExportDetails = (LandeNiaExportDetails)serializer.Deserialize(reader);
        }

        public class TransactionLevel
        {
            public string Name { get; set; }
            public int Level { get; set; }
            public double Amount { get; set; }
            public EmployeeAccountTransaction Transaction { get; set; }
        }
    }

    public class LandeNiaExportDetails : IFileExportDetails
    {
        public string FileName { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    /// <summary>
    /// Holds one output line; ToString joins the project, activity levels 1 and 2, the date, the
    /// employee number and the quoted amount with Separator.
    /// </summary>
    public class LandeNiaSortContainer
    {
        public string Separator = ",";

        public string Project { get; set; }
        public Dictionary<int, string> Activities { get; set; }
        public string EmployeeNumber { get; set; }
        public string Date { get; set; }
        public string Amount { get; set; }

        private string FormatMinMax(string text, int min, int max)
        {
            if (text.Length == min || text.Length == max)
                return text;
            else if (text.Length < min)
                return text.PadRight(min);
            else return text.Substring(0, max);
        }

        public override string ToString()
        {
            string line = Project;
            line += Separator;
            // Level 0 is skipped because every path built from RunExport starts with an empty
            // segment, and levels beyond 2 are left out. A missing level still adds an empty
            // field, so project "P" with {0:"", 1:"S"}, employee "1042" and amount "07,50" gives
            // P,S,,date,1042,"07,50".
            for (int a = 1; a <= 2; a++)
            {
                if (Activities != null && Activities.ContainsKey(a))
                {
                    line += Activities[a];
                    line += Separator;
                }
                else
                {
                    line = line ?? "";
                    line += Separator;
                }
            }
            line += Date;
            line += Separator;
            line += EmployeeNumber;
            line += Separator;
            // The amount is quoted because its decimal comma is the same character as Separator.
            line += "\"";
            line += Amount;
            line += "\"";
            return line;
        }
    }
}
