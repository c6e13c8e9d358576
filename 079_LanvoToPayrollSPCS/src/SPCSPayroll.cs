/*
 * Defines a payroll service that turns resource memberships for a salary period into a tagged text
 * export, plus a snapshot of the settings used for each run. The constructor reads options from
 * the configuration's serialized Options and falls back to defaults if that fails. PayrollAction
 * stamps the run time, fetches memberships for the given ids and period, and hands them to
 * MakePayrollFiles with this service's options. It then stores a parameter file under the same
 * timestamp. The overrides write the file header, per-employee blocks and per-account lines,
 * return transaction details, and reject account codes over six characters.
 */
using System;
using System.IO;
using System.Xml.Serialization;


using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.SPCS
{
    public class SPCSPayroll
    {
        public SPCSPayroll()
        {
        }
    }
    /// <summary>
    /// Snapshot of the configuration and options of one run, serialized by StoreParameters so the
    /// settings behind an export can be read back later.
    /// </summary>
    public class PayrollParameters
    {
        public Identifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public PayrollBaseOptions Options;
    }

    public class SPCSPayrollService : PayrollBase, IPayrollSystem
    {
        IResourceMembershipService resourceMembershipService = null;
        PayrollBaseOptions Options;

        /// <summary>
        /// Set at construction and reset at the start of every PayrollAction. The header's creation
        /// date and the parameter file name therefore carry the same run timestamp.
        /// </summary>
        System.DateTime runTime = System.DateTime.Now;
        public SPCSPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService)
            : base(configuration)
        {
            Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;

            // A malformed Options string does not stop construction: both errors are logged and
            // PayrollBaseOptions.Default is used instead.
            try
            {
                Options = DeSerialize<PayrollBaseOptions>(configuration.Options);
                payrollBaseConfig = Options.Config;
            }
            catch (Exception ex)
            {
                Error(String.Format(
                    "Exception DeSerialize Options for {1} payroll system: {0}", ex.Message, configuration.Name));
                Error(String.Format(
                    "Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name));
                Options = PayrollBaseOptions.Default;
            }

        }

        /// <summary>
        /// Rebuilt on each read from the user-selected interval, so it tracks any change to
        /// Options.UserSelection.
        /// </summary>
        public ViewPeriod SalaryPeriod
        {
            get
            {
                return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd);
            }
        }

        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            runTime = System.DateTime.Now;

            // Only memberships for the given ids within salaryPeriod are fetched, using the
            // default organization and requestInclude.
            ResourceMembership[] rmArr = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
            string message = "";
            Information(String.Format(
                "Startar lönekörning för {0}", configuration.Name));

            message = MakePayrollFiles(rmArr, salaryPeriod, runTime, resourceMembershipService, PayrollSchemaPlacement.Post, Options, null);

            // Runs after MakePayrollFiles and gets the same runTime, so the parameter file pairs
            // with the export of this run.
            StoreParameters(salaryPeriod, runTime);
            Information(String.Format(
                "Avslutar lönekörning för {0}", configuration.Name));
            return message;
        }

        void StoreParameters(ViewPeriod saleryperiod, DateTime at)
        {
            // The run timestamp goes into the name, so each run writes its own parameter file
            // instead of replacing an earlier one.
            String fn = CreateFileNameWithDir(saleryperiod, "Parameters", ".xml.gz", at);

            PayrollParameters p = new PayrollParameters { AccountCodes = configuration.AccountCodes, Id = configuration.Id, Name = configuration.Name, Type = configuration.Type, Options = Options };

            Serialize(p, fn);
        }

        #region PayrollBase abstract methodes
        /// <summary>
        /// The period lines come from Options.UserSelection, not from the salaryPeriod passed to
        /// PayrollAction. The two must agree for the header to match the exported data.
        /// </summary>
        protected override void InitialPayroll(StreamWriter wr)
        {
            wr.WriteLine("#FLAGGA 0");
            wr.WriteLine("#PROGRAM webTime");
            wr.WriteLine("#SKAPAD {0:yyyyMMdd}", runTime);
            wr.WriteLine("#PERIODFROM {0:yyyyMMdd}", Options.UserSelection.IntervalStart);
            // The interval end is treated as exclusive, so one day is taken off. An end on the
            // first of a month prints the last day of the month before.
            wr.WriteLine("#PERIODTOM {0:yyyyMMdd}", Options.UserSelection.IntervalEnd.AddDays(-1));
        }

        /// <summary>
        /// Writes one account line per grouped sum and returns its details. Balance-forward
        /// accounts get a minus sign and a dated block, and all others get an empty block.
        /// </summary>
        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            String ptt;

            // The formatting of the amount text is left wholly to DataField.FormAccountTime.
            var showHours = new DataField("Amount", 0, "R", ' ', ",");
            if (ag.AccountStandardType == StandardAccountType.BalanceForward)
            {

                // ptt is a string, so the 0.00 format is ignored and the text appears as formed.
                // The minus sign is added only to the written line. ptt and the returned Amount
                // stay unsigned.
                wr.WriteLine(String.Format("     #LART {0} -{1:0.00} 0.00", ag.AccountCode.Code, ptt = showHours.FormAccountTime(ag)));
                wr.WriteLine("     [");
                wr.WriteLine(String.Format("          #DATUMFROM {0:yyyyMMdd}", ag.AccountStartDate));
                wr.WriteLine(String.Format("          #DATUMTOM {0:yyyyMMdd}", ag.AccountLastDate));

                wr.WriteLine("     ]");
            }
            else
            {
                wr.WriteLine(String.Format("     #LART {0} {1:0.00} 0.00", ag.AccountCode.Code, ptt = showHours.FormAccountTime(ag)));
                wr.WriteLine("     [");

                wr.WriteLine("     ]");

            }
            // Ids are mapped to internal form for the record. WageType repeats the account code
            // that was written to the line.
            PayrollTransactionDetails ptd = new PayrollTransactionDetails
            {
                AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
                EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
                OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
                Amount = ptt,
                Unit = ag.AccountCode.Unit,
                WageType = ag.AccountCode.Code,
                From = ag.AccountStartDate,
                To = ag.AccountLastDate
            };

            return ptd;
        }


        /// <summary>
        /// Opens an employee block keyed by employee number. PutPayrollEndResourceRecord must close
        /// it, or the braces in the file will not balance.
        /// </summary>
        protected override void PutPayrollBeginResourceRecord(StreamWriter wr, Workday wd, ResourceMembership r)
        {
            wr.WriteLine("#ANST {0}", r.Employment.Employee.EmployeeNumber);
            wr.WriteLine("{");

        }

        protected override void PutPayrollEndResourceRecord(StreamWriter wr, ResourceMembership r)
        {
            wr.WriteLine("}");
        }

        protected override Boolean PayrollVerifyResourceData(ResourceMembership r, out String mess)
        {
            return base.PayrollVerifyResourceData(r, out mess);
        }

        /// <summary>
        /// A code of exactly six characters passes and seven fails. On success mess is an empty
        /// string, not null. A null Code throws instead of failing.
        /// </summary>
        protected override Boolean PayrollVerifyAccountCode(PayrollAccountCode ac, out String mess)
        {
            Boolean rv = true;

            if (ac.Code.Length > 6)
            {
                rv = false;
                mess = String.Format(
                    "Account code ({0}) is longer than the maximum of 6 characters!",
                    ac.Code);
            }
            else
            {
                mess = "";
            }
            return rv;
        }

        #region print methods
        /// <summary>
        /// Writes a readable dump of workdays: schedule intervals first, then each time account
        /// transaction with its account and any external payroll codes. Transactions of other kinds
        /// are skipped.
        /// </summary>
        void PrintWorkDay(TextWriter wr, Workday[] workDays, Employment em)
        {
            foreach (Workday wDay in workDays)
            {
                wr.WriteLine("+++++++++");
                if (wDay.DateSpecified)
                {
                    wr.WriteLine("Date: {0}, Anstnr: {1}", wDay.Date.ToLongDateString(), em.EmploymentNumber.ToString());
                }
                else
                {
                    wr.WriteLine("Date: ?");
                }
                wr.WriteLine("Schedule:");
                foreach (ScheduleInterval si in wDay.Schedule)
                {
                    // A missing internal id is printed as "id missing" instead of throwing.
                    int? schTypeId = IdentifierTransformations.ToInternalId(si.Type.Id);
                    wr.WriteLine("Start:<{0} {1}> End:<{2} {3}> StandardType:<{4}> Category:<{5}> Name:<{6}> Id:<{7}> StandardIntervalType{8}",
                                 si.Start.ToShortDateString(), si.Start.ToShortTimeString(), si.End.ToShortDateString(), si.End.ToShortTimeString(),
                                 si.StandardType.ToString(), si.Type.Category, si.Type.Name, schTypeId.HasValue ? schTypeId.Value.ToString() : "id missing",
                                 si.StandardType.ToString()
                                 );
                }
                wr.WriteLine("Resulting intervals:");
                foreach (WorkdayInterval wdi in wDay.WorkdayIntervals)
                {
                    foreach (AccountTransaction ivl in wdi.AccountTransactions)
                    {
                        if (ivl is TimeAccountTransaction)
                        {
                            TimeAccountTransaction tat = ivl as TimeAccountTransaction;
                            int? accId = IdentifierTransformations.ToInternalId(((Account)tat.Account).Id);

                            wr.WriteLine(
 "Id:<{0}> Standardkontotyp:<{1}> Transaction type: <{2}> Group:<{3}> Name:<{4}> AmountTS:<{5}> BalanceForwardTS:<{6}> Start:<{7}> End:<{8}> Period.BalanceForwardTS:<{9}>",
accId.HasValue ? accId.Value.ToString() : "id missing",
((Account)tat.Account).StandardTypeSpecified ? ((Account)tat.Account).StandardType.ToString() : "missing", ((Account)tat.Account).StandardTypeSpecified ? "-" : "-", ((Account)tat.Account).Group, ((Account)tat.Account).Name,
tat.AmountTS, tat.BalanceForwardTS, ((AccountPeriod)tat.Period).Start, ((AccountPeriod)tat.Period).End, tat.Period.BalanceForwardTS
                                );

                            // External codes are looked up only when the account has an internal
                            // id.
                            if (accId.HasValue && HasAccountCode(accId.Value))
                            {
                                wr.WriteLine("Externa koder:");
                                foreach (PayrollAccountCode pac in GetAccountCodes(accId.Value))
                                {
                                    wr.WriteLine("\t<{0}> <{1}>", pac.Code, pac.Description);
                                }
                            }
                            else
                            {
                                wr.WriteLine("Inga externa koder");
                            }
                        }
                    }
                }

            }
        }
        #endregion
        #endregion

        #region IPayrollSystem implementation
        /// <summary>
        /// Explicit interface members that pass through the base class's OUId and
        /// OrganizationalUnitList.
        /// </summary>
        Identifier[] IPayrollSystem.OUId
        {
            get { return OUId; }
        }
        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            get { return OrganizationalUnitList; }
        }
        #endregion
    }
}
