/*
 * Turns planned-time rows from c7plantid into Bocif hourly schedules per employee. The C7Plantid
 * constructor builds a query limited by the optional fromDate and toDate. Each returned row goes
 * through Add, which wraps it in an IntervalEntry and files it under the employee ID, in the
 * absence lists for export type 02 or the presence lists for 01, and records the distinct action
 * codes. After loading, CreateAbsenceSchedule and CreateSchedule read one employee's list and keep
 * intervals whose start lies inside both the requested window and the loaded range. They wrap
 * those intervals in a schedule whose view period is the overlap of the two ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LanvoTo.CasaWin.Import
{
    /// <summary>
    /// Used by C7Plantid
    /// </summary>
    public class IntervalEntry
    {
        /// <summary>
        /// Built from date and start, so within one employee's list two rows with the same date and
        /// start time collide.
        /// </summary>
        private KeyInterval key;
        private string empId;
        private TimeSpan start;
        private TimeSpan end;
        private TimeSpan length;
        private DateTime date;
        private string actionCode;

        public IntervalEntry(string empId, DateTime date, TimeSpan start, TimeSpan end, TimeSpan length, string actionCode)
        {
            this.empId = empId;
            this.date = date;
            this.start = start;
            this.end = end;
            this.length = length;
            this.key = new KeyInterval(this.date, this.start);
            this.actionCode = actionCode;
        }

        /// <summary>
        /// Converts CasaWin's date and time strings; the length comes from the row's Plantid
        /// column, not from end minus start.
        /// </summary>
        public IntervalEntry(C7PlantidRow row)
            : this(row.ID, ConvertCasaWinDate.CasaWinDate2DateTime(row.Datum), ConvertCasaWinDate.HourMinuteSeconds(row.Start), ConvertCasaWinDate.HourMinuteSeconds(row.Slut), ConvertCasaWinDate.HourMinuteSeconds(row.Plantid), row.Action)
        {
            
        }

        public KeyInterval Key
        {
            get
            {
                return key;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return date.Add(start);
            }
        }

        /// <summary>
        /// An end earlier than the start means the interval runs past midnight: start 22:00 and end
        /// 06:00 on day D give D+1 06:00. Equal start and end give a zero-length interval, which
        /// both schedule methods leave out.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                DateTime d = date;

                if (end < start)
                {
                    d = d.AddDays(1);
                }

                return d.Add(end);
            }
        }

        /// <summary>
        /// Passed on unchanged as the interval's duration string in the Bocif schedule.
        /// </summary>
        public TimeSpan Length
        {
            get
            {
                return length;
            }
        }

        /// <summary>
        /// When schedules are built, empty codes are replaced by intervalTypeVacation or
        /// intervalTypePlannedPresence.
        /// </summary>
        public string TextCode
        {
            get
            {
                return actionCode;
            }
        }
    }


    /// <summary>
    /// C7PLANTID - "01"
    /// </summary>
    public class C7Plantid : C7Base
    {
        

        // Empty Codes (NodeAttribute Code="")
        public static readonly string CategoryAbsence = "Frånvaro";
        /// <summary>
        /// Category and default interval type names written into the Bocif schedule interval types.
        /// </summary>
        public static readonly string CategoryPresence = "Närvaro";
        public static readonly string intervalTypeVacation = "Semester";
        public static readonly string intervalTypePlannedPresence = "Planerad närvaro";

        /// <summary>
        /// A null bound leaves that side open in the schedule filters; both values are also passed
        /// to the query date conversion.
        /// </summary>
        private DateTime? fromDate;
        private DateTime? toDate;

        /// <summary>
        /// string = empId
        /// </summary>
        SortedDictionary<string, SortedList<KeyInterval, IntervalEntry>> empIntervalList;
        /// <summary>
        /// Absence intervals per employee ID; empIntervalList above holds presence intervals. Each
        /// inner SortedList keeps one employee's intervals ordered by KeyInterval.
        /// </summary>
        SortedDictionary<string, SortedList<KeyInterval, IntervalEntry>> empAbsenceList;

        /// <summary>
        /// Distinct action codes seen on absence rows, stored with the code as both key and value;
        /// presenceCodeList does the same for presence rows.
        /// </summary>
        private SortedList<string, string> absenceCodeList;

        public SortedList<string, string> AbsenceCodeList
        {
            get { return absenceCodeList; }
        }
        private SortedList<string, string> presenceCodeList;

        public SortedList<string, string> PresenceCodeList
        {
            get { return presenceCodeList; }
        }

        public C7Plantid(Zalnebex.LanvoTo.Component.IMaster master, string connectionString, DateTime? fromDate, DateTime? toDate)
            : base(master, connectionString)
        {
            empIntervalList = new SortedDictionary<string, SortedList<KeyInterval, IntervalEntry>>();
            empAbsenceList = new SortedDictionary<string, SortedList<KeyInterval, IntervalEntry>>();

            absenceCodeList = new SortedList<string, string>();
            presenceCodeList = new SortedList<string, string>();

            this.fromDate = fromDate;
            this.toDate = toDate;            
            // Rows come sorted by employee, date and start time, so each employee's rows arrive
            // together.
            this.CommandText = "select * from c7plantid where c7plantid.c7datum >= '" + ConvertCasaWinDate.DateTime2CasaWinDateFrom(this.fromDate) + "' and c7plantid.c7datum <= '" + ConvertCasaWinDate.DateTime2CasaWinDateTo(this.toDate) + "' order by c7plantid.c7id, c7plantid.c7datum, c7plantid.c7start ";
            this.DateSetName = "C7Plantid";
        }

        public override void Add(System.Data.DataRow row)
        {
            C7PlantidRow plantid = new C7PlantidRow(row);

            // Rows with any export type other than 02 or 01 are ignored.
            if (plantid.Exporttyp.CompareTo("02") == 0)
            {
                // "02"                
                if (!absenceCodeList.ContainsKey(plantid.Action)) absenceCodeList.Add(plantid.Action, plantid.Action);

                if (!empAbsenceList.ContainsKey(plantid.ID))
                {
                    empAbsenceList.Add(plantid.ID, new SortedList<KeyInterval, IntervalEntry>());
                }

                SortedList<KeyInterval, IntervalEntry> intervals = empAbsenceList[plantid.ID];

                IntervalEntry interval = new IntervalEntry(plantid);
                DateTime date = ConvertCasaWinDate.CasaWinDate2DateTime(plantid.Datum);

                // A second row with the same KeyInterval for this employee makes SortedList.Add
                // throw ArgumentException.
                intervals.Add(interval.Key, interval);
            }
            else if (plantid.Exporttyp.Equals("01"))
            {
                // "01"
                if (!presenceCodeList.ContainsKey(plantid.Action)) presenceCodeList.Add(plantid.Action, plantid.Action);

                if (!empIntervalList.ContainsKey(plantid.ID))
                {
                    empIntervalList.Add(plantid.ID, new SortedList<KeyInterval, IntervalEntry>());
                }

                SortedList<KeyInterval, IntervalEntry> intervals = empIntervalList[plantid.ID];

                IntervalEntry interval = new IntervalEntry(plantid);                             
                DateTime date = ConvertCasaWinDate.CasaWinDate2DateTime(plantid.Datum);

                intervals.Add(interval.Key, interval);
            }
        }

        /// <summary>
        /// <code>Bocif.HourlySchedule schedule = c7plantid.CreateSchedule(cwEmpId, BocifImportHandler.StartDate, BocifImportHandler.EndDate);</code>
        /// </summary>
        public WebTime.Bocif.HourlySchedule CreateAbsenceSchedule(string empId, DateTime from, DateTime to)
        {
            // The two empty branches catch a requested window that starts at or after toDate or
            // ends at or before fromDate. Such calls fall through to the empty schedule at the
            // end; for example, with toDate D5 a call with from D5 returns an empty schedule.
            if (toDate.HasValue && from >= toDate.Value)
            {
                // Om fromdatum i filtreringen ligger innan toDatum i dokumentet
                // måste vi exportera.
            }
            else if(fromDate.HasValue && to <= fromDate.Value)
            {
                // Om todatum i filtreringen ligger efter fromdatum i dokumentet
                // måste vi exportera.
            }
            else if (empAbsenceList.ContainsKey(empId))
            {
                SortedList<KeyInterval, IntervalEntry> intervals = empAbsenceList[empId];

                List<WebTime.Bocif.HourlyScheduleInterval> hourlyScheduleIntervalList = new List<WebTime.Bocif.HourlyScheduleInterval>();

                foreach (IntervalEntry interval in intervals.Values)
                {
                    // Only the start time is tested. It must lie in [from, to), and also in
                    // [fromDate, toDate) where those are set, so an interval that starts before to
                    // but ends after it is kept whole. With from D1 00:00 and to D2 00:00, an
                    // interval from D1 23:00 to D2 02:00 is included.
                    if(from <= interval.StartTime && interval.StartTime < to && 
                        (!fromDate.HasValue || fromDate.Value <= interval.StartTime) && (!toDate.HasValue || interval.StartTime < toDate.Value) &&
                        interval.StartTime != interval.EndTime) // BocifSchedule does not handle zero length absence.
                    {
                        string absenceCode = interval.TextCode;

                        // An absence row with no action code is exported as the vacation type.
                        if(absenceCode.Equals(""))
                        {
                            absenceCode = intervalTypeVacation;
                        }

                        WebTime.Bocif.ScheduleIntervalType scheduleIntervalType = new WebTime.Bocif.ScheduleIntervalType(null, absenceCode, CategoryAbsence, WebTime.Bocif.ScheduleStandardIntervalType.Unknown, false);

                        // XmlConvert writes the length as an xs:duration string, for example
                        // PT8H30M for eight and a half hours.
                        WebTime.Bocif.HourlyScheduleInterval hourlyScheduleInterval = new WebTime.Bocif.HourlyScheduleInterval(
                                    interval.StartTime,
                                    interval.EndTime,
                                    XmlConvert.ToString(interval.Length),
                                    scheduleIntervalType);

                        hourlyScheduleIntervalList.Add(hourlyScheduleInterval);
                    }
                }

                // When no interval qualifies, the schedule has no view period, the same result as
                // for an unknown employee.
                if (hourlyScheduleIntervalList.Count == 0)
                {
                    return new WebTime.Bocif.HourlySchedule();
                }
                else
                {
                    // The view period is the overlap of the requested window and the loaded range:
                    // from D1 to D10, with fromDate D3 and no toDate, gives D3 to D10.
                    DateTime fromDateTime = fromDate.HasValue ? (fromDate.Value < from ? from : fromDate.Value) : from;
                    DateTime toDateTime = toDate.HasValue ? (toDate.Value > to ? to : toDate.Value) : to;
                    WebTime.Bocif.ViewPeriod viewPeriod = new WebTime.Bocif.ViewPeriod(fromDateTime, true, toDateTime, true);

                    return new WebTime.Bocif.HourlySchedule(viewPeriod, hourlyScheduleIntervalList.ToArray());
                }
            }

            // Reached for an unknown employee or for a window outside the loaded range.
            return new WebTime.Bocif.HourlySchedule();
        }


        
        /// <summary>
        /// <code>Bocif.HourlySchedule schedule = c7plantid.CreateSchedule(cwEmpId, BocifImportHandler.StartDate, BocifImportHandler.EndDate);</code>
        /// </summary>
        public WebTime.Bocif.HourlySchedule CreateSchedule(string empId, DateTime from, DateTime to)
        {
            if(empId.Equals("029323"))            
                Console.WriteLine("CreateSchedule({0}): ", empId);

            // Builds the presence schedule with the same window checks, interval filter and view
            // period rule as CreateAbsenceSchedule, but reads empIntervalList and uses
            // CategoryPresence.
            if (toDate.HasValue && from >= toDate.Value)
            {
                // Om fromdatum i filtreringen ligger innan toDatum i dokumentet
                // måste vi exportera.
            }
            else if (fromDate.HasValue && to <= fromDate.Value)
            {
                // Om todatum i filtreringen ligger efter fromdatum i dokumentet
                // måste vi exportera.
            }
            else if (empIntervalList.ContainsKey(empId))
            {
                SortedList<KeyInterval, IntervalEntry> intervals = empIntervalList[empId];

                List<WebTime.Bocif.HourlyScheduleInterval> hourlyScheduleIntervalList = new List<WebTime.Bocif.HourlyScheduleInterval>();

                foreach (IntervalEntry interval in intervals.Values) // sorterad...
                {
                    // As in CreateAbsenceSchedule, both lower bounds here are inclusive, so a
                    // presence interval starting exactly at from or fromDate is kept.
                    if (from <= interval.StartTime && interval.StartTime < to &&
                        (!fromDate.HasValue || fromDate.Value <= interval.StartTime) && (!toDate.HasValue || interval.StartTime < toDate.Value) &&
                        interval.StartTime != interval.EndTime)
                    {
                        string absenceCode = interval.TextCode;

                        if (interval.TextCode.Equals(""))
                        {
                            // A presence row without an action code is exported as planned
                            // presence.
                            absenceCode = intervalTypePlannedPresence;
                        }

                        WebTime.Bocif.ScheduleIntervalType scheduleIntervalType = new WebTime.Bocif.ScheduleIntervalType(null, absenceCode, CategoryPresence, WebTime.Bocif.ScheduleStandardIntervalType.Unknown, false);

                        WebTime.Bocif.HourlyScheduleInterval hourlyScheduleInterval = new WebTime.Bocif.HourlyScheduleInterval(
                                    interval.StartTime,
                                    interval.EndTime,
                                    XmlConvert.ToString(interval.Length),
                                    scheduleIntervalType);

                        hourlyScheduleIntervalList.Add(hourlyScheduleInterval);
                    }
                }

                if (hourlyScheduleIntervalList.Count == 0)
                {
                    return new WebTime.Bocif.HourlySchedule();
                }
                else
                {
                    // Same overlap rule as in CreateAbsenceSchedule.
                    DateTime fromDateTime = fromDate.HasValue ? (fromDate.Value < from ? from : fromDate.Value) : from;
                    DateTime toDateTime = toDate.HasValue ? (toDate.Value > to ? to : toDate.Value) : to;
                    WebTime.Bocif.ViewPeriod viewPeriod = new WebTime.Bocif.ViewPeriod(fromDateTime, true, toDateTime, true);

                    return new WebTime.Bocif.HourlySchedule(viewPeriod, hourlyScheduleIntervalList.ToArray());
                }
            }

            return new WebTime.Bocif.HourlySchedule();
        }
    }
}
