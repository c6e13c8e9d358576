/*
 * Checks the Tools page's service user creation against a test database and against an unreachable
 * one. After saving the connection string, the page creates the login, its password hash, a group
 * holding every right, and the user's membership in it. The row counts of six tables are taken
 * between two runs to show the second run adds nothing.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Database.Tests;
using LanvoTo.Entities;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Orm;
using TsMasterConfig;
using Xunit;

namespace Config.Tests
{
    public class ServiceUserTests
    {
        // Clicks "Create service user" on the Tools page and returns the page's status line.
        static string Create(MainForm form)
        {
            form.Page<Button>("Tools", "createButton").PerformClick();
            return form.Page<Label>("Tools", "statusLabel").Text;
        }

        /// <summary>
        /// Counts the rows of the six tables the creation writes to, so two snapshots can be
        /// compared.
        /// </summary>
        static int[] Rows(LanvoToDataContext c)
        {
            return new[] { c.EmployeeOID.Load().Count(), c.EmployeeHistory.Load().Count(), c.Role.Load().Count(), c.RoleAttribute.Load().Count(),
                c.RoleGrantedAttribute.Load().Count(), c.Employee2OURoleAssignment.Load().Count() };
        }

        [Fact]
        public void ServiceUserAndAdministratorsGroupAreCreatedOnce()
        {
            string file = Ui.ShippedCopy("serviceuser.xml");
            using (StandIn database = new StandIn())
            {
                MainForm form = Ui.Open(file);
                form.Page<TextBox>("Database", "connectionStringTextBox").Text = database.ConnectionString();
                // The file is saved before Create, so the creation uses the connection string
                // entered above.
                Assert.True(form.Save(file), form.Status());
                form.Page<TextBox>("Tools", "displayNameTextBox").Text = "webTime Service";
                form.Page<TextBox>("Tools", "loginTextBox").Text = "service";
                // The password is read from whatever the page filled in, not typed by the test.
                string password = form.Page<TextBox>("Tools", "passwordTextBox").Text;
                Assert.Equal("The service user service is in the database.", Create(form));

                LanvoToDataContext c = new LanvoToDataContext(new MsSqlDatabase(), database.ConnectionString());
                EmployeeOID user = c.EmployeeOID.LoadSingleOrNull(e => e.LoginName == "service");
                // The stored password is the SHA-256 hash of the password's UTF-8 bytes.
                Assert.Equal(new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(password)), user.Password);
                Role group = c.Role.LoadSingleOrNull(r => r.Name == "Systemadministratör");
                // The group is granted every RightsAttribute value and none is denied.
                Assert.Equal(Enum.GetValues(typeof(RightsAttribute)).Length, c.RoleGrantedAttribute.Load(g => g.RoleId == group.Id.Value & g.Denied == false).Count());
                // The user's membership in the group has no organizational unit.
                Assert.NotNull(c.Employee2OURoleAssignment.LoadSingleOrNull(a => a.Oid_EmpId == user.Id.Value & a.RoleId == group.Id.Value & a.Oid_OUId.IsNull()));
                Assert.Equal("service", form.ConfigurationState.GetTempOption("serviceusername"));

                int[] rows = Rows(c);
                // A second run reports the same message and leaves the row counts and the user's
                // id unchanged.
                Assert.Equal("The service user service is in the database.", Create(form));
                Assert.Equal(rows, Rows(c));
                Assert.Equal(user.Id, c.EmployeeOID.LoadSingleOrNull(e => e.LoginName == "service").Id);
            }
        }

        [Fact]
        public void UnreachableDatabaseIsReportedOnThePage()
        {
            string file = Ui.ShippedCopy("serviceuser-error.xml");
            MainForm form = Ui.Open(file);
            // Port 1 and a two-second timeout make the connection fail quickly; saving the file
            // still succeeds because it does not connect.
            form.Page<TextBox>("Database", "connectionStringTextBox").Text = "Data Source=localhost,1;Initial Catalog=WebTime;User ID=webtime;Password=webtime;Connect Timeout=2";
            Assert.True(form.Save(file), form.Status());
            form.Page<TextBox>("Tools", "displayNameTextBox").Text = "webTime Service";
            form.Page<TextBox>("Tools", "loginTextBox").Text = "service";
            Assert.NotEqual("The service user service is in the database.", Create(form));
            // After a failed creation no service user name is recorded in the temporary options.
            Assert.Null(form.ConfigurationState.GetTempOption("serviceusername"));
        }
    }
}
