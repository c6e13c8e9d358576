/*
 * Reads employee time registrations from a comma-separated text file, asks on the console for a
 * server address and credentials, then sends each registration through the Bocif client. Main runs
 * three steps in a fixed order and they share the static _registrations list. The load step fills
 * the list, and BocifModel.Create must succeed before CreateRegistrations uses BocifModel.Current.
 * A failure in the load or connect step ends the process, while a failure on one registration is
 * printed and the loop moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;

namespace TimeRJournalRegTool
{
    public class Program
    {
        private static List<JournalRegistration> _registrations = new List<JournalRegistration>();
        static void Main(string[] args)
        {
            Console.SetWindowSize(150, 50);
            _registrations = new List<JournalRegistration>();

            FindFiles();
            CreateBocifModel();
            CreateRegistrations();
        }

        private static void FindFiles()
        {
            try
            {
                // Distinct removes only lines that are exactly identical, so the same time written
                // in another format still gives two entries. Each line needs at least two fields,
                // and any extra fields are ignored. A line such as "1234" fails on data[1], and a
                // time DateTime.Parse cannot read in the current culture also fails; either one
                // aborts the whole load through MajorFuckUp.
                foreach (string line in System.IO.File.ReadAllLines("JournalContentDump.txt", Encoding.UTF8).Distinct())
                {
                    string[] data = line.Split(',');
                    _registrations.Add(new JournalRegistration
                    {
                        EmpId = data[0],
                        RegistrationTime = DateTime.Parse(data[1])
                    });
                }

                Console.WriteLine(
                    string.Format("Hittade {0} registreringar.", _registrations.Count));
            }
            catch (Exception ex)
            { 
                MajorFuckUp(ex);
            }

        }

        private static void CreateBocifModel()
        {
            Console.WriteLine("----------------------------------------");
            Console.WriteLine("Skapa Bocif anslutning..");
            Console.WriteLine("Server (lämna tom för localhost:10003/webtime/rest) :");
            string server = Console.ReadLine();
            Console.WriteLine("Användare:");
            string username = Console.ReadLine();
            Console.WriteLine("Lösen:");
            string pass = Console.ReadLine();

            var cs = new BocifModelSettings
            {
                IdentificationType = IdentificationType.EmployeeId,
                Password = pass,
                Username = username,
                Uri = new Uri(server == string.Empty ? "http://localhost:10003/webtime/rest/" : server)
            };

            try
            {
                BocifModel.Create(cs);
            }
            catch (Exception ex) 
            {
                MajorFuckUp(ex); 
            }
        }

        private static void CreateRegistrations()
        {
            foreach (var reg in _registrations)
            {
                try
                {
                    // The employee is given only by its identifier value, which matches the
                    // EmployeeId identification type set in the connection settings.
                    BocifModel.Current.Registrations.Create(new Registration
                    {
                        Employee = new Employee
                        {
                            Id = new[] { new Identifier { Value = reg.EmpId } }
                        },
                        IsDeleted = false,
                        Type = RegistrationType.Undefined,
                        Time = reg.RegistrationTime,
                        TimeSpecified = true
                    });

                    Console.WriteLine(
                        "Reg skapad för empId:" + reg.EmpId + " @:" + reg.RegistrationTime);
                }
                catch (Exception ex) { MinorFuckUp(ex); }
            }

            Console.WriteLine("Klar!");
            // Waits for Enter so the results stay on screen before the program ends.
            Console.ReadLine();
        }

        /// <summary>
        /// Prints the message and waits for Enter before ending the process with exit code 0, so a
        /// failed run returns the same code as a successful one.
        /// </summary>
        private static void MajorFuckUp(Exception ex)
        {
            Console.WriteLine(ex.Message);
            Console.ReadLine();
            Environment.Exit(0);
        }

        private static void MinorFuckUp(Exception ex) { Console.WriteLine(ex.Message); }
    }

    public class JournalRegistration
    {
        public string EmpId { get; set; }
        public DateTime RegistrationTime { get; set; }
    }
}
