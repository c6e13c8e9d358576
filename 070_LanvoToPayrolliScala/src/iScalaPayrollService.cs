/*
 * Turns resource memberships for one configured payroll system into fixed-width text lines, one
 * line per account grouping sum, and returns transaction details for each line.
 * iScalaPayrollServiceControl registers the system type and, in CreatePayrollSystem, builds an
 * iScalaPayrollService with membership and account group components and then attaches a
 * transaction service. PayrollAction fetches memberships for the chosen identifiers and period and
 * passes them to the inherited MakePayrollFiles. PutPayrollRecord and PayrollVerifyAccountCode
 * override PayrollBase to supply the line layout and the account code length check.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

using LanvoTo.WebTime.Bocif;
using LanvoTo.Bocif;
using LanvoTo.Transformations;
using LanvoTo.FileExport.Formatting;
using LanvoTo.Payroll;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.iScala
{

    /// <summary>
    /// Public fields that bundle identifiers, a name, a type, account codes and base options.
    /// </summary>
    public class PayrollParameters
    {
        public Identifier[] Id;
        public string Name;
        public string Type;
        public PayrollAccountCode[] AccountCodes;
        public LanvoTo.Payroll.Base.PayrollBaseOptions Options;
    }

    public class iScalaPayrollService : PayrollBase, IPayrollSystem
    {
        /// <summary>
        /// The constructor fills this list from fldlist, and PutPayrollRecord walks it in list
        /// order, so the order of entries fixes the column order of every output line.
        /// </summary>
        List<DataField> flds = new List<DataField>();
        /// <summary>
        /// Entries are separated by '|' and their parts by ';', and DataField.LoadDataFields parses
        /// them. Each entry's first part must match a case in PutPayrollRecord, or the field falls
        /// to the default branch and is written blank.
        /// </summary>
        const string fldlist = "AnstNr;6;R;0|RadNr;2;R;0|Blank;1;R; |Radtyp;1;R;0|Löneart;6;L;0|KontoNr;6;R;0|Kostnadst;6;R; |Kostnadstb;6;R; |Projekt;6;R; |Antal;10;R;0;.|Belopp;10;R;0|From;8;D; |Tom;8;D; |RadSlut;1;R;;";
        IResourceMembershipService resourceMembershipService;
        IAccountGroupService accountGroupService;
        Base.PayrollBaseOptions Options;

        public iScalaPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService ) : base(configuration)
        {
            Information("Löneöverföring initierad för " + configuration.Name);
            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;
            try
            {
                // If the configuration string fails to deserialize for any reason, the default
                // options are used, so construction still succeeds.
                Options = DeSerialize<Base.PayrollBaseOptions>(configuration.Options);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception DeSerialize Options for {1} payroll system: {0}", e.Message, configuration.Name);
                System.Console.WriteLine("Exception DeSerialize Options for {0} payroll system: using default values", configuration.Name);
                Options = Base.PayrollBaseOptions.Default;
            }
            // A field list that fails to parse throws, so no service object can be created.
            if (!DataField.LoadDataFields(fldlist, ref flds))
            {
                throw new System.Exception("Invalid field list in payroll transaction");
            }
        }

        public ViewPeriod SalaryPeriod
        {
            get
            {
                // The period comes from the deserialized options' user selection, with both ends
                // cast to nullable DateTime.
                return new ViewPeriod((DateTime?)Options.UserSelection.IntervalStart, (DateTime?)Options.UserSelection.IntervalEnd);
            }
        }

        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {
            // The time is taken once and passed on, so every file made in this run shares one
            // timestamp.
            DateTime dt = DateTime.Now;

            ResourceMembership[] rm;
            rm = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default, ids, salaryPeriod, requestInclude);

            string res = "";
            Information(String.Format("Startar lönekörning för {0}", configuration.Name));
            res = MakePayrollFiles(rm, salaryPeriod, dt, resourceMembershipService, PayrollSchemaPlacement.Account_For, Options, null);
            Information(String.Format("Avslutar lönekörning för {0}", configuration.Name));

            return res;
        }
        /// <summary>
        /// Builds one line by appending each field in flds order, writes it to wr, and returns the
        /// matching transaction details.
        /// </summary>
        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr, PayrollAccountGroupingSums ag, ResourceMembership r)
        {

            String awtime = "";
            string S = string.Empty;

            foreach (DataField f in flds)
            {
                switch (f.Name)
                {
                    case "AnstNr":
                        S = S + f.FormString(r.Employment.Employee.EmployeeNumber);
                        break;

                    case "RadNr":
                        // These constant parts are appended as literals without FormString, so
                        // their width is the length of the literal.
                        S = S + "00";
                        break;

                    case "Blank":
                        S = S + " ";
                        break;

                    case "Radtyp":
                        S = S + "0";
                        break;

                    case "Löneart":
                        {
                            // Codes shorter than four characters are padded on the right before
                            // field formatting, for example "12" becomes "12" plus two spaces.
                            string Löneart = ag.AccountCode.Code;
                            if (Löneart.Length < 4)
                                Löneart = Löneart.PadRight(4,' ');
                            S = S + f.FormString(Löneart);
                        }
                        break;

                    case "Antal":
                        // The formatted time is kept so that the details' Amount matches the text
                        // written to the line exactly.
                        S = S + (awtime = f.FormAccountTime(ag));
                        break;

                    case "From":
                        // Only QualifyTime accounts get dates; any other account type gets a blank
                        // field of the same width.
                        if( ag.AccountStandardType == StandardAccountType.QualifyTime )
                            S = S + f.FormDate(ag.AccountStartDate);
                        else
                            S = S + f.FormString("");
                        break;
                    case "Tom":

                        if (ag.AccountStandardType == StandardAccountType.QualifyTime)
                            S = S + f.FormDate(ag.AccountLastDate);
                        else
                            S = S + f.FormString("");
                        break;

                    case "RadSlut":
                        S = S + "+";
                        break;

                    // KontoNr, Kostnadst, Kostnadstb, Projekt and Belopp all reach this branch and
                    // are formatted from an empty string.
                    default:
                        S = S + f.FormString("");
                        break;

                }
            }
            wr.WriteLine(S);

            // Unlike the line, the details always carry the start and last dates, whatever the
            // account type.
            PayrollTransactionDetails detail = new PayrollTransactionDetails();
            detail.AccountId = ag.AccountCode.Account.Id.ToInternalIdentifier();
            detail.EmployeeId = r.Employment.Employee.Id.ToInternalIdentifier();
            detail.OrganizationalUnitId = r.OrganizationalUnit.Id.ToInternalIdentifier();
            detail.Amount = awtime;
            detail.Unit = ag.AccountCode.Unit;
            detail.WageType = ag.AccountCode.Code;
            detail.From = ag.AccountStartDate;
            detail.To = ag.AccountLastDate;
            return detail;
        }

        /// <summary>
        /// Rejects codes longer than six characters, so "1234567" fails with a message, while codes
        /// of six characters or fewer pass with an empty message.
        /// </summary>
        protected override bool PayrollVerifyAccountCode(PayrollAccountCode ac, out string mess)
        {
            bool ret = true;
            if (ac.Code.Length > 6)
            {
                ret = false;
                mess = String.Format("Account code ({0}) is longer than the maximum of 6 characters!", ac.Code);
            }
            else
                mess = "";
            return ret;
        }

        #region Implementation of IPayrollSystem

        /// <summary>
        /// Explicit interface members that forward to the inherited properties.
        /// </summary>
        Identifier[] IPayrollSystem.OUId { get { return this.OUId; } }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList { get { return this.OrganizationalUnitList; } }
        
        #endregion
    }

    public class iScalaPayrollServiceControl : LanvoTo.Payroll.Base.PayrollBaseControl
    {
        const string serviceUri = "LanvoTo.zalnebex.se/Payroll/iScala";
        const string resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        const string accountGroupUri = "LanvoTo.zalnebex.se/Bocif/IAccountGroupService";

        /// <summary>
        /// Sets the editor address, the menu path, the menu text id and the custom action delegate
        /// for this payroll system type.
        /// </summary>
        public iScalaPayrollServiceControl() : base(serviceUri)
        {
            this.UriEditor = "LanvoTo.zalnebex.se/Payroll/iScala/Editor";
            this.Menu = "Lönesystem/iScala";
            this.MenuTextId = "Text_Editor_Helper_Menu_iScala";
            this.customAction = new Items.Rubberband.CustomAction(PayrollAction);
        }

        #region Overrides
        /// <summary>
        /// This override and the two that follow only call the base implementation.
        /// </summary>
        public override void setup(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();
        }

        public override void stop(bool forced)
        {
            base.stop(forced);
        }

        public override PayrollSystemTypeIdentifier GetIdentifier()
        {
            PayrollSystemTypeIdentifier pid = new PayrollSystemTypeIdentifier();
            pid.Name = "iScala Lön";
            pid.Uri = serviceUri;
            // The reported version is the version of this assembly.
            pid.Version = this.GetType().Assembly.GetName().Version.ToString();
            return pid;
        }

        public override IPayrollSystem CreatePayrollSystem(PayrollSystem configuration)
        {
            iScalaPayrollService pss = new iScalaPayrollService(configuration, getLocalComponent<IResourceMembershipService>(resourceUri), getLocalComponent<IAccountGroupService>(accountGroupUri));
            // The transaction service is set only after construction, so the constructor cannot
            // use it.
            pss.PayrollTransactionService = getLocalComponent<IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService");
            return pss;
        }
        #endregion
    }
}
