/*
 * Collects the outcome of a payroll run as public counters, flags and messages that other code
 * fills in directly, grouped into publication checks, account code checks, workday interval
 * statistics, resource data checks and payroll file creation. printStatistics dumps every field as
 * a labelled text report, and PayrollRunReport reduces the same fields to a RunReport in which the
 * first non-empty message in group order decides failure. Clear resets everything and the
 * constructor calls it, so an instance reused for another run needs Clear first. RunReport and two
 * enums are declared alongside.
 */
using System;
using System.IO;
namespace LanvoTo.Payroll.Base
{
    public class PayrollStatistics
    {
        /// <summary>
        /// Four flags per output file, printed as checks x to å for the payroll file and X to Å for
        /// the schema file: folder found, folder writable, name acceptable, name available.
        /// </summary>
        public bool bPayrollFilePathFound;
        public bool bPayrollFilePathUseable;
        public bool bPayrollFileNameAcceptable;
        public bool bPayrollFileNameAvailable;

        public bool bSchemaFilePathFound;
        public bool bSchemaFilePathUseable;
        public bool bSchemaFileNameAcceptable;
        public bool bSchemaFileNameAvailable;

        /// <summary>
        /// Each group ends with a message field where an empty string means no error;
        /// PayrollRunReport calls Equals on these, so setting one to null makes it throw.
        /// </summary>
        public string PublicationMessage="";
        public int noActiveAccounts;
        public int noInactiveAccounts;
        public int noGrantedAccounts;
        public string AccountMessage="";

        /// <summary>
        /// Workday interval counters, printed as items a to u; pairs such as Approved and
        /// notApproved count the two outcomes of one check, while WorkdayIntervals counts the
        /// intervals in the selection.
        /// </summary>
        public int noDate;
        public int noAccountId;
        public int nullAdministration;
        public int nullApproval;
        public int nullAttest;
        public int nullPayroll;

        public int Approved;
        public int notApproved;
        public int WorkdayIntervals;
        public int Attested;
        public int notAttested;
        public int PayrollSet;
        public int notPayrollSet;
        public int CanPayrollbeSet;
        public int notCanPayrollbeSet;
        public int PayrollSetCanbeSet;
        public int notPayrollSetCanbeSet;
        public int PayrollSetCantbeSet;
        public int notPayrollSetCantbeSet;
        public string StatisticsMessage="";

        public int noResources;
        public int noGratedResources;
        public int noFailedResources;
        public string DataMessage="";

        /// <summary>
        /// Counters of the payroll file creation step; prExceptions above zero is what makes
        /// PayrollRunReport fail when every message is empty.
        /// </summary>
        public int prWorkdays;
        public int prResources;
        public int prResourcesUnprocessed;
        public int prAccountRecords;
        public int prNotSelectedWI;
        public int prExceptions;
        public string prMessage="";

        public PayrollStatistics()
        {
            // A new instance goes through the same reset as a reused one, so both start from
            // identical state.
            Clear();
        }

        public void Clear()
        {
            bPayrollFilePathFound=false;
            bPayrollFilePathUseable=false;
            bPayrollFileNameAcceptable=false;
            bPayrollFileNameAvailable=false;
            bSchemaFilePathFound=false;
            bSchemaFilePathUseable=false;
            bSchemaFileNameAcceptable=false;
            bSchemaFileNameAvailable=false;

            PublicationMessage="";

            noActiveAccounts=0;
            noInactiveAccounts=0;
            noGrantedAccounts=0;
            AccountMessage="";

            noDate=0;
            noAccountId=0;
            nullAdministration=0;
            nullApproval=0;
            nullAttest=0;
            nullPayroll=0;

            Approved=0;
            notApproved=0;
            WorkdayIntervals=0;
            Attested=0;
            notAttested=0;
            PayrollSet=0;
            notPayrollSet=0;
            CanPayrollbeSet=0;
            notCanPayrollbeSet=0;
            PayrollSetCanbeSet=0;
            notPayrollSetCanbeSet=0;
            PayrollSetCantbeSet=0;
            notPayrollSetCantbeSet=0;
            StatisticsMessage="";

            noResources=0;
            noGratedResources=0;
            noFailedResources=0;
            DataMessage="";

            prWorkdays=0;
            prResources=0;
            prResourcesUnprocessed=0;
            prAccountRecords=0;
            prNotSelectedWI=0;
            prExceptions=0;
            prMessage="";
        }

        /// statistics printouts - 'textfile'
        public void printStatistics(System.IO.StreamWriter wr)
        {
            // The format '{1}: {0}' writes the label first and the value after it, with messages
            // quoted so an empty one shows as ''. The writer is neither flushed nor closed here,
            // which is left to the caller.
            wr.WriteLine("------------------ Verification of publication files and paths ---");
            wr.WriteLine("{1}: {0}",bPayrollFilePathFound,"x: Check if payroll filepath was found");
            wr.WriteLine("{1}: {0}",bPayrollFilePathUseable,"y: Check if payroll filepath was accessable");
            wr.WriteLine("{1}: {0}",bPayrollFileNameAcceptable,"z:Check if payroll filename was acceptable");
            wr.WriteLine("{1}: {0}",bPayrollFileNameAvailable,"å: Check if payroll filename was available and not occupied");
            wr.WriteLine("{1}: {0}",bSchemaFilePathFound,"X: Check if schema filepath was found");
            wr.WriteLine("{1}: {0}",bSchemaFilePathUseable,"Y: Check if schema filepath was accessable");
            wr.WriteLine("{1}: {0}",bSchemaFileNameAcceptable,"Z: Check if schema filename was acceptable");
            wr.WriteLine("{1}: {0}",bSchemaFileNameAvailable,"Å: Check if schema filename was available and not occupied");
            wr.WriteLine("{1}: '{0}'",PublicationMessage,"Ä: If an error was found, the reason is this text");
            wr.WriteLine("------------------ Verification Account Codes --------------------");
            wr.WriteLine("{1}: {0}",noActiveAccounts,"1: Number of active account codes");
            wr.WriteLine("{1}: {0}",noInactiveAccounts,"2: Number of inactive account codes");
            wr.WriteLine("{1}: {0}",noGrantedAccounts,"3: Number of checked and granted account codes");
            wr.WriteLine("{1}: '{0}'",AccountMessage,"4: If an error was found, the reason is this text");
            wr.WriteLine("------------------ Verification Resource Statitics ---------------");
            wr.WriteLine("{1}: {0}",noDate,"a: Number of missing workdate");
            wr.WriteLine("{1}: {0}",noAccountId,"b: Number of missing account ids");
            wr.WriteLine("{1}: {0}",nullAdministration,"c: Number of missing == null Administration objects");
            wr.WriteLine("{1}: {0}",nullApproval,"d: Number of missing == null Approval objects");
            wr.WriteLine("{1}: {0}",nullAttest,"e: Number of missing == null Attest objects");
            wr.WriteLine("{1}: {0}",nullPayroll,"f: Number of missing == null Payroll objects");
            wr.WriteLine("{1}: {0}",Approved,"g: Number of approved workday intervals");
            wr.WriteLine("{1}: {0}",notApproved,"h: Number of NOT approved workday intervals");
            wr.WriteLine("{1}: {0}",Attested,"j: Number of attested WorkdayIntervals");
            wr.WriteLine("{1}: {0}",notAttested,"k: Number of NOT attested WorkdayIntervals");
            wr.WriteLine("{1}: {0}",PayrollSet,"l: Number of payroll flags set");
            wr.WriteLine("{1}: {0}",notPayrollSet,"m: Number of payroll flags NOT set");
            wr.WriteLine("{1}: {0}",WorkdayIntervals,"n: Number of WorksdayIntervals for the selection");
            wr.WriteLine("{1}: {0}",CanPayrollbeSet,"o: Number of payroll flags that can be set");
            wr.WriteLine("{1}: {0}",notCanPayrollbeSet,"p: Number of payroll flags that NOT can be set");
            wr.WriteLine("{1}: {0}",PayrollSetCanbeSet,"q: Number of payroll flags already set that also can be set");
            wr.WriteLine("{1}: {0}",notPayrollSetCanbeSet,"r: Number of payroll flags NOT set that also can be set");
            wr.WriteLine("{1}: {0}",PayrollSetCantbeSet,"s: Number of payroll flags already set that can't be set");
            wr.WriteLine("{1}: {0}",notPayrollSetCantbeSet,"t: Number of payroll flags NOT set that can't be set");
            wr.WriteLine("{1}: '{0}'",StatisticsMessage,"u: If an error was found, the reason text is filled in");
            wr.WriteLine("------------------ Verification Resource Data --------------------");
            wr.WriteLine("{1}: {0}",noResources,"i:   Number of resources checked");
            wr.WriteLine("{1}: {0}",noGratedResources,"ii:  Number of granted resource data");
            wr.WriteLine("{1}: {0}",noFailedResources,"iii: Number of failed resource data");
            wr.WriteLine("{1}: '{0}'",DataMessage,"iv:  If an error was found, the reason text is filled in");
            wr.WriteLine("----------------- Payroll file creation statitics ----------------");
            wr.WriteLine("{1}: {0}",prWorkdays,"A: Number of processed work days");
            wr.WriteLine("{1}: {0}",prResources,"B: Number of processed resources");
            wr.WriteLine("{1}: {0}",prResourcesUnprocessed,"C: Number of resources not processed (no matching account codes)");
            wr.WriteLine("{1}: {0}",prAccountRecords,"D: Number of account code records on payroll file");
            wr.WriteLine("{1}: {0}",prNotSelectedWI,"E: Number of not selected workday intervals x account codes");
            wr.WriteLine("{1}: {0}",prExceptions,"F: Number of exceptions during payroll file creation");
            wr.WriteLine("{1}: '{0}'",prMessage,"G: Payroll error message, else blank");
            wr.WriteLine("------------------------------------------------------------------");
        }

        public RunReport PayrollRunReport()
        {
            RunReport rpt=new RunReport();
            // Starts as failed; only the final branch, with no messages and no exceptions, sets
            // success.
            rpt.IsSuccessful=false;
            string errormessage="*";

            // Messages are checked in group order and only the first non-empty one is reported,
            // prefixed with '*': with AccountMessage and DataMessage both set, Message is '*'
            // followed by AccountMessage alone.
            if (!PublicationMessage.Equals(""))
            {
                errormessage+=PublicationMessage;
            }
            else if (!AccountMessage.Equals(""))
            {
                errormessage+=AccountMessage;
            }
            else if (!StatisticsMessage.Equals(""))
            {
                errormessage+=StatisticsMessage;
            }
            else if (!DataMessage.Equals(""))
            {
                errormessage+=DataMessage;
            }
            else if (!prMessage.Equals(""))
            {
                errormessage+=prMessage;
            }
            else
            {
                // Reached only when all five messages are empty, so prMessage is empty here and
                // the outcome rests on prExceptions alone.
                errormessage="";
                if (prExceptions > 0 || prMessage!=string.Empty)
                {
                    // The label fills slot {1}, so prExceptions of 2 gives the line 'Antal fel: :
                    // 2', followed by the empty message as 'Felmeddelande: : '''.
                    errormessage+="\n"+string.Format("{1}: {0}",prExceptions,"Antal fel: ");
                    errormessage+="\n"+string.Format("{1}: '{0}'",prMessage,"Felmeddelande: ");
                    errormessage+="\nLönekörningen gick inte klart.";
                }
                else
                {
                    // In this block Message begins with a newline in both outcomes, unlike the '*'
                    // form used when a message is reported.
                    errormessage+="\nLönekörningen har gått klart!";
                    rpt.IsSuccessful=true;
                }
            }
            rpt.Message=errormessage;
            return rpt;
        }
    }

    /// <summary>
    /// Result returned by PayrollRunReport; a new instance has IsSuccessful false and Message null
    /// until set.
    /// </summary>
    public class RunReport
    {
       
        public bool IsSuccessful
        {
            set;get;
        }

        public string Message
        {
            set;get;
        }

    }

    /// <summary>
    /// Declared in order empty, adding, format, so a default value of this type is empty.
    /// </summary>
    public enum PayrollAccountGroupingState
    {
        empty,adding,format
    }

    /// <summary>
    /// Many names below share the values of the first three members, so aliases compare equal and
    /// cannot be told apart at run time; ToString on such a value may return any name sharing it,
    /// and a switch cannot list two aliases as separate cases.
    /// </summary>
    public enum PayrollSchemaPlacement
    {
        BeforeAccountCodes,
            AfterAccountCodes,
        Never,
        // Names the payroll exports (072-081) use: those that write a schedule into the payroll file place it
        // before the pay types (PI-HR+ writes its "B" schedule line before its "A" pay lines); Norsk Hogia, POL160
        // and SPCS write none, Personec L writes its schedule in a file of its own (MakeSchemaFiles).
        DetailedOnEveryRecord = BeforeAccountCodes, First = BeforeAccountCodes, SchemaAtStart = BeforeAccountCodes,
        Beginning = BeforeAccountCodes, proportional = BeforeAccountCodes,
        OHP = Never, OncePeriod = Never, Post = Never, AfterAll = Never,
        // The payroll exports' names: those that write a schedule into the run's files place it before the pay types;
        // the others write none.
        PayrollFile = BeforeAccountCodes,
        IntoFlexTimeFile = BeforeAccountCodes,
        InSameDirectory = BeforeAccountCodes,
        PayrollSchemaInFile = BeforeAccountCodes,
        Within = BeforeAccountCodes,
        /// <summary>
        /// Besides AfterAccountCodes (1), only EveryDay, Consolid and Account_For have values no
        /// other name shares: 10, 12 and 13.
        /// </summary>
        EveryDay = 10,
        // SvLon (080) writes its schedule records under Default; Heroma (067) has none, so nothing more is written for it.
        Default = BeforeAccountCodes,
        Consolid = 12,
        Account_For = 13,
    }
}
