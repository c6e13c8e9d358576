using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using Xunit;

namespace ClientPrograms.Server.Tests
{
    // 001's web app served by the xsp4 stand-in (stubs/AspNetHost) from a copy of its folder whose Web.config names the
    // test server's REST prefix.
    [Collection("Client programs")]
    public class WebAppTests
    {
        const int Port = 10452;
        readonly Server server;
        public WebAppTests(Server server) { this.server = server; }

        static HttpStatusCode Post(CookieContainer cookies, string path, string form, out string body)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://localhost:" + Port + "/" + path);
            request.Method = "POST";
            request.CookieContainer = cookies;
            request.ContentType = "application/x-www-form-urlencoded";
            request.Timeout = 120000;
            request.AllowAutoRedirect = false; // the actions answer their errors with 300
            byte[] bytes = Encoding.UTF8.GetBytes(form);
            using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                body = response.StatusDescription + " " + reader.ReadToEnd();
                return response.StatusCode;
            }
        }

        // Without a session (or with a wrong password) the schedule is refused; signed in as the employee, the
        // schedule of a week, a day's summary, attest and remove attest of a calculated day, a planned absence, delete an interval.
        [Fact]
        public void Signed_in_employee_works_with_the_schedule_and_is_refused_without_a_session()
        {
            string source = Path.GetFullPath(Path.Combine(Server.Dir, "..", "..", "..", "..", "001_AdvancedWebClientControllers"));
            string root = Path.Combine(Path.GetTempPath(), "webapp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            foreach (string f in Directory.GetFiles(Path.Combine(source, "bin"))) File.Copy(f, Path.Combine(root, "bin", Path.GetFileName(f)));
            File.Copy(Path.Combine(source, "Global.asax"), Path.Combine(root, "Global.asax"));
            File.WriteAllText(Path.Combine(root, "Web.config"), File.ReadAllText(Path.Combine(source, "Web.config")).Replace("http://localhost:10003/webtime/rest/", Server.Prefix));
            var host = Process.Start(new ProcessStartInfo("mono", "bin/AspNetHost.exe " + Port + " .") { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            try
            {
                Assert.Contains("Listening", host.StandardOutput.ReadLine());
                var cookies = new CookieContainer();
                string body;
                Assert.Equal(HttpStatusCode.Unauthorized, Post(cookies, "Schedule/GetShedule", "from=2026-12-01&to=2026-12-07", out body));
                Assert.Equal(HttpStatusCode.Unauthorized, Post(cookies, "Account/LogOn", "username=" + Server.EmployeeLogin + "&password=x", out body));

                Assert.True(HttpStatusCode.OK == Post(cookies, "Account/LogOn", "username=" + Server.EmployeeLogin + "&password=" + Server.EmployeePassword, out body), body);
                Assert.True(HttpStatusCode.OK == Post(cookies, "Schedule/GetShedule", "from=2026-12-01&to=2026-12-07", out body), body);
                Assert.Contains("{\"date\":\"2026-12-07\",\"intervals\":[]}", body);
                Assert.True(HttpStatusCode.OK == Post(cookies, "Schedule/GetWorkdaySummery", "day=20261201", out body), body);
                Assert.Contains("\"saldo\":\"n/a\"", body);
                // The employee's unit is a self-attest unit and the calc worker calculates the day (a contract and a schedule; the
                // schedule is read again and the day attested until it is): a day with nothing to report (026's test stamps the first) needs no approval and is self attested,
                // then the attest is removed.
                var anna = new EmployeeClient(new HttpClient(new Uri(Server.Prefix), Server.EmployeeLogin, Server.EmployeePassword));
                Func<WorkdayIntervalSelfAttest> self = () => anna.Get(server.EmployeeId,
                    new ViewPeriod(new DateTime(2026, 12, 2), new DateTime(2026, 12, 3)), "employment/resourcemembership/workday/workdayinterval/workdayintervaladministration")
                    .Employments[0].ResourceMemberships[0].Workdays[0].WorkdayIntervals[0].Administration.SelfAttest;
                bool attested = false;
                for (int i = 0; i < 60 && !attested; i++, Thread.Sleep(1000))
                    if (Post(cookies, "Schedule/GetShedule", "from=2026-12-01&to=2026-12-07", out body) == HttpStatusCode.OK
                        && Post(cookies, "Schedule/MakeAttest", "date=20261202", out body) == HttpStatusCode.OK)
                        attested = self().IsFulfilled;
                Assert.True(attested, body);
                Assert.True(HttpStatusCode.OK == Post(cookies, "Schedule/RemoveAttest", "date=20261202", out body), body);
                Assert.False(self().IsFulfilled);
                // The contract's absence rule offers vacation for planned absence: two vacation mornings are saved (the schedule read
                // again between them), and deleting one by its id (start-end-type) leaves the other.
                foreach (string day in new[] { "2026-12-03", "2026-12-04" })
                {
                    Assert.True(HttpStatusCode.OK == Post(cookies, "Schedule/SavePlannedAbsence", "from=" + day + " 08:00&to=" + day + " 12:00&absenceTypeId=" + server.VacationTypeId, out body), body);
                    Assert.True(HttpStatusCode.OK == Post(cookies, "Schedule/GetShedule", "from=2026-12-01&to=2026-12-07", out body), body);
                }
                Assert.True(HttpStatusCode.OK == Post(cookies, "Schedule/DeleteInterval", "id=202612040800-202612041200-" + server.VacationTypeId, out body), body);
                var planned = (HourlySchedule)anna.Get(server.EmployeeId, new ViewPeriod(null, null), "employment/plannedschedule/plannedscheduledetails").Employments[0].PlannedSchedule.Absence.Item;
                Assert.Equal(new[] { new DateTime(2026, 12, 3, 8, 0, 0) }, planned.Intervals.Select(i => i.Start));

                // Berit signs in from a second session between Anna's requests: each session reads its own schedule (Anna's with
                // Berit's rights would fail), also with their requests at the same time and after one that fails (a bad date), and
                // Berit saves a vacation morning on her own employee.
                var berit = new CookieContainer();
                Assert.True(HttpStatusCode.OK == Post(berit, "Account/LogOn", "username=" + Server.SecondLogin + "&password=" + Server.SecondPassword, out body), body);
                Assert.True(HttpStatusCode.OK == Post(cookies, "Schedule/GetShedule", "from=2026-12-01&to=2026-12-07", out body), body);
                Assert.Equal(HttpStatusCode.InternalServerError, Post(berit, "Schedule/GetShedule", "from=1.12.2026&to=7.12.2026", out body));
                Assert.All(Enumerable.Range(0, 16).AsParallel().WithDegreeOfParallelism(8).Select(k => { string b; return Post(k % 2 == 0 ? cookies : berit, "Schedule/GetShedule", "from=2026-12-01&to=2026-12-07", out b); }).ToList(),
                    c => Assert.Equal(HttpStatusCode.OK, c));
                Assert.True(HttpStatusCode.OK == Post(berit, "Schedule/SavePlannedAbsence", "from=2026-12-10 08:00&to=2026-12-10 12:00&absenceTypeId=" + server.VacationTypeId, out body), body);
                Func<string, string, IEnumerable<DateTime>> absence = (login, password) => ((HourlySchedule)new EmployeeClient(new HttpClient(new Uri(Server.Prefix), login, password))
                    .Get("!", new ViewPeriod(null, null), "employment/plannedschedule/plannedscheduledetails").Employments[0].PlannedSchedule.Absence.Item).Intervals.Select(i => i.Start);
                Assert.Equal(new[] { new DateTime(2026, 12, 10, 8, 0, 0) }, absence(Server.SecondLogin, Server.SecondPassword));
                Assert.Equal(new[] { new DateTime(2026, 12, 3, 8, 0, 0) }, absence(Server.EmployeeLogin, Server.EmployeePassword));
            }
            finally
            {
                if (!host.HasExited) host.Kill();
                host.WaitForExit();
                Directory.Delete(root, true);
            }
        }
    }
}
