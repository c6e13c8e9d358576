/*
 * Builds short display texts for a time terminal. TimeBankRequest does all its work in its
 * constructor: it finds an employee by code through CC3Service and takes a start date and a
 * resource membership id from the employments. It then loads that membership's account balances
 * from the start date until now, merges time banks that share an account name and formats up to
 * six fixed-width rows. Texts fills a dictionary of Swedish menu and result strings once, keyed by
 * table and text number. TextKey gives that dictionary the value equality it needs to find entries
 * by a freshly built key.
 */
namespace LanvoTo.Component.CC3
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// <br>Time bank request.</br>
    /// <br>Get the latest time bank and generate texts to the rows property.</br>
    /// </summary>
    public class TimeBankRequest
    {
        /// <summary>
        /// Get the 6 time banks for empId.
        /// </summary>
        /// <param name="empId">The employee id.</param>
        public TimeBankRequest(uint empId)
        {
            // rows is created first so that every exit path below has a list to add to, including
            // both fallback messages.
            this.rows = new List<string>();
            // These include paths are passed to the two service calls. The first brings
            // employments with their resource memberships, which the loops below read. The second
            // brings account balances.
            this.employeeIncludeEmployment = "employment/resourcemembership";
            this.resourceMembershipInclude = "Employment/Employee|accountbalance";
            // The uint id is cast to int and turned into a Code identifier, so the employee is
            // matched by its code rather than an internal id.
            this.empId = (int)empId;
            List<WebTime.Bocif.EmployeeIdentifier> predicate = new List<WebTime.Bocif.EmployeeIdentifier>();
            WebTime.Bocif.EmployeeIdentifier employeeIdentifier = new WebTime.Bocif.EmployeeIdentifier { Item = LanvoTo.Transformations.IdentifierTransformations.ToIdentifier(this.empId), ItemElementName = WebTime.Bocif.EmployeeIdentifierType.Code };
            predicate.Add(employeeIdentifier);
            // Employees are fetched for the current view period, with employments and resource
            // memberships included.
            WebTime.Bocif.Employee[] employees =
                CC3Service.EmployeeService.GetEmployeesWithInclude(
                    LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default,
                    predicate.ToArray(),
                    LanvoTo.WebTime.Bocif.ViewPeriod.Now,
                    employeeIncludeEmployment);

            // The start date comes from the first employment, in enumeration order, that has
            // either date set. Within one employment EffectiveStartDate wins over Created, and
            // once the date is set later employments cannot replace it.
            DateTime? employementTZ = new DateTime?();
            WebTime.Bocif.Identifier rid = null;
            foreach (WebTime.Bocif.Employee employee in employees)
            {
                foreach (WebTime.Bocif.Employment employment in employee.Employments)
                {
                    if (!employementTZ.HasValue && employment.EffectiveStartDateSpecified)
                    {
                        employementTZ = employment.EffectiveStartDate;
                    }
                    else if (!employementTZ.HasValue && employment.CreatedSpecified)
                    {
                        employementTZ = employment.Created;
                    }

                    foreach (WebTime.Bocif.ResourceMembership resourceMembership in employment.ResourceMemberships)
                    {
                        // Only the first non-null membership id across all employees and
                        // employments is kept. The loops keep running but leave rid unchanged
                        // after that.
                        if (object.ReferenceEquals(rid, null) && !object.ReferenceEquals(resourceMembership.Id, null))
                        { // get to first id
                            rid = LanvoTo.Transformations.IdentifierTransformations.ToInternalIdentifier(resourceMembership.Id);
                        }
                    }
                }
            }

            // Both a membership id and a start date are required. If either is missing, the only
            // row is the employment-not-found message in the else branch.
            if (!object.ReferenceEquals(rid, null) && employementTZ.HasValue)
            {
                // The balance window runs from the chosen start date up to the current local time.
                WebTime.Bocif.ViewPeriod ViewPeriod = new WebTime.Bocif.ViewPeriod(employementTZ.Value, DateTime.Now);
                List<WebTime.Bocif.Identifier> predicate2 = new List<WebTime.Bocif.Identifier>();
                predicate2.Add(rid);

                // The membership is loaded with its account balances included, which is the data
                // the filter below reads.
                var resourceMembership =
                    CC3Service.ResourceMembershipService.Get(
                        LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default,
                        rid.Value,
                        ViewPeriod,
                        resourceMembershipInclude);
                List<WebTime.Bocif.TimeAccountBalance> timebanks = new List<WebTime.Bocif.TimeAccountBalance>();
                List<WebTime.Bocif.TimeAccountBalance> filteredTimebanks = new List<WebTime.Bocif.TimeAccountBalance>();
                // A balance is kept only if it is a TimeAccountBalance and its account is not
                // flagged privileged; an unspecified flag counts as not privileged. Its standard
                // type must also be specified and equal TimeBank.
                foreach (WebTime.Bocif.AccountBalance accountBalance in resourceMembership.AccountBalance)
                {
                    if (accountBalance is WebTime.Bocif.TimeAccountBalance)
                    {
                        WebTime.Bocif.TimeAccountBalance timeAccountBalance = (WebTime.Bocif.TimeAccountBalance)accountBalance;
                        if (!timeAccountBalance.Account.IsPrivilegedSpecified || !timeAccountBalance.Account.IsPrivileged)
                        {
                            if (timeAccountBalance.Account.StandardTypeSpecified && timeAccountBalance.Account.StandardType == WebTime.Bocif.StandardAccountType.TimeBank)
                            {
                                timebanks.Add(timeAccountBalance);
                            }
                        }
                    }
                }

                if (timebanks.Count > 0)
                {
                    // At most six rows are produced. Merged banks beyond the sixth are skipped
                    // without any marker row.
                    int maxRow = 6;
                    bool found = false;
                    // Merges balances by account name and keeps the order in which names first
                    // appear. Balances are xsd:duration strings, so they are parsed, summed and
                    // written back. For example, PT2H plus PT30M gives PT2H30M. The sum replaces
                    // the Balance of the first entry with that name, which is the same object that
                    // came from the membership, not a copy.
                    foreach (WebTime.Bocif.TimeAccountBalance timebank in timebanks)
                    {
                        found = false;
                        foreach (WebTime.Bocif.TimeAccountBalance select in filteredTimebanks)
                        {
                            if (select.Account.Name == timebank.Account.Name)
                            {
                                TimeSpan t1 = XmlConvert.ToTimeSpan(select.Balance);
                                t1 = t1.Add(XmlConvert.ToTimeSpan(timebank.Balance));
                                select.Balance = XmlConvert.ToString(t1);
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            filteredTimebanks.Add(timebank);
                        }
                    }

                    // Each row holds the account name cut to 20 characters and left-aligned in 20
                    // columns, then hours right-aligned in 5 columns, then two-digit minutes and a
                    // "t". For example, Flex at 26 h 5 min gives Flex, 16 spaces, 3 spaces and
                    // "26:05t".
                    foreach (WebTime.Bocif.TimeAccountBalance t in filteredTimebanks)
                    {
                        if (maxRow > 0)
                        {
                            maxRow--;
                            TimeSpan span = XmlConvert.ToTimeSpan(t.Balance);
                            // TotalHours is truncated toward zero and Minutes keeps the sign of
                            // the span. The minutes are therefore made positive, and the sign
                            // appears only in the hours part. For example, -1 h 15 min gives h =
                            // -1 and m = 15, shown as -1:15t.
                            int h = (int)span.TotalHours;
                            int m = span.Minutes;
                            if (m < 0)
                            {
                                m = -m;
                            }

                            // Names shorter than 20 characters are kept whole, because Math.Min
                            // caps the length at the name's own length.
                            string name = t.Account.Name.Substring(0, Math.Min(20, t.Account.Name.Length));
                            // A negative balance under one hour truncates to h = 0 and would lose
                            // its sign. In that case "-0" is written, so -30 minutes shows as
                            // -0:30t.
                            string hours = (span < TimeSpan.Zero && h == 0) ? "-0" : h.ToString();
                            string t2 = string.Format("{0,-20}{1,5}:{2,2:D2}t", name, hours, m);
                            this.rows.Add(t2);
                        }
                    }
                }
                else
                {
                    // When no time bank passes the filter, this single row is the whole result,
                    // and the return ends the constructor.
                    this.rows.Add("Inga tidbanker.");
                    return;
                }
            }
            else
            {
                // This row is added when no membership id or no start date was found.
                this.rows.Add("Hittar ej anställningsinformation.");
            }
        }        

        /// <summary>
        /// Get the text lines for each employee.
        /// </summary>
        public List<string> rows;
        /// <summary>
        /// empId holds the constructor argument as an int. The two include strings are set in the
        /// constructor and read only by the two service calls.
        /// </summary>
        private int empId;
        private string employeeIncludeEmployment;
        private string resourceMembershipInclude;
    }

    /// <summary>
    /// Texts are split into table 1 for main menu texts, numbered 1 to 46, and table 2 for result
    /// texts, numbered 1 to 34. The same text number exists in both tables, so a lookup needs both
    /// parts.
    /// </summary>
    internal class Texts
    {
        /// <summary>
        /// Table id for main menu texts. The TNO_ constants that follow are text numbers within
        /// this table.
        /// </summary>
        private const int TXT_TABLE_MAINMENU = 1;
        // The text numbers
        private const int TNO_TIME = 1;
        private const int TNO_VIEW = 2;
        private const int TNO_MESSAGE = 3;
        private const int TNO_WORKSYS = 4;
        private const int TNO_COSTACCOUNT = 5;
        private const int TNO_TIMERSTATUS = 6;
        private const int TNO_SETTINGS = 7;
        private const int TNO_FONTS = 8;
        private const int TNO_ARRIVELEAVE = 9;
        private const int TNO_CARDNO = 10;
        private const int TNO_EMPNO = 11;
        private const int TNO_SIGNATURE = 12;
        private const int TNO_FLEXTOT = 13;
        private const int TNO_ACCOUNTINFO = 14;
        private const int TNO_LASTREG = 15;
        private const int TNO_REASON = 16;
        private const int TNO_ERRORDATE = 17;
        private const int TNO_FROM = 18;
        private const int TNO_TO = 19;
        private const int TNO_CHGCOST = 20;
        private const int TNO_CHGCOSTTEAM = 21;
        private const int TNO_HOMECOST = 22;
        private const int TNO_COST_LABEL = 23;
        private const int TNO_COSTTEAM_LABEL = 24;
        private const int TNO_COSTFORM_LABEL = 25;
        private const int TNO_CHGCOSTTEAM_LONG = 26;
        private const int TNO_COST_LABEL_FROM = 27;
        private const int TNO_COSTTEAM_LABEL_FROM = 28;
        private const int TNO_COSTFORM_LABEL_FROM = 29;
        private const int TNO_COST_LABEL_TO = 30;
        private const int TNO_COSTTEAM_LABEL_TO = 31;
        private const int TNO_COSTFORM_LABEL_TO = 32;
        private const int TNO_HOMECOST_LONG = 33;
        private const int TNO_MESSAGE_LONG = 34;
        private const int TNO_FLEX = 35;
        private const int TNO_WORKSYS_NAME_REG = 36;
        private const int TNO_MENU_CARDNO = 37;
        private const int TNO_MENU_EMPNO = 38;
        private const int TNO_DATE_FORMAT_YMD = 39;
        private const int TNO_SCANALL = 40;
        private const int TNO_SCANALL_ERROR = 41;
        private const int TNO_DATE_FORMAT_DMY = 42;
        private const int TNO_MESSAGE_REQ = 43;
        private const int TNO_MESSAGE_DEL = 44;
        private const int TNO_MESSAGE_LONG_DELETE = 45;
        private const int TNO_LAPPD = 46;
        /// <summary>
        /// Table id for result texts. The TNOR_ constants that follow number their texts from 1
        /// again.
        /// </summary>
        private const int TXT_TABLE_RESULT = 2;
        // The text numbers.
        private const int TNOR_MESSAGE = 1;
        private const int TNOR_ACCOUNTINFO = 2;
        private const int TNOR_REGOK = 3;
        private const int TNOR_FLEXTOT = 4;
        private const int TNOR_FLEXNOTUSED = 5;
        private const int TNOR_LASTREG = 6;
        private const int TNOR_UNKNOWNDATE = 7;
        private const int TNOR_IOCARDRESTARTED = 8;
        private const int TNOR_PREPARINGRESTART = 9;
        private const int TNOR_UPDATINGSW = 10;
        private const int TNOR_UNKNOWN_EMP_MEMO = 11;
        private const int TNOR_CANCELED_MEMO = 12;
        private const int TNOR_NOMESSAGE = 13;
        private const int TNOR_NOACCOUNTINFO = 14;
        private const int TNOR_UNKNOWNEMP_ACCOUNT = 15;
        private const int TNOR_CANCELED_ACCOUNT = 16;
        private const int TNOR_UNKNOWN_EMP_FLEX = 17;
        private const int TNOR_CANCELED_FLEX = 18;
        private const int TNOR_UNKNOWN_EMP_LASTREG = 19;
        private const int TNOR_CANCELED_LASTREG = 20;
        private const int TNOR_CANCELED_REG = 21;
        private const int TNOR_UNKNOWN_EMP_REG = 22;
        private const int TNOR_COMPLETED_REG = 23;
        private const int TNOR_WELCOME = 24;
        private const int TNOR_BYE = 25;
        private const int TNOR_UNKNOWN_EMP_MEMODEL = 26;
        private const int TNOR_CANCELED_MEMODEL = 27;
        private const int TNOR_NOMESSAGE_MEMODEL = 28;
        private const int TNOR_MEMODEL = 29;
        private const int TNOR_PROCESSING = 30;
        private const int TNOR_PROCESSING_WAIT = 31;
        private const int TNOR_REG_FAILED = 32;
        private const int TNOR_ABSENCE_INTERNVAL = 33;
        private const int TNOR_OVERTIME_INTERNVAL = 34;
        /// <summary>
        /// Holds the texts of both tables, keyed by TextKey. It is filled only by setupTable.
        /// </summary>
        private Dictionary<TextKey, string> menuTexts = new Dictionary<TextKey, string>();

        /// <summary>
        /// setupTable runs once here, so a new instance is complete before any GetText call.
        /// Dictionary.Add would throw if the same instance were filled a second time.
        /// </summary>
        public Texts()
        {
            setupTable(); // fill in standard texts
        }

        /// <summary>
        /// Get a text. 
        /// </summary>
        /// <param name="table">Text table.</param>
        /// <param name="txNo">Text number.</param>
        /// <returns>The asked text.</returns>
        public string GetText(int table, int txNo)
        {
            // A new key is built for every call. It still finds the stored entry because the
            // dictionary's default comparer uses TextKey's IEquatable Equals together with
            // GetHashCode.
            TextKey key = new TextKey(table, txNo);
            if (menuTexts.ContainsKey(key))
            {
                return menuTexts[key];
            }
            else
            {
                // An unknown key returns a marker string instead of throwing. For example, table
                // 3, text 5 gives "Not found3_5", with no space before the table number.
                return "Not found" + table + "_" + txNo;
            }
        }

        /// <summary>
        /// Each table and number pair is added once; adding an existing pair would make
        /// Dictionary.Add throw, so a new text needs a new constant. Several result entries share
        /// the same wording, such as "Okänd person." and "Avbrutet.", but their keys differ.
        /// </summary>
        private void setupTable()
        {
            TextKey key = new TextKey(TXT_TABLE_MAINMENU, TNO_TIME);
            menuTexts.Add(key, "Tid");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_VIEW);
            menuTexts.Add(key, "Visa");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_MESSAGE);
            menuTexts.Add(key, "Meddelande");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_WORKSYS);
            menuTexts.Add(key, "Jobbsystemet");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COSTACCOUNT);
            menuTexts.Add(key, "Kostnadsställe");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_TIMERSTATUS);
            menuTexts.Add(key, "TimeR status");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_SETTINGS);
            menuTexts.Add(key, "Inställningar");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_FONTS);
            menuTexts.Add(key, "Fonter");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_ARRIVELEAVE);
            menuTexts.Add(key, "Kom/Gå utan kort");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_CARDNO);
            menuTexts.Add(key, "Kort-nr:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_EMPNO);
            menuTexts.Add(key, "Anst-nr:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_SIGNATURE);
            menuTexts.Add(key, "Signatur");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_FLEXTOT);
            menuTexts.Add(key, "---");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_ACCOUNTINFO);
            menuTexts.Add(key, "Saldon");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_LASTREG);
            menuTexts.Add(key, "---");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_REASON);
            menuTexts.Add(key, "Orsak:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_ERRORDATE);
            menuTexts.Add(key, "Datum felaktigt eller för tidigt.");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_FROM);
            menuTexts.Add(key, "Från och med:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_TO);
            menuTexts.Add(key, "Till och med:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_CHGCOST);
            menuTexts.Add(key, "Byt kostnadsställe");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_CHGCOSTTEAM);
            menuTexts.Add(key, "Byte kostst lag");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_HOMECOST);
            menuTexts.Add(key, "Åter hemkost.st");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COST_LABEL);
            menuTexts.Add(key, "Kost");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COSTTEAM_LABEL);
            menuTexts.Add(key, "Lag:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COSTFORM_LABEL);
            menuTexts.Add(key, "Form:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_CHGCOSTTEAM_LONG);
            menuTexts.Add(key, "Byt kostnadsställe lag");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COST_LABEL_FROM);
            menuTexts.Add(key, "Från kost");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COSTTEAM_LABEL_FROM);
            menuTexts.Add(key, "Från Lag:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COSTFORM_LABEL_FROM);
            menuTexts.Add(key, "Från Form:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COST_LABEL_TO);
            menuTexts.Add(key, "Till Kost");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COSTTEAM_LABEL_TO);
            menuTexts.Add(key, "Till Lag:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_COSTFORM_LABEL_TO);
            menuTexts.Add(key, "Till Form:");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_HOMECOST_LONG);
            menuTexts.Add(key, "Åter Hemkostnadsställe");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_MESSAGE_LONG);
            menuTexts.Add(key, "Hämta memo");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_FLEX);
            menuTexts.Add(key, "Flex");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_WORKSYS_NAME_REG);
            menuTexts.Add(key, "Registrera");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_MENU_CARDNO);
            menuTexts.Add(key, "Kort-#");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_MENU_EMPNO);
            menuTexts.Add(key, "Anst-#");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_DATE_FORMAT_YMD);
            menuTexts.Add(key, "Ange ÅÅÅÅMMDD");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_SCANALL);
            menuTexts.Add(key, "Scana hela koden");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_SCANALL_ERROR);
            menuTexts.Add(key, "Fel längd på koden");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_DATE_FORMAT_DMY);
            menuTexts.Add(key, "Ange DDMMÅÅÅÅ");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_MESSAGE_REQ);
            menuTexts.Add(key, "Hämta");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_MESSAGE_DEL);
            menuTexts.Add(key, "Radera");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_MESSAGE_LONG_DELETE);
            menuTexts.Add(key, "Radera memo");
            key = new TextKey(TXT_TABLE_MAINMENU, TNO_LAPPD);
            menuTexts.Add(key, "Lunch (def)");
            // Result-table entries start here. Their numbers begin again at 1, and the table part
            // of the key keeps them apart from the main menu entries.
            key = new TextKey(TXT_TABLE_RESULT, TNOR_MESSAGE);
            menuTexts.Add(key, "Meddelande:");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_ACCOUNTINFO);
            menuTexts.Add(key, "Tidbanker:");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_REGOK);
            menuTexts.Add(key, "Registrering OK.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_FLEXTOT);
            menuTexts.Add(key, "Flex saldo:");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_FLEXNOTUSED);
            menuTexts.Add(key, "Använder ej flex");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_LASTREG);
            menuTexts.Add(key, "Senaste registrering:");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UNKNOWNDATE);
            menuTexts.Add(key, "Okänt datum");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_IOCARDRESTARTED);
            menuTexts.Add(key, "Omstart på IO-kort utfört.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_PREPARINGRESTART);
            menuTexts.Add(key, "Förbereder omstart. Vänta");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UPDATINGSW);
            menuTexts.Add(key, "Uppdaterar program. Vänta");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UNKNOWN_EMP_MEMO);
            menuTexts.Add(key, "Okänd person.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_CANCELED_MEMO);
            menuTexts.Add(key, "Avbrutet.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_NOMESSAGE);
            menuTexts.Add(key, "Inga meddelanden.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_NOACCOUNTINFO);
            menuTexts.Add(key, "Tidbanker ej tillgängligt.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UNKNOWNEMP_ACCOUNT);
            menuTexts.Add(key, "Okänd person.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_CANCELED_ACCOUNT);
            menuTexts.Add(key, "Avbrutet.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UNKNOWN_EMP_FLEX);
            menuTexts.Add(key, "Okänd person.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_CANCELED_FLEX);
            menuTexts.Add(key, "Avbrutet.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UNKNOWN_EMP_LASTREG);
            menuTexts.Add(key, "Okänd person.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_CANCELED_LASTREG);
            menuTexts.Add(key, "Avbrutet.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_CANCELED_REG);
            menuTexts.Add(key, "Registrering avbruten.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UNKNOWN_EMP_REG);
            menuTexts.Add(key, "Ej behörig.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_COMPLETED_REG);
            menuTexts.Add(key, "Registrering avslutad.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_WELCOME);
            menuTexts.Add(key, "Registrering OK.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_BYE);
            menuTexts.Add(key, "Registrering OK.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_UNKNOWN_EMP_MEMODEL);
            menuTexts.Add(key, "Okänd person.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_CANCELED_MEMODEL);
            menuTexts.Add(key, "Avbrutet.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_NOMESSAGE_MEMODEL);
            menuTexts.Add(key, "Inget meddelande.");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_MEMODEL);
            menuTexts.Add(key, "Raderat");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_PROCESSING);
            menuTexts.Add(key, "Registrerar...");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_PROCESSING_WAIT);
            menuTexts.Add(key, "Registrerar...vänta");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_REG_FAILED);
            menuTexts.Add(key, "Ej registrerat");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_ABSENCE_INTERNVAL);
            menuTexts.Add(key, "Ange frånvaroorsak");
            key = new TextKey(TXT_TABLE_RESULT, TNOR_OVERTIME_INTERNVAL);
            menuTexts.Add(key, "Ange övertidsmodell");
        }
    }

    /// <summary>
    /// Text table key.
    /// </summary>
    internal class TextKey : IEquatable<TextKey>
    {
        /// <summary>
        /// The two key parts are set only in the constructor, so a key's hash does not change after
        /// it is stored in the dictionary.
        /// </summary>
        private int table;
        private int txtNo;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="t">The text table.</param>
        /// <param name="no">The text key within the table.</param>
        public TextKey(int t, int no)
        {
            this.table = t;
            this.txtNo = no;
        }

        /// <summary>
        /// Hashcode.
        /// </summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            // The hash is the sum of both ints, so keys such as (1,2) and (2,1) share a hash and
            // land in the same bucket. Equals still tells them apart because it compares both
            // fields separately.
            return this.table.GetHashCode() + this.txtNo.GetHashCode();
        }

        /// <summary>
        /// Check equal.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>Same objects equal.</returns>
        public bool Equals(TextKey other)
        {
            // Two keys are equal when both the table and the text number match. other is
            // dereferenced directly, so a non-null key is expected here.
            if (this.table == other.table && this.txtNo == other.txtNo)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
