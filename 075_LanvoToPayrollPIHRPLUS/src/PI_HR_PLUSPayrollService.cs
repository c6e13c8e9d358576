/*
 * Writes PI_HR_PLUS payroll export lines as a plug-in to the base payroll engine: PayrollAction
 * loads memberships and hands them to MakePayrollFiles, which calls back the Put overrides for
 * each resource and record. Each line joins a start segment (transaction type A for wage codes, B
 * for schedule), the wage code, a cost-centre and period segment, 35 four-digit day slots and an
 * end segment, with layouts parsed from the descriptor strings. Payroll records collect time per
 * wage code into day arrays in lonearter, which are written when the resource ends, except Memo
 * codes, which are written at once; schedule intervals collect under code 000 in schtransar. The
 * Begin callbacks reset this per-resource state, so a resource's records must arrive between its
 * Begin and End calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;

using LanvoTo.Payroll;
using LanvoTo.Payroll.Base;

using LanvoTo.FileExport.Formatting;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.PI_HR_PLUS
{
    public class PI_HR_PLUSPayrollService : PayrollBase, LanvoTo.Payroll.IPayrollSystem
    {
        /// <summary>
        /// Used by PayrollAction to load the memberships to export.
        /// </summary>
        private IResourceMembershipService resourceMembershipService;
        private IAccountGroupService accountGroupService;

        #region datafieldDescriptors
        /// <summary>
        /// Start segment: transaction type, company, unit and employee number. Each |-separated
        /// part gives a name, a width, an alignment or format code and a pad character, in the
        /// order the DataField constructor takes further down.
        /// </summary>
        private const string transStartDescr = "Transtyp;1;R;X" +
                                                "|Företag;4;R;0" +
                                                "|Enhet;2;R;0" +
                                                "|AnstId;10;L; ";

        /// <summary>
        /// Segment after the wage code, filled by FormatTheLastPart; its widths add up to 74
        /// characters.
        /// </summary>
        private const string initDescr = "Kst1;24;L; " +
                                                "|Kst2;20;L; " +
                                                "|Txt1;10;L; " +
                                                "|Txt2;10;L; " +
                                                "|TransNr;2;L;" +
                                                "|StartDatum;6;YYMMDD;" +
                                                "|PeriodLängd;2;R;0";

        /// <summary>
        /// End segment after the 35 day slots; for Memo codes Antal and AntalNeg get values,
        /// otherwise every field gets its empty value.
        /// </summary>
        private const string transEndDescr = "Filler;4;R;0" +
                                              "|Semfaktor;5;R;0" +
                                              "|Antal;6;R;0" +
                                              "|AntalNeg;1;R;0" +
                                              "|Pris;7;R;0" +
                                              "|Belopp;9;R;0" +
                                              "|BeloppNeg;1;R; ";

        /// <summary>
        /// Schedule-line layout, parsed and checked in the constructor like the other three.
        /// </summary>
        private const string schTransDescr = "Löneart;3;R;0" +
                                               "|Kst1;24;L; " +
                                               "|Kst2;20;L; " +
                                               "|Txt1;10;L; " +
                                               "|Txt2;10;L; " +
                                               "|TransNr;2;L;" +
                                               "|StartDatum;6;";
        #endregion

        #region variables
        /// <summary>
        /// Never null after construction, since each failed deserialization falls back to another
        /// source and finally to Default.
        /// </summary>
        private PI_HR_PLUSPayrollOptions Options;
        /// <summary>
        /// Set only when the configuration held the older base-options shape.
        /// </summary>
        private PayrollBaseOptions OptionsOld;

        /// <summary>
        /// Parsed forms of the descriptors, filled once by the constructor and read by the
        /// formatting methods.
        /// </summary>
        private List<DataField> fldsStart = new List<DataField>();
        private List<DataField> fldsSchema = new List<DataField>();
        private List<DataField> fldsInit = new List<DataField>();
        private List<DataField> fldsTransEnd = new List<DataField>();

        /// <summary>
        /// Per wage code, 35 four-digit day slots for the current resource; cleared in
        /// PutPayrollBeginResourceRecord and written out in PutPayrollEndResourceRecord.
        /// </summary>
        private Dictionary<string, DagTrans[]> lonearter = new Dictionary<string, DagTrans[]>();
        /// <summary>
        /// Same for schedule time, which only uses the key 000.
        /// </summary>
        private Dictionary<string, DagTrans[]> schtransar = new Dictionary<string, DagTrans[]>();
        private DagTrans[] dagTransar = new DagTrans[31];

        /// <summary>
        /// Cached segments: transStart and transInit for payroll lines, schemaStart and
        /// transInitSchema for schedule lines; transEnd is the empty end skeleton rebuilt by each
        /// non-Memo record.
        /// </summary>
        private string transEnd = string.Empty;
        private string transStart = string.Empty;
        private string transInit = string.Empty;
        private string transInitSchema = string.Empty;
        private string schemaStart = string.Empty;
        private string schemaTrans = string.Empty;
        #endregion

        #region PrivateClass
        // används för att mata ut löneartsposter då de ska summeras
        private class DagTrans
        {
            // variabler
            private string loneArt;
            private string dagNr;
            /// <summary>
            /// Tid is four digits, hours then hundredths of an hour as the callers build it, so
            /// 0750 means 7.5 hours; the default 0000 keeps an untouched slot four characters wide
            /// in the output.
            /// </summary>
            private string tid;
            // konstruktorer. Nya element ska sättas till "0000"
            public DagTrans()
            {
                loneArt = string.Empty;
                dagNr = string.Empty;
                tid = "0000";
            }

            public DagTrans(string loneArt, string dagNr, string tid)
            {
                this.loneArt = loneArt;
                this.dagNr = dagNr;
                this.tid = tid;
            }

            // Egenskaper
            public string Loneart
            {
                get { return loneArt; }
                set { loneArt = value; }
            }
            public string DagNr
            {
                get { return dagNr; }
                set { dagNr = value; }
            }
            public string Tid
            {
                get { return tid; }
                set { tid = value; }
            }
            // Operatorer
            public static DagTrans operator +(DagTrans a, DagTrans b)
            {
                // Adds the two-digit hour parts and the two-digit minute parts separately with no
                // carry, so 0130 + 0240 gives 0370, and keeps a's wage code and day.
                int tim = int.Parse(a.Tid.Substring(0, 2));
                tim += int.Parse(b.Tid.Substring(0, 2));
                int min = int.Parse(a.Tid.Substring(2, 2));
                min += int.Parse(b.Tid.Substring(2, 2));

                string tempTime = string.Format("{0:00}{1:00}", tim, min);
                return new DagTrans(a.Loneart, a.DagNr, tempTime);
            }
        }
        #endregion

        public PI_HR_PLUSPayrollService(PayrollSystem configuration, IResourceMembershipService resourceMembershipService, IAccountGroupService accountGroupService)
            : base(configuration)
        {

            this.resourceMembershipService = resourceMembershipService;
            this.accountGroupService = accountGroupService;
            
            base.Information("Löneöverföring initierad för " + configuration.Name);
            try
            {
                // Tries the current options shape first; on failure the older PayrollBaseOptions
                // shape is read and wrapped with empty unit and company, and if that fails too
                // Default is used.
                Options = DeSerialize<PI_HR_PLUSPayrollOptions>(configuration.Options);
            }
            catch (Exception e)
            {
                base.Warning("Exception DeSerialize Options for " + configuration.Name + " payroll system: " + e.Message);
                try
                {
                    OptionsOld = DeSerialize<PayrollBaseOptions>(configuration.Options);
                    Options = new PI_HR_PLUSPayrollOptions();
                    Options.Config = OptionsOld.Config;
                    Options.InstanceName = OptionsOld.InstanceName;
                    Options.UserSelection = new PI_HR_PLUSPayrollSelection("", "", OptionsOld.UserSelection);
                }
                catch (Exception e2)
                {
                    base.Information("Exception (" + e2.Message + ")DeSerialize Options for " + configuration.Name + " payroll system: using default values");
                    Options = PI_HR_PLUSPayrollOptions.Default;
                }
            }

            // Hands config and selection to the base class, which uses them while building the
            // files.
            payrollBaseConfig = Options.Config;
            payrollBaseSelection = Options.UserSelection;

            // Verifiera parallellkolumner
            if (!DataField.LoadDataFields(transStartDescr, ref fldsStart))
            {
                // A descriptor that fails to parse stops construction, so every formatting method
                // can rely on loaded field lists.
                throw new Exception("Invalid field list for transaction start.");
            }
            if (!DataField.LoadDataFields(schTransDescr, ref fldsSchema))
            {
                throw new Exception("Invalid field list for schema transactions.");
            }
            if (!DataField.LoadDataFields(initDescr, ref fldsInit))
            {
                throw new Exception("Invalid field list for transactions.");
            }
            if (!DataField.LoadDataFields(transEndDescr, ref fldsTransEnd))
            {
                throw new Exception("Invalid field list for transactions.");
            }
        }
        #region IPayrollSystem Members
        public ViewPeriod SalaryPeriod
        {
            // Built from the stored user selection, not from the period passed to PayrollAction.
            get { return new ViewPeriod(Options.UserSelection.IntervalStart, Options.UserSelection.IntervalEnd); }
        }

        /// <summary>Payroll process initiated from plugin customAction.
        /// Starts processing of the specified payroll system
        /// (which is configured to be on-line, i.e. called from the user interface)</summary>
        public string PayrollAction(Identifier[] ids, ViewPeriod salaryPeriod)
        {

            // Taken once so the whole run passes one timestamp to MakePayrollFiles.
            DateTime NOW = DateTime.Now;

            // Find the organization units and employee members to process payroll transactions for.
            ResourceMembership[] members = resourceMembershipService.GetResourceMembershipsWithInclude(OrganizationIdentifier.Default
               , ids
               , salaryPeriod
               , requestInclude);

            string retval = "";
            PayrollBaseOptions payrollBaseOptions;

            base.Information(string.Format("Startar lönekörning för {0}", this.configuration.Name));

            try
            {
                // Copies the PI_HR_PLUS options into the base options type that MakePayrollFiles
                // takes; unit and company travel inside UserSelection.
                payrollBaseOptions = new PayrollBaseOptions();
                payrollBaseOptions.Config = Options.Config;
                payrollBaseOptions.dummyId = Options.dummyId;
                payrollBaseOptions.InstanceName = Options.InstanceName;
                payrollBaseOptions.UserSelection = Options.UserSelection;

            }
            catch (Exception ex)
            {
                // A failure here is logged and its message returned instead of running the export.
                base.Error(ex.Message);
                return ex.Message;
            }

            // MakePayrollFiles drives the Put overrides below, with schedule placement set to
            // proportional, and its result is returned to the caller.
            retval = base.MakePayrollFiles(
                members,
                salaryPeriod,
                NOW,
                resourceMembershipService,
                PayrollSchemaPlacement.proportional,
                payrollBaseOptions,
                null);

            base.Information(string.Format("Avslutar lönekörning för {0}", this.configuration.Name));

            return retval;
        }
        #endregion

        #region PayrollSystemTasks
        protected override void PutPayrollBeginResourceRecord(StreamWriter wr, Workday wd, ResourceMembership r)
        {
            // Starts a new resource: the A start segment is rebuilt, and transInit and lonearter
            // are emptied so PutPayrollRecord builds fresh cost-centre text and day arrays.
            FormatStartTransaction("A", ref transStart, wd, r);
            transInit = string.Empty;
            lonearter.Clear();
        }
        protected override void PutPayrollEndResourceRecord(StreamWriter wr, ResourceMembership r)
        {

            // Writes one line per collected wage code: start segment, code, init segment, the 35
            // slots in order (slot 0 is day 1, 140 characters in all) and the end skeleton.
            foreach (KeyValuePair<string, DagTrans[]> lonepost in lonearter)
            {

                DagTrans[] tempDagtransar = lonepost.Value;

                string tempPut = transStart + lonepost.Key + transInit;

                // för-varje element i array:n skriv nästa lönepost i raden
                foreach (DagTrans tempDag in tempDagtransar)
                {
                    tempPut += tempDag.Tid;
                }

                wr.WriteLine(tempPut + transEnd);

                // Nollställ utskriften
                tempPut = string.Empty;
            }
        }

        /// <summary>anropas för varje period</summary>
        protected override PayrollTransactionDetails PutPayrollRecord(StreamWriter wr,
            PayrollAccountGroupingSums ag,
            ResourceMembership r)
        {
            string putAmount = "";


            /****** Account Start Transaction **/
            if (string.IsNullOrEmpty(transInit))
            {
                // transInit is built only while empty, so the cost centre chosen from the first
                // record of a resource applies to every line of that resource.
                FormatTransInit(ag, r);
            }

            /****** Account End Transaction ******/
            List<DataField> tempFlds = fldsTransEnd;

            // Memo codes bypass the day arrays: the line is written at once with all 35 slots zero
            // and the amount in the end segment.
            if (ag.AccountCode.Unit == PayrollAccountCodeUnit.Memo)
            {
                string fld = string.Empty;
                string tempPut = string.Empty;

                // Testa datafältens namn f.a.
                foreach (DataField d in tempFlds)
                {
                    switch (d.Name)
                    {
                        case "Antal":
                            // Antal takes the formatted account time with any minus sign turned
                            // into a zero; the sign goes to AntalNeg as '-' instead.
                            fld = d.FormAccountTime(ag);
                            fld = fld.Replace("-", "0");

                            tempPut += fld;
                            break;

                        case "AntalNeg":
                            if (ag.AccountValue.IsNeg)
                            {
                                tempPut += "-";
                            }
                            else
                            {
                                tempPut += d.FormString(string.Empty);
                            }
                            break;

                        default:
                            tempPut += d.FormString(string.Empty);
                            break;
                    }
                }

                string dummy = string.Empty;
                // 35 slots of 0000, the same count as the day arrays used for other codes.
                for (int i = 0; i < 35; i++)
                {
                    dummy += "0000";
                }

                // Skriv ut endTransaction
                wr.WriteLine(transStart + ag.AccountCode.Code + transInit + dummy + tempPut);

                // For Memo codes the whole end segment is reported as the amount.
                putAmount = tempPut;
            }
            else
            {

                // Ser till att endtransaction nu är tom
                transEnd = string.Empty;

                // skriv ut transEnd. Detta blir endast ett skelett och datafälten med "tomma värden
                // måste läggas in med hjälp av dagtransarna då man skriver ut
                foreach (DataField d in tempFlds)
                {
                    string fld = string.Empty;
                    switch (d.Name)
                    {
                        default:
                            transEnd += d.FormString(string.Empty);
                            break;
                    }
                }

                // DagNr is the record's start day as unpadded text, e.g. 7 for the 7th.
                string DagNr = ag.AccountStartDate.Day.ToString();
                string LoneArt = ag.AccountCode.Code;

                if (ag.AccountCode.GroupingSpecified)
                {
                    // Monthly and pay-period codes are not placed on their own date: the whole
                    // total goes on the last day of the selection and runs backwards into earlier
                    // days when it exceeds 99 hours.
                    if (ag.AccountCode.Grouping == PayrollAccountCodeGrouping.PerMonth
                        || ag.AccountCode.Grouping == PayrollAccountCodeGrouping.PerPayPeriod)
                    {

                        // One day is taken off IntervalEnd: a selection from 1 January to 1
                        // February gives 31, so the total starts at slot index 30.
                        int LastDayOfPeriod = Options.UserSelection.IntervalEnd.AddDays(-1).Day;

                        // Time is split into whole hours and hundredths of an hour: 7 h 30 min
                        // gives 7 and 50.
                        int tempTimme = (int)ag.AccountValue.TotalHours;
                        int tempMinut = (int)((ag.AccountValue.Minutes / 60d) * 100d);
                        int dummyTimme = 0;
                        int dummyMinut = 0;
                        // i counts how many slots back from the last day the next value goes.
                        int i = 0;
                        string tempPut;

                        do
                        {
                            DagTrans[] tempDagTraVar;
                            DagTrans tempDagTra;

                            // Existing array: slots already holding 99 hours are passed over, the
                            // next slot's value is added, hundredths over 99 carry into the hours,
                            // and each 99 hours beyond that fills a slot with 9900 before the rest
                            // is written into the following slot.
                            if (lonearter.TryGetValue(ag.AccountCode.Code, out tempDagTraVar))
                            {
                                tempDagTra = tempDagTraVar[LastDayOfPeriod - 1 - i];
                                dummyTimme = int.Parse(tempDagTra.Tid.Substring(0, 2));
                                dummyMinut = int.Parse(tempDagTra.Tid.Substring(2, 2));

                                while (dummyTimme == 99)
                                {
                                    tempDagTra = tempDagTraVar[LastDayOfPeriod - 1 - ++i];
                                    dummyTimme = int.Parse(tempDagTra.Tid.Substring(0, 2));
                                    dummyMinut = int.Parse(tempDagTra.Tid.Substring(2, 2));
                                }

                                tempTimme += dummyTimme;
                                tempMinut += dummyMinut;

                                if (tempMinut > 99)
                                {
                                    tempMinut -= 100;
                                    tempTimme += 1;
                                }

                                while (tempTimme > 99)
                                {
                                    tempPut = string.Format("{0:00}{1:00}", 99, 0);
                                    DagTrans newdagtra = new DagTrans(LoneArt, DagNr, tempPut);
                                    tempDagTraVar[LastDayOfPeriod - 1 - i++] = newdagtra;

                                    tempTimme -= 99;
                                }

                                tempPut = string.Format("{0:00}{1:00}", tempTimme, tempMinut);
                                DagTrans tempdagtrans = new DagTrans(LoneArt, DagNr, tempPut);
                                tempDagTraVar[LastDayOfPeriod - 1 - i++] = tempdagtrans;
                                tempTimme = 0;
                                tempMinut = 0;

                            }
                            else
                            {
                                // First time this code is seen: at most 99 hours go on the last
                                // day and the rest goes round the loop again. Tracing 150 h 30 min
                                // with the January selection: 9900 lands in slot 30, the next pass
                                // finds the new array, adds the 0000 of slot 29 and writes 5150
                                // there, leaving 0 hours.
                                if (tempTimme > 99)
                                {
                                    tempPut = string.Format("{0:00}{1:00}", 99, 0);
                                }
                                else
                                {
                                    tempPut = string.Format("{0:00}{1:00}", tempTimme, tempMinut);
                                }

                                // Subtracting 99 even below 99 leaves zero or less, which ends the
                                // loop.
                                tempTimme = tempTimme - 99;

                                DagTrans newdagtra = new DagTrans(LoneArt, DagNr, tempPut);
                                // Day indexes run from 0 to 30, so slots 31 to 34 keep 0000.
                                DagTrans[] dagtransar = new DagTrans[35];

                                for (int j = 0; j < dagtransar.Length; j++)
                                {
                                    dagtransar[j] = new DagTrans();
                                }

                                dagtransar[LastDayOfPeriod - 1 - i++] = newdagtra;

                                lonearter.Add(ag.AccountCode.Code, dagtransar);
                            }
                        } while (tempTimme > 0);
                        // The reported amount is the record's own time in four digits, not the
                        // summed slots, and the method returns here without reaching the per-day
                        // handling below.
                        putAmount = new DataField("Time", 4, "R", '0').FormAccountTime(ag);
                        return new LanvoTo.WebTime.Bocif.PayrollTransactionDetails
                        {
                            AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
                            EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
                            OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
                            Amount = putAmount,
                            Unit = ag.AccountCode.Unit,
                            WageType = ag.AccountCode.Code,
                            From = ag.AccountStartDate,
                            To = ag.AccountLastDate,
                        };
                    }
                }

                // Other codes go on the slot of their start day, with the time as four zero-padded
                // digits.
                DataField tempdf = new DataField("Time", 4, "R", '0');

                string newtempPut = tempdf.FormAccountTime(ag);

                // An Amount-type account whose time formats as 0000 is given the fixed value 2500.
                if (newtempPut == "0000" && ag.AccountCode.Account.StandardType == StandardAccountType.Amount)
                {
                    newtempPut = "2500";
                }

                // skapa dagtransen som ska skrivas ut.
                DagTrans tempdagtra = new DagTrans(LoneArt, DagNr, newtempPut);

                putAmount = newtempPut;

                DagTrans[] tempdagtransar;
                if (lonearter.TryGetValue(ag.AccountCode.Code, out tempdagtransar))
                {
                    //Lös den som ej fick plats g.a.
                    int newTim = (int)ag.AccountValue.TotalHours;
                    // When the code already has an array, the new time is added to the slot's
                    // current value with hundredths carried into hours: 0250 plus 1 h 45 min (1
                    // and 75) gives 0425; a 2500 value is written as is.
                    int newMin = (int)Math.Round((ag.AccountValue.Minutes / 60d) * 100d);
                    DagTrans dagtra;

                    if (!ag.AccountStartDate.Day.Equals(DagNr))
                    {
                        dagtra = tempdagtransar[ag.AccountStartDate.Day - 1];

                        newTim += int.Parse(dagtra.Tid.Substring(0, 2));
                        newMin += int.Parse(dagtra.Tid.Substring(2, 2));

                        if (newMin > 99)
                        {
                            newMin -= 100;
                            newTim += 1;
                        }

                        if (newtempPut != "2500") { newtempPut = string.Format("{0:00}{1:00}", newTim, newMin); }

                        tempdagtra = new DagTrans(LoneArt, DagNr, newtempPut);
                    }

                    // The slot is replaced, so a later record on the same day and code builds on
                    // this sum.
                    tempdagtransar[ag.AccountStartDate.Day - 1] = tempdagtra;

                }
                else
                {
                    // First record of this code for the resource: a fresh array of 0000 slots with
                    // only the start day's slot set.
                    DagTrans[] dagtransar = new DagTrans[35];
                    for (int j = 0; j < dagtransar.Length; j++)
                    {
                        dagtransar[j] = new DagTrans();
                    }
                    dagtransar[ag.AccountStartDate.Day - 1] = tempdagtra;
                    lonearter.Add(ag.AccountCode.Code, dagtransar);
                }
            }

            // Reported back to the base engine for each record; Amount holds what was written or
            // accumulated for this record.
            return new LanvoTo.WebTime.Bocif.PayrollTransactionDetails
            {
                AccountId = IdentifierTransformations.ToInternalIdentifier(ag.AccountCode.Account.Id),
                EmployeeId = IdentifierTransformations.ToInternalIdentifier(r.Employment.Employee.Id),
                OrganizationalUnitId = IdentifierTransformations.ToInternalIdentifier(r.OrganizationalUnit.Id),
                Amount = putAmount,
                Unit = ag.AccountCode.Unit,
                WageType = ag.AccountCode.Code,
                From = ag.AccountStartDate,
                To = ag.AccountLastDate,
            };
        }

        protected override void PutSchemaBeginSchemaRecord(StreamWriter wr, Workday wd, ResourceMembership r)
        {
            // Schedule lines use transaction type B; their init text and day arrays are reset for
            // each resource.
            FormatStartTransaction("B", ref schemaStart, wd, r);
            transInitSchema = string.Empty;
            schtransar.Clear();
        }
        protected override void PutSchemaIntervalRecord(StreamWriter wr, DateTime Start, DateTime End, TimeSpan AmountTS, ResourceMembership r)
        {
            if (string.IsNullOrEmpty(transInitSchema))
            {
                // Schedule lines pass no grouping sums, so Kst1 stays blank in the init segment.
                FormatTransInitSchema(r);
            }

            DagTrans[] tempDagTraVar;

            string LoneArt = "000";
            string DagNr = Start.Day.ToString();
            // Only the size of the interval counts; a day over 24 hours stops the export with an
            // exception.
            double dblAmount = Math.Abs(AmountTS.TotalHours);
            string strMessage = string.Format("Schemalagd tid för en dag får inte överstiga 24 tim. \nStart: {0} Slut: {1}",
                Start, End);

            if (dblAmount > 24)
            {
                throw new Exception(strMessage);
            }
            // Formatera datan (den var i timmar ska vara i timmar och minuter)
            string Amount = string.Format("{0:00}{1:00}", (int)dblAmount, (100 * (dblAmount - (int)dblAmount)));


            DagTrans tempDagTra = new DagTrans(LoneArt, DagNr, Amount);


            // Schedule time sits under the fixed code 000, one slot per start day; a second
            // interval on the same day overwrites the first rather than adding to it.
            if (schtransar.TryGetValue(LoneArt, out tempDagTraVar))
            {
                // Hämta den löneart/dagtransarray som ska ha högerjustatusen
                // uppdatera tiden i det relevanta intervallet (dagställt)
                tempDagTraVar[Start.Day - 1] = tempDagTra;
            }
            else
            {
                DagTrans[] dagtransar = new DagTrans[35];
                for (int i = 0; i < dagtransar.Length; i++)
                {
                    dagtransar[i] = new DagTrans();
                }

                dagtransar[Start.Day - 1] = tempDagTra;
                schtransar.Add(LoneArt, dagtransar);
            }
        }

        protected override void PutSchemaEndSchemaRecord(StreamWriter wr, ResourceMembership r)
        {
            // har man löst in någon? Isf skriv ut den.
            DagTrans[] tempDagTraVar;
            // The schedule line ends with these nine zeros in place of the payroll end segment.
            string x = "000000000";
            // Nothing is written if no schedule interval was recorded for the resource.
            if (schtransar.TryGetValue("000", out tempDagTraVar))
            {

                string tempPut = schemaStart + "000" + transInitSchema;

                // för-varje element i array:n skriv nästa lönepost i raden
                foreach (DagTrans tempDag in tempDagTraVar)
                {
                    tempPut += tempDag.Tid;
                }

                wr.WriteLine(tempPut + x);

                // Nollställ utskriften
                tempPut = string.Empty;

            }
        }
        #endregion

        protected override bool PayrollVerifyAccountCode(
            PayrollAccountCode ac,
            out string mess)
        {
            bool OK = true;
            // The code goes unpadded between the start and init segments of each line, so codes
            // over three characters are rejected; mess is empty when the code is accepted.
            if (ac.Code.Length > 3)
            {
                OK = false;
                mess = string.Format("Account code ({0}) is longer than the maximum of 3 characters!", ac.Code);
            }
            else
            {
                mess = "";
            }
            return OK;
        }

        #region Private Methods
        private void FormatStartTransaction(string transTyp, ref string trans, Workday wd, ResourceMembership r)
        {
            List<DataField> tempFlds = fldsStart;
            trans = string.Empty;

            foreach (DataField d in tempFlds)
            {
                switch (d.Name)
                {
                    // Transaktionstyp
                    case "Transtyp":
                        // Only A (payroll) and B (schedule) put a value into Transtyp; any other
                        // type leaves the field out of the segment.
                        if (transTyp == "B")
                        {
                            trans += d.FormString(string.Format("{0}", "B"));
                        }
                        else if (transTyp == "A")
                        {
                            trans += d.FormString(string.Format("{0}", "A"));
                        }
                        break;
                    // Företag
                    case "Företag":
                        // Company and unit come from the stored selection and are the same for
                        // every resource.
                        trans += d.FormString(string.Format("{0}", Options.UserSelection.company));
                        break;
                    // Enhet
                    case "Enhet":
                        trans += d.FormString(string.Format("{0}", Options.UserSelection.unit));
                        break;

                    case "AnstId":
                        // Employee number, fitted to the 10-character left-aligned AnstId field.
                        trans += d.FormString(r.Employment.Employee.EmployeeNumber.ToString());
                        break;
                    // Fyll med blanka om det finns parallellkolumner
                    default:
                        trans += d.FormString(string.Empty);
                        break;
                }
            }
        }
        private void FormatTransInitSchema(ResourceMembership r)
        {
            // Passes no grouping sums, so the cost centre comes out blank.
            FormatTheLastPart(null, r, out transInitSchema);
        }

        private void FormatTransInit(PayrollAccountGroupingSums ag, ResourceMembership r)
        {
            FormatTheLastPart(ag, r, out transInit);
        }

        /// <summary>
        /// Builds the 74-character segment after the wage code from fldsInit into text.
        /// </summary>
        private void FormatTheLastPart(PayrollAccountGroupingSums ag, ResourceMembership r, out string text)
        {
            List<DataField> tempFlds = fldsInit;

            text = string.Empty;

            foreach (DataField d in tempFlds)
            {
                switch (d.Name)
                {
                    // Formatera Kst1
                    case "Kst1":
                        if (ag == null)
                        {
                            text += d.FormString(string.Empty);
                            break;
                        }

                        // Kst1 follows the wage code's cost-centre mode: blank, always the value
                        // GetCostCentre returns for "MissingCostCentre", or blank for the home
                        // cost centre and that value elsewhere; an unknown mode throws
                        // ArgumentException.
                        switch (ag.AccountCode.CostCentreMode)
                        {
                            case PayrollAccountCodeCostCentreCodeMode.EmptyCostCentreCode:
                                text += d.FormString(string.Empty);
                                break;
                            case PayrollAccountCodeCostCentreCodeMode.AlwaysMissingCostCentre:
                                text += d.FormString(r.GetCostCentre("MissingCostCentre"));
                                break;
                            case PayrollAccountCodeCostCentreCodeMode.HomeCostCentreWithMissingCostCentre:
                            case PayrollAccountCodeCostCentreCodeMode.DefaultCostCentre:
                                if (r.IsHomeCostCentre)
                                {
                                    text += d.FormString(string.Empty);
                                }
                                else
                                {
                                    text += d.FormString(r.GetCostCentre("MissingCostCentre"));
                                }
                                break;
                            default:
                                throw new ArgumentException("CostCentreMode value unknown.");
                        }

                        break;
                    // Skriv alltid ut kst2 som blank iom att vi vill att kst1 ska skrivas ut som fylligt
                    // Annars löses den först ut ställd till höger
                    case "TransNr":
                        // Written directly as 01, which fills the two-character TransNr width.
                        text += "01";
                        break;
                    case "StartDatum":
                        // Period start in the YYMMDD layout given by the descriptor.
                        text += d.FormDate(Options.UserSelection.IntervalStart);
                        break;

                    case "PeriodLängd":
                        // Period length in days: 1 January to 1 February gives 31.
                        TimeSpan length = Options.UserSelection.IntervalEnd - Options.UserSelection.IntervalStart;
                        text += d.FormString(string.Format(length.Days.ToString()));
                        break;

                    // Fyll med blanka om det finns parallellkolumner
                    default:
                        text += d.FormString(string.Empty);
                        break;
                }
            }
        }

        #endregion

        #region IPayrollSystem Members


        /// <summary>
        /// Explicit interface members forward to the base class's OUId and OrganizationalUnitList.
        /// </summary>
        Identifier[] IPayrollSystem.OUId
        {
            get { return this.OUId; }
        }

        OrganizationalUnitEntry[] IPayrollSystem.OrganizationalUnitList
        {
            get { return this.OrganizationalUnitList; }
        }

        #endregion
    }
}
