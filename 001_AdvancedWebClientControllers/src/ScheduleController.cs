/*
 * Serves one logged-in employee's planned schedule as JSON and writes back self-attestation and
 * planned-absence changes, with all per-user state held in ServerCache under the session's
 * employee id. GetShedule must run first: it loads the employee for a view period and caches the
 * employee, the first resource membership and the period. MakeAttest and RemoveAttest then edit
 * the cached workday for one date and send it as a one-day update, and GetWorkdaySummery fetches
 * balances using the cached membership id. SavePlannedAbsence and DeleteInterval rebuild the whole
 * cached absence-interval list and send it as the employment's absence schedule. The private
 * helpers list the days of a period, cut intervals at midnight into per-day pieces that share one
 * id, and turn those pieces into positioned HTML div strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using System.Text;
using AdvancedWebClient.Framework;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace AdvancedWebClient.Controllers
{
    /// <summary>
    /// Controller class for Planned Schedule-related requests.
    /// </summary>
    public partial class ScheduleController : Controller
    {

        #region Public Methods

        /// <summary>
        /// Creates a self-attestation for the day specified by the string.
        /// </summary>
        /// <param name="date">The day the self-attestation is created for. The format must be 'yyyyMMdd'.</param>
        /// <returns>200-404</returns>
        [HttpPost, AuthorizeUser]
        public ActionResult MakeAttest(string date)
        {         
            // Any failure, such as a badly formatted date, no employment, or zero or several
            // workdays on that date, is caught and returned as status 300 carrying the exception
            // message.
            try
            {
                DateTime day = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);

                // The workday comes from the cached employee, not the server, so an earlier
                // GetShedule must have covered this date; it is matched by formatting each
                // workday's Date back to yyyyMMdd and comparing strings.
                Workday workday =
                    ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee.Employments.First()
                        .ResourceMemberships.First().Workdays.Single(o => o.Date.ToString("yyyyMMdd") == date);

                // Only intervals whose self-attestation may be changed are edited; ToList takes a
                // snapshot of the filtered sequence before the loop changes the items.
                foreach (WorkdayInterval interval in workday.WorkdayIntervals.Where(o => o.Administration.SelfAttest.CanChangeFulfillment).ToList())
                {
                    // Marks the interval fulfilled and copies the interval's own time into both
                    // the self-attestation and the administration, setting the paired Specified
                    // flag to true with each value.
                    interval.Administration.SelfAttest.IsFulfilled = true;
                    interval.Administration.SelfAttest.Time = interval.Time;
                    interval.Administration.SelfAttest.TimeSpecified = true;
                    interval.Administration.WorkdayIntervalTime = interval.Time;
                    interval.Administration.WorkdayIntervalTimeSpecified = true;
                }

                // The update payload carries only the membership id and this one edited workday,
                // not the whole cached membership.
                var resourceMembership = new ResourceMembership
                {
                    Id = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee.Employments.First().ResourceMemberships.First().Id,
                    Workdays = new[] { workday }
                };

                // The view period runs from midnight of the day to midnight of the next. The
                // workday objects were edited in place, so the cache already holds the new values
                // whatever this call does.
                BocifModel.Current.ResourceMemberships.Update(resourceMembership, resourceMembership.Id.ToInternalIdentifier().Value,
                    new ViewPeriod(day, day.AddDays(1)));

                return new HttpStatusCodeResult(200);
            }
            catch (Exception e)
            {
                // The same status, 300, is used for every kind of failure.
                return new HttpStatusCodeResult(300, e.Message);
            }
        }

        /// <summary>
        /// Removes a self-attestation for the day specified by the string.
        /// </summary>
        /// <param name="date">The day the self-attestation is created for. The format must be 'yyyyMMdd'.</param>
        /// <returns>200-404</returns>
        [HttpPost, AuthorizeUser]
        public ActionResult RemoveAttest(string date)
        {
            try
            {
                DateTime day = DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);

                Workday workday =
                    ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee.Employments.First()
                        .ResourceMemberships.First().Workdays.Single(o => o.Date.ToString("yyyyMMdd") == date);

                // Same steps as MakeAttest, except that IsFulfilled is set to false; the times are
                // still copied and flagged as specified.
                foreach (WorkdayInterval interval in workday.WorkdayIntervals.Where(o => o.Administration.SelfAttest.CanChangeFulfillment).ToList())
                {
                    interval.Administration.SelfAttest.IsFulfilled = false;
                    interval.Administration.SelfAttest.Time = interval.Time;
                    interval.Administration.SelfAttest.TimeSpecified = true;
                    interval.Administration.WorkdayIntervalTime = interval.Time;
                    interval.Administration.WorkdayIntervalTimeSpecified = true;
                }

                var resourceMembership = new ResourceMembership
                {
                    Id = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee.Employments.First().ResourceMemberships.First().Id,
                    Workdays = new[] { workday }
                };

                // One-day view period, as in MakeAttest.
                BocifModel.Current.ResourceMemberships.Update(resourceMembership, resourceMembership.Id.ToInternalIdentifier().Value,
                    new ViewPeriod(day, day.AddDays(1)));

                return new HttpStatusCodeResult(200);
            }
            catch (Exception e)
            {
                return new HttpStatusCodeResult(300, e.Message);
            }
        }

        /// <summary>
        /// Gets the planned schedule of the current employment and view period.
        /// </summary>
        /// <param name="from">Date string with the format "yyyy-MM-dd".</param>
        /// <param name="to">Date string with the format "yyyy-MM-dd".</param>
        [HttpPost, AuthorizeUser]
        public JsonResult GetShedule(string from, string to)
        {
            ViewPeriod vp;
            // A missing or empty bound on either side falls back to the current calendar month:
            // the first of this month up to, but not including, the first of next month.
            if (from == null || to == null || from == string.Empty || to == string.Empty)
            {
                DateTime start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                DateTime end = start.AddMonths(1);
                vp = new ViewPeriod(start, end);
            }
                
            else 
            {
                DateTime start = DateTime.ParseExact(from, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                DateTime end = DateTime.ParseExact(to, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                // The requested end date is inclusive, so one day is added to make an exclusive
                // end; from and to on the same day give a one-day period.
                end = end.AddDays(1);
                vp = new ViewPeriod(start, end);
            }
            // GetDays advances Start on the object it receives, so it is handed vp.Clone() further
            // down while vp itself is used again for the employee query and the schedule filter.
            ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentViewPeriod = vp.Clone();

            // The expand string is a pipe-separated list of related-data paths to load with the
            // employee for the period; the workday schedule-interval path appears twice.
            Employee employee =
                BocifModel.Current.Employees.Get(
                    Session["employeeid"].ToString(),
                    vp,
                    "employment/resourcemembership/workday/scheduleinterval"
                    +
                    "|employment/contract/contractreason/registrationreasongroup/registrationreason"
                    +
                    "|employment/resourcemembership/workday/workdayinterval/registration"
                    +
                    "|employment/resourcemembership/workday/workdayinterval/workdayintervaladministration"
                    +
                    "|employment/resourcemembership/workday/scheduleinterval"
                    +
                    "|employment/resourcemembership/accountbalance/account"
                    +
                    "|employment/plannedschedule/scheduleintervaltype");

            // Later actions read this cached employee and see only what this query loaded.
            ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee = employee;

            // Only the first employment and its first resource membership are used; First throws
            // if either is missing, and this action has no try/catch.
            ResourceMembership resourceMembership = employee.Employments.First().ResourceMemberships.First();
            ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentResourceMembership = resourceMembership;

            List<MyHoursDay> days = new List<MyHoursDay>();

            // One entry per day of the period; a day with no workday gets a null Workday, and
            // SingleOrDefault throws if two workdays share a date.
            foreach (DateTime day in GetDays(vp.Clone()))
            {
                days.Add(new MyHoursDay { Date = day, Workday = resourceMembership.Workdays.SingleOrDefault(o => o.Date.Equals(day.Date)) });
            }

            // Collects intervals that started before the period start and are still running at it,
            // for example a shift from 22:00 on the previous day to 06:00 on the first day of the
            // period.
            List<ScheduleInterval> schedules =
                resourceMembership.Workdays.Where(o => o.Schedule != null).SelectMany(
                    o => o.Schedule.Where(s => s.Start < vp.Start && s.End > vp.Start)).ToList();


            // Those carried-over intervals are appended to the first day's schedule so they appear
            // on the first day shown, creating a workday for that date when it had none.
            if (schedules.Any())
            {
                if (days[0].Workday == null)
                {
                    days[0].Workday = new Workday
                    {
                        Schedule = schedules.ToArray(),
                        Date = days[0].Date,
                        DateSpecified = true
                    };   
                }
                else
                {
                    // An existing workday may have a null Schedule, so the merge starts from an
                    // empty list in that case.
                    var form = days[0].Workday.Schedule == null ? new List<ScheduleInterval>() : days[0].Workday.Schedule.ToList();
                    form.AddRange(schedules);
                    days[0].Workday.Schedule = form.ToArray();
                }
            }

            var scheduleList = GenerateShedule(days);

            // Only time-based balances are kept, so Account can be read on each entry below.
            var balances = resourceMembership.AccountBalance.OfType<TimeAccountBalance>().ToList();

            string safBalance = "n/a";
            string caBalance = "n/a";

            // For the flex account the last matching balance is used, formatted from its forward
            // balance together with its current balance; otherwise the value stays "n/a".
            if (balances.Any(o => o.Account.StandardType == StandardAccountType.Flex))
            {
                var last = balances.Last(o => o.Account.StandardType == StandardAccountType.Flex).BalanceForward;
                var balance = balances.Last(o => o.Account.StandardType == StandardAccountType.Flex).Balance;

                safBalance = ViewHelper.FormatDuration(last, balance);
            }
            // The semester account is found by its Name rather than by a standard type, and only
            // its forward balance is shown.
            bool exist = balances.Where(o => o.Account.Name == "Semester").Any();
            if (exist)
            {
                caBalance = ViewHelper.FormatDuration(balances.Last(o => o.Account.Name == "Semester").BalanceForward);
            }

            // The response holds the schedule list plus two balance strings, each "n/a" when its
            // account was not found.
            return new JsonResult { ContentEncoding = Encoding.UTF8, Data = new { schedule = scheduleList, safBalance, caBalance } };
        }

        /// <summary>
        /// Gets a summary of a workday.
        /// </summary>
        /// <param name="day">A date with the format "yyyyMMdd"</param>
        [HttpPost, AuthorizeUser]
        public JsonResult GetWorkdaySummery(string day)
        {
            // Builds a one-day view period for the requested day.
            DateTime iday = DateTime.ParseExact(day, "yyyyMMdd", CultureInfo.InvariantCulture);
            var vp = new ViewPeriod(iday, iday.AddDays(1));
            // Balances are fetched fresh from the server for that day, using the membership id
            // cached by GetShedule, so GetShedule must have run earlier in the session.
            ResourceMembership resourceMembership =
                BocifModel.Current.ResourceMemberships.Get(
                    ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentResourceMembership.Id.ToInternalIdentifier().Value, vp,
                    "accountbalance/account");

            // Only time balances are kept, so the checks below can read o.Account.
            var balances = resourceMembership.AccountBalance.OfType<TimeAccountBalance>().ToList();

            string saldo = "n/a";
            string cabalance = "n/a";
            string zerobalance = "n/a";

            // Unlike GetShedule, each of the three values takes the first matching balance and its
            // current Balance; each stays "n/a" when its account type is absent.
            if (balances.Any(o => o.Account.StandardType == StandardAccountType.Saldo))
            {
                saldo = ViewHelper.FormatDuration(balances.First(o => o.Account.StandardType == StandardAccountType.Saldo).Balance);
            }
            if (balances.Any(o => o.Account.StandardType == StandardAccountType.CreditAvailable))
            {
                cabalance = ViewHelper.FormatDuration(
                    balances.First(o => o.Account.StandardType == StandardAccountType.CreditAvailable).Balance);
            }
            if (balances.Any(o => o.Account.StandardType == StandardAccountType.Flex))
            {
                zerobalance = ViewHelper.FormatDuration(balances.First(o => o.Account.StandardType == StandardAccountType.Flex).Balance);
            }

            return new JsonResult { ContentEncoding = Encoding.UTF8, Data = new { saldo, cabalance, zerobalance } };
        }

        /// <summary>
        /// Creates a new planned absence schedule interval. SchedulIntervalType is specified by ID.
        /// </summary>
        /// <param name="from">The start of the interval. Format 'yyyy-MM-dd HH:mm'.</param>
        /// <param name="to">The end of the interval. Format 'yyyy-MM-dd HH:mm'.</param>
        /// <param name="absenceTypeId">The type of the schedule interval. The ID nummer is sent.</param>
        /// <returns>200-404</returns>
        [AuthorizeUser, HttpPost]
        public ActionResult SavePlannedAbsence(string from, string to, string absenceTypeId)
        {
            try
            {
                // The absence type is looked up by id string among the types cached for this
                // employee; Single throws, and the action answers 300, when none or several match.
                ScheduleIntervalType type =
                    ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentAbsenceTypes.Single(
                        o => o.Id.ToInternalIdentifier().Value == absenceTypeId);
                DateTime start = DateTime.ParseExact(from, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                DateTime end = DateTime.ParseExact(to, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

                // The new interval is created with a null length.
                HourlyScheduleInterval newInterval = new HourlyScheduleInterval(start, end, null, type);

                // Every cached absence interval is copied into a new HourlyScheduleInterval and
                // the new one is appended, so the update carries the full list. The cached list
                // itself is not changed here.
                var list = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentAbsenceIntervals.Select(
                    o => new HourlyScheduleInterval(o.Start, o.End, o.Length, o.Type)).ToList();
                list.Add(newInterval);

                // The employment payload carries only the id of the cached employee's first
                // employment and its absence schedule, sent with ViewPeriod.Now.
                BocifModel.Current.Employments.Update(
                    new Employment
                    {
                        Id = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee.Employments.First().Id,
                        PlannedSchedule =
                            new EmploymentPlannedSchedule
                            {
                                Absence =
                                    new ScheduleCollection
                                    {
                                        Item =
                                            new HourlySchedule
                                            {
                                                Intervals = list.ToArray()
                                            }
                                    }
                            }
                    }, ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee.Employments.First().Id.ToInternalIdentifier().Value, ViewPeriod.Now);

                // Reached only when the update call returns without throwing.
                return new HttpStatusCodeResult(200);
            }
            catch (Exception e)
            {
                return new HttpStatusCodeResult(300, e.Message);
            }
        }

        /// <summary>
        /// Deletes a schedule interval.
        /// </summary>
        /// <param name="id">The ID of the interval which is specified by</param>
        /// <returns>200-404</returns>
        [AuthorizeUser,HttpPost]
        public ActionResult DeleteInterval(string id)
        {
            // The id has the form start-end-typeId with yyyyMMddHHmm stamps, as built in
            // SplitNightlyIntervals. A piece of a split multi-day interval carries the id of the
            // whole interval, so it targets the whole one. Input with fewer than two dashes throws
            // here, outside the try, so no 300 status is returned.
            string[] split = id.Split(new char[] {'-'});
            DateTime start = DateTime.ParseExact(split[0], "yyyyMMddHHmm", CultureInfo.InvariantCulture);
            DateTime end = DateTime.ParseExact(split[1], "yyyyMMddHHmm", CultureInfo.InvariantCulture);
            string absenceTypeId = split[2];

            // Intervals are matched by start and end only. Only the first match is removed, and
            // the cached list is changed only after the update succeeds.
            object removed = null;
            // If nothing matches, removed stays null, every interval is kept in the list below,
            // and the update is still sent.
            if (ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentAbsenceIntervals.Any(
                o =>
                o.Start.Equals(start) && o.End.Equals(end)))
            {
                removed =
                ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentAbsenceIntervals.First(o => o.Start.Equals(start) && o.End.Equals(end));   
            }
            
            // ReferenceEquals excludes exactly the one object found, so a second interval with the
            // same start and end remains in the list.
            var list = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentAbsenceIntervals.Where(
                    o => !ReferenceEquals(o, removed)).Select(
                    o => new HourlyScheduleInterval(o.Start, o.End, o.Length, o.Type)).ToList();

            try
            {
                // The id argument is null here, while the Employment object itself carries the
                // employment id.
                BocifModel.Current.Employments.Update(
                new Employment
                {
                    Id = ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentEmployee.Employments.First().Id,
                    PlannedSchedule =
                        new EmploymentPlannedSchedule
                        {
                            Absence =
                                new ScheduleCollection
                                {
                                    Item =
                                        new HourlySchedule
                                        {
                                            Intervals = list.ToArray()
                                        }
                                }
                        }
                }, null, ViewPeriod.Now);

                if (removed != null)
                {
                    // Removes that same object from the cached list once the update has returned.
                    ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentAbsenceIntervals.Remove(
                    ServerCache.GetCache(Convert.ToInt32(Session["employeeId"])).CurrentAbsenceIntervals.First(o => ReferenceEquals(o, removed)));
                }

                return new HttpStatusCodeResult(200);
            }
            catch(Exception e){
                return new HttpStatusCodeResult(300, e.Message);
            }
             
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Lists the days of a period with an exclusive end: today alone when the period is Now,
        /// the single start date when start and end fall on the same date, and otherwise Start,
        /// Start+1 day and so on while less than End. A whole month from the 1st to the next 1st
        /// yields each day of that month. Entries keep Start's time of day.
        /// </summary>
        private IEnumerable<DateTime> GetDays(ViewPeriod vp)
        {
            if (vp.IsNow) return new List<DateTime> {DateTime.Today};
            if (vp.Start.Date == vp.End.Date) return new List<DateTime> {vp.Start.Date};
            var days = new List<DateTime>();
            // This loop changes Start on the object passed in.
            while (vp.Start < vp.End)
            {
                days.Add(vp.Start);
                vp.Start = vp.Start.AddDays(1);
            }
            return days;
        }

        /// <summary>
        /// Cuts each interval that crosses midnight into pieces that each lie within one day; every
        /// piece is tagged with the id of the original interval, and an interval within one day is
        /// passed through unchanged.
        /// </summary>
        private List<MyHoursInterval> SplitNightlyIntervals(IEnumerable<ScheduleInterval> intervals)
        {
            var list = new List<MyHoursInterval>();
            foreach (ScheduleInterval interval in intervals)
            {
                // The id joins start, end and the type's internal id with dashes; DeleteInterval
                // splits it back apart.
                string id = interval.Start.ToString("yyyyMMddHHmm") + "-" + interval.End.ToString("yyyyMMddHHmm") + "-" + interval.Type.Id.ToInternalIdentifier().Value;

                // An end on a later calendar date counts as crossing, including an end at exactly
                // midnight of the next day.
                if (interval.Start.Day < interval.End.Day || interval.Start.Month < interval.End.Month ||
                    interval.Start.Year < interval.End.Year)
                {
                    ScheduleInterval part = new ScheduleInterval(interval.Id, interval.Start, interval.End, interval.Length, interval.Type, interval.StandardType, interval.IsVoluntarySubstitution, interval.IsVoluntarySubstitutionSpecified, interval.IsInvoluntarySubstitution, interval.IsInvoluntarySubstitutionSpecified, null, null);

                    // Counts the dates after the start date up to the last tick of the interval.
                    // From 22:00 on day N to 06:00 on day N+2 gives 2, and the loop makes three
                    // pieces: 22:00 to midnight, the whole of day N+1, and midnight to 06:00. An
                    // interval ending exactly at the next midnight gives 0, so only the first
                    // piece is made, and it ends at interval.End.
                    int days = (interval.End.AddTicks(-1).Date - interval.Start.Date).Days;

                    for (int i = 0; i <= days; i++)
                    {
                        // The first piece keeps the original start and ends at the following
                        // midnight.
                        if (i == 0)
                        {
                            part.End = new DateTime(interval.Start.Year, interval.Start.Month, interval.Start.Day).AddDays(1);
                            list.Add(new MyHoursInterval { Id = id, Interval = part});
                        }
                        else if (i == days)
                        {
                            // The last piece starts where the previous piece ended and keeps the
                            // original end. A new object is created so the piece already in the
                            // list is not altered.
                            part = new ScheduleInterval(part.Id, part.End, interval.End, part.Length, part.Type, part.StandardType, part.IsVoluntarySubstitution, part.IsVoluntarySubstitutionSpecified, part.IsInvoluntarySubstitution, part.IsInvoluntarySubstitutionSpecified, null, null);
                            list.Add(new MyHoursInterval { Id = id, Interval = part });

                        }
                        else
                        {
                            // A middle piece copies the previous one, starts at its end and ends
                            // at the next midnight. Length is copied unchanged into every piece.
                            ScheduleInterval next =
                                new ScheduleInterval(part.Id, part.Start, part.End, part.Length, part.Type, part.StandardType, part.IsVoluntarySubstitution, part.IsVoluntarySubstitutionSpecified, part.IsInvoluntarySubstitution, part.IsInvoluntarySubstitutionSpecified, null, null);

                            next.Start = part.End;
                            next.End = new DateTime(next.Start.Year, next.Start.Month, next.Start.Day).AddDays(1);
                            list.Add(new MyHoursInterval { Id = id, Interval = next});

                            part = new ScheduleInterval(next.Id, next.Start, next.End, next.Length, next.Type, next.StandardType, next.IsVoluntarySubstitution, next.IsVoluntarySubstitutionSpecified, next.IsInvoluntarySubstitution, next.IsInvoluntarySubstitutionSpecified, null, null);
                        }
                    }
                }
                else
                {
                    list.Add(new MyHoursInterval { Id = id, Interval = interval });
                }
            }
            return list;
        }

        /// <summary>
        /// Produces one div string per piece, placed on a horizontal scale of 32 px per hour, with
        /// a title and CSS class chosen by the interval's standard type.
        /// </summary>
        private IEnumerable<string> GenerateScheduleIntervalGraphics(IEnumerable<MyHoursInterval> intervals)
        {
            var list = new List<string>();
            foreach (MyHoursInterval mhi in intervals)
            {
                TimeSpan duration = mhi.Interval.End - mhi.Interval.Start;

                // Left offset is hour × 32 plus minutes ÷ 2 plus a fixed 57 px; a start of 08:30
                // gives 256 + 15 + 57 = 328 px.
                int left = (mhi.Interval.Start.Hour * 32) + 2 + (mhi.Interval.Start.Minute / 2) + 55;
                // Example: a 1 h 30 min piece gives floor(1.5)*32 + 30/2 = 32 + 15 = 47 px.
                int width = (int)(Math.Floor(duration.TotalHours) * 32 + (duration.Minutes / 2));
                string style = string.Format("left:{0}px; width:{1}px", left, width);

                // The piece id becomes the element id, and the page handlers receive the element
                // itself.
                string html = "<div id='" + mhi.Id +
                                    "' onmouseout='hideDetails(this)' onmouseover='showDetails(this)'" +
                                    " onclick='onClickInterval(this)'";

                // Offsite, vacation and planned attendance get their own classes, and four leave
                // types share myHours_absence. The listed remaining types, and any other defined
                // value, add neither title nor class; a value outside the enum throws
                // ArgumentOutOfRangeException.
                switch (mhi.Interval.StandardType)
                {
                    case ScheduleStandardIntervalType.Offsite:
                        html += "title='" + mhi.Interval.Type.Name + "' class='myHours_offsite'";
                        break;
                    case ScheduleStandardIntervalType.Absence:
                        html += "title='" + mhi.Interval.Type.Name + "' class='myHours_absence'";
                        break;
                    case ScheduleStandardIntervalType.MaternityOrPaternityLeave:
                        html += "title='" + mhi.Interval.Type.Name + "' class='myHours_absence'";
                        break;
                    case ScheduleStandardIntervalType.ParentalLeave:
                        html += "title='" + mhi.Interval.Type.Name + "' class='myHours_absence'";
                        break;
                    case ScheduleStandardIntervalType.Restitution:
                        html += "title='" + mhi.Interval.Type.Name + "' class='myHours_absence'";
                        break;
                    case ScheduleStandardIntervalType.Vacation:
                        html += "title='" + mhi.Interval.Type.Name + "' class='myHours_vacation'";
                        break;
                    case ScheduleStandardIntervalType.PlannedAttendence:
                        html += "title='" + mhi.Interval.Type.Name + "' class='myHours_plannedAttendance'";
                        break;
                    case ScheduleStandardIntervalType.Attendence:
                    case ScheduleStandardIntervalType.AttendanceExploration:
                    case ScheduleStandardIntervalType.VacationEarned:
                    case ScheduleStandardIntervalType.SickLeave:
                    case ScheduleStandardIntervalType.SickLeaveChild:
                    case ScheduleStandardIntervalType.Dismissal:
                    case ScheduleStandardIntervalType.Meeting:
                    case ScheduleStandardIntervalType.Transport:
                    case ScheduleStandardIntervalType.SameTimeLocation:
                    case ScheduleStandardIntervalType.BreakIrregular:
                    case ScheduleStandardIntervalType.CallWork:
                    case ScheduleStandardIntervalType.Duty:
                    case ScheduleStandardIntervalType.IrregularIntervalBonus:
                    case ScheduleStandardIntervalType.GovernmentalServiceAttendance:
                    case ScheduleStandardIntervalType.GovernmentalServicePaidAbsence:
                    case ScheduleStandardIntervalType.RestitutionIllness:
                    case ScheduleStandardIntervalType.Layoff:
                        break;
                    default:
                        if (!Enum.IsDefined(typeof(ScheduleStandardIntervalType), mhi.Interval.StandardType))
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                        break;
                }

                // The style attribute is added last and closes the empty div.
                html += "style='" + style + "'></div>";

                list.Add(html);

            }
            return list;
        }
        #endregion
    }
}
