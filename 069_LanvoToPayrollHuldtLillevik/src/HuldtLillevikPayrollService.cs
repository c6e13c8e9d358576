/*
 * Writes payroll transactions to a fixed-layout text export for one configured payroll system. The
 * constructor reads the options from the configuration, falling back to defaults, and parses the
 * field list into flds, which sets the column order of every record. PayrollAction loads resource
 * memberships for the given ids and period and passes them to the inherited MakePayrollFiles with
 * consolidated schema placement. PutPayrollRecord overrides the base record writer: it emits one
 * line for an account-group sum and returns the transaction details for that line.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using LanvoTo.WebTime.Bocif;
using System.IO;


using LanvoTo.Component;

using LanvoTo.Transformations;
using LanvoTo.FileExport;
using LanvoTo.FileExport.Formatting;

using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.HuldtLillevik
{
    public class HuldtLillevikPayrollService : Payroll.Base.PayrollBase, IPayrollSystem
    {
        /// <summary>
        /// Field specification parsed by DataField.LoadDataFields. Entries are separated by '|',
        /// and each starts with the field name that PutPayrollRecord switches on, followed by
        /// semicolon-separated parts whose meaning the parser defines.
        /// </summary>
        private const string fldlist = "AnstNr;6;R;0|Löneart;5;R;0|Avd;12;R;0|Projekt;12;R;0|Element1;12;R;0;|Element2;12;R;0;|Element3;12;R;0;|Element4;12;R;0;|Element5;12;R;0;|Datum;6;DN;;|Antal;10;R;0|A-pris;10;R;0|Belopp;13;R;0|Filler;30;R; ";
        IResourceMembershipService resourceMembershipService;
        IAccountGroupService accountGroupService;

        /// <summary>
        /// Filled once by the constructor, and its order is the column order of each written
        /// record.
        /// </summary>
        List<DataField> flds = new List<DataField>(); 

        PayrollBaseOptions Options;

        public HuldtLillevikPayrollService(PayrollSystem configuration,
            IResourceMembershipService resourceMembershipService,
            IAccountGroupService accountGroupService) : base(configuration)
        {
            
            Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;
            try
            {
                // A failed deserialization is not fatal: the message goes to the console and
                // PayrollBaseOptions.Default is used instead.
                Options = DeSerialize<PayrollBaseOptions>(configuration.Options);
            } catch (Exception ex)
            {
                System.Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", ex.Message, configuration.Name);
                System.Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
                Options = PayrollBaseOptions.Default;
            }
            // An unparsable field list makes construction throw, so no service exists without a
            // usable layout.
            if(!DataField.LoadDataFields(fldlist, ref flds))
            {
                throw new Exception("Invalid field list in payroll transaction");
            }
        }
        #region IPayrollSystem Members

        public ViewPeriod SalaryPeriod
        {
            // Built from the options stored at construction, so it reflects the selection held in
            // the configuration at that time.
            get { return new ViewPeriod(Options.UserSelection .IntervalStart, Options.UserSelection.IntervalEnd); }
        }

        public String PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
        // Taken once and passed down, so one timestamp serves the whole run.
        DateTime fileDate = System.DateTime.Now;
        	// Get all resources with the configurations organizationunit
            ResourceMembership[] r = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);
            string m = "";
            Information(String.Format("Startar lönekörning för {0}", configuration.Name));
            m = MakePayrollFiles(r, salaryPeriod, fileDate,resourceMembershipService,
                PayrollSchemaPlacement.Consolid, Options);

            Information(String.Format("Avslutar lönekörning för {0}", configuration.Name));
            return m;
        }
        #endregion

        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {
        	string amountString = "";
            String str = String.Empty;
            // Fields are written in flds order. Only AnstNr, Löneart, Datum and Antal get data,
            // and every other field, Filler included, is formatted from an empty string.
            foreach (DataField f in flds)
            {
                switch (f.Name)
                {
                    case "AnstNr":
                        str += f.FormString(r.Employment.Employee.EmployeeNumber);
                        break;
                    case "Löneart":
                        str += f.FormString(ag.AccountCode.Code);
                        break;
                    case "Datum":
                        str += f.FormDate(ag.AccountStartDate);
                        break;
                    case "Antal":
                        // The formatted Antal text is kept for the transaction's Amount. If the
                        // list had no Antal field, Amount stays empty.
                        str += amountString = f.FormAccountTime(ag);
                        break;
                    default:
                        str += f.FormString("");
                        break;
                }

            }
            str += "\r\n";
            wr.WriteLine(str);
			// Describes the line just written for the caller: ids are converted to internal form,
			// and the account group's start and last dates give the period.
			PayrollTransactionDetails pt = new PayrollTransactionDetails();
			pt.AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier();
			pt.EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier();
			pt.OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier();
			pt.Amount = amountString;
			pt.Unit = ag.AccountCode.Unit;
			pt.WageType = ag.AccountCode.Code;
			pt.From = ag.AccountStartDate;
			pt.To = ag.AccountLastDate;			
            return pt;
        }  
           
        #region IPayrollSystem Members


        /// <summary>
        /// These explicit interface members forward to the inherited OUId and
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
