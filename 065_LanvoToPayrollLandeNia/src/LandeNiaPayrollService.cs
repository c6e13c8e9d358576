/*
 * Exports payroll data for one configured payroll system as comma-separated lines. The constructor
 * reads options from the configuration and parses the fixed field list into flds. PayrollAction
 * fetches resource memberships for the chosen ids and period and hands them to the inherited
 * MakePayrollFiles, whose file path it returns. PutPayrollRecord turns one account grouping sum
 * for one membership into one output line, in the order flds holds the fields, and returns
 * matching transaction details. Options and flds are set once in the constructor and only read
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Transformations;
using ServiceIdentifier = LanvoTo.WebTime.Bocif.Identifier;

namespace LanvoTo.Payroll.LandeNia
{
    /// <summary>
    /// Plain data holder pairing service identifiers with a name, type, account codes and options;
    /// it has no behaviour of its own.
    /// </summary>
    public class PayrollParameters
    {
        public ServiceIdentifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public PayrollBaseOptions Options;
    }


    /// <summary>
    /// Class that handles payroll for the standard payroll file format
    /// </summary>
    public class LandeNiaPayrollService : PayrollBase, IPayrollSystem
    {
        /// <summary>
        /// Fields are separated by '|', each with semicolon-separated attributes that
        /// DataField.LoadDataFields reads; PutPayrollRecord switches on these names, so renaming
        /// one moves that column into the blank default case.
        /// </summary>
        private const string fldlist =
@"AnstNr;25;R;|Avd;50;R;|Löneart;25;R;|Antal;9;R;0;.|FromDatum;8;D;;|TomDatum;8;D;;|Kalenderdgr;2;R;|Arbetsdgr;2;R;|Kostnadsställe;25;R;";
            

        private IResourceMembershipService resourceMembershipService;
        private IAccountGroupService accountGroupService;
        private PayrollBaseOptions Options;

        /// <summary>
        /// Filled once by the constructor from fldlist; its order sets the column order of every
        /// output line.
        /// </summary>
        List<DataField> flds = new List<DataField>();

        #region constructors

        public LandeNiaPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService,
            IAccountGroupService accountGroupService)
            : base(configuration)
        {
            this.Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;
            try
            {
                // A failed deserialization does not stop construction: the error goes to the
                // console and the default options are used, so SalaryPeriod then reads the default
                // user selection.
                Options = DeSerialize<PayrollBaseOptions>(configuration.Options);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", e.Message, configuration.Name);
                Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
                Options = PayrollBaseOptions.Default;
            }

            // A field list that fails to parse makes the constructor throw, so no service exists
            // without a usable flds.
            if(!DataField.LoadDataFields(fldlist, ref flds))
            {
                throw new Exception("Invalid field list in payroll transaction");
            }
        }
        #endregion

        #region interface IPayrollSystem
        /// <summary>
        /// The period to use for making a salary, taken from the user selection
        /// </summary>
        public ViewPeriod SalaryPeriod
        {
            get { return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd); }
        }

        /// <summary>
        /// Method that handles the real action, <c>PayrollAction</c>
        /// </summary>
        public string PayrollAction(ServiceIdentifier[] ids, ViewPeriod salaryPeriod)
        {
            // Read once so every file of this run shares the same creation time.
            DateTime fileCreation = DateTime.Now;

            // Do the real instructions
            var resources =
                resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids,
                    salaryPeriod, requestInclude);
            string filePath = "";
            // payroll
            Information(string.Format("Startar lönekörning för {0}", configuration.Name));

            // The whole run goes through the inherited MakePayrollFiles with EveryDay schema
            // placement and the options read in the constructor; its returned path goes straight
            // back to the caller.
            filePath = MakePayrollFiles(resources, salaryPeriod, fileCreation, resourceMembershipService, PayrollSchemaPlacement.EveryDay, Options, null);

            Information(string.Format("Avslutar lönekörning för {0}", configuration.Name));
            return filePath;
        }

        #endregion

        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            string strVal = "";
            string outData = string.Empty;
            // Each field except Kostnadsställe is followed by this delimiter, so with the nine
            // fields in fldlist a line holds eight commas and no trailing one.
            string delim = ",";

            foreach(var fld in flds)
            {
                switch (fld.Name)
                {
                    case "AnstNr":
                        outData += fld.FormString(r.Employment.Employee.EmployeeNumber).Trim() + delim;
                        break;
                    case "Löneart":
                        outData += fld.FormString(ag.AccountCode.Code).Trim() + delim;
                        break;
                    case "Antal":
                        // The Antal text is kept in strVal so the transaction details report the
                        // same amount that was written to the file.
                        outData += (strVal = fld.FormAccountTime(ag)) + delim;
                        break;

                    case "FromDatum":
                        outData += fld.FormDate(ag.AccountStartDate) + delim;
                        break;
                    case "TomDatum":
                        outData += fld.FormDate(ag.AccountLastDate) + delim;
                        break;
                    case "Kostnadsställe":
                        if (ag == null)
                        {
                            outData += fld.FormString("").Trim();
                            break;
                        }
                        // None leaves the column blank, Always writes the membership's cost centre
                        // (GetCostCentre is passed "MissingCostCentre"), and both NotHome modes
                        // blank it for the home cost centre and otherwise write it as Always does.
                        switch (ag.AccountCode.CostCentreMode)
                        {
                            case PayrollAccountCodeCostCentreCodeMode.None:
                                outData += fld.FormString("").Trim();
                                break;
                            case PayrollAccountCodeCostCentreCodeMode.Always:
                                outData += fld.FormString(r.GetCostCentre("MissingCostCentre")).Trim();
                                break;
                            case PayrollAccountCodeCostCentreCodeMode.NotHomeCostCentre:
                            case PayrollAccountCodeCostCentreCodeMode.NotHomeCostCentreOrDefault:
                                if (r.IsHomeCostCentre)
                                {
                                    outData += fld.FormString("").Trim();
                                    break;
                                }
                                outData += fld.FormString(r.GetCostCentre("MissingCostCentre")).Trim();
                                break;
                            default:
                                // This throw comes before WriteLine, so no partial line for this
                                // record reaches the file.
                                throw new ArgumentException("CostCentreMode value unknown.");
                        }
                        break;
                    // Fields without their own case, such as Avd, Kalenderdgr and Arbetsdgr, are
                    // written as a blank formatted value.
                    default:
                        outData += fld.FormString("").Trim() + delim;
                        break;
                }
            }
            wr.WriteLine(outData);

            // The details repeat the written account code, dates and amount, with identifiers
            // converted to internal form.
            var pt = new PayrollTransactionDetails
            {
                AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
                EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
                OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
                Amount = strVal,
                Unit = ag.AccountCode.Unit,
                WageType = ag.AccountCode.Code,
                From = ag.AccountStartDate,
                To = ag.AccountLastDate
            };

            return pt;
        }

        #region private support methods

        /// <summary>
        /// Explicit interface members that only forward to the inherited OUId and
        /// OrganizationalUnitList.
        /// </summary>
        ServiceIdentifier[] IPayrollSystem.OUId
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
