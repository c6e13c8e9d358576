/*
 * Reads journal rows for a date range and turns them into Registration objects for export. JourKey
 * identifies a row by employee id and timestamp, and C7Jour.Add, called once per row, keeps at
 * most one JourEntry per key. For absence and overtime rows, Add looks up a registration reason
 * through C7TermByte. The absence lookup needs the employee's unit at the registration time from
 * C7PersBehor, so that collection must be filled before rows are added here. Journal then walks
 * the kept entries, picks a source from C7TermReg's terminal list and drops entries whose employee
 * C7PersBehor does not know.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    /// <summary>
    /// Key of the journal dictionary: equality, hashing and ordering all use both Id and DateTime,
    /// so two rows collide only when employee id and exact timestamp both match.
    /// </summary>
    public class JourKey : IComparable<JourKey>, IEquatable<JourKey>
    {
        public DateTime DateTime { get; set; }
        public string   Id { get; set; }
        public JourKey(DateTime dateTime, string id)
        {
            DateTime = dateTime;
            Id = id; 
        }

        public override int GetHashCode()
        {
            // Equal keys have equal parts and so equal sums; unequal keys may share a hash, and
            // the dictionary then tells them apart through Equals.
            return DateTime.GetHashCode() + Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
 	        JourKey k = (JourKey)obj;
            if (k.DateTime == DateTime && k.Id == Id)
                return true;
            return false;
        }

        public int CompareTo(JourKey other)
        {
            // Orders by Id first and uses the timestamp only to break ties, e.g. Id "0001" at
            // 16:00 sorts before "0002" at 08:00.
            if (this.Id.CompareTo(other.Id) == 0)
                return this.DateTime.CompareTo(other.DateTime); 
            return this.Id.CompareTo(other.Id);
        }

        public bool Equals(JourKey other)
        {
            // Equality is defined through CompareTo here, so it holds when both the Id comparison
            // and the DateTime comparison are zero.
            if (this.CompareTo(other) == 0)
                return true;
            return false;
        }
    }

    public class C7Jour : C7Base
    {
        private DateTime? fromDate;
        private DateTime? toDate;
        /// <summary>
        /// Accepted rows keyed by employee and timestamp; Add enforces one entry per key, and
        /// Journal reads the values.
        /// </summary>
        private Dictionary<JourKey, JourEntry> list;
        private C7PersBehor persBehor;
        private C7TermByte termByte;
        private C7TermReg termReg;

        public C7Jour(IMaster master, string connectionString, 
		              DateTime? fromDate, DateTime? toDate, 
					  C7PersBehor persBehor,
					  C7TermByte termByte,
					  C7TermReg termReg)
            : base(master, connectionString)
        {
            this.persBehor = persBehor;
            this.termByte = termByte;
            this.termReg = termReg;

            this.fromDate = fromDate;
            this.toDate = toDate;
            
            this.list = new Dictionary<JourKey, JourEntry>();

            // The from bound is inclusive and the to bound exclusive. The join keeps only journal
            // rows whose C7ID exists in c7pers. The order by places rows with equal id, date and
            // time next to each other, sorted by host, so C7HOST decides which of two same-key
            // rows Add sees first.
            this.CommandText = "select C7JOUR.C7ID, C7DATE, C7TIME, C7TYP, C7CALC, C7TERM, C7DATA, C7HOST, C7ANSTNR " +
                               "from c7jour, c7pers where C7JOUR.C7ID = C7PERS.C7ID and " +
				                 "C7JOUR.C7DATE >= '" + ConvertCasaWinDate.DateTime2CasaWinDateFrom(this.fromDate) + "' " +
				                 "and c7JOUR.C7DATE < '" + ConvertCasaWinDate.DateTime2CasaWinDateTo(this.toDate) + "' "+
                                  "order by C7JOUR.C7ID, C7JOUR.C7DATE, C7JOUR.C7TIME, C7JOUR.C7HOST ";
            this.DateSetName      = "C7JourPers";
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see and can change the same entries
        /// that Journal later reads.
        /// </summary>
        public Dictionary<JourKey, JourEntry> List
        {
            get 
            { 
                return this.list; 
            }
        }

        /// <summary>
        /// For each row, decides whether it replaces a kept entry with the same key, is dropped
        /// against it, or is new, then resolves the reason and stores it. Exceptions from the unit
        /// lookup, the overtime parse or an unknown type are not caught here and leave the row
        /// unstored.
        /// </summary>
        public override void Add(DataRow row)
        {
            C7JourRow jour = new C7JourRow(row);

            // MN i C7TERM means manuell kompensation som vi ska hoppa över
            if (jour.C7TERM.Equals("MN") == true)
                return;



            // Check first so entry do not exists
            if (this.list.ContainsKey(jour.Key))
            {
                
                // On a key clash at hour 0 the kept entry is removed and the new row is not added,
                // so both rows for that key are gone; a third row with the same key would then be
                // stored normally.
                if (jour.Key.DateTime.Hour == 0)
                {
                    this.master.log(new LogObject(String.Format("{0} {1} {2} removed.",
                                    jour.Key.Id, jour.Key.DateTime.ToShortDateString(), jour.Key.DateTime.ToShortTimeString())));
                    this.list.Remove(jour.Key);
                    return;
                }
                else if (jour.IsDeleted == true)
                {
                    // A deleted incoming row never replaces a kept one; the existing entry stays
                    // as it is.
                    this.master.log(new LogObject(String.Format("{0} {1} {2} deleted.",
                                    jour.Key.Id, jour.Key.DateTime.ToShortDateString(), jour.Key.DateTime.ToShortTimeString())));
                    return;
                }
                else
                {
                    
                    JourEntry other = this.list[jour.Key];
                    
                    // A kept deleted entry is replaced by the new row. If the kept entry is live,
                    // it is kept and the new row is skipped.
                    if (other.Row.IsDeleted == true)
                    {
                        // After the deleted entry is removed, control falls through to the reason
                        // lookup, and the new row is added under the same key.
                        this.list.Remove(jour.Key);
                        this.master.log(new LogObject(String.Format("{0} {1} {2} old entry removed from list.",
                                    jour.Key.Id, jour.Key.DateTime.ToShortDateString(), jour.Key.DateTime.ToShortTimeString())));
                    }
                    else
                    {
                        this.master.log(new LogObject(String.Format("{0} {1} {2} duplicate skipped.",
                                    jour.Key.Id, jour.Key.DateTime.ToShortDateString(), jour.Key.DateTime.ToShortTimeString())));
                        return;
                    }
                }
            }

            C7RegistrationReason rr = null;
            if (jour.Type == RegistrationType.Absence)
            {
                // Called outside the try blocks: if C7PersBehor has no record for C7ID, or no
                // interval covers the registration time, the exception leaves Add and nothing is
                // stored.
                Unit unit = this.persBehor.GetUnit(jour.C7ID, jour.RegistrationTime);
                if (jour.C7ID.Equals("000210") == true)
                {
                    Console.WriteLine("My registration");
                }
                
                // The account in C7DATA is tried under three code types in turn: Absence_PartDay,
                // then Absence_Day, then Attendance. Each miss is logged. If all three fail, rr
                // stays null and the row is still stored, without a reason.
                CodeType codeType = CodeType.Absence_PartDay;
                bool isFound = false;
                try
                {
                    rr = this.termByte.GetRegistrationReasonGroup(codeType).GetRegistrationReason(unit, jour.C7DATA);
                    isFound = true;
                }
                catch (AccountMissingException ame)
                { 
                    String text = String.Format("AccountMissingException: [Account {0} not found in {1} ({2})]", jour.C7DATA, codeType, ame.Message);
                    this.master.log(new LogObject(text));
                }
                catch (Exception ex)
                {
                    String text = String.Format("Exception: [Account {0} not found in {1} ({2})]", jour.C7DATA, codeType, ex.Message);
                    this.master.log(new LogObject(text));
                }


                if (isFound == false)
                { 
                    try {
                        codeType = CodeType.Absence_Day;
                        rr = this.termByte.GetRegistrationReasonGroup(codeType).GetRegistrationReason(unit, jour.C7DATA);
                        isFound = true;
                    }
                    catch(Exception)
                    {
                        String text = String.Format("Account {0} not found in {1}", jour.C7DATA, codeType);
                        this.master.log(new LogObject(text));
                    }
                }


                if (isFound == false)
                {
                    try
                    {
                        codeType = CodeType.Attendance;
                        rr = this.termByte.GetRegistrationReasonGroup(codeType).GetRegistrationReason(unit, jour.C7DATA);
                        isFound = true;
                    }
                    catch (Exception)
                    {
                        String text = String.Format("Account {0} not found in {1}", jour.C7DATA, codeType);
                        this.master.log(new LogObject(text));
                    }
                }
            }
            else if (jour.Type == RegistrationType.Overtime)
            {
              /*
               *  Translation from C7TYP to OBT-rule = C7TYP - 19 MÅSTE INTE VARA SANT 
               *    C7TYP      OBT-rule
               *    19          
               *    20          1
               *    21          2
               *    
               */
                int account = int.Parse(jour.C7TYP) - 19; 
                CodeType codeType = CodeType.OverTime;
                // Overtime resolves the group from the code type and the reason from the numeric
                // account, e.g. C7TYP "21" gives account 2; a non-numeric C7TYP makes int.Parse
                // throw out of Add.
                rr = this.termByte.GetRegistrationReasonGroup(this.termByte.RegistrationReasonGroupCollection.GrpType2Grp(codeType)).GetRegistrationReason(account);
            }
            else if (jour.Type == RegistrationType.Normal)
            {
                // no supplement code
            }
            else
                throw new Exception("Unknown registration type.");

            // Throws ArgumentException if the key is still present.
            this.list.Add(jour.Key, new JourEntry(jour, rr));
        }
    
        /// <summary>
        /// Builds one Registration per kept entry whose employee C7PersBehor knows; entries for
        /// unknown employees are logged and left out, so the result can be shorter than List.
        /// </summary>
        public Registration[] Journal()
        {
       
            List<Registration> reg = new List<Registration>();

            foreach (JourEntry entry in this.list.Values)
            {
                RegistrationSource rs = null;
                if (entry.Row.IsTerminal == true)
                {
                    // The terminal list is keyed by three-digit numbers, so TermNum 7 is looked up
                    // as "007", while the source name below uses the unpadded "7". Terminal rows
                    // whose number is not listed are reported as Web.
                    if (this.termReg.TerminalList.ContainsKey(entry.Row.TermNum.ToString("D3")) == true)
                    { 
                        rs = new RegistrationSource()
                            {
                                Type = RegistrationSourceType.Terminal,
                                Name = entry.Row.TermNum.ToString()
                            };
                    }
                    else
                    {
                        rs = new RegistrationSource()
                        {
                            Type = RegistrationSourceType.Web
                        };
                    }
                }
                else
                {
                    // Non-terminal rows carry their own source type.
                    RegistrationSourceType type = entry.Row.RegistrationSourceType;
                    rs = new RegistrationSource()
                    {
                        Type = type
                    };
                }

                if (this.persBehor.SortedList.ContainsKey(entry.Row.C7ID) == true)
                {

                    // Reason is null for normal rows and for absence rows whose account was found
                    // in none of the three code types.
                    Registration rin = new Registration()
                    {
                        Employee = this.persBehor.SortedList[entry.Row.C7ID].CreateEmployee(),
                        IsDeleted = entry.Row.IsDeleted,
                        IsDeletedSpecified = true,
                        Reason = (entry.registrationReason == null) ? null : entry.registrationReason.GetRegistrationReason(),
                        Source = rs,
                        Time = entry.Row.RegistrationTime,
                        TimeSpecified = true,
                        TypeSpecified = false,
                    };
                    reg.Add(rin);
                }
                else
                {
                    master.log(new LogObject(String.Format("{0} {1} {2} registration removed, no employee.",
                                    entry.Row.Key.Id, entry.Row.Key.DateTime.ToShortDateString(), entry.Row.Key.DateTime.ToShortTimeString()))); 
                }               
            }

            return reg.ToArray();
        }
    }

    /// <summary>
    /// Pairs an accepted journal row with its resolved reason, which is null for normal rows and
    /// for absence rows whose account lookups all failed.
    /// </summary>
    public class JourEntry
    {
        public C7JourRow Row { get; set; }
        public C7RegistrationReason registrationReason { get; set; }

        public JourEntry(C7JourRow row, C7RegistrationReason registrationReason)
        {
            Row = row;
            this.registrationReason = registrationReason;
        }
    }
}
