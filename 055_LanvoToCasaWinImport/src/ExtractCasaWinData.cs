/*
 * Loads each source table the export needs into C7 reader objects and exposes them through
 * read-only properties for the document builder. Extract must run first, and until it does each
 * property returns null. The loads run in a fixed order because later readers take earlier ones as
 * input, and the whole pass is timed. LoggSelectedData writes chosen parts of already loaded data
 * to the master log for inspection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class ExtractCasaWinData
    {
        private Stopwatch stopwatchExtract;

        private string connectionString;
        private IMaster master; 
        private ExtractParameters extractParameters;


        private C7TermByte termByte;
        private C7Konto konto;
        private C7PersBehor persBehor;
        private C7Rights rights;
        private C7TermReg termReg;
        private C7Behor behor;
        private C7Plantid planTid;
        private C7Jour jour;

        public ExtractCasaWinData(IMaster master, string connectionString, ExtractParameters extractParameters)
        {
            this.connectionString = connectionString;
            this.master = master;
            this.extractParameters = extractParameters;
        }

        /// <summary>
        /// Null until Extract has started; it is stopped once every select finishes, so Elapsed is
        /// the total database read time.
        /// </summary>
        public Stopwatch StopWatchExtract { get { return stopwatchExtract; } }

        public C7TermByte TermByte { get { return termByte; } }
        public C7Konto Konto { get { return konto; } }
        public C7PersBehor PersBehor { get { return persBehor; } }
        public C7Rights Rights { get { return rights; } }
        public C7TermReg TermReg { get { return termReg; } }
        public C7Behor Behor { get { return behor; } }
        public C7Plantid PlanTid { get { return planTid; } }
        public C7Jour Jour { get { return jour; } }

        public void Extract()
        {
            stopwatchExtract = Stopwatch.StartNew();

            // This one registration-reason collection is passed to both the terminal-byte and the
            // account readers, so both work on the same instance.
            C7RegistrationReasonGroupCollection otherRegistrationReasons = new C7RegistrationReasonGroupCollection(master);

            termByte = new C7TermByte(master, connectionString, otherRegistrationReasons);
            termByte.Select();

            konto = new C7Konto(master, connectionString, otherRegistrationReasons);
            konto.Select();

            persBehor = new C7PersBehor(master, connectionString);
            persBehor.Select();

            rights = new C7Rights(master, connectionString);
            rights.Select();

            termReg = new C7TermReg(master, connectionString);
            termReg.Select();

            behor = new C7Behor(master, connectionString);
            behor.Select();

            // The period objects must be set, which Extract.Export ensures by calling
            // SetDefaultValues; an unset end of a period still yields MinValue or MaxValue rather
            // than null.
            planTid = new C7Plantid(master, connectionString, extractParameters.PlanedExtractPeriod.From.Value, extractParameters.PlanedExtractPeriod.To.Value);
            planTid.Select();

            // The journal reader receives the already selected employee, terminal-byte and
            // terminal-register readers, so their Select calls have to come before this one.
            jour = new C7Jour(master, connectionString, extractParameters.RegistrationPeriod.From.Value, extractParameters.RegistrationPeriod.To.Value, persBehor, termByte, termReg);
            jour.Select();

            stopwatchExtract.Stop();
        }

        /// <summary>
        /// Takes its data as arguments rather than from the fields, so it can log sets that were
        /// not loaded by Extract; each flag turns one section on, and several can be set at once.
        /// </summary>
        public void LoggSelectedData(C7PersBehor persBehor, C7Rights rights, C7TermReg termReg, bool flagPrintPers, bool flgPrintTerminalGroups, bool flgUnit2TerminalGroupList, bool flgTerminalRegister, bool flgTerminalGroupsNrOfTerminals, bool flgRightsPerPid)
        {
            if (flagPrintPers)
            {
                master.log(new LogObject("Result (pers):"));
                foreach (EmployeeWithUnitList employee in persBehor.SortedList.Values)
                {
                    C7PersRow row = employee.C7Pers;
                    // Text columns are trimmed; each employee gets one line, followed by each unit
                    // interval as <from to name>.
                    string line = string.Format("{0}:{1} {2} {3} {4}", row.EmpId, row.Name.Trim(), row.EmpNo.Trim(), row.Department.Trim(), row.CostCenterId);
                    foreach (Employee2Unit unit in employee.SortedList.Values)
                    {
                        line += string.Format("<{0} {1} {2}>", unit.Interval.From, unit.Interval.To, unit.Unit.Name);
                    }
                    master.log(new LogObject(line));
                }
            }

            if (flgPrintTerminalGroups)
            {
                master.log(new LogObject("Terminalgrupper(antal emp) Unit-list"));
                foreach (UnitGroup group in persBehor.SortedTermGroups.Values)
                {
                    // Logs the group name, how many employees refer to it, and its units with
                    // their own counts.
                    String log = string.Format("{0}({1})<{2}>", group.Name, group.RefCount, group.UnitList);
                    master.log(new LogObject(log));
                }
            }

            if (flgUnit2TerminalGroupList)
            {
                master.log(new LogObject("Unit(antal emp) Terminalgroup-list"));
                foreach (Unit unit in persBehor.Units.SortedItems.Values)
                {
                    String log = string.Format("{0}({1}) - {2}", unit.Name, unit.RefCount, unit.PersList);
                    master.log(new LogObject(log));
                }
            }


            if (flgTerminalRegister)
            {
                master.log(new LogObject("Terminal register list"));
                foreach (C7TermRegRow termregrow in termReg)
                {
                    string log = string.Format("{0} : {1} - {2} - ({3})", termregrow.Termnum, termregrow.SerieNr, termregrow.Kommentar, termregrow.TheGroup);
                    // Empty group names are skipped so the line has no blank entries.
                    foreach (string text in termregrow.TermGrupps) { if (!text.Equals("")) { log = log + ", " + text; } }
                    master.log(new LogObject(log));
                }
            }

            if (flgTerminalGroupsNrOfTerminals)
            {
                master.log(new LogObject("Terminalgrupper - antal terminaler i gruppen"));
                foreach (KeyValuePair<string, List<C7TermRegRow>> group in termReg.TerminalListByGroup)
                {
                    string log = string.Format("{0}-{1}", group.Key, group.Value.Count);
                    master.log(new LogObject(log));
                }
            }

            if (flgRightsPerPid)
            {
                master.log(new LogObject("Rättigheter per pid"));
                // Rights are stored grouped per person, and each row is logged on its own line.
                foreach (List<C7RightsRow> p in rights.List.Values)
                {
                    foreach (C7RightsRow r in p)
                    {
                        string log = string.Format("{0} : {1} - {2} - {3}", r.Pid, r.Ftg, r.Avtal, r.Attomr);
                        master.log(new LogObject(log));
                    }
                }
            }
        }
    }
}
