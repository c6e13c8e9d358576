/*
 * Exports payroll transactions of type 160 as fixed-layout text records. The constructor resolves
 * options from the stored configuration string, falling back to the older PayrollBaseOptions shape
 * and then to defaults. It hands Config and UserSelection to the base class and parses the record
 * layout into flds160. PayrollAction fetches resource memberships for the requested ids and
 * period, copies the options into a PayrollBaseOptions and delegates file creation to the base
 * MakePayrollFiles. The base calls back into PutPayrollRecord once per record, which writes one
 * line by walking the parsed layout.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll;
using LanvoTo.Payroll.Base;
using LanvoTo.Transformations;
using LanvoTo.FileExport.Formatting;
using LanvoTo;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Items.Rubberband;
using System.IO;

namespace LanvoTo.Payroll.POL160
{
    /// <summary>
    /// Snapshot of an instance's configuration together with its resolved options; StoreParameters
    /// serializes it to a file.
    /// </summary>
    public class PayrollParameters
    {
        public Identifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public POL160PayrollOptions Options;
    }


    public class POL160PayrollService : PayrollBase, IPayrollSystem
    {
        // Record descripton for output file
        private List<DataField> flds160 = new List<DataField>();
        /// <summary>
        /// Layout text parsed by DataField.LoadDataFields. Entries are separated by '|' and each
        /// starts with the field name that PutPayrollRecord switches on. The order here is the
        /// order fields are written in each record.
        /// </summary>
        private string descr160 = "Transaktionstyp;3;R;0" +
            "|Företagsnummer;5;R;0" +
            "|Tjänsteställe;7;R;" +
            "|Anställningsnummer;10;R;0" +
            "|Period;4;R;0" +
            "|Konto;8;R;" +
            "|Löneart;3;R;0" +
            "|Belopp;8;R;0" +
            "|Tid;5;R;0" +
            "|Pris;5;R;0" +
            "|Tecken;1; " +
            "|From;6;D; " +
            "|Tom;6;D; " +
            "|Dgr;9;R;0";

        private IResourceMembershipService resourceMembershipService;

        private PayrollBaseOptions OptionsOld;
        private POL160PayrollOptions Options;
        private IAccountGroupService accountGroupService;

        // Constructor
        public POL160PayrollService(PayrollSystem configuration,
            IResourceMembershipService resourceMembershipService,
            IAccountGroupService accountGroupService)
            : base(configuration)
        {
            Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;

            // Options must be non-null after this block, since the lines after it dereference it.
            // Each failure path therefore assigns it before falling through.
            try
            {
                Options = base.DeSerialize<POL160PayrollOptions>(configuration.Options);
            }
            catch (Exception eo)
            {
                Warning(string.Format("Exception DeSerialize Options for {1} payroll system: {0}", eo.Message, configuration.Name));
                // If it fails then, try to do old XML de-serialization
                try
                {
                    // Older configurations are read as PayrollBaseOptions and rebuilt with empty
                    // period and company, matching the editor's upgrade path.
                    OptionsOld = base.DeSerialize<PayrollBaseOptions>(configuration.Options);
                    Options = new POL160PayrollOptions();
                    Options.Config = OptionsOld.Config;
                    Options.InstanceName = OptionsOld.InstanceName;
                    Options.UserSelection = new POL160PayrollSelection("", "", OptionsOld.UserSelection);
                }
                catch (Exception eo2)
                {
                    Information(string.Format("Exception ({0})DeSerialize Options for {1} payroll system: using default values", eo2.Message, configuration.Name));
                    // The last resort gives InstanceName "Parameters" together with the default
                    // config and selection.
                    Options = POL160PayrollOptions.Default;
                }
                // At this point Options should exists
            }
            // No matter what Options is, no it should contain the good values
            payrollBaseConfig = Options.Config;
            // POL160PayrollSelection derives from PayrollBaseSelection, so the base class sees the
            // same object this class later reads period and company from.
            payrollBaseSelection = Options.UserSelection;

            // A layout that fails to parse aborts construction, so no service exists without a
            // field list.
            if (!DataField.LoadDataFields(descr160, ref flds160))
            {
                throw new Exception("Invalid field list for transaction type 160");
            }
        }

        // Store parameters on file 
        private void StoreParameters(ViewPeriod salaryPeriod, DateTime at)
        {
            // The file name comes from CreateFileNameWithDir with the salary period, the label
            // "Parameters", the ".xml.gz" extension and the run time.
            string name = CreateFileNameWithDir(salaryPeriod, "Parameters", ".xml.gz", at);
            PayrollParameters param = new PayrollParameters { AccountCodes = configuration.AccountCodes, Id = configuration.Id, Name = configuration.Name, Type = configuration.Type, Options = Options };
            PayrollBase.Serialize(param, name);
        }


        #region IPayrollSystem Members

        public ViewPeriod SalaryPeriod
        {
            // The period is read from the current UserSelection interval on each access, not
            // cached.
            get { return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd); }
        }

        /// <summary>
        /// Called by webTime when user presses Lönekörning
        /// </summary>
        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            // A single timestamp is taken up front so everything produced in this run shares it.
            DateTime at = DateTime.Now;
            ResourceMembership[] resources = resourceMembershipService.GetResourceMembershipsWithInclude
                (
                    OrganizationIdentifier.Default,
                    ids,
                    salaryPeriod,
                    requestInclude
                );

            string process = "";

            Information(string.Format("Startar lönekörning för {0}", configuration.Name));

            PayrollBaseOptions Option2; 

            // Any exception while copying is logged, and its message is returned as the run result
            // instead of producing files.
            try 
            { 
                Option2 = new PayrollBaseOptions();
                Option2.Config = Options.Config;
                Option2.dummyId = Options.dummyId;
                Option2.InstanceName = Options.InstanceName;
                Option2.UserSelection = Options.UserSelection;
            }
            catch (Exception e) { Error(e.Message); return e.Message; }

            // Files are made once per period, and the return value from MakePayrollFiles is passed
            // through to the caller unchanged.
            process = MakePayrollFiles(resources, salaryPeriod, at, resourceMembershipService, PayrollSchemaPlacement.OncePeriod, Option2, null);

            Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));
            return process;
        }

        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr,
            PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            string tim = "";
            // One record per call: every layout field is written in order, and fields without a
            // case below (Konto, Belopp, Pris, Tecken) fall to the default and are written blank.
            foreach (DataField f in flds160)
            {
                switch (f.Name)
                {
                    case "Transaktionstyp": wr.Write(f.FormString(string.Format("{0}", "160"))); break;
                    case "Företagsnummer": wr.Write(f.FormString(string.Format("{0}", Options.UserSelection.company))); break;
                    case "Tjänsteställe": wr.Write(f.FormString("")); break;
                    case "Anställningsnummer": wr.Write(f.FormString(r
                        .Employment.Employee.EmployeeNumber.ToString())); break;
                    // Period is written through FormString, so it always takes the 4 characters
                    // in the layout whatever the configured text is.
                    case "Period": wr.Write(f.FormString(Options.UserSelection.period)); break;
                    // Löneart carries the account code, which is also reported back as WageType.
                    case "Löneart": wr.Write(f.FormString(ag.AccountCode.Code)); break;
                    // The formatted time is kept in tim because it becomes the Amount of the
                    // returned transaction details.
                    case "Tid":
                        wr.Write(tim = f.FormAccountTime(ag));
                        break;
                    // From, Tom and Dgr are filled only for Salary accounts; for other accounts
                    // they are written blank.
                    case "From":
                        if (ag.AccountCode.Account.StandardType == StandardAccountType.Salary)
                        {
                            wr.Write(f.FormDate(ag.AccountStartDate));
                        }
                        else
                        {
                            wr.Write(f.FormString(""));
                        }
                        break;
                    case "Tom":
                        if (ag.AccountCode.Account.StandardType == StandardAccountType.Salary)
                        {
                            wr.Write(f.FormDate(ag.AccountLastDate));
                        }
                        else
                        {
                            wr.Write(f.FormString(""));
                        }
                        break;
                    case "Dgr":
                        if (ag.AccountCode.Account.StandardType == StandardAccountType.Salary)
                        {
                            // Days are written only when the account value equals the scheduled
                            // work time to the minute; otherwise the field is blank.
                            if (ag.AccountValue.TotalMinutes == ag.SchemaWorkTime.TotalMinutes)
                            {
                                // The count includes the last day. For example, start on the 1st
                                // and last date the 5th gives (6th - 1st) = 5 days, written as
                                // "500".
                                int ny = (ag.AccountLastDate.AddDays(1) - ag.AccountStartDate).Days;
                                string dgr = string.Format("{0}00", ny);
                                wr.Write(f.FormString(dgr));
                            }
                            else
                            {
                                wr.Write(f.FormString(""));
                            }
                        }
                        else
                        {
                            wr.Write(f.FormString(""));
                        }
                        break;
                    default: wr.Write(f.FormString("")); break;
                }
            }
            // The line break ends the record, so each call produces exactly one line.
            wr.WriteLine();
            // Account, employee and unit ids are converted to internal identifiers. The dates are
            // the account grouping's start and last dates, whatever the account type.
            return new PayrollTransactionDetails
            {
                AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
                EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
                OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
                Amount = tim,
                Unit = ag.AccountCode.Unit,
                WageType = ag.AccountCode.Code,
                From = ag.AccountStartDate,
                To = ag.AccountLastDate
            };
        }

        #endregion

        #region IPayrollSystem Members


        /// <summary>
        /// Explicit interface members that simply forward to the base class values.
        /// </summary>
        Identifier[] IPayrollSystem.OUId
        {
            get { return base.OUId; }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            get { return base.OrganizationalUnitList; }
        }

        #endregion
    }

}
