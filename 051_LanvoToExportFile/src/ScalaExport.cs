/*
 * Turns a list of projects into a fixed-width text file of hour lines, one line per employee,
 * transaction time and project. RunExport walks each project's first activity and its sub-activity
 * tree through StoreActivitySumsR and StoreActivitySums, which fill the shared _scalaContainer
 * dictionary. The entries are then ordered by employee number, rendered by
 * ScalaSortContainer.ToString and written to the file in one call. The file name and period live
 * in ScalaExportDetails, which is either built from constructor arguments or read from the XML in
 * Details by DeserializeDetails. Write failures are reported through the ExportStatus event rather
 * than thrown.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using LanvoTo.WebTime.Bocif;

#endregion

namespace LanvoTo.Export.File
{
    public class ScalaExport : FileExport, IFileExport
    {
        /// <summary>
        /// Holds the target file name and period; SerializeDetails and DeserializeDetails convert
        /// it to and from the XML text in Details.
        /// </summary>
        public ScalaExportDetails ScalaExportDetails { get; set; }

        private Action<ExportStatusEventArgs> _actionExportStatus = delegate { };

        /// <summary>
        /// Passes null for both the file name and the data, so the FileName in ScalaExportDetails
        /// starts as null.
        /// </summary>
        public ScalaExport(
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

        /// <summary>
        /// Same as the full constructor, with no data.
        /// </summary>
        public ScalaExport(
            string name,
            string fileName,
            DateTime start,
            DateTime end)
            : this(
                name,
                fileName,
                null,
                start,
                end)
        {
        }
        /// <summary>
        /// Keyed by employee number, transaction time and project, so a second transaction with the
        /// same key keeps the first amount and only widens the activity levels.
        /// </summary>
        private Dictionary<string, ScalaSortContainer> _scalaContainer = new Dictionary<string, ScalaSortContainer>();

        public ScalaExport(
            string name,
            string fileName,
            object data,
            DateTime start,
            DateTime end)
        {
            // RunExport replaces Content again at the start of each run; creating it here keeps it
            // non-null before the first run.
            Content = new StringBuilder();

            Name = name;
            Data = data;

            // When Details is set, settings come from Details and the fileName, start and end
            // arguments are ignored.
            if (Details != null)
            {
                DeserializeDetails();
                return;
            }

            ScalaExportDetails = new ScalaExportDetails
                {
                    FileName = fileName,
                    Start = start,
                    End = end
                };
        }

        /// <summary>
        /// Adds or removes a handler without a lock. Each accessor reads the current delegate and
        /// builds the combined or reduced one. CompareExchange stores it only if the field still
        /// holds what was read; if another thread changed it in the meantime, the loop retries with
        /// the newer value.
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
        /// Rebuilds an export from a stored FileExport record. It throws when Type is unspecified
        /// or is not Scala. Settings come only from the record's Details XML, and Data is not
        /// copied from the record.
        /// </summary>
        public ScalaExport(FileExport fileExport)
        {
            if (!fileExport.TypeSpecified || fileExport.TypeSpecified && fileExport.Type != ExportType.Scala)
                throw new NotSupportedException("ExportType " + fileExport.Type + " not supported.");

            Content = new StringBuilder();

            Name = fileExport.Name;
            Details = fileExport.Details;
            DeserializeDetails();
        }

        /// <summary>
        /// Walks an activity tree depth first, carrying the path as colon-joined text. Example:
        /// RunExport passes name P1 and an empty subName, so a sub-activity A gets name "P1:" and
        /// subName "A", and StoreActivitySums builds the path "P1::A"; A's child B gets "P1::A:B".
        /// A leaf sub-activity reaches both calls, and the second call finds its keys already
        /// stored, so it can only widen the activity levels.
        /// </summary>
        private void StoreActivitySumsR(Activity activity, int level, string name, string subName)
        {
            // Prunes any branch that has no account transactions anywhere below it.
            if (!ActivityContainsTransactions(activity))
                return;

            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                level++;

                // Sorting by name fixes which activity path is stored first for a key that several
                // activities share.
                foreach (var subActivity in activity.SubActivities.OrderBy(a => a.Name))
                {
                    StoreActivitySumsR(subActivity, level, name + ":" + subName, subActivity.Name);
                    StoreActivitySums(subActivity, level, name + ":" + subName, subActivity.Name);
                }

                level--;
            }
            else
            {
                // A root with no sub-activities gets the path "P1:", so its line has no activity
                // columns.
                StoreActivitySums(activity, level, name, subName);
            }
        }
        /// <summary>
        /// Adds one container per new key for each TimeAccountTransaction of each employee; other
        /// transaction types are ignored. The text before the first colon of the path becomes the
        /// project, and the rest is split into activity levels.
        /// </summary>
        private void StoreActivitySums(Activity activity, int level, string name, string subName)
        {
            if (activity.Employees == null)
                return;

            foreach (var employee in activity.Employees.Where(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
            {

                var proj = name + ":" + subName;
                var codeTransactions = employee.AccountTransactions.Where(o => o is TimeAccountTransaction).Cast<TimeAccountTransaction>().ToList();


                foreach (var transaction in codeTransactions)
                {

                    // Because the activity path is not part of the key, two activities with the
                    // same employee, time and project end up on one line.
                    var key = employee.Employee.EmployeeNumber + "+" + transaction.TransactionTime + "+" + proj.Substring(0, proj.IndexOf(":"));

                    var indexOf = proj.IndexOf(":");
                    
                    if (!_scalaContainer.ContainsKey(key))
                    {

                        // Duration() makes the hours positive; Neg is "-" unless the amount is positive.
                        var totalHours = transaction.AmountTS.Duration().TotalHours;

                        // Example: an amount of -1.5 hours gives Neg "-" and Amount "01.50". Zero
                        // hours also gets "-". A positive amount gets a single space from
                        // PadRight(1), so the sign column stays one character wide.
                        var containerlevel = new ScalaSortContainer
                        {
                            Project = proj.Substring(0, indexOf),
                            Activities = GetActivitiesByLevelsStartingAtLastLevel(proj.Substring(indexOf + 1)),
                            EmployeeNumber = employee.Employee.EmployeeNumber,
                            Date = transaction.TransactionTime.ToString("yyyyMMdd"),
                            Neg = (transaction.AmountTS.TotalHours > 0 ? "" : "-").PadRight(1),
                            Amount = FormatDecimalHours(totalHours)

                        };
                        _scalaContainer[key] = containerlevel;
                    }
                    else
                    {
                        var activityLevel = GetActivitiesByLevelsStartingAtLastLevel(proj.Substring(indexOf + 1));

                        // A deeper path with more levels replaces the stored one, while the stored
                        // amount stays as it was.
                        if (_scalaContainer[key].Activities.Count() < activityLevel.Count())
                        {
                            _scalaContainer[key].Activities = activityLevel;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds every line in memory before writing, then writes the whole file in one call.
        /// Status messages are sent through the handler, which starts empty, so no subscriber is
        /// needed.
        /// </summary>
        public void RunExport()
        {
            
            Content = new StringBuilder();

            if (Data == null)
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Ingen data att exportera."));
                return;
            }

            // This is an exact type match, so a subclass of List<Project> or any other collection
            // is rejected.
            if (Data.GetType() != typeof(List<Project>))
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Fel typ på data objektet."));
                return;
            }

            foreach (var project in (List<Project>)Data)
            {
                // Only each project's first activity is used as the root, and First throws if a
                // project has no activities. Both branches make the same call; the else branch
                // first attaches a Project carrying the name and description to that root
                // activity.
                if(project.Activities.First().SubActivities != null && project.Activities.First().SubActivities.Any())
                    StoreActivitySumsR(project.Activities.First(), 0, project.Name, "");
                else
                {
                    project.Activities.First().Project = new Project
                    {
                        Name = project.Name,
                        Description = project.Description
                    };
                    StoreActivitySumsR(project.Activities.First(), 0, project.Name, "");
                }
            }

            // Ordering compares employee numbers as text, so "10" sorts before "9".
            foreach (var scalaDetail in _scalaContainer.OrderBy(o => o.Value.EmployeeNumber).Select(c => c.Value))
                Content.AppendLine(scalaDetail.ToString());

            // Only the status messages and the file write are guarded; exceptions from the
            // collection steps above reach the caller.
            try
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Writing file " + ScalaExportDetails.FileName));
                // WriteAllText replaces any existing file and writes UTF-8 text.
                System.IO.File.WriteAllText(ScalaExportDetails.FileName, Content.ToString());
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Export done."));
            }
            catch (Exception ex)
            {
                _actionExportStatus.Invoke(new ExportStatusEventArgs("Error: " + ex.Message));
            }
        }

       public class TransactionLevel{
           public string Name { get; set;}
           public int Level { get; set; }
           public double Amount { get; set; }
           public EmployeeAccountTransaction Transaction { get; set; }
        }

       /// <summary>
       /// Highest last-level index returned by GetActivitiesByLevelsStartingAtLastLevel on this
       /// instance; it only ever grows.
       /// </summary>
       public int _maxLevels = 0;

       /// <summary>
       /// Splits the text at each colon into a dictionary indexed from 0 in left-to-right order,
       /// and always adds the final segment. Examples: "A:B" gives {0: "A", 1: "B"}, ":A" gives {0:
       /// "", 1: "A"}, and an empty string gives {0: ""}.
       /// </summary>
       private  Dictionary<int, string> GetActivitiesByLevelsStartingAtLastLevel( string name)
       {
           Dictionary<int, string> dicTransactionLevel = new Dictionary<int,string>();
           var i = 0;
           while(name.IndexOf(":") >= 0){
               dicTransactionLevel.Add(i++, name.Substring(0, name.IndexOf(":")));

               name = name.Substring(name.IndexOf(":")+1);
           }
           dicTransactionLevel.Add(i, name);

           if (_maxLevels < i)
               _maxLevels = i;

           return dicTransactionLevel;
       }

       /// <summary>
       /// Looks only at the first activity; a null or empty activity list counts as having no
       /// transactions.
       /// </summary>
       public static bool ProjectContainsTransactions(Project project)
       {
           if (project.Activities == null || !project.Activities.Any())
               return false;

           return ActivityContainsTransactions(project.Activities.First());
       }

       /// <summary>
       /// Returns true at the first activity or descendant that has an employee with at least one
       /// account transaction of any type.
       /// </summary>
       public static bool ActivityContainsTransactions(Activity activity)
       {
           if (activity.Employees != null && activity.Employees.Any(o => o.AccountTransactions != null && o.AccountTransactions.Any()))
               return true;

           if (activity.SubActivities != null && activity.SubActivities.Any())
               foreach (var act in activity.SubActivities)
                   if (ActivityContainsTransactions(act))
                       return true;

           return false;
       }


       /// <summary>
       /// Renders hours as the whole part, a dot and two decimal digits, padded with zeros to at
       /// least five characters, after rounding to two places away from zero. Example: 7.25 gives
       /// "7.25" and then "07.25"; 123.4 gives "123.40", which PadLeft leaves at six characters.
       /// </summary>
       public string FormatDecimalHours (double totalHours)
       {
           string retVal="";

           totalHours = Math.Round(totalHours, 2, MidpointRounding.AwayFromZero);
           retVal=string.Format("{0}{1}{2:00}", (int)totalHours, '.', (totalHours-(int)totalHours)*100);

           retVal = retVal.PadLeft(5, '0');

           return retVal;
       }

       private string FormatMinMax(string text, int min, int max)
       {
           if (text.Length >= min || text.Length <= max)
               return text;

           if (text.Length < min)
               return text.PadRight(min);

           return text.Substring(0, max);

       }

        /// <summary>
        /// Writes ScalaExportDetails as XML text into Details, in the form DeserializeDetails reads
        /// back.
        /// </summary>
        public void SerializeDetails()
        {

            TextWriter textWriter = new StringWriter();

            var serializer = new XmlSerializer(typeof(ScalaExportDetails));

            serializer.Serialize(textWriter, ScalaExportDetails);

            Details = textWriter.ToString();
        }

        /// <summary>
        /// Replaces ScalaExportDetails with the object parsed from Details. A null Details makes
        /// StringReader throw ArgumentNullException, and XML that does not match ScalaExportDetails
        /// makes Deserialize throw.
        /// </summary>
        public void DeserializeDetails()
        {
            var stringReader = new StringReader(Details);

            var deserializer = new XmlSerializer(typeof (ScalaExportDetails));

            ScalaExportDetails = (ScalaExportDetails) deserializer.Deserialize(stringReader);
        }
    }
    
    /// <summary>
    /// Settings carried as XML in Details.
    /// </summary>
    public class ScalaExportDetails : IFileExportDetails
    {
        public string FileName { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    /// <summary>
    /// One output line. The string properties are already formatted by StoreActivitySums; ToString
    /// only pads or cuts them into columns.
    /// </summary>
    public class ScalaSortContainer
    {
        public string Project
        {
            get;
            set;
        }

        public Dictionary<int, string> Activities
        {
            get;
            set;
        }

        public string EmployeeNumber
        {
            get;
            set;
        }

        public string Date
        {
            get;
            set;
        }

        public string Amount
        {
            get;
            set;
        }

        public string Neg
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the text unchanged when its length equals min or max, pads it with spaces to min
        /// when shorter, and otherwise cuts it to max. With min and max equal, as in every call
        /// here, the result has exactly that width.
        /// </summary>
        private string FormatMinMax(string text, int min, int max)
        {

            if (text.Length == min || text.Length == max)
                return text;

            if (text.Length < min)
                return text.PadRight(min);

            return text.Substring(0, max);

        }
        /// <summary>
        /// Builds the line as project (12), activity levels 1 and 2 (6 each) and employee number
        /// (6), then date (8), sign (1) and amount (5 below 100 hours), the last three unpadded.
        /// Level 0 is skipped because the path from StoreActivitySums leaves an empty segment
        /// there, and levels beyond 2 are dropped. Example: project P1 with activity A gives "P1"
        /// plus ten spaces, "A" plus five spaces, then six spaces. A null Project or EmployeeNumber
        /// throws.
        /// </summary>
        public override string ToString()
        {
            var retString = FormatMinMax(Project, 12, 12);

            for (int i = 1; i <= 2; i++)
            {
                if (Activities != null && Activities.ContainsKey(i))
                    retString += FormatMinMax(Activities[i], 6, 6);
                else
                    retString += FormatMinMax("", 6, 6);
            }
                
            retString += FormatMinMax(EmployeeNumber, 6, 6);
            retString += Date;
            retString += Neg;
            retString += Amount;

            return retString;
        }
    }
}
